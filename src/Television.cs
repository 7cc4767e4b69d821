/*
 * Lets the player put a held tape into a TV and later eject it. Trigger enter and exit switch
 * Update on and off and register this TV with Player. While empty and faced, the insert point
 * sways sideways, and a click takes the held tape and runs InsertAnim, which turns the screen on
 * and calls TurnOnSphere; while full, a click with empty hands calls TurnOffSphere. DoEject slides
 * the tape back out and EjectDone makes the TV usable again.
 */
using UnityEngine;
using System.Collections;

public class Television : MonoBehaviour
{
	public int sphereNum;

	public Transform tapeInsertPos;
	public Transform tapeInsertedPos;

	/// <summary>
	/// True while the TV holds no tape.
	/// </summary>
	public bool isUseable = true;

	public LayerMask tvMask;

	public float sinSpeed;

	float increment;
	public float sinAmount;

	float baseX;

	Vector3 sinPos;

	public float facingTolerance;

	Rigidbody myTape;

	public Renderer tvOnRenderer;
	public Renderer tvOffRenderer;

	float count;

	/// <summary>
	/// Set through the insert animation and from the eject click until EjectDone, blocking further
	/// clicks.
	/// </summary>
	bool isEjecting;

	WaitForSeconds ejectPause;

	// Use this for initialization
	void Start()
	{
		enabled = false;
		tvOffRenderer.enabled = true;
		tvOnRenderer.enabled = false;

		ejectPause = new WaitForSeconds(0.5f);

		sinPos = tapeInsertPos.position;
		baseX = tapeInsertPos.localPosition.x;
	}

	void OnTriggerEnter()
	{
		enabled = true;

		Player.instance.tvTapeTransform = tapeInsertPos;
		Player.instance.inTvTrigger = this;

	}
	void OnTriggerExit()
	{
		enabled = false;
		Player.instance.inTvZone = false;
		Player.grabDist = Vector3.Distance(Player.instance.holdPosition.position, tapeInsertPos.position);
		Player.instance.inTvTrigger = null;

	}

	void Update()
	{
		if (isUseable)
		{
			// Facing test: camera forward dotted with the direction to the TV must exceed
			// facingTolerance; 0.9 allows about 26 degrees.
			if (!Player.instance.tapeMoving && !MenuController.instance.inMenu && Vector3.Dot(Player.instance.playerCameraTransform.forward, (transform.position - Player.instance.playerHeadTransform.position).normalized) > facingTolerance)
			{
				Player.grabDist = Vector3.Distance(Player.instance.holdPosition.position, tapeInsertPos.position);
				Player.instance.inTvZone = true;

				increment += Time.deltaTime * sinSpeed;

				// Keeps the sine phase within one turn so it cannot grow without bound.
				if (increment > 2 * Mathf.PI) increment -= 2 * Mathf.PI;

				sinPos = tapeInsertPos.localPosition;
				sinPos.x = baseX + Mathf.Sin(increment) * sinAmount;

				tapeInsertPos.localPosition = sinPos;
				Player.holdTargetPos = sinPos;


				if (Input.GetMouseButtonDown(0) && !isEjecting && Player.instance.grabbedRigidbody != null)
				{
					Player.instance.inTvZone = false;
					isUseable = false;

					myTape = Player.instance.grabbedRigidbody;

					Player.instance.grabbedRenderer.enabled = true;

					myTape.rotation = tapeInsertPos.rotation;
					Player.instance.SurrenderTape();

					StartCoroutine(InsertAnim());
					isEjecting = true;

				}
			}
			else
			{
				Player.grabDist = Vector3.Distance(Player.instance.holdPosition.position, tapeInsertPos.position);
				Player.instance.inTvZone = false;
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0) && !MenuController.instance.inMenu && !isEjecting && Player.instance.grabbedRigidbody == null && !Player.instance.tapeMoving)
			{
				if (Vector3.Dot(Player.instance.playerCameraTransform.forward, (transform.position - Player.instance.playerHeadTransform.position).normalized) > facingTolerance)
				{
					Player.instance.inTvZone = false;
					isEjecting = true;

					GameController.instance.TurnOffSphere(sphereNum);
				}
			}

		}
	}

	void ScreenSwitch()
	{
		tvOnRenderer.material.SetColor("_Color", ColorHelper.RandomBrightColor());
		tvOnRenderer.enabled = !tvOnRenderer.enabled;

		tvOffRenderer.enabled = !tvOffRenderer.enabled;
	}

	public void DoEject()
	{
		GameController.instance.PlayTapeSound();
		ScreenSwitch();
		StartCoroutine(ReturnTape());
	}

	IEnumerator ReturnTape()
	{
		count = 1f;
		while (count > 0)
		{
			myTape.MovePosition(Vector3.Lerp(tapeInsertPos.position, tapeInsertedPos.position, count));
			count -= Time.deltaTime * 4f;
			yield return null;
		}
		
		myTape.isKinematic = false;
		// Physics resumes and a small push sends the tape out of the slot.
		myTape.AddForce(-tapeInsertPos.forward * 1f);
		myTape.gameObject.layer = 10;
		myTape = null;

		yield return ejectPause;
		
	}

	public void EjectDone()
	{
		isEjecting = false;
		isUseable = true;
	}

	IEnumerator InsertAnim()
	{
		GameController.instance.PlayTapeSound();
		count = 0f;
		// Count rises 4 per second, so the slide takes about a quarter second; ReturnTape runs the
		// same lerp in reverse.
		while (count < 1f)
		{
			myTape.MovePosition(Vector3.Lerp(tapeInsertPos.position, tapeInsertedPos.position, count));
			count += Time.deltaTime * 4f;
			yield return null;
		}
		ScreenSwitch();
		GameController.instance.TurnOnSphere(sphereNum);
		isEjecting = false;
	}
}
