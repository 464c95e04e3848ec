/*
 * Drives a platform sign-in button. A click either shows a no-internet dialog that retries the
 * click or starts ServicesManager.PlatformSignin. The sign-in callback only raises a flag; the
 * next Update then refreshes the signed marker, the localized label and any attached
 * DialogSettings from ServicesManager's current state.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;
using Zenject;

public class GameCenterSignIn : MonoBehaviour {

	[Inject]
	protected GameManager gameManager;

	public GameObject signedObj;
	public Text text;
	public BaseGameDialog dialogSettings;      /// <summary> Drag UI dialog which need to be updated when sign in state changes. Ex.DialogSettings</summary>
	
	// Use this for initialization
	void OnEnable () {

		if (gameManager == null) gameManager = Object.FindObjectOfType<GameManager> ();

		UpdateButtonName (ServicesManager.Instance.hasSignedInBefore && ServicesManager.Instance.isAccessTokenValid());
	}

	/// <summary>
	/// isConnected is not read; this method is also stored as NetworkManager's retry callback.
	/// </summary>
	public void OnButtonClick(bool isConnected) {
        if (!NetworkManager.Instance.IsConnect)
        {
            NetworkManager.Instance.onRetryCallback = OnButtonClick;
            gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry, null, null, true);
        }
        else
        {
            ServicesManager.Instance.PlatformSignin(UpdateButtonName);
        }
		
	}

	/// <summary>
	/// The signed argument is ignored, because Update recomputes the state from ServicesManager.
	/// </summary>
	private void UpdateButtonName(bool signed) {
		isUpdate = true;
	}

	private bool isUpdate = false;
	void Update() {
		if (isUpdate) {
			signedObj.SetActive (ServicesManager.Instance.hasSignedInBefore && ServicesManager.Instance.isAccessTokenValid());

			text.text = MyLocalizationManager.LoadKey (!(ServicesManager.Instance.hasSignedInBefore && ServicesManager.Instance.isAccessTokenValid()) ? "_SIGN_IN_APPLE_ID" : "_SIGN_IN_LOG_OUT");

			if (dialogSettings != null) {

				// Only a DialogSettings instance is refreshed; any other dialog type assigned here
				// is skipped.
				var dialog = dialogSettings as DialogSettings;

				if (dialog != null) {

					dialog._Refresh ();
				}
			}

			isUpdate = false;
		}
	}
}
