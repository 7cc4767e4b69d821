/*
 * Drives one falling tape in the menu background and gives it a random title and colours.
 * StartTapeFall copies spawn and speed settings from MenuBackgroundController into statics shared
 * by all tapes, then sets the tape moving. When the tape leaves a trigger, OnTriggerExit moves it
 * back near the generate position with a new speed, spin and label, so a fixed set of tapes keeps
 * falling.
 */
using UnityEngine;

public class MenuTape : MonoBehaviour {

	Rigidbody myRigidbody;

	public static float regenDistance;

	public static Vector3 worldGeneratePosition;

	public static float minSpeed;
	public static float maxSpeed;

	public MeshRenderer label;

	Material myMaterial;
	public TextMesh tapeText;

	void Awake(){
		myRigidbody = GetComponent<Rigidbody>();
		// Reading label.material gives this renderer its own material instance, so colour changes
		// affect only this tape.
		myMaterial = label.material;
	}

	void Start(){
		enabled = false;
	}

	public void StartTapeFall(){
		
		// Every tape writes the same shared values here, so the last call simply repeats what the
		// others set.
		worldGeneratePosition = MenuBackgroundController.worldGeneratePosition;
		regenDistance = MenuBackgroundController.instance.regenDistance;
		minSpeed = MenuBackgroundController.instance.minSpeed;
		maxSpeed = MenuBackgroundController.instance.maxSpeed;

		myRigidbody.velocity = Vector3.down*Random.Range(minSpeed,maxSpeed);
		myRigidbody.angularVelocity = Random.insideUnitSphere;
		// The seed can be any int except int.MaxValue, because the upper bound of the int overload
		// is exclusive.
		GenerateTape(Random.Range(int.MinValue, int.MaxValue));
	}

	void OnTriggerExit() {
		transform.rotation = Random.rotation;

		// Respawning uses regenDistance as the radius, half the 2 × regenDistance spread used for
		// the first placement.
		transform.position = worldGeneratePosition + Random.insideUnitSphere*regenDistance;

		myRigidbody.velocity = Vector3.down*Random.Range(minSpeed,maxSpeed);
		myRigidbody.angularVelocity = Random.insideUnitSphere;
		GenerateTape(Random.Range(int.MinValue, int.MaxValue));
	}

	ColorHSL tempHSL;

	/// <summary>
	/// The seed only picks the title; the colours and UV offsets come from Unity's shared random
	/// state. Each of the three colours has a hue anywhere from 0 to 1, saturation 0.6–1, lightness
	/// 0.45–0.6 and full alpha.
	/// </summary>
	public void GenerateTape(int seed){

		tapeText.text = VideoGenerator.GetTitle(seed);

		tempHSL.h = Random.value;
		tempHSL.s = Random.Range(0.6f,1f);
		tempHSL.l = Random.Range(0.45f,0.6f);
		tempHSL.a = 1;

		myMaterial.SetColor("_Color1", tempHSL);

		tempHSL.h = Random.value;
		tempHSL.s = Random.Range(0.6f,1f);
		tempHSL.l = Random.Range(0.45f,0.6f);
		tempHSL.a = 1;

		myMaterial.SetColor("_Color2", tempHSL);

		tempHSL.h = Random.value;
		tempHSL.s = Random.Range(0.6f,1f);
		tempHSL.l = Random.Range(0.45f,0.6f);
		tempHSL.a = 1;
		
		myMaterial.SetColor("_Color3", tempHSL);

		myMaterial.SetFloat("_OffsetU", Random.value);
		myMaterial.SetFloat("_OffsetV", Random.value);
	}
}
