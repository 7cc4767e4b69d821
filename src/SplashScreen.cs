/*
 * Hides and locks the cursor, applies the saved volume, reapplies the screen mode over the next
 * frames, and pushes the fade value into a material every frame.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour
{

	public float fade;
	public Material fadeMaterial;

	bool currentFullscreen;

	void Awake()
	{
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;

	}

	// Use this for initialization
	void Start()
	{
		currentFullscreen = Screen.fullScreen;
		
		// The saved volume is raised to the power 2.5; the default 0.75 gives about 0.49.
		AudioListener.volume = Mathf.Pow(PlayerPrefs.GetFloat("VOLUME", .75f), 2.5f);

		StartCoroutine(FixScreen());
	}

	IEnumerator FixScreen()
	{
		yield return null;
		Screen.fullScreen = false;
		Screen.SetResolution(Screen.width, Screen.height, currentFullscreen);
		yield return null;
		Screen.fullScreen = false;
		Screen.SetResolution(Screen.width, Screen.height, currentFullscreen);
		yield return null;
	}

	void LoadNextScene()
	{
		Application.LoadLevel(1);
	}

	// Update is called once per frame
	void Update()
	{
		fadeMaterial.SetFloat("_Fade", fade);
	}
}
