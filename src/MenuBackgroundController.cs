/*
 * Fills the main menu background with falling tape objects and hides or shows them together. Awake
 * turns the configured offsets into world positions. These are kept in statics so each MenuTape
 * can read where to respawn. SetupBackground spawns numberOfTapes instances spread between those
 * two points and starts each one falling. TurnOff and TurnOn toggle every spawned tape.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuBackgroundController : MonoBehaviour {
	#region Singleton
	public static MenuBackgroundController instance;
	void Awake(){
		instance = this;
		enabled = false;

		// Computed once in Awake, so moving this object later does not move the spawn or remove
		// points.
		worldGeneratePosition = transform.position + generatePosition;
		worldRemovePosition = transform.position + removePos;
	}
	#endregion
	public GameObject tapePrefab;
	public int numberOfTapes;

	public Vector3 generatePosition;
	public static Vector3 worldGeneratePosition;
	public Vector3 removePos;
	public static Vector3 worldRemovePosition;
	public float regenDistance;
	public float minSpeed;
	public float maxSpeed;
	

	Vector3 currentPosition;
	GameObject currentPrefab;
	Rigidbody currentRigidbody;

	List<GameObject> menuTapes = new List<GameObject>();

	public void SetupBackground(){
		for(int i=0; i<numberOfTapes; i++){
			// This places the tape at a random fraction of the way from the generate point to the
			// remove point, then jitters it within 2 × regenDistance. For example, with the points
			// at y = 10 and y = -10, a Random.value of 0.25 gives y = 5 before the jitter.
			currentPosition = Vector3.Lerp(worldGeneratePosition, worldRemovePosition, Random.value) + Random.insideUnitSphere*regenDistance*2;

			currentPrefab = Instantiate(tapePrefab, currentPosition, Random.rotation) as GameObject;
			menuTapes.Add(currentPrefab);
			// The prefab must carry a MenuTape component; this call gives the tape its speed, spin
			// and label.
			currentPrefab.GetComponent<MenuTape>().StartTapeFall();
		}
	}

	public void TurnOff(){
		foreach(GameObject menuTape in menuTapes){
			menuTape.SetActive(false);
		}
	}

	public void TurnOn(){
		foreach(GameObject menuTape in menuTapes){
			menuTape.SetActive(true);
		}
	}
}
