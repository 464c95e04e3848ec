/*
 * Age prompt dialog in which the player types an age on a numeric keypad and may pick a gender
 * toggle. Start loads the age limits from a JSON resource into AgeGatePolicy, finds the child
 * controls by name and greys out the buttons while the field is empty. A valid age clears the
 * first-launch flag and sends the age and toggle states to analytics. It then closes the dialog,
 * sets push-notification permission from the policy and subscribes to an age topic. An invalid age
 * empties the field and opens a dialog quoting the configured minimum and maximum.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using MyClasses;
using Zenject;

public class AgeGateGG : BaseGameDialog
{
	[Inject]
	private AnalyticsManager mAnalyticsManager;
	const string key_age_avaliable = "key_age_avaliable";

	/// <summary>
	/// Stored as 1 or 0; an unset key reads as true, so every run counts as a first launch until a
	/// valid age is confirmed.
	/// </summary>
	public static bool FirstTimeLauchGame
	{
		get { return PlayerPrefs.GetInt(key_age_avaliable, 1) == 1; }
		set { PlayerPrefs.SetInt(key_age_avaliable, value ? 1 : 0); }
	}

	public Text inputField;
	private int tempAge;
	public Animator mainAgeGateAnimator;
	private GameObject ageGatePanel;

	private Toggle mTgMale, mTgFemale;
	private Button mBtnDelete, mBtnDone;
	private Image mImgBtnDelete, mImgBtnDone;

	public override void OnOpen (string data)
	{
		base.OnOpen (data);
		CanBeClosedByPhysicalBackBtn = false;
	}

	// Use this for initialization
	void Start ()
	{
		ageGatePanel = MyUtilities.FindObject (gameObject, "AgeGatePanel");
		ReadAgeGateConfig ();

		GameObject btnClose = MyUtilities.FindObject (gameObject, "btnClose");

		// The close button appears only once an age has been confirmed, so on a first launch the
		// player must answer.
		btnClose.SetActive (!FirstTimeLauchGame);

		mTgMale = MyUtilities.FindObject (gameObject, "maleToggle").GetComponent<Toggle> ();
		mTgFemale = MyUtilities.FindObject (gameObject, "femaleToggle").GetComponent<Toggle> ();

		GameObject btnX = MyUtilities.FindObject (gameObject, "btnx");
		GameObject btnDone = MyUtilities.FindObject (gameObject, "btnEnter");

		mBtnDelete = btnX.GetComponent<Button> ();
		mBtnDone = btnDone.GetComponent<Button> ();
		mImgBtnDelete = btnX.GetComponent<Image> ();
		mImgBtnDone = btnDone.GetComponent<Image> ();
		mTgMale.isOn = false;
		mTgFemale.isOn = false;
		_RefreshButtonStatus ();
	}

	void OnEnable       ()
	{
		// OnEnable runs before Start on the first activation, before the toggles are looked up;
		// the null check skips the reset then, and Start clears the toggles itself.
		if (mTgFemale != null) {
			mTgMale.isOn = false;
			mTgFemale.isOn = false;
		}

	}


	private void CheckAgeGate ()
	{
	}

	private void _RefreshButtonStatus ()
	{
		// Done and delete are enabled together only while text is present; otherwise both get the
		// grayscale material and stop responding.
		if (inputField.text != string.Empty) {
			mImgBtnDone.material = null;
			mBtnDone.interactable = true;

			mImgBtnDelete.material = null;
			mBtnDelete.interactable = true;
		} else {
			mImgBtnDone.material = MyAssetManager.Get2DGrayScale ();
			mBtnDone.interactable = false;

			mImgBtnDelete.material = MyAssetManager.Get2DGrayScale ();
			mBtnDelete.interactable = false;
		}
	}

	public void AddText (int i)
	{
		// A leading zero is ignored and input stops at two digits, so pressing 0 then 7 gives "7",
		// and the highest possible entry is 99.
		if (i == 0 && inputField.text.Length == 0)
			return;
		if (inputField.text.Length < 2) {
			inputField.text += i + "";
		}

		_RefreshButtonStatus ();

		if (gameManager.SOUND_ENABLE) {
			AudioController.PlaySfx (SFX_ID.POP);
		}
	}

	public void DeleteText ()
	{

		if (inputField.text.Length > 0) {

			inputField.text = inputField.text.Remove (inputField.text.Length - 1, 1);
		}

		_RefreshButtonStatus ();
	}

	private bool isValidAge ()
	{
		if (inputField.text.Length > 3) {
			return false;
		}
		// tempAge is filled here as a side effect and read by OnButtonOKClicked after this returns
		// true.
		if (int.TryParse (inputField.text, out tempAge)) {
			return AgeGatePolicy.IsValidAge (tempAge);
		} 
		return false;
	}

	private void SetActiveFalse ()
	{
		gameObject.SetActive (false);
	}

	public void OnButtonOKClicked ()
	{
		if (isValidAge ()) {
			FirstTimeLauchGame = false;
			if (mAnalyticsManager == null) {
				mAnalyticsManager = GameObject.Find ("GameCore(Clone)").GetComponent<AnalyticsManager> ();
			}
			// Both toggle states are sent, and both may be false because neither handler forces
			// one on.
			mAnalyticsManager.AgeGateComplete (tempAge, mTgMale.isOn, mTgFemale.isOn);



			OnCloseClicked (string.Empty);
			TogglePushNotificationStatus ();
			FirebaseSubscribeTopic.SubscribeAge (tempAge);

		} else
        {

			inputField.text = string.Empty;
			if (gameManager == null) {
				gameManager = FindObjectOfType<GameManager> ();
			}
			string title = MyLocalizationManager.LoadKey ("_DIALOG_TITLE_AGE_GATE_AGE_LIMIT");
			string content = string.Format (MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_AGE_GATE_AGE_LIMIT"), AgeGatePolicy.REQUIRED_AGE, AgeGatePolicy.MAX_AGE);
			gameManager.CreateConfirmationDialog (string.Empty, title, content);
		}

        _RefreshButtonStatus ();
	}


	public void OnButtonMaleClicked ()
	{
		// Keeps the toggles mutually exclusive: turning one on turns the other off, while both may
		// stay off.
		if (mTgMale.isOn && mTgFemale.isOn) {
			mTgFemale.isOn = false; 
		}

		_RefreshButtonStatus ();

		if (gameManager.SOUND_ENABLE) {
			AudioController.PlaySfx (SFX_ID.POP);
		}
	}

	public void OnButtonFemaleClicked ()
	{
		if (mTgFemale.isOn && mTgMale.isOn) {
			mTgMale.isOn = false;
		}

		_RefreshButtonStatus ();

		if (gameManager.SOUND_ENABLE) {
			AudioController.PlaySfx (SFX_ID.POP);
		}
	}

	private void ReadAgeGateConfig ()
	{
		string Path = "Configs/AgeGateConfig";
		TextAsset file = Resources.Load (Path) as TextAsset;
		// Without the resource file, AgeGatePolicy keeps whatever values it already holds.
		if (file == null) {
			return;
		}
		var deserialized = (Dictionary<string,object>) MiniJSON.Json.Deserialize (file.text);
		if (deserialized != null) {
			// Keys are read in order, so a missing or non-integer key leaves the values assigned
			// before it in place and the later ones unchanged; the error is only logged.
			try {
				AgeGatePolicy.REQUIRED_AGE = int.Parse (deserialized ["MinAge"].ToString ());
				AgeGatePolicy.MAX_AGE = int.Parse (deserialized ["MaxAge"].ToString ());
				AgeGatePolicy.PUSHNOTIFICATIONS_AGE = int.Parse (deserialized ["PushNotificationAge"].ToString ());
				AgeGatePolicy.SOCIALNETWORKS_AGE = int.Parse (deserialized ["SocialNetworksAge"].ToString ());
				AgeGatePolicy.ADS_AGE = int.Parse (deserialized ["AdsAge"].ToString ());
			} catch (Exception e) {
				PhoenixDebug.LogError ("[AgeGateGG] Age Gate config error: " + e, "");
			}
		} 
	}

	void TogglePushNotificationStatus ()
	{
		// The permission follows the policy's push-notification age rule and is stored before
		// being passed to the notification toggle.
		NofiticationPermission.AllowNotification = AgeGatePolicy.IsPushNotificationsAvailable;
		FirebaseNotifications.TogglePushNotificationStatus (NofiticationPermission.AllowNotification);
	}

}
