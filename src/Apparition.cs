/*
 * Runs an apparition that TurnOn places a short way along the x axis and TurnOff parks far out of
 * the scene. While enabled, Update measures the player's horizontal distance to grow the
 * apparition through its material's _Scale. When the player comes close enough, Update shows a
 * figure that fades in and turns to face the camera, and it takes away the player's tape and
 * ability to grab until they back away. A trigger pushes the player off. In parallel,
 * GeneratePhrase fills two looping queues from a text asset, and the DoTalk coroutine turns them
 * into subtitles with a voice clip per word.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Apparition : MonoBehaviour {

    /// <summary>
    /// Single live instance, set in Awake; a later Awake overwrites it.
    /// </summary>
    public static Apparition instance;

    public Vector3 apparitionPosition;
    public Material apparitionMaterial;

    private float playerDistance;
    public float startFadeInDistance, endFadeInDistance, minScale, maxScale;

    public GameObject figure;
    public Renderer figureRenderer;
    public float figureStartFade, figureEndFade;
    public Material figureMaterial;
    public float minRepelForce, maxRepelForce, minRepelDistance, maxRepelDistance;
    private Vector3 playerPos, myPos,  repelForce, towardPlayer;

    private float faceFade;
    public float maxFaceAngle;
    public float faceFadeTime;
    private bool doFace;

    private float currentTime;
    private bool isTalking;
    /// <summary>
    /// Four random offsets in the range 0 to 100, fed to the figure material as _Mod on every
    /// TurnOn.
    /// </summary>
    private Vector4 mod;

    public Camera subsCamera;

    public AudioClip[] voiceClips;
    public TextAsset talkAsset;
    private string[] talkArray;

    public int minPhraseSectionLength, maxPhraseSectionLength, minPhraseSections, maxPhraseSections;
    private int phraseSections, phraseSectionLength, currentPhraseSection, currentPhrasePos;
    public int maxSectionLength;
    private Queue<string> phraseQueue = new Queue<string>();
    private Queue<int> voiceQueue = new Queue<int>();

    public float timePerChar;

    public UnityEngine.UI.Text subText;

    private string word;
    private int wordClip;
    private string section;
    private int sectionLength, sectionClips;
    private float currentTalkTime;
    private AudioSource myAudioSource;

    /// <summary>
    /// Parking spot that keeps the object far from the play area while it is off.
    /// </summary>
    private Vector3 outOfTheWay = new Vector3(-999, -999, -999);

    void Awake()
    {
        instance = this;
        this.myAudioSource = this.GetComponent<AudioSource>();
        // Uppercases the whole text and splits it on single spaces, so runs of spaces give empty
        // entries and line breaks stay inside words until the Trim below.
        this.talkArray = this.talkAsset.text.ToUpper().Split (" " [0]);

        for(int i =0; i < talkArray.Length; i++)
        {
            this.talkArray [i] = this.talkArray [i].Trim();
        }
        this.transform.position = this.outOfTheWay;

        // Widens the shared mesh's bounds by 7 on each axis, so culling tests a larger box;
        // because the mesh is shared, every object using it sees the larger bounds.
        Bounds bounds = this.GetComponent<MeshFilter>().sharedMesh.bounds;
        this.GetComponent<MeshFilter>().sharedMesh.bounds = new Bounds(bounds.center, bounds.size + new Vector3(7, 7, 7));
    }
    
    void Start () {
        this.subsCamera.enabled = false;
        // Starts disabled, so Update does nothing until TurnOn enables it.
        this.enabled = false;
    }

    public void TurnOn()
    {
        this.GeneratePhrase();

        // Guards against a second DoTalk coroutine when TurnOn runs while one is already running;
        // the running one picks up the freshly generated queues.
        if (!this.isTalking)
        {
            this.isTalking = true;
            StartCoroutine (this.DoTalk());
        }

        this.enabled = true;

        this.mod.x = Random.value * 100;
        this.mod.y = Random.value * 100;
        this.mod.z = Random.value * 100;
        this.mod.w = Random.value * 100;

        this.figureMaterial.SetVector ("_Mod", this.mod);

        // Hidden here so the first Update close to the player treats the figure as newly appearing
        // and runs its drop-tape setup.
        this.figureRenderer.enabled = false;

        this.apparitionPosition = Vector3.zero;
        // The apparition lands 10 to 16 units along x at height 2.5, with z at 0.
        this.apparitionPosition.x += Random.Range (10f, 16f);
        this.apparitionPosition.y = 2.5f;

        this.transform.position = this.apparitionPosition;
    }

    public void TurnOff()
    {
        // Ends DoTalk: its wait loop exits at once, so the rest of the current subtitle's clips
        // are started without waiting, and the outer loop then stops.
        this.isTalking = false;
        this.enabled = false;
        // Update no longer runs to give these back once the player walks away.
        if (this.figureRenderer.enabled)
        {
            this.subsCamera.enabled = false;
            Player.instance.canGrab = true;
        }
        this.figureRenderer.enabled = false;
        this.transform.position = this.outOfTheWay;
    }

    /// <summary>
    /// Fades faceFade from 1 to 0 over faceFadeTime, snaps the figure to face the camera while it
    /// is invisible, then fades back to 1. faceFade starts at 0, so _Fade stays 0 until this has
    /// run once.
    /// </summary>
    IEnumerator DoFace()
    {
        this.currentTime = 0;

        while (this.currentTime < faceFadeTime)
        {
            this.faceFade = 1.0f - (this.currentTime / this.faceFadeTime);
            this.currentTime += Time.deltaTime;
            yield return null;
        }

        this.figure.transform.LookAt (Player.instance.playerCameraTransform.position, Vector3.up);

        this.currentTime = 0;

        while (this.currentTime < faceFadeTime)
        {
            this.faceFade = this.currentTime / this.faceFadeTime;
            this.currentTime += Time.deltaTime;
            yield return null;
        }

        yield return null;
        // Cleared last, so Update cannot start a second turn while one is still fading.
        doFace = false;
    }

    void Update ()
    {
        // Stored for OnTriggerStay, which reuses this direction rather than recomputing it.
        this.towardPlayer = (Player.instance.transform.position - this.transform.position).normalized;

        if (!this.doFace && Vector3.Angle(this.figure.transform.forward, this.towardPlayer) > this.maxFaceAngle)
        {
            this.doFace = true;
            StartCoroutine(this.DoFace());
        }

        this.myPos = this.transform.position;
        this.playerPos = Player.instance.transform.position;

        // Flattening both points to the apparition's height makes the distance horizontal only, so
        // jumping or ducking does not change it.
        this.myPos.y = this.apparitionPosition.y;
        this.playerPos.y = this.apparitionPosition.y;

        this.playerDistance = Vector3.Distance(this.myPos, this.playerPos);
        // Maps distance onto scale: with startFadeInDistance 20, endFadeInDistance 5 and a
        // distance of 12.5, the fraction is 0.5, so the scale sits halfway between minScale and
        // maxScale.
        this.apparitionMaterial.SetFloat("_Scale", Mathf.Lerp(this.minScale, this.maxScale, Mathf.Clamp01(Mathf.InverseLerp(this.startFadeInDistance, this.endFadeInDistance, this.playerDistance))));
        
        if (this.playerDistance < this.figureStartFade)
        {
            if (!this.figureRenderer.enabled)
            {
                // Runs once per approach, on the frame the figure becomes visible, not on every
                // frame the player stays near.
                Player.instance.DropTape();

                //make it face the player at first
                this.figure.transform.LookAt (Player.instance.playerCameraTransform.position, Vector3.up);

                this.figureRenderer.enabled = true;

                this.subsCamera.enabled = true;

                Player.instance.canGrab = false;
            }
        }
        else
        {
            if (this.figureRenderer.enabled)
            {
                this.figureRenderer.enabled = false;

                this.subsCamera.enabled = false;

                Player.instance.canGrab = true;
            }
        }

        // The figure shows only as much as the smaller of the turn fade and the distance fade. For
        // example, with figureStartFade 6, figureEndFade 2 and a distance of 4, the distance fade
        // is 0.5.
        this.figureMaterial.SetFloat ("_Fade", Mathf.Min (this.faceFade, Mathf.InverseLerp(this.figureStartFade, this.figureEndFade, this.playerDistance)));
    }

    void GeneratePhrase()
    {
        // The integer Random.Range excludes its maximum, so this gives minPhraseSections to
        // maxPhraseSections minus one sections.
        this.phraseSections = Random.Range (this.minPhraseSections, this.maxPhraseSections);

        this.phraseQueue.Clear();
        this.voiceQueue.Clear();

        while (this.phraseSections > 0)
        {
            this.phraseSectionLength = Random.Range (this.minPhraseSectionLength, this.maxPhraseSectionLength);
            // Each section starts at a random word and takes consecutive words, wrapping from the
            // last word back to the first.
            this.currentPhrasePos = Random.Range (0, this.talkArray.Length);

            while (this.phraseSectionLength > 0)
            {
                this.phraseQueue.Enqueue (this.talkArray [this.currentPhrasePos]);
                // One random clip index per queued word.
                this.voiceQueue.Enqueue (Random.Range (0, this.voiceClips.Length));
                this.currentPhrasePos ++;
                if (this.currentPhrasePos >= this.talkArray.Length)
                {
                    this.currentPhrasePos = 0;
                }
                this.phraseSectionLength --;
            }

            this.phraseSections --;
        }
    }

    /// <summary>
    /// Runs for every collider that stays in the trigger, and each call pushes the player once.
    /// </summary>
    void OnTriggerStay()
    {
        // The push points from the apparition toward the player, which drives the player away. Its
        // strength is lerped between minRepelForce and maxRepelForce by where playerDistance falls
        // between minRepelDistance and maxRepelDistance.
        this.repelForce = this.towardPlayer * Mathf.Lerp(this.minRepelForce, this.maxRepelForce, Mathf.Clamp01(Mathf.InverseLerp(this.minRepelDistance, this.maxRepelDistance, this.playerDistance)));
        // Zeroing y keeps the push horizontal.
        this.repelForce.y = 0;
        Player.instance.myRigidbody.AddForce(this.repelForce);
    }

    IEnumerator DoTalk()
    {
        while (this.isTalking)
        {
            // Words are dequeued and enqueued again, so the phrase repeats forever. DoTalk needs
            // at least one queued word, or Dequeue throws.
            this.word = this.phraseQueue.Dequeue();
            this.section = this.word;
            this.phraseQueue.Enqueue (this.word);
            this.sectionLength = 0;

            // Words are appended while the subtitle stays shorter than maxSectionLength
            // characters; sectionLength counts only the appended words, so one voice clip plays
            // for each word after the first, and one for a subtitle of a single word.
            while (this.section.Length + this.phraseQueue.Peek().Length < this.maxSectionLength)
            {
                this.word = this.phraseQueue.Dequeue();
                this.section += " " + this.word;
                this.phraseQueue.Enqueue (this.word);
                this.sectionLength ++;
            }
            this.sectionLength = Mathf.Max (this.sectionLength, 1);
            // Keeps the clip total for the time-slot split below, since sectionLength counts down.
            this.sectionClips = this.sectionLength;
            
            this.subText.text = this.section;
            // The timer restarts for each subtitle and keeps running across its clips.
            this.currentTalkTime = 0;

            while (this.sectionLength > 0)
            {
                // Clip indices also cycle through their queue, but they are used once per clip
                // rather than once per word.
                this.wordClip = this.voiceQueue.Dequeue();
                this.myAudioSource.clip = this.voiceClips [this.wordClip];
                this.voiceQueue.Enqueue (this.wordClip);
                this.myAudioSource.Play();

                // Each clip's time slot is the subtitle's reading time split evenly, e.g. 30
                // characters at 0.05 each across 3 clips gives 0.5 each; the timer runs on over
                // the subtitle, so each clip waits until the slots so far have passed.
                while (this.isTalking && this.currentTalkTime < (this.section.Length * this.timePerChar) * (this.sectionClips - this.sectionLength + 1) / this.sectionClips)
                {
                    yield return null;
                    this.currentTalkTime += Time.deltaTime;
                }

                this.sectionLength --;
            }
        }
    }
}
