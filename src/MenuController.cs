/*
 * Runs the menu flow and the options screen. Screen changes are requested as Animator triggers,
 * and canvas groups are shown or hidden directly. The component is enabled only while playing, so
 * Update listens for Escape just then. Escape disables the component again, pauses the player and
 * opens the menu, and GameStarted reverses that. Volume, quality, FOV, mouse invert and
 * sensitivity are saved to PlayerPrefs when changed and pushed to Player, AudioListener and
 * QualitySettings. Resolution and fullscreen are only applied through ApplyScreenSettings and are
 * not saved.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MenuController : MonoBehaviour {
	public static MenuController instance;
	void Awake(){
		instance = this;
		menuAnimator = GetComponent<Animator>();

		menuAudio = GetComponent<AudioSource>();
	}

	void Start(){
		// Starting disabled keeps Escape from being handled before GameStarted enables the
		// component. The player camera stays off while the menu is up.
		enabled = false;
		Player.instance.playerCamera.enabled = false;
	}

	public bool inMenu = true;

	AudioSource menuAudio;
	public AudioClip click;
	public float clickVolume;
	bool gameStarted;
	bool inOptionsMenu;
	public bool inGameMenu;

	void Update(){
		if(Input.GetKeyDown(KeyCode.Escape)){
			inMenu = true;
			// Disabling here stops Update until GameStarted enables it again, so a second Escape
			// press does nothing while the menu is open.
			enabled = false;
			ShowCursor();
			Player.instance.Pause();
			menuAnimator.SetTrigger("ShowGameMenu");
		}
	}

	public static Animator menuAnimator;
	
	public CanvasGroup mainMenuCanvasGroup;
	public CanvasGroup optionsMenuCanvasGroup;
	public CanvasGroup blankerCanvasGroup;
	public Camera menuCamera;
	public Camera menuBackgroundCamera;

	public Text startText;
	public Text qualityText;
	public Text FOVText;
	public Text sensitivityText;
	public Text invertText;
	public Text fullscreenText;
	public Text volumeText;
	public Slider volumeSlider;

	public int defaultFOV;
	int currentFOV;
	public int minFOV;
	public int maxFOV;

	int currentSensitivity;
	public int defaultSensitivity;
	public float minSensitivity;
	public float maxSensitivity;

	Vector2 sensitivity;

	int mouseInverted;

	int currentQuality;
	public bool fullscreenSelected;
	Resolution[] resolutions;
	int currentResolution;

	float currentVolume;

	int count;

	public void ShowGameMenu(){
		MenuBackgroundController.instance.TurnOn();
		menuBackgroundCamera.enabled = true;
		Player.instance.playerCamera.enabled = false;
		mainMenuCanvasGroup.alpha = 1;
		mainMenuCanvasGroup.blocksRaycasts = true;
		mainMenuCanvasGroup.interactable = true;
	}

	/// <summary>
	/// The four labels line up with quality indices 0–3, the range ChangeQuality clamps to and
	/// ApplyQualitySettings handles.
	/// </summary>
	string[] qualitySettings = new string[]{"LOW","MEDIUM","HIGH","MAX"};

	/// <summary>
	/// Reads each saved setting, falling back to volume 0.75, quality 1 and the inspector defaults,
	/// then applies each one. Stored values are used without clamping.
	/// </summary>
	public void LoadSettings(){
		currentVolume = PlayerPrefs.GetFloat("VOLUME",0.75f);
		currentQuality = PlayerPrefs.GetInt("QUALITY",1);
		currentFOV = PlayerPrefs.GetInt("FOV", defaultFOV);
		mouseInverted = PlayerPrefs.GetInt("INVERT", 0);
		currentSensitivity = PlayerPrefs.GetInt("SENSITIVITY", defaultSensitivity);

		ApplyFOV();
		ApplyVolume();
		ApplyMouseInvert();
		ApplySensitivity();
		ApplyQualitySettings();
	}
	public void StartMenu(){
		ShowCursor();
		menuAnimator.SetTrigger("StartMenu");
	}

	public void StartGame(){
		inMenu = false;
		HideCursor();

		// Both textures are rendered with true before the StartGame trigger fires.
		TextureCam.instance.RenderBubbleTexture(true);
		TextureCam.instance.RenderTempleTexture(true);

		menuAnimator.SetTrigger("StartGame");
	}

	public void ToggleOptionsMenu(){
		menuAnimator.SetTrigger("ToggleOptionsMenu");
	}

	/// <summary>
	/// Each call flips between the main menu and the options menu. Leaving options saves the
	/// settings, and entering options refreshes every label.
	/// </summary>
	public void SwitchMenus(){
		inOptionsMenu = !inOptionsMenu;

		if(inOptionsMenu){
			mainMenuCanvasGroup.alpha = 0;
			mainMenuCanvasGroup.blocksRaycasts = false;
			mainMenuCanvasGroup.interactable = false;
			optionsMenuCanvasGroup.alpha = 1;
			optionsMenuCanvasGroup.blocksRaycasts = true;
			optionsMenuCanvasGroup.interactable = true;
			SetOptionTexts();
		}
		else{
			mainMenuCanvasGroup.alpha = 1;
			mainMenuCanvasGroup.blocksRaycasts = true;
			mainMenuCanvasGroup.interactable = true;
			optionsMenuCanvasGroup.alpha = 0;
			optionsMenuCanvasGroup.blocksRaycasts = false;
			optionsMenuCanvasGroup.interactable = false;
			
			SaveOptions();
		}
	}

	public void ChangeVolume(float value){
		currentVolume = value;
		// For example, 0.456 becomes 45.6, which rounds to 46 and is shown as "46%".
		volumeText.text = (Mathf.Round(currentVolume*100f)).ToString() + "%";
		PlayerPrefs.SetFloat("VOLUME",currentVolume);
		ApplyVolume();
	}

	/// <summary>
	/// Only moves the selected index, without applying it. resolutions is filled by SetOptionTexts,
	/// so this depends on the options menu having been opened.
	/// </summary>
	public void ChangeResolution(int value){
		currentResolution = Mathf.Clamp(currentResolution + value, 0, resolutions.Length-1);
	}

	public void ChangeQuality(int value){
		currentQuality = Mathf.Clamp(currentQuality + value, 0, 3);
		PlayerPrefs.SetInt("QUALITY",currentQuality);
		ApplyQualitySettings();
		SetQualityText();
	}

	public void ChangeSensitivity(int value){
		currentSensitivity = Mathf.Clamp(currentSensitivity + value, 1, 10);
		PlayerPrefs.SetInt("SENSITIVITY", currentSensitivity);
		sensitivityText.text = currentSensitivity.ToString();
		ApplySensitivity();
	}

	public void ChangeFOV(int value){
		currentFOV = Mathf.Clamp(currentFOV + value, minFOV, maxFOV);
		PlayerPrefs.SetInt("FOV", currentFOV);
		ApplyFOV();
		FOVText.text = currentFOV.ToString();
	}

	public void ToggleFullscreen(){
		fullscreenSelected = !fullscreenSelected;
		SetFullscreenText();
	}

	public void ToggleInvert(){
		// Subtracting from 1 flips the stored value between 0 and 1.
		mouseInverted = 1 - mouseInverted;
		PlayerPrefs.SetInt("INVERT", mouseInverted);
		ApplyMouseInvert();
	}


	void SetOptionTexts(){
		resolutions = Screen.resolutions;

		// The last listed resolution that matches the current screen size wins. If none matches,
		// currentResolution keeps its previous value, which starts at 0.
		for(count=0; count<resolutions.Length; count++){
			if(resolutions[count].width == Screen.width && resolutions[count].height == Screen.height){
				currentResolution = count;
			}
		}

		FOVText.text = currentFOV.ToString();
		sensitivityText.text = currentSensitivity.ToString();
		fullscreenSelected = Screen.fullScreen;
		SetFullscreenText();
		SetQualityText();
		volumeSlider.value = currentVolume;
		volumeText.text = (Mathf.Round(currentVolume*100f)).ToString() + "%";
	}

	void ApplyMouseInvert(){
		if(mouseInverted == 0){
			Player.instance.invertMouse = false;
			invertText.text = "NORMAL";
		}
		else{
			Player.instance.invertMouse = true;
			invertText.text = "INVERTED";
		}
	}

	void SetFullscreenText(){
		if(fullscreenSelected){
			fullscreenText.text = "FULLSCREEN";
		}
		else{
			fullscreenText.text = "WINDOWED";
		}
	}

	void SetQualityText(){
		qualityText.text = qualitySettings[currentQuality];
	}

	public void ApplyFOV(){
		Player.instance.SetFOV(currentFOV);
	}

	public void ApplySensitivity(){
		// Sensitivity 1–10 maps to t = 0.1–1.0. For example, with min 1 and max 5, a setting of 5
		// gives 3 on both axes.
		sensitivity.x = Mathf.Lerp(minSensitivity, maxSensitivity, currentSensitivity*0.1f);
		sensitivity.y = Mathf.Lerp(minSensitivity, maxSensitivity, currentSensitivity*0.1f);
		Player.instance.mouseSensitivity = sensitivity;
	}

	void ApplyVolume(){
		// Raising the slider value to the power 2.5 makes low settings quieter. For example, 0.75
		// gives about 0.49.
		AudioListener.volume = Mathf.Pow(currentVolume, 2.5f);
	}

	/// <summary>
	/// Quality indices 0–3 map to 0, 2, 4 and 8 MSAA samples; any other value leaves antialiasing
	/// unchanged.
	/// </summary>
	void ApplyQualitySettings(){
		if(currentQuality == 0){
			QualitySettings.antiAliasing = 0;
		}
		else if(currentQuality == 1){
			QualitySettings.antiAliasing = 2;
		}
		else if(currentQuality == 2){
			QualitySettings.antiAliasing = 4;
		}
		else if(currentQuality == 3){
			QualitySettings.antiAliasing = 8;
		}
	}

	public void ApplyScreenSettings(){
		// Options input is blocked until the coroutine has finished both screen changes.
		optionsMenuCanvasGroup.blocksRaycasts = false;
		optionsMenuCanvasGroup.interactable = false;
		StartCoroutine(DoApplyScreenSettings());
	}

	IEnumerator DoApplyScreenSettings(){

		// The resolution is first set windowed, and fullscreen is set a frame later as a separate
		// step.
		Screen.SetResolution(resolutions[currentResolution].width, resolutions[currentResolution].height, false);

		yield return null;

		Screen.fullScreen = fullscreenSelected;

		yield return null;

		optionsMenuCanvasGroup.blocksRaycasts = true;
		optionsMenuCanvasGroup.interactable = true;
	}

	/// <summary>
	/// Only volume is written here; the other settings are already saved when they change.
	/// </summary>
	void SaveOptions(){
		PlayerPrefs.SetFloat("VOLUME",currentVolume);

	}


	public void MenuQuit(){
		HideCursor();
		// Fades the music out over 0.5 seconds while the QuitGame animation plays; the actual exit
		// is ApplicationQuit.
		MusicController.instance.FadeSoundOut(0.5f);
		menuAnimator.SetTrigger("QuitGame");
	}

	public void ApplicationQuit(){
		Application.Quit();
	}

	public void ShowCursor(){
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
	}

	public void HideCursor(){
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
	}

	public void PlayClick(){
		menuAudio.PlayOneShot(click, clickVolume);
	}

	public void GameStarted(){
		// Only the first call relabels and resizes the start button; later calls skip straight to
		// hiding the menus.
		if(!gameStarted){
			startText.text = "1. CONTINUE";
			startText.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(220f, 40.57325f);
			gameStarted = true;
		}
		Player.instance.playerCamera.enabled = true;
		MenuBackgroundController.instance.TurnOff();
		mainMenuCanvasGroup.alpha = 0;
		mainMenuCanvasGroup.blocksRaycasts = false;
		mainMenuCanvasGroup.interactable = false;
		optionsMenuCanvasGroup.alpha = 0;
		optionsMenuCanvasGroup.blocksRaycasts = false;
		optionsMenuCanvasGroup.interactable = false;

		// Re-enabling lets Update catch Escape during play.
		enabled = true;

		Player.instance.UnPause();
	}
}
