/*
 * Binds a Facebook sign-in button to FacebookManager. A click toggles login or logout and
 * registers UpdateButtonName as the one-shot status hook, which refreshes the signed marker and
 * the localized label.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;
using Zenject;

public class FacebookSignIn : MonoBehaviour {

	public GameObject signedObj;
	public Text text;

	[Inject]
	FacebookManager mFacebookManager;

	// Use this for initialization
	void OnEnable () {

		// Falls back to the scene object named GameCore(Clone) when injection has not supplied the
		// manager.
		if (mFacebookManager == null) mFacebookManager = GameObject.Find ("GameCore(Clone)").GetComponent<FacebookManager> ();

		UpdateButtonName ();
	}

	public void OnButtonClick() {

		mFacebookManager.mAccountStatusCallback = UpdateButtonName;
		mFacebookManager.OnClickFB ();
	}

	public void UpdateButtonName() {
		
		signedObj.SetActive (mFacebookManager.IsLoggedIn);

		text.text = MyLocalizationManager.LoadKey (!mFacebookManager.IsLoggedIn ? "_SIGN_IN_FACEBOOK" : "_SIGN_IN_LOG_OUT");
	}
}
