using System;
using System.Collections;
using UnityEngine;
using Zenject;
using MyClasses;

/// <summary>
/// GameCore component that loads the config, checks the version, opens every dialog and fills
/// the common ones from its prefab fields.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum RateUsPlacement
	{
		MainMenu,
		CloudSave
	}

	/// <summary>
	/// Opens a dialog prefab on top of the current scene's dialogs.
	/// </summary>
	public class DialogOpener
	{
		private GameManager mManager;

		public DialogOpener(GameManager manager)
		{
			mManager = manager;
		}

		/// <summary>
		/// Instantiates the prefab under the scene's canvas, injected,
		/// pushes it on the scene's stack, then runs OnOpen and OnLoaded with data.
		/// </summary>
		public BaseGameDialog OpenDialog(BaseGameDialog prefab, string data = null)
		{
			if (prefab == null)
			{
				return null;
			}
			ISceneController controller = mManager.mSceneController;
			BaseGameScene scene = controller != null ? controller.CurrentGameScene : null;
			Canvas canvas = scene != null ? scene.GetComponent<Canvas>() : null;
			Transform parent = canvas != null ? canvas.transform : (scene != null ? scene.transform : null);

			GameObject obj = mManager.mContainer.InstantiatePrefab(prefab.gameObject, parent);
			BaseGameDialog dialog = obj.GetComponent<BaseGameDialog>();
			dialog.Setup(mManager, controller, mManager.GetComponent<AudioController>(), canvas, scene);
			if (scene != null)
			{
				scene.PushDialog(dialog);
			}
			dialog.OnOpen(data);
			dialog.OnLoaded(data);
			return dialog;
		}
	}

	/// <summary>
	/// The one shared loading dialog; callers close the previous one before storing a new one.
	/// </summary>
	public static DialogLoading mLoadingDialog;

	const string KEY_RATED = "key_rate_us_done";
	const int RATE_US_EVERY = 3;
	const float TIMED_DIALOG_SECONDS = 10f;

	#region Prefabs
	public Dialog2Buttons Dialog2Buttons;
	public DialogConfirmation DialogConfirmation;
	public DialogLoading DialogLoading;
	#endregion

	[Inject]
	private DiContainer mContainer;
	[Inject]
	private ISceneController mSceneController;

	private DialogOpener mDialogOpener;

	public string LoadFilePath { get; set; }

	public DialogOpener DIALOG_OPENER
	{
		get
		{
			if (mDialogOpener == null)
			{
				mDialogOpener = new DialogOpener(this);
			}
			return mDialogOpener;
		}
	}

	/// <summary>
	/// Follows the stored music/sound setting of AudioController (a missing key counts as on).
	/// </summary>
	public bool SOUND_ENABLE
	{
		get { return PlayerPrefs.GetFloat(AudioController.MUS_KEY, 1) > 0f; }
	}

	void Awake()
	{
		if (!GameConfigs.configLoaded)
		{
			GameConfigs.LoadConfig();
		}
		// LoadConfig clears the checked flag, so the version is checked again after each load.
		if (PlayerPrefs.GetInt(GameConfigs.KEY_IS_CHECKED_NEW_VERSION, 0) == 0)
		{
			CheckNewVersion();
		}
	}

	/// <summary>
	/// Asks the game server for the published version: a newer one, or this one no longer
	/// supported, raises the notice flag with its URL; unsupported also forces the update. An
	/// error answer leaves the check to the next config load.
	/// </summary>
	private void CheckNewVersion()
	{
		CaldeZa.PhoenixSDK sdk = GetComponent<CaldeZa.PhoenixSDK>();
		if (sdk == null)
		{
			return;
		}
		sdk.CheckVersion(GameConfigs.GameClientVersion, r => {
			if (r.code != 0)
			{
				return;
			}
			bool force = !r.data.supported;
			PlayerPrefs.SetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, force || r.data.version > GameConfigs.GameClientVersion ? 1 : 0);
			PlayerPrefs.SetString(GameConfigs.KEY_URL_NEW_VERSION, r.data.downloadUrl);
			PlayerPrefs.SetInt(BaseGameScene.KEY_IS_FORCE_UPDATE, force ? 1 : 0);
			PlayerPrefs.SetInt(GameConfigs.KEY_IS_CHECKED_NEW_VERSION, 1);
		});
	}

	/// <summary>
	/// allowDismiss shows the close button; a timed dialog closes itself after
	/// TIMED_DIALOG_SECONDS.
	/// </summary>
	public Dialog2Buttons CreateYesNoDialog(string data, string title, string content, string positiveText, string negativeText,
		Action<string> positiveAction, Action<string> negativeAction = null, bool allowDismiss = false, bool isTimed = false)
	{
		Dialog2Buttons dialog = DIALOG_OPENER.OpenDialog(Dialog2Buttons, data) as Dialog2Buttons;
		if (dialog == null)
		{
			return null;
		}
		SetText(dialog.txtTitle, title);
		SetText(dialog.txtContent, content);
		SetText(dialog.txtButtonNamePositive, positiveText);
		SetText(dialog.txtButtonNameNegative, negativeText);
		dialog.positiveAction = positiveAction;
		dialog.negativeAction = negativeAction;
		if (dialog.btnClose != null)
		{
			dialog.ActiveCloseButton(allowDismiss);
		}
		if (isTimed)
		{
			StartCoroutine(CloseLater(dialog));
		}
		return dialog;
	}

	/// <summary>
	/// The confirm button passes data on as confirmData unless the caller replaces it.
	/// </summary>
	public DialogConfirmation CreateConfirmationDialog(string data, string title, string content, Action<string> confirmAction = null)
	{
		DialogConfirmation dialog = DIALOG_OPENER.OpenDialog(DialogConfirmation, data) as DialogConfirmation;
		if (dialog == null)
		{
			return null;
		}
		SetText(dialog.txtTitle, title);
		SetText(dialog.txtContent, content);
		SetText(dialog.txtPositiveButton, MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK"));
		dialog.confirmAction = confirmAction;
		dialog.confirmData = data ?? string.Empty;
		return dialog;
	}

	public DialogLoading CreateLoadingDialog(string data, string title, Action<string> closeAction = null)
	{
		DialogLoading dialog = DIALOG_OPENER.OpenDialog(DialogLoading, data) as DialogLoading;
		if (dialog == null)
		{
			return null;
		}
		SetText(dialog.txtTitle, title);
		dialog.closeAction = closeAction;
		return dialog;
	}

	/// <summary>
	/// Try again runs retryAction with data.
	/// </summary>
	public Dialog2Buttons CreateNoInternetDialog(string data, Action<string> retryAction)
	{
		return CreateYesNoDialog(data, MyLocalizationManager.LoadKey("_DIALOG_TITLE_NO_INTERNET"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET"),
			MyLocalizationManager.LoadKey("_DIALOG_BUTTON_TRY_AGAIN"), MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL"), retryAction, null, true);
	}

	public Dialog2Buttons CreateNoInternetSignInRequiredDialog(Action<string> retryAction, Action<string> cancelAction = null, Action<string> closeAction = null, bool allowDismiss = false)
	{
		Dialog2Buttons dialog = CreateYesNoDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_NO_INTERNET"),
			MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET_SIGN_IN_REQUIRED"), MyLocalizationManager.LoadKey("_DIALOG_BUTTON_TRY_AGAIN"),
			MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL"), retryAction, cancelAction, allowDismiss);
		if (dialog != null)
		{
			dialog.closeAction = closeAction;
		}
		return dialog;
	}

	/// <summary>
	/// Due on every RATE_US_EVERY-th online call per placement, until the player has opened the
	/// store page.
	/// </summary>
	public bool ShouldShowRateUsDialog(RateUsPlacement placement)
	{
		if (PlayerPrefs.GetInt(KEY_RATED, 0) == 1 || NetworkManager.Instance == null || !NetworkManager.Instance.IsConnect)
		{
			return false;
		}
		string key = "key_rate_us_count_" + placement;
		int count = PlayerPrefs.GetInt(key, 0) + 1;
		PlayerPrefs.SetInt(key, count);
		return count % RATE_US_EVERY == 0;
	}

	public Dialog2Buttons CreateRateUsDialog(Action<string> rateAction, Action<string> feedbackAction, Action<string> closeAction = null)
	{
		Dialog2Buttons dialog = CreateYesNoDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_RATE_US"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RATE_US"),
			MyLocalizationManager.LoadKey("_DIALOG_BUTTON_RATE"), MyLocalizationManager.LoadKey("_DIALOG_BUTTON_FEEDBACK"), rateAction, feedbackAction, true);
		if (dialog != null)
		{
			dialog.closeAction = closeAction;
		}
		return dialog;
	}

	/// <summary>
	/// Opens the store page; rate-us is not offered again.
	/// </summary>
	public void OpenAppStore(string data = null)
	{
		PlayerPrefs.SetInt(KEY_RATED, 1);
		Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
	}

	/// <summary>
	/// The newsletter sign-up needs the mailing-list server, so it is offered only online.
	/// </summary>
	public bool ShouldShowSubscribeDialog()
	{
		return NetworkManager.Instance != null && NetworkManager.Instance.IsConnect;
	}

	private IEnumerator CloseLater(BaseGameDialog dialog)
	{
		yield return new WaitForSeconds(TIMED_DIALOG_SECONDS);
		if (dialog != null)
		{
			dialog.OnCloseClicked(string.Empty);
		}
	}

	private static void SetText(UnityEngine.UI.Text text, string value)
	{
		if (text != null)
		{
			text.text = value;
		}
	}
}
