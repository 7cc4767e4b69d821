/*
 * Plays up to three looping, randomly generated note tracks and feeds each track's loudness to the
 * scene's materials. GenerateTrack fills per-step tables indexed [track, step], and StartTrack
 * builds a track and turns Update on, while StopTrack turns it off once no tracks remain. Each
 * frame Update measures every playing source's loudness, shapes its volume with the note's decay,
 * bounces playback inside a sample window, and starts new notes as the loop clock passes each
 * step. The snapshot methods switch the mixer, remembering the game snapshot that FadeBackToGame
 * restores.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MusicController : MonoBehaviour
{

	public static MusicController instance;

	public AudioMixer mixer;
	public AudioSource[] audioSources;
	public AudioMixerSnapshot MenuSnapshot;
	public AudioMixerSnapshot TVSnapshot;
	public AudioMixerSnapshot OffSnapshot;
	AudioMixerSnapshot currentGameSnapshot;

	public int numberOfNotes;
	public float loopTime;

	public AudioClip[] audioClips;

	/// <summary>
	/// First index is the track (0–2), second the step in the loop; a noteLength of 0 marks a step
	/// that starts no note.
	/// </summary>
	float[,] noteLength;
	int[,] noteSample;
	int[,] noteSamplePos;
	int[,] noteSampleLength;
	float[,] notePitch;
	float[,] noteEnvelope;
	float[,] noteVolume;

	float[] noteTimeLeft;
	int[] playingNote;

	public int numOutputSamples;
	int numTracksPlaying;

	public float minPitch;
	public float maxPitch;
	public int minSampleLength;
	public int maxSampleLength;
	public float minVolume;
	public float maxVolume;

	int notePos;
	float timePos;
	float noteTime;

	public float noteChance;

	int trackCount;
	int count;
	int outputCount;

	bool[] trackPlaying = new bool[3];
	float[][] outputSamples = new float[3][];
	float[] currentVolume = new float[3];
	float[] currentSmoothVolume = new float[3];
	float[] volSmoothing = new float[3];

	// Use this for initialization
	void Awake()
	{
		instance = this;
		currentGameSnapshot = MenuSnapshot;
		
		// Step duration in seconds: loopTime 8 with numberOfNotes 32 gives 0.25 s per step.
		noteTime = loopTime / numberOfNotes;

		noteLength = new float[3, numberOfNotes];
		noteSample = new int[3, numberOfNotes];
		noteSamplePos = new int[3, numberOfNotes];
		noteSampleLength = new int[3, numberOfNotes];
		notePitch = new float[3, numberOfNotes];
		noteEnvelope = new float[3, numberOfNotes];
		noteVolume = new float[3, numberOfNotes];

		noteTimeLeft = new float[3];
		playingNote = new int[3];

		outputSamples[0] = new float[numOutputSamples];
		outputSamples[1] = new float[numOutputSamples];
		outputSamples[2] = new float[numOutputSamples];
	}

	void Start()
	{
		// Update stays off until StartTrack enables it.
		enabled = false;
	}

	// Update is called once per frame
	void Update()
	{
		for (trackCount = 0; trackCount < 3; trackCount++)
		{
			if (trackPlaying[trackCount])
			{
				audioSources[trackCount].GetOutputData(outputSamples[trackCount], 0);
				currentVolume[trackCount] = 0f;
				for (outputCount = 0; outputCount < numOutputSamples; outputCount++)
				{
					currentVolume[trackCount] += outputSamples[trackCount][outputCount] * outputSamples[trackCount][outputCount];
				}

				// Root-mean-square of the buffer, blended with the previous smoothed value; with
				// volSmoothing 0.95 only 5% of the new reading is taken each frame.
				currentSmoothVolume[trackCount] = Mathf.Lerp(Mathf.Sqrt(currentVolume[trackCount] / numOutputSamples), currentSmoothVolume[trackCount], volSmoothing[trackCount]);

				switch (trackCount)
				{
					case 0:
						MaterialController.instance.ModifyGroundMaterials(Mathf.InverseLerp(0f, AudioListener.volume, currentSmoothVolume[trackCount]));
						break;

					case 1:
						MaterialController.instance.ModifyBubbleMaterials(Mathf.InverseLerp(0f, AudioListener.volume, currentSmoothVolume[trackCount]));
						break;

					case 2:
						MaterialController.instance.ModifyTempleMaterials(Mathf.InverseLerp(0f, AudioListener.volume, currentSmoothVolume[trackCount]));
						break;
				}

				// Target is noteVolume × (time left / length)^envelope − 0.1, approached by 15%
				// per frame; volume 0.8, half the note left and envelope 2 give 0.8 × 0.25 − 0.1 =
				// 0.1.
				currentVolume[trackCount] = Mathf.Lerp(audioSources[trackCount].volume, (noteVolume[trackCount, playingNote[trackCount]] * Mathf.Pow(noteTimeLeft[trackCount] / noteLength[trackCount, playingNote[trackCount]], noteEnvelope[trackCount, playingNote[trackCount]])) - 0.1f, 0.15f);
				// A zero-length note with no time left gives 0/0, so NaN is never applied.
				if (!float.IsNaN(currentVolume[trackCount])) audioSources[trackCount].volume = currentVolume[trackCount];
				// Once playback drifts more than noteSampleLength samples from the start sample,
				// pitch flips sign, so the clip plays back and forth inside that window.
				if (Mathf.Abs(noteSamplePos[trackCount, playingNote[trackCount]] - audioSources[trackCount].timeSamples) > noteSampleLength[trackCount, playingNote[trackCount]]) audioSources[trackCount].pitch = audioSources[trackCount].pitch * -1f;
				noteTimeLeft[trackCount] -= Time.deltaTime;
			}
		}

		// With 0.25 s steps, step 3 fires on the first frame after 0.75 s; at most one step
		// advances per frame.
		if (timePos > notePos * noteTime)
		{
			for (trackCount = 0; trackCount < 3; trackCount++)
			{
				if (trackPlaying[trackCount] && noteLength[trackCount, notePos] > 0f)
				{
					noteTimeLeft[trackCount] = noteLength[trackCount, notePos];
					playingNote[trackCount] = notePos;
					audioSources[trackCount].pitch = notePitch[trackCount, notePos];
					audioSources[trackCount].volume = 0f;
					audioSources[trackCount].clip = audioClips[noteSample[trackCount, notePos]];
					audioSources[trackCount].timeSamples = noteSamplePos[trackCount, notePos];
					audioSources[trackCount].Play();
				}
			}
			notePos++;
		}

		timePos += Time.deltaTime;

		if (notePos == numberOfNotes)
		{
			notePos = 0;
			timePos = 0f;
		}
	}

	public void StartTrack(int track)
	{
		GenerateTrack(track);

		trackPlaying[track] = true;
		numTracksPlaying++;

		// Only the first track to start resets the clock; later ones join the running loop in
		// step.
		if (!enabled)
		{
			timePos = 0f;
			notePos = 0;
			enabled = true;
		}
	}

	public void StopTrack(int track)
	{
		trackPlaying[track] = false;
		numTracksPlaying--;

		audioSources[track].Stop();

		if (numTracksPlaying == 0) enabled = false;
	}

	public void MenuSoundOn(float transitionTime)
	{
		MenuSnapshot.TransitionTo(transitionTime);
	}

	public void TVSoundOn(float transitionTime)
	{
		TVSnapshot.TransitionTo(transitionTime);
		// Kept so FadeBackToGame returns to the TV or menu mix; MenuSoundOn and FadeSoundOut leave
		// it unchanged.
		currentGameSnapshot = TVSnapshot;
	}

	public void TVSoundOff(float transitionTime)
	{
		MenuSnapshot.TransitionTo(transitionTime);
		currentGameSnapshot = MenuSnapshot;
	}

	public void FadeSoundOut(float transitionTime)
	{
		OffSnapshot.TransitionTo(transitionTime);
	}

	public void FadeBackToGame(float transitionTime)
	{
		currentGameSnapshot.TransitionTo(transitionTime);	}

	void GenerateTrack(int track)
	{
		volSmoothing[track] = Random.Range(0.8f, 0.995f);

		for (count = 0; count < numberOfNotes; count++)
		{
			if (Random.value < noteChance)
			{
				noteSample[track, count] = Random.Range(0, audioClips.Length);
				noteSampleLength[track, count] = Random.Range(minSampleLength, maxSampleLength);
				// The start sample sits at least one window from each end of the clip, so the
				// back-and-forth window stays inside it.
				noteSamplePos[track,count] = Random.Range(noteSampleLength[track,count], audioClips[noteSample[track,count]].samples - noteSampleLength[track, count]);
				notePitch[track,count] = Random.Range(minPitch, maxPitch);
				if (Random.value < 0.5f) notePitch[track, count] *= -1f;
				noteEnvelope[track,count] = Random.Range(0.5f,2f);
				noteVolume[track,count] = Random.Range(minVolume, maxVolume);

				// Length in steps, 1 to numberOfNotes/4 − 1; noteTimeLeft is only scratch here, as
				// Update resets it when the note starts.
				noteTimeLeft[track] = Mathf.Round(Random.Range(1, numberOfNotes / 4));
				noteLength[track, count] = noteTimeLeft[track] * (loopTime / numberOfNotes);

				// Skips 0 to length − 1 extra steps, which this pass does not write.
				count += Random.Range(0, (int)noteTimeLeft[track]);
			}
			else
			{
				noteLength[track, count] = 0f;
			}
		}

	}
}
