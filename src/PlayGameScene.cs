/*
 * Runs the in-game scene. On start it loads a pending save file, keeps the screen awake, enables
 * touch controls and hooks up the web view loading icon. Each frame it checks a new-version flag
 * and routes the Escape key, and it counts down a short delay before restoring touch controls
 * after a resume. Pausing opens a dialog whose callbacks lead to resume, save, options, sharing
 * and exit. Saving goes through a save dialog whose completion callback either returns to the main
 * menu or shows the result, possibly followed by a rate-us prompt.
 */
using System.Collections;
using System.Xml.Schema;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Facebook;
using InControl;

public class PlayGameScene : BaseGameScene
{
	[Zenject.Inject]
	public AnalyticsManager analyticsManager;

	[Zenject.Inject]
	protected AdsManager _adManager;

	[Zenject.Inject]
	protected WebviewManager _webviewManager;


	[Zenject.Inject]
	protected GameInputController _inputController;

	[Zenject.Inject]
	protected FacebookManager _facebookManager;

	[Zenject.Inject]
	protected SaveManager saveManager;


	public Image				btnPauseImage;
	public PhoenixManager 		phoenixManager;
	public SceneOpener 			sceneOpener;
	public BaseGameDialog 		prefabEmail;
	public BaseGameDialog 		prefabDialogSaveLoad;
	public BaseGameDialog 		prefabDialog2Buttons;
	public BaseGameDialog		prefabDialogPause;
	public BaseGameDialog 		prefabDialogSettings;
	public GameObject			IgnoreDetectControllerZone;
	public GameObject			fpsDebugArea;
	public Camera				uiCamera;

	/// <summary>
	/// Built on the first Options call and reused for every later settings dialog.
	/// </summary>
	List<EnumCollection.SettingsType>   enabledSettingTypeList;
	public GameObject			webviewFeedback;
	public GameObject 			shareButton;
	public GameObject			webViewIconLoading;
	public RectTransform		webViewRectTrans;

	/// <summary>
	/// Touch control state captured when pausing, which Update restores once the resume countdown
	/// ends.
	/// </summary>
	private bool touchManagerEnabled = false;
	/// <summary>
	/// Countdown in seconds. Pausing sets -1, meaning no restore is pending, and Resume sets 0.1.
	/// Only positive values are counted down in Update.
	/// </summary>
	private float timeResumeTouchManager = 0f;

	/// <summary>
	/// Turns the input controller back on whenever this component is enabled. Pausing and resuming
	/// only toggle its isEnableUpdate flag.
	/// </summary>
	void OnEnable() {
		this._inputController.enabled = true;
	}

	public void Start() {
		// Created only when missing, so an existing component is kept.
		if (GameSceneComponent == null) {
			GameSceneComponent = new GameSceneComponent(this);
		}

		// A non-empty CurFilePath marks a save chosen for loading into this scene. It is cleared
		// after loading so a later Start does not load it a second time.
		if(!string.IsNullOrEmpty(GameSave.Instance.CurFilePath))
		{
			this.phoenixManager.LoadGame(GameSave.Instance.CurFilePath);
			//Update context
			PhoenixManager.soundHandler.UpdateContext(true);				
			GameSave.Instance.CurFilePath = null;
		}
			
		// Keeps the screen on during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		TouchManager.ControlsEnabled = true;
		TouchManager.Instance.enableControlsOnTouch = true;

		//Ad
		_adManager.LoadNativeAd(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX);

		// The web view and loading icon are looked up by name under the feedback object only when
		// they were not assigned.
		if (this.webViewRectTrans == null)
			this.webViewRectTrans = MyClasses.MyUtilities.FindChildObject(webviewFeedback, "NewsWebview").GetComponent<RectTransform>();

		if (this.webViewIconLoading == null)
			this.webViewIconLoading = MyClasses.MyUtilities.FindChildObject(webviewFeedback, "IconLoading");

		if (_webviewManager != null)
		{
			// Lets the web view manager show or hide the loading icon through OnEnableIconLoading.
			_webviewManager.onEnableIconLoading = new WebviewManager.OnSetIconLoading(OnEnableIconLoading);
		}

		// The FPS display starts hidden, and this off state is also written to PlayerPrefs.
		this.SetFPSIndicatorStatus (false);
	}

	void Update() {
		if (PlayerPrefs.GetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, 0) == 1 && isCallingShowDialogUpdate == false) {
			StartCoroutine(ShowDialogUpdateNewVersion());
		}

		// Escape is handled in priority order. An open feedback web view is hidden first. If a
		// forced-update dialog exists, the app quits. When IsForeground is true, the pause menu
		// opens. Otherwise the top dialog is closed.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (webviewFeedback != null && webviewFeedback.activeInHierarchy)
			{
				_webviewManager.Hide();
			}
			else if (dialogForceUpdateNewVersion != null) {
				Application.Quit();
			}
			else if (IsForeground) {
				OnSettingButtonClick();
			} else {
				ClosePopDialog(string.Empty);
			}
		}

		// Example: Resume sets 0.1, so after roughly 0.1 s of frames the value reaches zero or
		// below, and the touch state captured at pause is restored once. The -1 set on pause never
		// enters this branch.
		if (timeResumeTouchManager > 0f) {
			timeResumeTouchManager -= Time.deltaTime;
			if (timeResumeTouchManager <= 0f) {
				TouchManager.ControlsEnabled = touchManagerEnabled;
				TouchManager.Instance.enableControlsOnTouch = true;
			}
		}
	}

	/// <summary>
	/// Opens the pause menu on an application pause event. If the game is already paused,
	/// OnSettingButtonClick does nothing because the button image is disabled.
	/// </summary>
	void OnApplicationPause() {
		OnSettingButtonClick();
	}

	/// <summary>
	/// Keeps the debug area and the key_show_fps preference (1 or 0) in step.
	/// </summary>
	public void SetFPSIndicatorStatus	(bool enabled) {
		fpsDebugArea.SetActive(enabled);
		PlayerPrefs.SetInt("key_show_fps", enabled? 1 : 0);
	}

	/// <summary>
	/// Pauses first, then asks through a two-button dialog. The positive choice goes to the exit
	/// flow, and the negative one resumes the game through CloseDialog.
	/// </summary>
	public void OnBtnBackClicK()
	{
		phoenixManager.PauseGame();
		Dialog2Buttons dialog = (Dialog2Buttons)this.GameManager.DIALOG_OPENER.OpenDialog(prefabDialog2Buttons);
		dialog.positiveAction += ExitToMainMenu;
		dialog.negativeAction += CloseDialog;
	}

	/// <summary>
	/// Raises the setting button click event.
	/// </summary>
	public void OnSettingButtonClick() {
		// btnPauseImage.enabled serves as the not-paused flag. It is cleared below, so repeated
		// calls while the pause dialog is open do nothing.
		if (this.btnPauseImage.enabled) {
			// Saves the current touch state for the delayed restore and cancels any restore still
			// counting down.
			this.touchManagerEnabled = TouchManager.ControlsEnabled;
			this.timeResumeTouchManager = -1f;
			this.btnPauseImage.gameObject.SetActive(false);
			DialogPause dialogPause = (DialogPause)gameManager.DIALOG_OPENER.OpenDialog(prefabDialogPause);
			if (dialogPause != null) {
				dialogPause.CanBeClosedIndirectly = false;
				// Both the dialog's close callback and its resume button lead to Resume.
				dialogPause.onClosePopDialogAction += Resume;
				dialogPause.onResumeButtonClicked += Resume;
				dialogPause.onMainButtonClicked += ExitToMainMenu;
				dialogPause.onShareButtonClicked += ShareFB;
				dialogPause.onSaveButtonClicked += Save;
				dialogPause.onOptionsButtonClicked += Options;

				phoenixManager.PauseGame();
				this.btnPauseImage.enabled = false;

				// Game input updates stay off until Resume turns them back on.
				this._inputController.isEnableUpdate = false;
			}
		}
	}

	public void Save(GameObject sender = null) {
		SaveAndCloseWhenCompleted();
	}

	public void Options(GameObject sender = null) {
		DialogSettings dialog = (DialogSettings)gameManager.DIALOG_OPENER.OpenDialog(prefabDialogSettings);

		if (dialog != null) {
			string dialogTitle = MyClasses.MyLocalizationManager.LoadKey("_OPTIONS_TITLE");


			if (enabledSettingTypeList == null) {
				enabledSettingTypeList = new List<EnumCollection.SettingsType>();
				enabledSettingTypeList.Add (EnumCollection.SettingsType.GameCenter);
				enabledSettingTypeList.Add (EnumCollection.SettingsType.GooglePlus);
				enabledSettingTypeList.Add (EnumCollection.SettingsType.Music);
				enabledSettingTypeList.Add (EnumCollection.SettingsType.RestorePurchases);
				enabledSettingTypeList.Add (EnumCollection.SettingsType.ControlSettings);
			}
			
			dialog.Preconfigure (this, null, dialogTitle, enabledSettingTypeList);
			
			dialog.onBtnFBInvitedClicked = Invite_Social;
		}
	}

	/// <summary>
	/// Raises the bttn resume click event.
	/// </summary>
	public void Resume(GameObject sender = null) {
		// Undoes OnSettingButtonClick: resumes the game, shows and re-enables the pause button,
		// and schedules the touch restore 0.1 s later through Update rather than immediately.
		phoenixManager.ResumeGame();

		this.btnPauseImage.enabled = true;
		this.btnPauseImage.gameObject.SetActive (true);

		this.timeResumeTouchManager = 0.1f;

		this._inputController.isEnableUpdate = true;
	}

	/// <summary>
	/// Asks whether to save before exiting to the main menu.
	/// </summary>
	public void ExitToMainMenu(string data)
	{
		string		TITLE = MyClasses.MyLocalizationManager.LoadKey ("_DIALOG_TITLE_EXIT_TO_MAIN_MENU");
		string		MESSAGE = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_EXIT_TO_MAIN_MENU");
		string		BTN1_LABEL	   	= MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_SAVE_GAME");
		string		BTN2_LABEL	    = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_QUIT");

		// The first button saves, then opens the main menu once saving completes. The second opens
		// the main menu without saving.
		gameManager.CreateYesNoDialog(string.Empty, TITLE, MESSAGE, BTN1_LABEL, BTN2_LABEL, _OnClickSave, _OnClickCancel, true, true);
	}

	private void _OnClickCancel(string msg) {
		sceneOpener.OpenScene("MainMenu");
	}

	private void _OnClickSave(string msg) {
		saveAndGoMainMenuWhenCompleted();
	}

	/// <summary>
	/// Raises the F b share click event.
	/// </summary>
	public void ShareFB(GameObject sender = null) {
		// If injection left the manager null, it is taken from the object named GameCore(Clone).
		if (_facebookManager == null) {
			GameObject go = GameObject.Find("GameCore(Clone)");
			_facebookManager = go.GetComponent<FacebookManager>();
		}

		// Hands the phoenix manager's video handler to the share call before sharing.
		_facebookManager.VideoHandler = phoenixManager.videoHandler;
		_facebookManager.OnShare();
	}

	public void Invite_Social(GameObject sender = null) {
		if (_facebookManager == null) {
			GameObject go = GameObject.Find("GameCore(Clone)");
			_facebookManager = go.GetComponent<FacebookManager>();
		}

		_facebookManager.OnInvite();
	}

	/// <summary>
	/// Saves the and close when completed.
	/// </summary>
	public void SaveAndCloseWhenCompleted() {
		// After the save, onSaveCompleted shows the result. A cancelled loading ad leads to the
		// rate-us check instead.
		DialogSaveLoad saveDialog = (DialogSaveLoad) gameManager.DIALOG_OPENER.OpenDialog(prefabDialogSaveLoad, "save");
		saveDialog.onLoadingAdCanceled = OnLoadingAdCanceled;
		saveDialog.onSaveCompleted = onSaveCompleted;
	}

	/// <summary>
	/// Runs the action once after the delay as a coroutine on this component, so it is tied to this
	/// object's lifetime.
	/// </summary>
	public void CallActionDelay(Action action, float delayInSeconds) {
		StartCoroutine(coroutineCallAction(action, delayInSeconds));
	}

	private IEnumerator coroutineCallAction(Action action, float delayInSeconds) {
		yield return new WaitForSeconds(delayInSeconds);
		action.Invoke();
	}

	private void saveAndGoMainMenuWhenCompleted() {
		// Opens the same save dialog as SaveAndCloseWhenCompleted, but on completion it goes
		// straight to the main menu whatever the result.
		DialogSaveLoad saveDialog = (DialogSaveLoad) gameManager.DIALOG_OPENER.OpenDialog(prefabDialogSaveLoad, "save");
		saveDialog.onLoadingAdCanceled = OnLoadingAdCanceled;
		saveDialog.onSaveCompleted = OnSaveCompletedAndGoMainMenu;
	}

	/// <summary>
	/// Closes the dialog.
	/// </summary>
	/// <param name="data">Data.</param>
	public void CloseDialog(string data) {
		// Only resumes the game. The pause button and input flags are left untouched, which
		// matches the back-button flow that never changed them.
		phoenixManager.ResumeGame();
	}

	public void OnBtnEmailClicked()
	{
		gameManager.DIALOG_OPENER.OpenDialog(prefabEmail);
	}
	
	public AdsManager GetAdsManager() {
		return _adManager;
	}

	/// <summary>
	/// Gets the genesis high score.
	/// </summary>
	/// <returns>The genesis high score.</returns>
	public int GetGenesisHighScore() {
		return phoenixManager.GetLocalGenesisHighScore();
	}

	/// <summary>
	/// Opens the feedback dialog.
	/// </summary>
	private void OpenFeedbackDialog(string data = null) {
		// With no connection, a no-internet dialog is shown with this method passed as its
		// callback.
		if (!NetworkManager.Instance.IsConnect) {
			gameManager.CreateNoInternetDialog(string.Empty, OpenFeedbackDialog);
		} else {
			// Moved to the last sibling so it draws above the other UI before the web view opens
			// the contact link.
			webviewFeedback.transform.SetAsLastSibling();
			webviewFeedback.SetActive(true);
			_webviewManager.Show(_webviewManager.LinkContact, webViewRectTrans, true, false, false, OnCloseFeedbackDialog, uiCamera);



			// Hides the native banner only if a main menu scene object exists in the scene.
			MainMenuScene mms = GameObject.FindObjectOfType<MainMenuScene>();
			if (mms != null) {
				mms.HideNativeBanner();
			}

			// The loading icon stays visible until the web view manager or OnCloseFeedbackDialog
			// hides it.
			OnEnableIconLoading(true);
		}

		//PlayOpenPopupSFX
		if (gameManager.SOUND_ENABLE) {
			// The open sound plays in both branches, including when only the no-internet dialog
			// appears.
			AudioController.PlaySfx(SFX_ID.OPEN);
		}
	}

	/// <summary>
	/// Hides the feedback object and the loading icon, then plays the close sound if sound is
	/// enabled.
	/// </summary>
	private void OnCloseFeedbackDialog() {
		if (webviewFeedback != null) {
			webviewFeedback.SetActive(false);
		}

		OnEnableIconLoading(false);

		//PlayClosePopupSFX
		if (gameManager.SOUND_ENABLE) {
			AudioController.PlaySfx(SFX_ID.CLOSE);
		}
	}

	/// <summary>
	/// Raises the save completed.
	/// </summary>
	/// <param name="data">Data.</param>
	private void OnSaveCompletedAndGoMainMenu(string data = null) {
		sceneOpener.OpenScene("MainMenu");
	}

	/// <summary>
	/// Raises the save completed.
	/// </summary>
	/// <param name="data">Data.</param>
	private void onSaveCompleted(string data = null) {
		// Closes the save dialog before showing the outcome.
		sceneController.CurrentGameScene.ClosePopDialog();
		PhoenixDebug.LogError("PHX - SAVE COMEPLETED - DATA = " + data);
		// data is matched case-insensitively against true and false. Success shows a confirmation
		// that then runs the rate-us check, and failure shows an error with no follow-up. Any
		// other value shows nothing more.
		if (data.ToLower() == "true") {
			PhoenixDebug.LogError("PHX - SAVE SUCCESS");

			gameManager.CreateConfirmationDialog(string.Empty,
				MyClasses.MyLocalizationManager.LoadKey ("_SAVE_COMPLETE"),
				MyClasses.MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_SIGNED_IN_SUCCESS"), 
				CheckAndShowRateUsDialog);
		}
		else if (data.ToLower() == "false") {
			PhoenixDebug.LogError("PHX - SAVE FAILED");
			gameManager.CreateConfirmationDialog(string.Empty,
				MyClasses.MyLocalizationManager.LoadKey ("_DIALOG_TITLE_SIGN_IN_ERROR"),
				MyClasses.MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_SAVE_SYNCING_ERROR"), null);
		}
	}

	private void OnLoadingAdCanceled(string data = null) {
		// A cancelled loading ad skips the result dialog and goes straight to the rate-us check.
		CheckAndShowRateUsDialog(null);
	}


	private void CheckAndShowRateUsDialog(string data = null) {
		// Uses the CloudSave placement. The dialog's first action opens the app store and the
		// other opens the feedback web view. forceCloseAllDialogsWhenClose is set to false on it.
		if (gameManager.ShouldShowRateUsDialog(GameManager.RateUsPlacement.CloudSave)) {
			Dialog2Buttons dialog = gameManager.CreateRateUsDialog(gameManager.OpenAppStore, OpenFeedbackDialog);
			dialog.forceCloseAllDialogsWhenClose = false;
		}
	}

	/// <summary>
	/// Called by the web view manager through the delegate set in Start, and directly when the
	/// feedback view opens or closes.
	/// </summary>
	private void OnEnableIconLoading(bool status) {
		webViewIconLoading.SetActive(status);
	}

}
