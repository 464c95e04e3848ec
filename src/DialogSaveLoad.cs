/*
 * Shows one button per save slot and runs the save, load and upload-local-save flows from them.
 * OnLoaded picks the mode from its data string, finds the scene's ads manager and builds the
 * buttons. Each click stores its slot in mCurSlotIndex, which every later step reads. A flow is a
 * chain of steps passed as dialog callbacks: network and sign-in checks, an optional overwrite
 * confirmation, an ad for users who get ads (interstitial for load, rewarded video for save), then
 * the actual work. While saves are syncing, Update shows a syncing dialog and the slots are
 * rebuilt on success.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MyClasses;
using System;
using UnityEngine.SceneManagement;

public class DialogSaveLoad: BaseGameDialog
{
	public ButtonSaveSlot mPrefabButton;
	public BaseGameDialog mPrefabDialogLoadingAd;
	public Transform mGroupSave;
	public Text mTitle;
	public Text mMessage;
	public Image mCloudModeOn;
	public Action<string> onSaveCompleted;
	public Action<string> onLoadingAdCanceled;

	private AdsManager mAdsManager;
	private MainMenuScene mMainMenuScene;
	private PlayGameScene mPlayGameScene;
	private DialogLoading mDialogSyncing;
	private DialogLoadingAd mDialogLoadingAd;
	/// <summary>
	/// True for "save" and "uploadLocalSave" and false for "load". With mIsUploadLocalSave it
	/// decides which click handler _AddButton gives each slot.
	/// </summary>
	private bool mIsSaveMode;
	private bool mIsUploadLocalSave;

	private List<ButtonSaveSlot> mListButton = new List<ButtonSaveSlot> ();

	/// <summary>
	/// Set by OnDisable so a re-enabled dialog rebuilds its slots; _RefreshSlots clears it.
	/// </summary>
	private bool mIsOnDisable;
	private int mCurSlotIndex;

	private void OnAwake()
	{
		mIsOnDisable = false;
	}

	private void OnEnable()
	{
		mCloudModeOn.enabled = AccountManager.Instance.IsAuthenticated && AccountManager.Instance.IsCloudSave;
		// Slot times refresh only while the dialog is enabled; OnDisable sets this callback back
		// to null.
		GameSave.Instance.OnSaveUpdateTimeChanged = _RefreshTime;

		// The first build happens in OnLoaded; only a return from a disable rebuilds here.
		if(mIsOnDisable)
		{
			_RefreshSlots ();
		}
	}

	private void OnDisable()
	{
		GameSave.Instance.OnSaveUpdateTimeChanged = null;
		// Dropping the reference lets Update open a fresh syncing dialog if the dialog is enabled
		// again during a sync.
		mDialogSyncing = null;
		mIsOnDisable = true;
	}

	private void Update()
	{
		if (AccountManager.Instance.IsSaveSyncing)
		{
			// mDialogSyncing acts as a guard, so the callbacks are registered and the dialog is
			// opened once per sync, not every frame.
			if (mDialogSyncing == null)
			{
				AccountManager.Instance.RegisterSaveSyncingCallback (_OnSaveSyncSuccess, _OnSaveSyncFail);
				mDialogSyncing = gameManager.CreateLoadingDialog (string.Empty, MyLocalizationManager.LoadKey ("_DIALOG_SAVE_SYNCING"));
				mDialogSyncing.SetActiveButton (false);
			}
		}
	}

	/// <summary>
	/// The strings "uploadLocalSave", "save" and "load" select the mode; any other string keeps the
	/// previous flags.
	/// </summary>
	public override void OnLoaded (string data)
	{
		if (data == "uploadLocalSave") {
			mIsSaveMode = true;
			mIsUploadLocalSave = true;
		} else if (data == "save") {
			mIsSaveMode = true;
			mIsUploadLocalSave = false;
		} else if (data == "load") {
			mIsSaveMode = false;
			mIsUploadLocalSave = false;
		}
		mTitle.text = MyLocalizationManager.LoadKey(mIsSaveMode ? "_SAVE_LOAD_SAVE_TITLE" : "_SAVE_LOAD_LOAD_TITLE");
		
		if (canvas == null) {
			canvas = GameObject.FindGameObjectWithTag ("Canvas").GetComponent<Canvas>();
		}

		// Only the MainMenu and Game scenes assign mAdsManager, which the ad steps use; other
		// scene names leave it as it was.
		switch (SceneManager.GetActiveScene().name) {
		case "MainMenu":
			mMainMenuScene = canvas.GetComponent<MainMenuScene> ();
			mAdsManager = mMainMenuScene.GetAdsManager();
			break;

		case "Game":
			mPlayGameScene = canvas.GetComponent<PlayGameScene> ();
			mAdsManager = mPlayGameScene.GetAdsManager();
			break;

		default:
			break;
		}
        _RefreshSlots();
	}
	
	public void OnButtonCloseClicked()
	{
		OnCloseClicked ("true");
	}

	protected void OnLoadButtonClicked(int slotIndex)
	{
		mCurSlotIndex = slotIndex;
		_LoadStep1 ();
	}

    /// <summary>
    /// Closes the loading-ad dialog and starts the game from the chosen slot, doing the same as
    /// _LoadStep2.
    /// </summary>
    private void OnLoadButtonDoneClicked(GameObject sender)
    {
        mDialogLoadingAd.OnCloseClicked(string.Empty);
		GameSave.Instance.CurFilePath = GameSave.Instance.GetSlotPath (mCurSlotIndex);
		mMainMenuScene.StartPhoenix ();
	}

	protected void OnSaveButtonClicked(int slotIndex)
	{
		mCurSlotIndex = slotIndex;
		// Cleared on each save click so OnSaveButtonDoneClicked can tell whether a save has
		// finished since.
		isSaveCompleted = false;
		_SaveStep1 ();
	}

	protected void OnUploadButtonClicked(int slotIndex)
	{
		mCurSlotIndex = slotIndex;
		_UploadStep1 ();
	}

	/// <summary>
	/// Done button of the save loading-ad dialog. It saves only if no save has completed since the
	/// slot was clicked. When offline it restarts at _SaveStep1 through the no-internet dialog.
	/// </summary>
	private void OnSaveButtonDoneClicked(GameObject sender)
	{
		if (!isSaveCompleted) {
			if (NetworkManager.Instance.IsConnect) 
			{
				PhoenixDebug.Log ("PHX - SAVE AFTER ADS LOADING FAILED");
				Save ();
			} 
			else 
			{
				GameManager.CreateNoInternetSignInRequiredDialog (_SaveStep1, null);
			}
		}
    }

	/// <summary>
	/// Toggles cloud saving only for a signed-in account; otherwise it closes this dialog and asks
	/// for sign-in.
	/// </summary>
	public void OnClickCloudMode()
	{
		if (AccountManager.Instance.IsAuthenticated) 
		{
			AccountManager.Instance.IsCloudSave = !AccountManager.Instance.IsCloudSave;
			mCloudModeOn.enabled = AccountManager.Instance.IsCloudSave;
		} 
		else 
		{
			OnCloseClicked (string.Empty);
			ServicesManager.Instance.ShowRequiredSignIn();
		}
	}

	/// <summary>
	/// Checks run in order: connection (the no-internet dialog is given this step to retry),
	/// sign-in, then token validity. Only after these does it load directly for users without ads
	/// or go on to the ad prompt.
	/// </summary>
	private void _LoadStep1(string data = null)
	{
		if (!NetworkManager.Instance.IsConnect) {
			GameManager.CreateNoInternetSignInRequiredDialog (_LoadStep1, null);
		} else if (!AccountManager.Instance.IsAuthenticated) {
			ServicesManager.Instance.ShowRequiredSignIn ();
		} else if (!ServicesManager.Instance.isAccessTokenValid ()) {
			ServicesManager.Instance.SignIn (ServicesManager.Instance.SelfSignInCallBack);
		} else {
			if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion) {
				_LoadStep2 ();
			} else {
				_LoadStep1B ();
			}
		}
	}

	/// <summary>
	/// Asks whether to watch an ad, passing _LoadStep1C as the dialog's callback.
	/// </summary>
	private void _LoadStep1B(string data = null)
	{
		string title = MyLocalizationManager.LoadKey ("_DIALOG_TITLE_SEE_ADS_TO_SAVE_LOAD" );
		string message = MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_SEE_ADS_TO_SAVE_LOAD" );
		string btnOk = MyLocalizationManager.LoadKey( "_DIALOG_BUTTON_YES");
		string btnCancel = MyLocalizationManager.LoadKey( "_DIALOG_BUTTON_NO");
		gameManager.CreateYesNoDialog (string.Empty, title, message, btnOk, btnCancel, _LoadStep1C);
	}

	/// <summary>
	/// A ready interstitial is shown and the load continues when it is dismissed. Otherwise a
	/// loading-ad dialog waits for one, with its Done button hidden at first and its completion
	/// handled by _OnLoadLoadAdComplete.
	/// </summary>
	private void _LoadStep1C(string data = null)
	{
        if (mAdsManager.IsInterstitialLoaded())
		{
			mAdsManager.onActionInterstitialDismissedEvent += onActionInterstitialDismissedEvent;
			mAdsManager.ShowInterstitial ();
			mAdsManager.sendAppsFlyerAdViewEvent ("successful_view", "launch_game", "");
        }
        else
        {
            mDialogLoadingAd = (DialogLoadingAd)gameManager.DIALOG_OPENER.OpenDialog(mPrefabDialogLoadingAd, "{\"title\":\"_DIALOG_ADS_LOADING\",\"btn-text-1\":\"_DIALOG_ADS_OK\",\"interstitial\":\"true\",\"count\":\"3\"}");
            if(mDialogLoadingAd != null)
            {
				mDialogLoadingAd.CanBeClosedByPhysicalBackBtn = false;
                mDialogLoadingAd.onFinishedLoad += _OnLoadLoadAdComplete;
                mDialogLoadingAd.onButtonDoneClicked += OnLoadButtonDoneClicked;
                mDialogLoadingAd.SetActiveButtonDone(false);
            }
        }
	}

    /// <summary>
    /// StartPhoenix is called on mMainMenuScene, which OnLoaded sets only in the MainMenu scene.
    /// </summary>
    private void _LoadStep2(string data = null)
    {
		GameSave.Instance.CurFilePath = GameSave.Instance.GetSlotPath (mCurSlotIndex);
		mMainMenuScene.StartPhoenix ();
    }

	private void _SaveStep1(string data = null)
	{
		// Paid users may save offline after a confirmation. Other offline users get the
		// no-internet dialog, which retries this step. Sign-in and token checks follow as in
		// _LoadStep1.
		if (!NetworkManager.Instance.IsConnect && AccountManager.Instance.IsPaidUser) 
		{
			string title = MyLocalizationManager.LoadKey ("_DIALOG_TITLE_SAVE_WITHOUT_INTERNET");
			string message = MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_SAVE_WITHOUT_INTERNET");
			string btnOk = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_OK");
			string btnCancel = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_CANCEL");
			GameManager.CreateYesNoDialog (string.Empty, title, message, btnOk, btnCancel, _SaveStep2);
		} 
		else if (!NetworkManager.Instance.IsConnect) 
		{
			GameManager.CreateNoInternetSignInRequiredDialog (_SaveStep1, null);
		} 
		else if (!AccountManager.Instance.IsAuthenticated) 
		{
			ServicesManager.Instance.ShowRequiredSignIn ();
		} 
		else if (!ServicesManager.Instance.isAccessTokenValid ()) 
		{
			ServicesManager.Instance.SignIn (ServicesManager.Instance.SelfSignInCallBack);
		} 
		else 
		{
			_SaveStep2 ();
		}
	}

	private void _SaveStep2(string data = null)
	{
		// Asks before overwriting only when online and the slot already holds a save. The message
		// shows the slot one-based, for example index 2 as slot 3. The confirmed step is the save
		// itself for users without ads, or the ad prompt otherwise.
		if (NetworkManager.Instance.IsConnect && GameSave.Instance.IsExist (mCurSlotIndex)) {
			string jsonData = "{\"slot\":\"" + mCurSlotIndex.ToString () + "\"}";
			string title = MyLocalizationManager.LoadKey ("_DIALOG_TITLE_SAVE_CONFIRMATION");
			string message = string.Format (MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_SAVE_CONFIRMATION"), mCurSlotIndex + 1);
			string btnOk = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_SAVE");
			string btnCancel = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_CANCEL");
			if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion) {
				Dialog2Buttons dialog = GameManager.CreateYesNoDialog (jsonData, title, message, btnOk, btnCancel, _SaveStep3);
                dialog.forceCloseAllDialogsWhenClose = false;
			} else {
				Dialog2Buttons dialog = GameManager.CreateYesNoDialog (jsonData, title, message, btnOk, btnCancel, _SaveStep2B);
                dialog.forceCloseAllDialogsWhenClose = false;
			}
		} else {
			// With nothing to overwrite, or while offline, it goes straight to the next step
			// without asking.
			if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion) {
				_SaveStep3 ();
			} else {
				_SaveStep2B (null);
			}
		}
	}

	/// <summary>
	/// Ignores data and shows the same ad prompt as loading, but continues with _SaveStep3.
	/// </summary>
	private void _SaveStep2B(string data)
	{
		string title = MyLocalizationManager.LoadKey ("_DIALOG_TITLE_SEE_ADS_TO_SAVE_LOAD");
		string message = MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_SEE_ADS_TO_SAVE_LOAD");
		string btnOk = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_YES");
		string btnCancel = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_NO");
		gameManager.CreateYesNoDialog (string.Empty, title, message, btnOk, btnCancel, _SaveStep3);
	}

	/// <summary>
	/// Saves at once for users without ads, or when data is "forceSave", which the reward handler
	/// passes after the video. Otherwise it shows a loaded rewarded video, or opens a loading-ad
	/// dialog whose completion shows it.
	/// </summary>
	private void _SaveStep3(string data = null)
	{
		PhoenixDebug.Log ("PHX - ACCOUNT: " + data);
		if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion || (data != null && data == "forceSave")) {
			PhoenixDebug.Log ("PHX - SAVE DIRECTLY + data = " + data);
			Save ();
		} else {
            if (mAdsManager.IsFyberRewardVideoLoaded())
            {
                PhoenixDebug.Log("PHX - REWARD VIDEO LOADED - SHOWING");
                // Subscribed before showing so the reward is not missed. The handler unsubscribes
                // itself; it is taken off first in case a video closed without reward left it on.
                mAdsManager.onActionRewardedVideoFyberReceivedRewardEvent -= onActionRewardedVideoFyberReceivedRewardEvent;
                mAdsManager.onActionRewardedVideoFyberReceivedRewardEvent += onActionRewardedVideoFyberReceivedRewardEvent;
				mAdsManager.ShowRewardedVideoFyber ();
				mAdsManager.sendAppsFlyerAdViewEvent ("successful_view", "save_game", "");
            }
            else
            {
                PhoenixDebug.Log("PHX - REWARD VIDEO NOT LOADED - LOADING");
                mDialogLoadingAd = (DialogLoadingAd)gameManager.DIALOG_OPENER.OpenDialog(mPrefabDialogLoadingAd, "{\"title\":\"_DIALOG_ADS_LOADING\",\"btn-text-1\":\"_DIALOG_BUTTON_OK\",\"rewardedvideofyber\":\"true\",\"count\":\"3\"}");
                if(mDialogLoadingAd != null)
                {
					mDialogLoadingAd.CanBeClosedByPhysicalBackBtn = false;
                    mDialogLoadingAd.onFinishedLoad += _OnSaveLoadAdComplete;
                    mDialogLoadingAd.onButtonDoneClicked += OnSaveButtonDoneClicked;
                    mDialogLoadingAd.SetActiveButtonDone(false);
                }
            }
		}
	}

	/// <summary>
	/// GameManager.mLoadingDialog holds one dialog, so any dialog still in it is finished before
	/// the saving dialog takes its place; _OnSaveCompleted finishes that one.
	/// </summary>
	private void Save()
	{
		if(GameManager.mLoadingDialog != null)
		{
			PhoenixDebug.Log("PHX - FINISH LOADING DIALOG: " + GameManager.mLoadingDialog.txtTitle.text);
			GameManager.mLoadingDialog.FinishedLoading(string.Empty);
		}
		PhoenixDebug.Log("PHX - SAVING");
		GameManager.mLoadingDialog = gameManager.CreateLoadingDialog (string.Empty, MyLocalizationManager.LoadKey ("_DIALOG_SAVING"));
		GameManager.mLoadingDialog.SetActiveButton (false);
		AccountManager.Instance.SaveGame (mCurSlotIndex, _OnSaveCompleted);
	}

	/// <summary>
	/// The upload flow makes no network, sign-in or ad checks here; it asks for confirmation only
	/// if the local slot already holds a save.
	/// </summary>
	private void _UploadStep1(string data = null)
	{
		if (GameSave.Instance.IsExist (mCurSlotIndex)) 
		{
			string jsonData = "{\"slot\":\"" + mCurSlotIndex.ToString () + "\"}";
			string title = MyLocalizationManager.LoadKey ("_DIALOG_TITLE_SAVE_CONFIRMATION");
			string message = string.Format(MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_SAVE_CONFIRMATION"), mCurSlotIndex + 1);
			string btnOk = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_SAVE");
			string btnCancel = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_CANCEL");
			GameManager.CreateYesNoDialog (jsonData, title, message, btnOk, btnCancel, _UploadStep2, null, true, false);
		} 
		else 
		{
			_UploadStep2 ();
		}
	}

	/// <summary>
	/// Works like Save but uploads the local save; _OnUploadCompleted closes the dialog and
	/// rebuilds the slots.
	/// </summary>
	private void _UploadStep2(string data = null)
	{
		if(GameManager.mLoadingDialog != null)
		{
			GameManager.mLoadingDialog.FinishedLoading(string.Empty);
		}
		GameManager.mLoadingDialog = gameManager.CreateLoadingDialog (string.Empty, MyLocalizationManager.LoadKey ("_DIALOG_SAVING"));
		GameManager.mLoadingDialog.SetActiveButton (false);
		PhoenixDebug.Log ("PHX - ACCOUNT MANAGER IS UPLOADING LOCAL SAVE");
		AccountManager.Instance.UploadLocalSave (mCurSlotIndex, _OnUploadCompleted);
	}

	/// <summary>
	/// Destroys the old buttons and creates GameSave.MAX_SLOT new ones, so each button's state and
	/// click handler match the current mode and saves.
	/// </summary>
	private void _RefreshSlots()
	{
		mIsOnDisable = false;
		for(int i = 0; i < mListButton.Count; ++i)
		{
			if(mListButton[i] != null)
			{
				if(mListButton[i].gameObject != null)
				{
					Destroy(mListButton[i].gameObject);
				}
			}
		}
		mListButton.Clear();
		for (int i = 0; i < GameSave.MAX_SLOT; i++) {
			mListButton.Add (_AddButton (i));
		}
	}

	/// <summary>
	/// Updates times in place. Index i is the slot index because _RefreshSlots adds the buttons in
	/// slot order.
	/// </summary>
	private void _RefreshTime()
	{
		for(int i = 0 ; i < mListButton.Count; ++i)
		{
			if(mListButton[i] != null)
			{
				mListButton [i].SetData (i, GameSave.Instance.GetSlotModifyTime (i));
			}
		}
	}

    /// <summary>
    /// In upload mode a slot counts as new only when there is no local save and the cloud list has
    /// no entry at that index; for example, with two cloud saves, slots 0 and 1 are not new. In
    /// load mode empty slots are disabled. Each listener captures its own slotIndex parameter.
    /// </summary>
    private ButtonSaveSlot _AddButton(int slotIndex)
    {
        bool isExist = GameSave.Instance.IsExist(slotIndex);
        ButtonSaveSlot btn = Instantiate(mPrefabButton).GetComponent<ButtonSaveSlot>();
        btn.transform.SetParent(mGroupSave, false);
        btn.SetData(slotIndex, GameSave.Instance.GetSlotModifyTime(slotIndex));
		if (mIsSaveMode) {
			if (mIsUploadLocalSave) {
				btn.SetNew (!isExist && !(AccountManager.Instance.ListCloudSaveInfo.Count > slotIndex));
				btn.Button.onClick.AddListener (() => OnUploadButtonClicked (slotIndex)); 
			} else {
				btn.SetNew (!isExist);
				btn.Button.onClick.AddListener (() => OnSaveButtonClicked (slotIndex)); 
			}
		} else {
			btn.SetEnable (isExist);
			btn.Button.onClick.AddListener (() => OnLoadButtonClicked (slotIndex)); 
		}
        return btn;
    }

    /// <summary>
    /// Unsubscribes first so one reward saves once, then forces the save past the ad check.
    /// </summary>
    void onActionRewardedVideoFyberReceivedRewardEvent(string obj)
    {
        mAdsManager.onActionRewardedVideoFyberReceivedRewardEvent -= onActionRewardedVideoFyberReceivedRewardEvent;
        _SaveStep3("forceSave");
    }

    /// <summary>
    /// Once the video has loaded, the waiting dialog closes and the video is shown. The reward
    /// handler is removed before it is added, so it is never attached twice. A failed load is only
    /// reported.
    /// </summary>
    private void _OnSaveLoadAdComplete(bool loadDone)
    {
        PhoenixDebug.Log("PHX - ON SAVE LOAD ADS COMPLETE - loadDone = " + loadDone);
        if (loadDone)
        {
            mDialogLoadingAd.OnCloseClicked(string.Empty);
            mAdsManager.onActionRewardedVideoFyberReceivedRewardEvent -= onActionRewardedVideoFyberReceivedRewardEvent;
            mAdsManager.onActionRewardedVideoFyberReceivedRewardEvent += onActionRewardedVideoFyberReceivedRewardEvent;
			mAdsManager.ShowRewardedVideoFyber ();
        }
		else
		{
			mAdsManager.sendAppsFlyerAdViewEvent ("ad_failed", "save_game", "");
		}
    }

	/// <summary>
	/// Cleared on each save click and set by _OnSaveCompleted; OnSaveButtonDoneClicked saves only
	/// while it is false.
	/// </summary>
	private bool isSaveCompleted;

    private void _OnSaveCompleted(bool status)
    {
		isSaveCompleted = true;
		if(GameManager.mLoadingDialog != null)
		{
			GameManager.mLoadingDialog.FinishedLoading(string.Empty);
        }
		// For users who get ads, this also closes the loading-ad dialog if one was opened.
		if (isSaveCompleted && !AccountManager.Instance.IsNoAdsVersion && !AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion && mDialogLoadingAd != null) 
		{
			mDialogLoadingAd.OnCloseClicked ("true");
		}
		if(onSaveCompleted != null)
        {
            // bool.ToString passes the status on as "True" or "False".
            onSaveCompleted(status.ToString());
        }
    }

	private void _OnSaveSyncSuccess()
	{
		if (mDialogSyncing != null) 
		{
			mDialogSyncing.FinishedLoading ();
		}
		_RefreshSlots ();
	}

	/// <summary>
	/// Both error kinds offer the same buttons and retry callback; only the texts differ for
	/// TIMEOUT.
	/// </summary>
	private void _OnSaveSyncFail(AccountManager.ESaveSyncingError error)
	{
		if (mDialogSyncing != null) 
		{
			mDialogSyncing.FinishedLoading ();
		}
		string btnRetry = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_TRY_AGAIN");
		string btnContinue = MyLocalizationManager.LoadKey ("_DIALOG_BUTTON_CONTINUE");
		if (error == AccountManager.ESaveSyncingError.TIMEOUT) 
		{
			string title = MyLocalizationManager.LoadKey ("_DIALOG_TITLE_SAVE_SYNCING_TIMEOUT");
			string message = MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_SAVE_SYNCING_TIMEOUT");
			gameManager.CreateYesNoDialog (string.Empty, title, message, btnRetry, btnContinue, _OnClickSyncAgain);
		} 
		else 
		{
			string title = MyLocalizationManager.LoadKey ("_DIALOG_TITLE_SAVE_SYNCING_ERROR");
			string message = MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_SAVE_SYNCING_ERROR");
			gameManager.CreateYesNoDialog (string.Empty, title, message, btnRetry, btnContinue, _OnClickSyncAgain);
		}
	}

	/// <summary>
	/// Restarts the sync. If it is running, the callbacks are registered again and any old syncing
	/// dialog is replaced, which also stops Update from opening a second one.
	/// </summary>
	private void _OnClickSyncAgain(string data)
	{
		AccountManager.Instance.SyncSave ();
		if (AccountManager.Instance.IsSaveSyncing)
		{
			AccountManager.Instance.RegisterSaveSyncingCallback (_OnSaveSyncSuccess, _OnSaveSyncFail);
			if (mDialogSyncing != null) 
			{
				mDialogSyncing.FinishedLoading (string.Empty);
			}
			mDialogSyncing = gameManager.CreateLoadingDialog (string.Empty, MyLocalizationManager.LoadKey ("_DIALOG_SAVE_SYNCING"));
			mDialogSyncing.SetActiveButton (false);
		}
	}

    /// <summary>
    /// Dismissing the interstitial continues the load; the handler unsubscribes so a later
    /// interstitial does not start another load.
    /// </summary>
    private void onActionInterstitialDismissedEvent(string obj)
    {
        mAdsManager.onActionInterstitialDismissedEvent -= onActionInterstitialDismissedEvent;
        _LoadStep2();
    }

    /// <summary>
    /// Mirrors _OnSaveLoadAdComplete for loading: once an ad has loaded, the interstitial is shown
    /// and its dismissal continues the load.
    /// </summary>
    private void _OnLoadLoadAdComplete(bool loadDone)
    {
        if (loadDone)
        {
            mDialogLoadingAd.OnCloseClicked(string.Empty);
			mAdsManager.onActionInterstitialDismissedEvent += onActionInterstitialDismissedEvent;
			mAdsManager.ShowInterstitial ();
        }
        else
        {
			mAdsManager.sendAppsFlyerAdViewEvent ("ad_failed", "launch_game", "");
        }
    }

    /// <summary>
    /// Clears HasLocalSaveForReconnect whatever the status is; status itself is not read.
    /// </summary>
    private void _OnUploadCompleted(bool status)
	{
		PhoenixDebug.Log ("PHX - UPLOAD COMPLETED");
		AccountManager.Instance.HasLocalSaveForReconnect = false;
		if(GameManager.mLoadingDialog != null)
		{
			GameManager.mLoadingDialog.FinishedLoading(string.Empty);
		}
		_RefreshSlots ();
	}
}
