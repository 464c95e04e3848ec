/*
 * Handles the start menu's single-play and load buttons. Single play either starts the game at
 * once or first runs an interstitial ad. If no ad is ready yet, it shows a loading-ad dialog, and
 * the game starts after the ad is dismissed or the player presses done. Loading a save requires a
 * connection and sign-in, and it waits on any save sync in progress through a syncing dialog. That
 * dialog's success and failure callbacks decide whether the save/load dialog opens or a retry is
 * offered. dialogSyncing also marks that a sync wait is already on screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using MyClasses;


public class DialogStartGame : BaseGameDialog {

    private GameObject mCanvas;
    private MainMenuScene mainMenuScene;

    public BaseGameDialog prefabDialogSaveLoad;


    public BaseGameDialog prefabLoadingAd;
    private DialogLoadingAd dialogLoadingAd;

    private AdsManager _adManager;

    public GameObject loadButton;
    private string filePath;

    private DialogLoading dialogSyncing;

    // Use this for initialization
    void Start()
    {
        // Scene objects are looked up at Start; the ads manager comes from the main menu scene, so
        // the scene lookup must come first.
        mCanvas = GameObject.FindGameObjectWithTag("Canvas");
        mainMenuScene = mCanvas.GetComponent<MainMenuScene>();
        // Falls back to a scene search when the base dialog has no game manager set.
        if (gameManager == null)
        {
            gameManager = GameObject.FindObjectOfType<GameManager>();
        }
        _adManager = mainMenuScene.GetAdsManager();

    }


    /// <summary>
    /// Done in the loading-ad dialog closes it and starts the game without showing an ad.
    /// </summary>
    private void onButtonDoneClicked(GameObject sender)
    {
        dialogLoadingAd.OnCloseClicked("");
        // yeah it's done
        mainMenuScene.StartPhoenix();    

    }
    public void OnSinglePlayClicked()
    {
        // Offline players, the no-ads version and under-age players in ad-blocked regions skip the
        // ad; everyone else goes straight to the ad flow without a confirmation dialog.
        if (!NetworkManager.Instance.IsConnect
            || AccountManager.Instance.IsNoAdsVersion
            || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion)
            mainMenuScene.StartPhoenix();
        else
            _OnClickConfirmAds(null);
            
    }


    /// <summary>
    /// Asks before showing an ad; Yes runs the same ad flow as single play.
    /// </summary>
    private void _ShowAdsConfirmationForStart(string data)
    {
        string dialogTitle = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SEE_ADS_TO_SAVE_LOAD");
        string dialogContent = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SEE_ADS_TO_SAVE_LOAD");
        string dialogButtonYes = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES");
        string dialogButtonNo = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO");
        gameManager.CreateYesNoDialog(string.Empty, dialogTitle, dialogContent, dialogButtonYes, dialogButtonNo, _OnClickConfirmAds, null);
    }


    /// <summary>
    /// Also passed as the retry callback of the no-internet dialog, which is why it takes an
    /// optional string. The checks run in order: connection, sign-in, sync in progress, and only
    /// then the save/load dialog.
    /// </summary>
    public void OnLoadButtonClicked(string data = null)
    {
        if(!NetworkManager.Instance.IsConnect)
        {
            this.GameManager.CreateNoInternetSignInRequiredDialog(OnLoadButtonClicked);
        }
        else if (!AccountManager.Instance.IsAuthenticated)
        {
            ServicesManager.Instance.ShowRequiredSignIn();
        }
        else if (AccountManager.Instance.IsSaveSyncing)
        {
            // A second click while the syncing dialog is up does nothing, so callbacks are
            // registered once per wait.
            if (dialogSyncing == null)
            {
                AccountManager.Instance.RegisterSaveSyncingCallback(_OnSaveSyncSuccess, _OnSaveSyncFail);

                // Closes the shared loading dialog so only the syncing dialog shows; that dialog's
                // button is hidden so the player cannot dismiss it while waiting.
                if (GameManager.mLoadingDialog != null)
                    GameManager.mLoadingDialog.FinishedLoading(string.Empty);
                if (dialogSyncing != null)
                    dialogSyncing.FinishedLoading(string.Empty);

                dialogSyncing = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_SAVE_SYNCING"), null);
                dialogSyncing.SetActiveButton(false);
            }
        }
        else
        {
            _ShowDialogLoadSave();
        }
    }

    public void OnCloseButtonClicked()
    {
        sceneController.CurrentGameScene.CloseAllDialog(this, "");
    }





    /// <summary>
    /// Clears the syncing flag before opening so the next load click goes straight to the dialog;
    /// "load" is passed to the opened save/load dialog.
    /// </summary>
    private void _ShowDialogLoadSave(string data = null)
    {
        AccountManager.Instance.IsSaveSyncing = false;
        gameManager.DIALOG_OPENER.OpenDialog(prefabDialogSaveLoad, "load");
        
    }

  

    /// <summary>
    /// Clearing dialogSyncing lets a later load click start a fresh wait.
    /// </summary>
    private void _OnSaveSyncSuccess()
    {
        dialogSyncing.FinishedLoading(null);
        dialogSyncing = null;

        _ShowDialogLoadSave();
    }

    /// <summary>
    /// Both failure kinds offer the same choice with different text: try again restarts the sync,
    /// and continue opens the save/load dialog anyway.
    /// </summary>
    private void _OnSaveSyncFail(AccountManager.ESaveSyncingError error)
    {
        dialogSyncing.FinishedLoading(null);
        dialogSyncing = null;

        string dialogButtonYes = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_TRY_AGAIN");
        string dialogButtonNo = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CONTINUE");
        if(error == AccountManager.ESaveSyncingError.TIMEOUT)
        {
            string dialogTitle = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_TIMEOUT");
            string dialogContent = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_TIMEOUT");
            gameManager.CreateYesNoDialog(string.Empty, dialogTitle, dialogContent, dialogButtonYes, dialogButtonNo, _OnClickSyncAgain, _ShowDialogLoadSave);
        }
        else
        {
            string dialogTitle = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_ERROR");
            string dialogContent = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_ERROR");
            gameManager.CreateYesNoDialog(string.Empty, dialogTitle, dialogContent, dialogButtonYes, dialogButtonNo, _OnClickSyncAgain, _ShowDialogLoadSave);
        }


    }

    /// <summary>
    /// Called by the loading-ad dialog; only a successful load closes it and shows the
    /// interstitial, while false leaves it open.
    /// </summary>
    private void onFinishedLoad(bool loadDone)
    {
        if (loadDone)
        {
            dialogLoadingAd.OnCloseClicked("");

            // The dismissed handler is attached before showing so the game starts once the ad
            // closes.
            _adManager.onActionInterstitialDismissedEvent += onActionInterstitialDismissedEvent;

            _adManager.ShowInterstitial();        
        }
    }

    /// <summary>
    /// Unsubscribes before starting the game so a later dismissal of another ad does not start it
    /// again.
    /// </summary>
    private void onActionInterstitialDismissedEvent(string obj)
    {
        // clean our delegate
        _adManager.onActionInterstitialDismissedEvent -= onActionInterstitialDismissedEvent;
        mainMenuScene.StartPhoenix();


    }



    private void _OnClickConfirmAds(string data)
    {
        if (_adManager.IsInterstitialLoaded())
        {
            _adManager.onActionInterstitialDismissedEvent += onActionInterstitialDismissedEvent;
            _adManager.ShowInterstitial();
            _adManager.sendAppsFlyerAdViewEvent("successful_view", "launch_game");
        }
        else
        {

            // Opens the loading-ad dialog with a JSON config of localization keys and options; the
            // cast assumes the prefab's dialog is a DialogLoadingAd.
            dialogLoadingAd = (DialogLoadingAd)gameManager.DIALOG_OPENER.OpenDialog(prefabLoadingAd, "{\"title\":\"_DIALOG_ADS_LOADING\",\"btn-text-1\":\"_DIALOG_ADS_OK\",\"interstitial\":\"true\",\"count\":\"3\"}");
            if (dialogLoadingAd != null)
            {
                // The back button is disabled and the done button starts hidden, so the player
                // waits for onFinishedLoad.
                dialogLoadingAd.CanBeClosedByPhysicalBackBtn = false;
                dialogLoadingAd.onFinishedLoad += onFinishedLoad;
                dialogLoadingAd.onButtonDoneClicked += onButtonDoneClicked;
                dialogLoadingAd.SetActiveButtonDone(false);
                
            }
        }
    }

    /// <summary>
    /// Restarts the sync. If it reports syncing afterwards, the callbacks are registered again and
    /// a new syncing dialog replaces any open one. If the sync is not in progress after the call,
    /// nothing else happens here.
    /// </summary>
    private void _OnClickSyncAgain(string data)
    {
        AccountManager.Instance.SyncSave();

        if (AccountManager.Instance.IsSaveSyncing)
        {
            AccountManager.Instance.RegisterSaveSyncingCallback(_OnSaveSyncSuccess, _OnSaveSyncFail);

            if (GameManager.mLoadingDialog != null)
                GameManager.mLoadingDialog.FinishedLoading(string.Empty);
            if (dialogSyncing != null)
                dialogSyncing.FinishedLoading(string.Empty);

            dialogSyncing = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_SAVE_SYNCING"), null);
            dialogSyncing.SetActiveButton(false);
        }

    }
}
