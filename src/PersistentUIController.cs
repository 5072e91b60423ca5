/*
 * Drives a persistent overlay made of a loading indicator that fades in and out, an error panel,
 * and a pause menu with volume and quality controls that closes itself on a timer. Awake resolves
 * each UI element by name through ReferenceManager. Start then records the loader's resting colors
 * and hides everything once. The indicator fades and the pause-menu timer both run as coroutines
 * on this component, so StopAllCoroutines in StartIndicator and StopIndicator also cancels a
 * pending auto-close. Pause state is reported to pauseDelegate, which LevelLoaded clears on each
 * scene change, and the quality toggle drives QualityController through disableUpdateLoop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using TMPro;

public class PersistentUIController : Singleton<PersistentUIController> {

	GameObject loadingIndicator;
	RawImage loadingIndicatorBackImage;
	RawImage loadingIndicatorDarkPanel;
	Image loadingIndicatorLogoImage;
	TextMeshProUGUI loadingIndicatorLabel;
	TextMeshProUGUI loadingIndicatorTipsLabel;
	ParticleSystem loadingIndicatorParticles;

	GameObject errorDisplay;
	Button persistentErrorExitButton;
	TextMeshProUGUI errorText;

	/// <summary>
	/// These are the resting colors the fade-in returns to. They are captured in Start before the
	/// loader is cleared, except the background, which is fixed to opaque white.
	/// </summary>
	Color originalLoaderBackgroundColor;
	Color originalLoaderDarkPanelColor;
	Color originalLoaderLabelColor;

	/// <summary>
	/// Makes Start's setup run only once.
	/// </summary>
	bool hasStarted;
	/// <summary>
	/// True while StopIndicator's fade-out runs. It lets StartIndicator interrupt that fade and
	/// fade back in even though the indicator object is still active.
	/// </summary>
	bool indicatorFadingOut;

	//used for callbacks from the master scene and callers
	public PersistentPauseDelegate pauseDelegate = null;
	GameObject persistentVolumePanel;
	Button persistentPauseButton;

	/// <summary>
	/// Handle of the pending DisablePauseMenu timer. It is replaced whenever the timer restarts and
	/// is not cleared when the timer finishes, so the restart methods keep acting after the first
	/// pause.
	/// </summary>
	Coroutine disableVolumePanelCoroutine;

	Button persistentQualityButton;

	GameObject persistentQualitySection;
	GameObject persistentPauseInstructions;
	/// <summary>
	/// Set by LevelLoaded. The value "StudentLogin" decides whether the quality section stays
	/// visible after the pause menu closes.
	/// </summary>
	string sceneName;

	public override void Awake()
	{
		base.Awake();

		loadingIndicator = ReferenceManager.Instance.Find("PersistentLoadingIndicator");
		loadingIndicatorBackImage = loadingIndicator.GetComponent<RawImage>();
		loadingIndicatorDarkPanel = ReferenceManager.Instance.Find("LoadingIndicatorDarkPanel").GetComponent<RawImage>();
		loadingIndicatorLogoImage = ReferenceManager.Instance.Find("LoadingIndicatorLogoImage").GetComponent<Image>();
		loadingIndicatorLabel = ReferenceManager.Instance.Find("LoadingIndicatorLabel").GetComponent<TextMeshProUGUI>();
		loadingIndicatorTipsLabel = ReferenceManager.Instance.Find("LoadingIndicatorTipsLabel").GetComponent<TextMeshProUGUI>();
		loadingIndicatorParticles = ReferenceManager.Instance.Find("LoadingIndicatorParticles").GetComponent<ParticleSystem>();
		errorDisplay = ReferenceManager.Instance.Find("PersistentErrorDisplay");
		errorText = ReferenceManager.Instance.Find("PersistentErrorLabel").GetComponent<TextMeshProUGUI>();
		persistentErrorExitButton = ReferenceManager.Instance.Find("PersistentErrorExitButton").GetComponent<Button>();
		persistentPauseButton = ReferenceManager.Instance.Find("PersistentPauseButton").GetComponent<Button>();
		persistentVolumePanel = ReferenceManager.Instance.Find("PersistentVolumePanel");
		persistentQualityButton = ReferenceManager.Instance.Find("PersistentQualityButton").GetComponent<Button>();
		persistentQualitySection = ReferenceManager.Instance.Find("PersistentQualitySection");
		persistentPauseInstructions = ReferenceManager.Instance.Find("PersistentPauseInstructions");
	}
		
	public override void OnApplicationQuit() {
		base.OnApplicationQuit();
	}

	void Start()
	{
		if (!hasStarted) {
			hasStarted = true;
			originalLoaderBackgroundColor = new Color(1, 1, 1, 1);
			originalLoaderDarkPanelColor = loadingIndicatorDarkPanel.color;
			originalLoaderLabelColor = loadingIndicatorLabel.color;

			// The back, logo and label start transparent so the first StartIndicator fades them in
			// from nothing; the dark panel and tips label keep their colors.
			loadingIndicatorBackImage.color = Color.clear;
			loadingIndicatorLogoImage.color = Color.clear;
			loadingIndicatorLabel.color = Color.clear;
			loadingIndicator.SetActive(false);
			errorDisplay.SetActive(false);

			// Clearing first drops any listeners already on the button, so the exit and quality
			// buttons run only the handlers added here.
			persistentErrorExitButton.onClick.RemoveAllListeners();
			persistentErrorExitButton.onClick.AddListener(() => {
				HideError();
			});
			persistentPauseButton.onClick.AddListener(PauseToggled);

			persistentQualityButton.onClick.RemoveAllListeners();
			persistentQualityButton.onClick.AddListener(() => {
				QualityToggled();
			});

			persistentQualityButton.gameObject.SetActive(false);

			persistentVolumePanel.SetActive(false);

			persistentQualitySection.SetActive(false);
		}
	}

	/// <summary>
	/// Unity calls this after each scene load. It returns the pause menu to its closed state with
	/// only the pause button showing and tells a still-set delegate that the menu closed.
	/// </summary>
	void OnLevelWasLoaded()
	{
		persistentQualitySection.SetActive(false);
		persistentQualityButton.gameObject.SetActive(false);
		persistentVolumePanel.SetActive(false);
		persistentPauseButton.gameObject.SetActive(true);

		if (pauseDelegate != null) {
			pauseDelegate.PauseMenuToggled (false);
		}
	}

	/// <summary>
	/// Time scale is restored because the fades and the frame-rate sampling both need time to run.
	/// The fade is started only when the indicator is hidden or fading out, so repeated calls do not restart it.
	/// </summary>
	public void StartIndicator()
	{
		Time.timeScale = 1;
		if (persistentQualitySection.activeInHierarchy) persistentQualitySection.SetActive (false);
		
		if (!loadingIndicator.activeInHierarchy || indicatorFadingOut) {
			indicatorFadingOut = false;
			loadingIndicator.SetActive(true);
			// Stopping all coroutines ends a running fade-out before its last step deactivates the
			// indicator, and also ends any pending pause-menu timer.
			StopAllCoroutines();
			ShowRandomTip();
			// The fade starts from the current colors, so an interrupted fade-out is reversed from
			// where it stopped.
			StartCoroutine(LerpColor(.5f, false));
			loadingIndicatorParticles.Play();
		}
	}

	public void StopIndicator()
	{
		Time.timeScale = 1;
		if (persistentQualitySection.activeInHierarchy) persistentQualitySection.SetActive (false);
		
		// Any running fade-in is stopped so that two fades never write the colors at once.
		StopAllCoroutines();
		indicatorFadingOut = true;
		StartCoroutine(LerpColor(1, true));
		loadingIndicatorParticles.Stop();
	}

	public void SetLoadingText(string text){
		loadingIndicatorLabel.text = text;
	}
	public string GetLoadingText(){
		return loadingIndicatorLabel.text;
	}

	public void ShowRandomTip()
	{
		// Random.value can return exactly 1, which makes the index 7. The default branch therefore
		// serves LoadingTips7 only in that case.
		switch ((int)(Random.value * 7)) {
		case 0:
			loadingIndicatorTipsLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("LoadingTips0");
			break;
		case 1:
			loadingIndicatorTipsLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("LoadingTips1");
			break;
		case 2:
			loadingIndicatorTipsLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("LoadingTips2");
			break;
		case 3:
			loadingIndicatorTipsLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("LoadingTips3");
			break;
		case 4:
			loadingIndicatorTipsLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("LoadingTips4");
			break;
		case 5:
			loadingIndicatorTipsLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("LoadingTips5");
			break;
		case 6:
			loadingIndicatorTipsLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("LoadingTips6");
			break;
		default:
			loadingIndicatorTipsLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("LoadingTips7");
			break;
		}
	}

	public void ShowError(string error)
	{
		errorDisplay.SetActive(true);
		errorText.text = error;
	}

	public void HideError()
	{
		errorDisplay.SetActive(false);
	}

	/// <summary>
	/// Opens the pause menu and starts a 3-second timer that closes it again.
	/// WaitForSecondsRealtime keeps counting even while Time.timeScale is 0.
	/// </summary>
	void PauseToggled()
	{
		//if the pause instructions are up, turn them off.
		if (persistentPauseInstructions.activeInHierarchy) persistentPauseInstructions.SetActive (false);

		// Stopping the old timer keeps only one close pending, so an earlier timer cannot close a
		// menu that was just reopened.
		if (disableVolumePanelCoroutine != null) StopCoroutine(disableVolumePanelCoroutine);
		// Outside StudentLogin, hideQuality is true and the close hides the quality section; in
		// StudentLogin the section is shown once the menu closes.
		disableVolumePanelCoroutine = StartCoroutine (DisablePauseMenu (3, sceneName != "StudentLogin"));

		persistentVolumePanel.SetActive(true);
		persistentQualityButton.gameObject.SetActive(true);
		persistentPauseButton.gameObject.SetActive(false);

		if (pauseDelegate != null) {
			pauseDelegate.PauseMenuToggled (true);
		}
	}

	/// <summary>
	/// This is the closing step shared by the timer, item touches and LevelLoaded. After timeToWait
	/// real seconds it hides the quality button and volume panel, restores the pause button and
	/// reports the menu as closed. The quality section ends up visible only when hideQuality is
	/// false.
	/// </summary>
	IEnumerator DisablePauseMenu(float timeToWait, bool hideQuality){

		yield return new WaitForSecondsRealtime (timeToWait);

		persistentQualitySection.SetActive (!hideQuality);
		persistentQualityButton.gameObject.SetActive(false);
		persistentVolumePanel.SetActive(false);
		persistentPauseButton.gameObject.SetActive(true);

		if (pauseDelegate != null) {
			pauseDelegate.PauseMenuToggled (false);
		}
	}

	/// <summary>
	/// Restarts the full 3-second countdown, so each touch on a menu item keeps the menu open
	/// another 3 seconds. It does nothing until a timer has been started at least once.
	/// </summary>
	public void PauseMenuItemTouched()
	{
		if (disableVolumePanelCoroutine != null){
			StopCoroutine(disableVolumePanelCoroutine);
			disableVolumePanelCoroutine = StartCoroutine (DisablePauseMenu (3, sceneName != "StudentLogin"));
		}
	}

	/// <summary>
	/// Stops the countdown without starting another. The menu then stays open until
	/// PauseMenuItemTouched, ClosePauseMenu or LevelLoaded queues a new close.
	/// </summary>
	public void KeepPauseMenuOpen()
	{
		if (disableVolumePanelCoroutine != null){
			StopCoroutine(disableVolumePanelCoroutine);
		}
	}

	/// <summary>
	/// With immidiatly true the replacement timer waits 0 seconds, otherwise 3. It also needs an
	/// existing handle.
	/// </summary>
	public void ClosePauseMenu(bool immidiatly = false)
	{
		if (disableVolumePanelCoroutine != null){
			StopCoroutine(disableVolumePanelCoroutine);
			disableVolumePanelCoroutine = StartCoroutine (DisablePauseMenu ((!immidiatly ? 3 : 0), sceneName != "StudentLogin"));
		}
	}

	/// <summary>
	/// Calls PauseMenuItemTouched first to extend the menu's lifetime. Opening the section sets
	/// disableUpdateLoop to true, which is what makes QualityController.Update sample frame rate
	/// for its labels; closing the section sets it back to false.
	/// </summary>
	void QualityToggled()
	{
		PauseMenuItemTouched ();
		bool quality = persistentQualitySection.activeInHierarchy;

		if (quality) {
			QualityController.Instance.disableUpdateLoop = false;
			persistentQualitySection.SetActive(false);
		} else {
			persistentQualitySection.SetActive(true);
			QualityController.Instance.disableUpdateLoop = true;
		}
	}

	/// <summary>
	/// Clearing pauseDelegate drops the previous scene's listener, so the new scene must assign it
	/// again to hear pause changes.
	/// </summary>
	public void LevelLoaded(string newSceneName){
		pauseDelegate = null;
		sceneName = newSceneName;

		//turn on pausing
		if (sceneName == "StudentLogin") disableVolumePanelCoroutine = StartCoroutine (DisablePauseMenu (0, false));
		else disableVolumePanelCoroutine = StartCoroutine (DisablePauseMenu (0, true));

		// Outside StudentLogin the instructions and quality section are hidden at once.
		// ClosePauseMenu(true) then swaps the timer just started for another zero-delay close with
		// the same hideQuality. In StudentLogin the instructions are left as they are.
		if (this.sceneName != "StudentLogin") {
			//if the pause instructions are up, turn them off.
			if (persistentPauseInstructions.activeInHierarchy) persistentPauseInstructions.SetActive (false);
			//if quality setting is up, turn it off
			if (persistentQualitySection.activeInHierarchy) persistentQualitySection.SetActive (false);

			ClosePauseMenu (true);
		}
	}


	/// <summary>
	/// Fades the loader in (toClear false) or out (toClear true) over `time` seconds, in two
	/// halves. Colors are captured at the start, so a fade that interrupts another continues from
	/// the current colors. Each pass subtracts Time.deltaTime.
	/// </summary>
	IEnumerator LerpColor(float time, bool toClear)
	{
		float originalTime = time;
		float halfTime = originalTime / 2;
		Color loadingIndicatorBackImageColor = loadingIndicatorBackImage.color;
		Color loadingIndicatorDarkPanelColor = loadingIndicatorDarkPanel.color;
		Color loadingIndicatorLogoImageColor = loadingIndicatorLogoImage.color;

		while (time > 0) {
			time -= Time.deltaTime;

			// In the first half, t = (time/2)/halfTime falls from 1 to 0.5. For example, in a
			// 1-second fade-out at time 0.7, t = 0.35/0.5 = 0.7, so the logo and labels sit at 70%
			// of their captured colors. In a fade-in, the backdrop moves only halfway toward its
			// resting colors during this half.
			if (time >= halfTime) {
				if (toClear) {
					loadingIndicatorLogoImage.color = Color.Lerp(Color.clear, loadingIndicatorLogoImageColor, (time / 2) / halfTime);
					loadingIndicatorLabel.color = Color.Lerp(Color.clear, originalLoaderLabelColor, (time / 2) / halfTime);
					loadingIndicatorTipsLabel.color = Color.Lerp(Color.clear, Color.white, (time / 2) / halfTime);
				} else {
					loadingIndicatorBackImage.color = Color.Lerp(originalLoaderBackgroundColor, loadingIndicatorBackImageColor, (time / 2) / halfTime);
					loadingIndicatorDarkPanel.color = Color.Lerp(originalLoaderDarkPanelColor, loadingIndicatorDarkPanelColor, (time / 2) / halfTime);
				}
			} else {
				// In the second half of a fade-out, the texts go clear at once and the backdrop
				// uses (time*4)/originalTime. Color.Lerp clamps that value to 1, so over 1 second
				// the backdrop holds until time drops below 0.25, is at half at 0.125, and is
				// clear at 0.
				if (toClear) {
					loadingIndicatorLogoImage.color = Color.clear;
					loadingIndicatorLabel.color = Color.clear;
					loadingIndicatorTipsLabel.color = Color.clear;

					loadingIndicatorBackImage.color = Color.Lerp(Color.clear, loadingIndicatorBackImageColor, (time * 4) / originalTime);
					loadingIndicatorDarkPanel.color = Color.Lerp(Color.clear, loadingIndicatorDarkPanelColor, (time * 4) / originalTime);
				} else {
					loadingIndicatorBackImage.color = originalLoaderBackgroundColor;
					loadingIndicatorDarkPanel.color = originalLoaderDarkPanelColor;
					loadingIndicatorLogoImage.color = Color.Lerp(Color.white, loadingIndicatorLogoImageColor, (time * 2) / originalTime);
					loadingIndicatorLabel.color = originalLoaderLabelColor;
					loadingIndicatorTipsLabel.color = Color.white;
				}
			}

			yield return new WaitForSeconds(.001f);
		}

		
		// Only a completed fade-out deactivates the indicator. A fade-out stopped by
		// StartIndicator never reaches this line.
		if (toClear) loadingIndicator.SetActive(false);
	}

}
