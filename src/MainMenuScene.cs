/*
 * Drives the main menu scene: its buttons, the native banner ad, the news and feedback web views,
 * the path from the start button into the "Loading" scene, and the remove-ads purchase flow. Start
 * wires up injected managers and starts coroutines for sign-in, ad loading, banner refreshing and
 * topic subscriptions. Update polls each frame for a pending update dialog, the Escape key, a
 * cloud-save transfer prompt, age-gate changes and the news alert. Most actions go through dialogs
 * opened by gameManager.DIALOG_OPENER and finish in callbacks, so results arrive later through
 * delegates and ad manager events. The shared GameManager.mLoadingDialog acts as the busy marker
 * for purchases and the newsletter sign-up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using MyClasses;
using OnePF;

using Facebook.Unity;

using Zenject;

/// <summary>
/// Scene controller for the main menu; it relies on fields from BaseGameScene such as gameManager,
/// sceneController, GameSceneComponent and IsForeground, plus dependencies injected by the
/// container.
/// </summary>
public class MainMenuScene : BaseGameScene
{
    #region  Dialogs' prefabs
    public BaseGameDialog prefabAgeGate;
    public BaseGameDialog prefabSetting;
    public BaseGameDialog prefabEmail;
    public BaseGameDialog prefabSocial;
    public BaseGameDialog prefabStartGame;
    public BaseGameDialog prefabSaveLoad;
    public BaseGameDialog prefabLoadingAd;
    public BaseGameDialog prefabSignIn;
    public BaseGameDialog prefabRemoveAds;
    public BaseGameDialog prefabDorbetorForever;
    public BaseGameDialog prefabSubscribeNews;
    public BaseGameDialog prefabDialogControl;
    #endregion

    #region  SceneOpener
    public SceneOpener sceneOpener;
    #endregion

    #region Ad Loading Dialog
    public DialogLoadingAd dialogLoadingAd;
    #endregion

    #region  Webview
    public GameObject webviewNews;
    #endregion

    #region Alert
    public GameObject alertNoAds;
    public GameObject alertNews;
    #endregion

    #region No ads button
    public Button btnLeader;
    #endregion

    #region More apps
    public GameObject moreGamesButton;
    #endregion

    #region Leaderboard Button
    public Image leaderboardIcon;
    public Text leaderboardText;
    #endregion

    [System.NonSerialized]
    public bool hideDorbetorForever = false;

    private DialogDorbetorForever dialogDorbetorForever;

    private GameObject webViewIconLoading;
    private RectTransform webViewRectTrans;

    private DialogLoading dialogLoadingSync;

    private DialogConfirmation dialogNoAdsPurchaseSuccess;
    private DialogConfirmation dialogRemoveAdConfirmed;

    /// <summary>
    /// Built once, on the first settings click, and then reused for later settings dialogs.
    /// </summary>
    private List<EnumCollection.SettingsType> enabledSettingsTypeList;

    /// <summary>
    /// Last value seen of AgeGatePolicy.IsSocialNetworksAvailable; Update compares against it so
    /// the leaderboard button is rebuilt only when that flag changes.
    /// </summary>
    private bool isLastSocialAvailable;
    /// <summary>
    /// Time after which Update may reload news. OnEnable sets it 0.5 s ahead, and each reload
    /// pushes it 120 s further.
    /// </summary>
    private float timeUpdateAlert = 0.0f;

    /// <summary>
    /// Debounce flag for the start button. OnBtnStartClicked sets it, and ReenableStartButton
    /// clears it 0.5 s later.
    /// </summary>
    private bool startBtnClicked = false;
    
    const string key_game_loaded = "key_game_loaded";
    /// <summary>
    /// Kept in PlayerPrefs, so it survives restarts. Stored as 1 or 0, and read as true for any
    /// value above 0.
    /// </summary>
    public bool IsGameLoaded
    {
        get
        {
            return PlayerPrefs.GetInt(key_game_loaded, 0) > 0;
        }

        set
        {
            PlayerPrefs.SetInt(key_game_loaded, value ? 1 : 0);
        }
    }

    const string key_age_avaliable = "key_age_avaliable";
    /// <summary>
    /// Kept in PlayerPrefs the same way as IsGameLoaded; a missing key reads as false.
    /// </summary>
    public bool IsAgeAvaliable
    {
        get
        {
            return PlayerPrefs.GetInt(key_age_avaliable, 0) > 0;
        }

        set
        {
            PlayerPrefs.SetInt(key_age_avaliable, value ? 1 : 0);
        }
    }

    /// <summary>
    /// Set to 1 by OnSubscribe when the player submits an email address.
    /// </summary>
    const string key_email_filled = "key_email_filled";

    /// <summary>
    /// Set true in OnEnable and false in StartPhoenix, while the menu is handing over to the
    /// loading scene.
    /// </summary>
    public bool CanPlayMusic = false;

    [Inject]
    private IAPManager iapManager;

    #region dependency injection

    [Inject]
    protected AnalyticsManager _analyticsManager;
    [Inject]
    protected AdsManager _adManager;
    [Inject]
    protected AccountManager _accManager;
    [Inject]
    protected WebviewManager _webviewManager;
    [Inject]
    protected FacebookManager _facebookManager;
    [Inject]
    protected SaveManager saveManager;
    [Inject]
    protected CloudSaveManager cloudSaveManager;
    [Inject]
    protected GameInputController _inputController;

    #endregion

    protected ServicesManager _servicesManager;

    public Button btnNoAds;

    private DialogRemoveAds dialogRemoveAds;

    private DialogSubscribeNews dialogSubscribe;

    private bool isFirstCrossPromotion = true;

    [System.Serializable]
    public class MailChimpResult
    {
        public string type;
        public string title;
        public string status;
        public string detail;
        public string instance;
    }

    /// <summary>
    /// The setter writes the "no_ads_alert" PlayerPrefs key; RefreshAlert reads the getter.
    /// </summary>
    public bool IsNoAdsAlert
    {
        get
        {
            return false;
        }

        set
        {
            PlayerPrefs.SetInt("no_ads_alert", value ? 1 : 0);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Hides the leaderboard icon and moves the label to x = 0. The label's y stays the same,
        // so the text sits centred on its own.
        leaderboardIcon.gameObject.SetActive(false);
        leaderboardText.text = MyLocalizationManager.LoadKey("_SETTINGS_CONTROL_SETTINGS");
        leaderboardText.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(0.0f, leaderboardText.gameObject.GetComponent<RectTransform>().localPosition.y);

        // When a new version is flagged and no update dialog is being opened, Start returns at
        // once and none of the setup below runs on this call.
        if (PlayerPrefs.GetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, 0) == 1 && (!isCallingShowDialogUpdate))
        {
            StartCoroutine(ShowDialogUpdateNewVersion());
            return;
        }

        startBtnClicked = false;

        // Fills in dependencies that injection or an earlier Start did not supply, so later steps
        // can use them without null checks.
        if (_servicesManager == null)
        {
            _servicesManager = ServicesManager.Instance;
        }

        if (GameSceneComponent == null)
        {
            GameSceneComponent = new GameSceneComponent(this);
        }

        GameSceneComponent.UpdateNoAdsButton();

        GameSceneComponent.UpdateLeaderboardButton();
        
        RefreshAlert();

        isLastSocialAvailable = AgeGatePolicy.IsSocialNetworksAvailable;

        if (gameManager == null)
            gameManager = GameObject.FindObjectOfType<GameManager>();

        if (_accManager == null)
            _accManager = AccountManager.Instance;

        // Both web view children are looked up by name under webviewNews. OnEnableIconLoading
        // relies on webViewIconLoading being found here.
        if (webViewRectTrans == null)
            webViewRectTrans = MyUtilities.FindChildObject(webviewNews, "NewsWebview").GetComponent<RectTransform>();
        if (webViewIconLoading == null)
            webViewIconLoading = MyUtilities.FindChildObject(webviewNews, "IconLoading");

        if (_webviewManager != null)
            _webviewManager.onEnableIconLoading = OnEnableIconLoading;

        // A pending single sign-on is consumed here, so it runs only once. isSigningServer is set
        // before the coroutine starts, which makes WaitThenLoadAllAds wait for the sign-in.
        if (_servicesManager.SingleSignOn)
        {
            _servicesManager.SingleSignOn = false;
            _servicesManager.isSigningServer = true;
            StartCoroutine(WaitThenSignInGenesis());
        }

        PhoenixDebug.Log("TPX - TAPDAQ - FIRST TIME LAUNCH GAME: " + AgeGateGG.FirstTimeLauchGame);

        // Ads load through a coroutine, so they can wait for the scene to be registered and for
        // any server sign-in to finish.
        StartCoroutine(WaitThenLoadAllAds());
        
        StartCoroutine(CRRefreshNativeAds());

        //Show more games button if the the age gate isn't shown
        moreGamesButton.gameObject.SetActive(_accManager.ShowCrossPromotionOnStartUp || !_accManager.IsUnderAge);

        StartCoroutine(SubscribeTopics());

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Writes the default only when the key is missing, so a value the player already has is
        // kept.
        if (!PlayerPrefs.HasKey("key_fps_cap"))
        {
            PlayerPrefs.SetInt("key_fps_cap", 3);
        }

        // Arms the one-time cloud-save transfer prompt that Update shows; it is armed only when
        // the account is already authenticated.
        _accManager.IsReadyToPromptForCloudSaveTransfer = _accManager.IsAuthenticated;
    }

    /// <summary>
    /// Runs for as long as the scene is alive. Every 10 seconds it waits until the main-menu native
    /// ad is no longer loaded and then asks for a new one. While an ad stays loaded, the loop just
    /// waits.
    /// </summary>
    IEnumerator CRRefreshNativeAds()
    {
        while(true)
        {
            yield return new WaitForSeconds(10);
            yield return new WaitUntil(() => !GetAdsManager().IsNativeAdLoaded(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX));
            RefreshBanner();
        }
    }

    /// <summary>
    /// Subscribes to topics 3 seconds after Start instead of during it.
    /// </summary>
    IEnumerator SubscribeTopics()
    {
        yield return new WaitForSeconds(3f);
        FirebaseSubscribeTopic.SubscribeAppVersion();
        FirebaseSubscribeTopic.SubscribeUserPays();
    }

    void OnEnable()
    {
        // Turns off the game input controller while the menu is active. The first news check is
        // set for 0.5 s after enabling.
        _inputController.enabled = false;
        CanPlayMusic = true;

        timeUpdateAlert = UnityEngine.Time.time + 0.5f;
    }

    // Update is called once per frame
    void Update()
    {
        // check new version for apps
        if (UnityEngine.PlayerPrefs.GetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE) == 1 && (!isCallingShowDialogUpdate))
        {
            StartCoroutine(ShowDialogUpdateNewVersion());
        }

        // Escape is handled in priority order: close an open web view, quit if the forced update
        // dialog is up, ask to exit when this scene is in the foreground, and otherwise close the
        // top dialog.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (webviewNews != null && webviewNews.activeInHierarchy)
            {
                _webviewManager.Hide();
            }
            else if (dialogForceUpdateNewVersion != null)
            {
                Application.Quit();
            }
            else if (IsForeground)
            {
                string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_EXIT_GAME");
                string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_EXIT_GAME");
                string textButton1 = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES");
                string textButton2 = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO");

                gameManager.CreateYesNoDialog(string.Empty, title, content, textButton1, textButton2, onClickExit, null);
            }
            else
                ClosePopDialog("");
        }

        // Shows the transfer prompt only while every condition holds. The ready flag is cleared
        // first, so the prompt appears once for each time the flag is armed.
        if (NetworkManager.Instance.IsConnect && 
            _accManager.HasLocalSaveForReconnect && 
            _accManager.IsAuthenticated && 
            _accManager.IsPaidUser &&
            _accManager.IsReadyToPromptForCloudSaveTransfer)
        {
            _accManager.IsReadyToPromptForCloudSaveTransfer = false;

            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_CONNECTION_DETECTED");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_CONNECTION_DETECTED");
            string textButton1 = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK");
            string textButton2 = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");

            gameManager.CreateYesNoDialog(string.Empty, title, content, textButton1, textButton2, onClickSyncSave, null);
        }

        if (isLastSocialAvailable != AgeGatePolicy.IsSocialNetworksAvailable)
        {
            if (GameSceneComponent == null)
            {
                GameSceneComponent = new GameSceneComponent(this);
            }
            GameSceneComponent.UpdateLeaderboardButton();
            isLastSocialAvailable = AgeGatePolicy.IsSocialNetworksAvailable;
        }

        // Reloads news at most every 120 s and only when connected. For example, if the scene is
        // enabled at t = 10, the first reload happens after 10.5 and the next after 130.5.
        if (Time.time > timeUpdateAlert && NetworkManager.Instance.IsConnect)
        {
            timeUpdateAlert = Time.time + 120f;
            AccountManager.Instance.LoadNewsUpdate();
        }

        // Runs every frame so the alert badges follow the no-ads button state and the news flag.
        RefreshAlert();
    }

    void onClickExit(string data)
    {
        Application.Quit();
    }

    void onClickSyncSave(string data)
    {
        gameManager.DIALOG_OPENER.OpenDialog(prefabSaveLoad, "uploadLocalSave");
    }

    /// <summary>
    /// Handler for the ad loading dialog opened by _OnClickConfirmAds. On success it closes that
    /// dialog and shows the interstitial, and StartPhoenix waits for the dismissal. On failure it
    /// only reports a failed ad view, so the player continues with the done button.
    /// </summary>
    void onStartPhoenixFinishedLoad(bool loadDone)
    {
        if (loadDone)
        {
            dialogLoadingAd.OnCloseClicked("");
            _adManager.onActionInterstitialDismissedEvent += onActionInterstitialDismissedEvent;

            _adManager.ShowInterstitial();
        }
        else
        {
            _adManager.sendAppsFlyerAdViewEvent("ad_failed", "launch_game");
        }
    }

    /// <summary>
    /// Unsubscribes before starting the game, so a later interstitial dismissal cannot call
    /// StartPhoenix a second time.
    /// </summary>
    void onActionInterstitialDismissedEvent(string obj)
    {
        _adManager.onActionInterstitialDismissedEvent -= onActionInterstitialDismissedEvent;
        StartPhoenix();
    }

    public void onStartPhoenixButtonDoneClicked(GameObject sender)
    {
        dialogLoadingAd.OnCloseClicked("");
        StartPhoenix();
    }

    /// <summary>
    /// On success it closes the loading dialog, shows more apps if they are ready, listens for the
    /// cross-promotion dismissal and resets IsGameLoaded. On failure it closes the dialog only
    /// while the more-games phase flag is set, and clears that flag.
    /// </summary>
    void onMoreAppFinishedLoad (bool loadDone) {
        PhoenixDebug.Log("ADS FINISHED LOADING");
        if (loadDone) {
            PhoenixDebug.Log("ADS LOADING SUCCESS");
            dialogLoadingAd.OnCloseClicked("");
            if (_adManager.IsMoreAppsReady()) {
                _adManager.ShowMoreApps();
            }

            _adManager.onActionCrossPromotionDismissedEvent += OnActionCrossPromotionDismissedEvent;
            IsGameLoaded = false;
        } else {
            if (_adManager.isInMoreGamesPhase) {
                _adManager.isInMoreGamesPhase = false;
                dialogLoadingAd.OnCloseClicked("");
                PhoenixDebug.Log("ADS LOADING FAILED BUT MORE GAMES SCREEN IS SHOWING, CLOSING ADS LOADING DIALOG");
            }
            else {
                PhoenixDebug.Log("ADS LOADING FAILED");
            }
        }
    }

    /// <summary>
    /// Removes itself first so it fires once for each subscription. It may then offer the
    /// newsletter dialog, and it always clears both more-games flags so the button can open the
    /// screen again.
    /// </summary>
    void OnActionCrossPromotionDismissedEvent(string obj) {
        PhoenixDebug.Log("TAPDAQ CROSS PROMO DISMISSED");
        _adManager.onActionCrossPromotionDismissedEvent -= OnActionCrossPromotionDismissedEvent;
        if (!_accManager.IsEmailFilled && !DialogSubscribeNews.HideSubscribeDialog && !_accManager.IsUnderAge)
        {
            ShowSubscribeDialog();
        }

		_adManager.isInMoreGamesPhase = false;
		_adManager.isShowingNativeMoreGamesScreen = false;
    }

    public void onMoreAppButtonDoneClicked (GameObject sender) {
        dialogLoadingAd.OnCloseClicked("");
    }

    /// <summary>
    /// Checks run in order: no connection shows a dialog whose retry calls this method again, an
    /// unauthenticated player is asked to sign in, and only then does the remove-ads dialog open.
    /// It opens only if a subscription or a one-time purchase is still available to buy.
    /// </summary>
    public void OnNoAdsButtonClicked(string data)
    {
        IsNoAdsAlert = false;
        RefreshAlert();

        PhoenixDebug.Log("TPX - ON NO ADS BUTTON CLICKED" + 
            "\n - AccountManager.Instance.isSubscriptionAllowed : " + AccountManager.Instance.isSubscriptionAllowed +
            "\n - !AccountManager.Instance.IsSubscribeUser      : " + !AccountManager.Instance.IsSubscribeUser +
            "\n - AccountManager.Instance.isProductionAllowed   : " + AccountManager.Instance.isProductionAllowed +
            "\n - !AccountManager.Instance.IsPremiumUser        : " + !AccountManager.Instance.IsPremiumUser);

        if (!NetworkManager.Instance.IsConnect)
        {
            gameManager.CreateNoInternetSignInRequiredDialog(OnNoAdsButtonClicked, null, null, this);
        }
        else if (!_accManager.IsAuthenticated)
        {
            ServicesManager.Instance.ShowRequiredSignIn();
        }
        else if ((AccountManager.Instance.isSubscriptionAllowed && !AccountManager.Instance.IsSubscribeUser)
                 || (AccountManager.Instance.isProductionAllowed && !AccountManager.Instance.IsPremiumUser))
        {
            // Links the dialog's two purchase options to this scene's purchase methods.
            dialogRemoveAds = (DialogRemoveAds)gameManager.DIALOG_OPENER.OpenDialog(prefabRemoveAds);

            dialogRemoveAds.RemoveAdsThisGame = RemoveAdsThisGame;
            dialogRemoveAds.RemoveAdsAllGames = RemoveAdsAllGames;
        }
    }

    public void OnBtnSettingsClicked()
    {
        // The dialog is configured only when the opener returns one; EmulationBoot is called
        // either way.
        DialogSettings dialogSetting = (DialogSettings)gameManager.DIALOG_OPENER.OpenDialog(prefabSetting);

        if (dialogSetting != null)
        {
            string dialogTitle = MyLocalizationManager.LoadKey("_SETTINGS_TITLE");

            if (enabledSettingsTypeList == null)
            {
                enabledSettingsTypeList = new List<EnumCollection.SettingsType>();
                // Collects every value of SettingsType, so every settings section is enabled; the
                // Contains check stops duplicate values from being added twice.
                foreach (EnumCollection.SettingsType type in System.Enum.GetValues(typeof(EnumCollection.SettingsType)))
                {
                    if (!enabledSettingsTypeList.Contains(type))
                        enabledSettingsTypeList.Add(type);
                }
            }

            // Hands the menu's background music to the settings dialog; a MainMenuAnimator is
            // expected to exist in the scene.
            AudioClip backgroundMusic = FindObjectOfType<MainMenuAnimator>().backgroundMusic;

            dialogSetting.Preconfigure(this, backgroundMusic, dialogTitle, enabledSettingsTypeList);
            dialogSetting.onBtnFBInvitedClicked = Invite_Social;
        }
        _analyticsManager.EmulationBoot();
    }

    void DisplayDebugText()
    {
        // Writes the no-ads and paid flags into the start button's "BottomLabel" child.
        GameObject button = GameObject.Find("ButtonStart");

        foreach (Transform t in button.transform)
        {
            if (t.name == "BottomLabel")
            {
                string content = "IsNoAd: " + _accManager.IsNoAdsVersion + " | " + "IsPaidUser: " + _accManager.IsPaidUser;
                t.gameObject.GetComponent<Text>().text = content;
            }
        }
    }

	public void OnBtnSocialClicked(string data)
	{
		_analyticsManager.EmulationBoot();
		gameManager.DIALOG_OPENER.OpenDialog(prefabDialogControl);
	}

    public void OnBtnEmailClicked()
    {
        _analyticsManager.EmulationBoot();
        gameManager.DIALOG_OPENER.OpenDialog(prefabEmail);
    }

    /// <summary>
    /// Only one of four branches runs: resume or start over when a local paid save exists, the
    /// rate-us dialog, the newsletter dialog (from the 3rd app open onward, when connected and the
    /// player is eligible), or going straight to GoToActionPhase. Each of the dialogs calls
    /// GoToActionPhase when it finishes.
    /// </summary>
    public void OnBtnStartClicked()
    {
        // Repeated taps within 0.5 s are ignored, so two dialogs cannot open at once.
        if (startBtnClicked)
            return;
        startBtnClicked = true;

        _analyticsManager.EmulationBoot();

        if (AccountManager.Instance.HasLocalSaveForReconnect && AccountManager.Instance.IsLocalPaidUser)
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_HAVE_LOCAL_SAVE_NO_INTERNET");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_HAVE_LOCAL_SAVE_NO_INTERNET");
            string textButton1 = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_RESUME");
            string textButton2 = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_START_OVER");

            gameManager.CreateYesNoDialog(string.Empty, title, content, textButton1, textButton2, ResumeLocalSave, StartOver);

        }
        else if (gameManager.ShouldShowRateUsDialog(GameManager.RateUsPlacement.MainMenu))
        {
            Dialog2Buttons dialog = gameManager.CreateRateUsDialog(OpenAppStore, OpenFeedbackDialog, GoToActionPhase);
            dialog.onClosePopDialogAction += CloseRateUsDialog;
        }
        else if (_analyticsManager.CacheCountAppOpen >= 3 && NetworkManager.Instance.IsConnect && !AccountManager.Instance.IsEmailFilled && !DialogSubscribeNews.HideSubscribeDialog && !_accManager.IsUnderAge)
        {
            dialogSubscribe = (DialogSubscribeNews)gameManager.DIALOG_OPENER.OpenDialog(prefabSubscribeNews);
            dialogSubscribe.onSubscribe = OnSubscribe;
            // The game continues when the newsletter dialog closes, whether or not the player
            // subscribed.
            dialogSubscribe.closeAction += GoToActionPhase;
        }
        else
        {
            GoToActionPhase();
        }

        PhoenixDebug.Log("APP OPEN TIMES: " + _analyticsManager.CacheCountAppOpen);

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.SELECT);
        }

        // Invoke looks the method up by its name string, so renaming ReenableStartButton would
        // leave the button locked after the first tap.
        Invoke("ReenableStartButton", 0.5f);
    }

    void ReenableStartButton()
    {
        startBtnClicked = false;
    }

    void OpenAppStore(string data = null)
    {
        gameManager.OpenAppStore();
        GoToActionPhase();
    }

    void CloseRateUsDialog(GameObject sender = null)
    {
        GoToActionPhase();
    }

    /// <summary>
    /// With any saved games, the start game dialog is opened. Otherwise the game starts directly,
    /// or goes through an interstitial when ads apply and there is a connection.
    /// </summary>
    void GoToActionPhase(string data = null)
    {
        if (GameSave.Instance.CountSave > 0)
        {
            gameManager.DIALOG_OPENER.OpenDialog(prefabStartGame);
        }
        else
        {
            // If having no available internet or user has paid, just start phoenix
            if (!NetworkManager.Instance.IsConnect || AccountManager.Instance.IsNoAdsVersion
                || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion)
            {
                StartPhoenix();
            }
            else
            {
                _OnClickConfirmAds();
            }
        }
    }

    void OpenFeedbackDialog(string data = null)
    {
        // When offline, the no-internet dialog's retry calls this method again.
        if (!NetworkManager.Instance.IsConnect)
        {
            gameManager.CreateNoInternetDialog("", OpenFeedbackDialog);
        }
        else
        {
            // Brings the web view container to the front of its siblings before showing it, and
            // hides the native banner so it does not cover the page.
            webviewNews.transform.SetAsLastSibling();
            webviewNews.SetActive(true);

            _webviewManager.Show(_webviewManager.LinkContact, webViewRectTrans, isRichContent: true, openSysBrowserIfConnectionFail: true, onCloseCallBack: OnCloseFeedbackDialog);
            HideNativeBanner();
            OnEnableIconLoading(true);
        }

        if (gameManager.SOUND_ENABLE)
            AudioController.PlaySfx(SFX_ID.OPEN);
    }

    /// <summary>
    /// Called when the feedback page closes; after cleanup, the game start continues.
    /// </summary>
    void OnCloseFeedbackDialog()
    {
        if (webviewNews != null)
            webviewNews.SetActive(false);

        OnEnableIconLoading(false);

        if (gameManager.SOUND_ENABLE)
            AudioController.PlaySfx(SFX_ID.CLOSE);

        GoToActionPhase();
    }

    /// <summary>
    /// If an interstitial is ready it is shown now, and the dismissal handler starts the game.
    /// Otherwise a loading dialog that back cannot close waits for an ad, and its done button
    /// starts hidden; onStartPhoenixFinishedLoad and onStartPhoenixButtonDoneClicked decide what
    /// happens next.
    /// </summary>
    void _OnClickConfirmAds()
    {
        if (_adManager.IsInterstitialLoaded())
        {
            _adManager.onActionInterstitialDismissedEvent += onActionInterstitialDismissedEvent;
            _adManager.ShowInterstitial();
            _adManager.sendAppsFlyerAdViewEvent("successful_view", "launch_game");
        } else {
            // The dialog's title, button text and options come in as a JSON string of localization
            // keys and values.
            dialogLoadingAd = (DialogLoadingAd)gameManager.DIALOG_OPENER.OpenDialog(prefabLoadingAd, "{\"title\":\"_DIALOG_ADS_LOADING\",\"btn-text-1\":\"_DIALOG_ADS_OK\",\"interstitial\":\"true\",\"count\":\"3\"}");
            if (dialogLoadingAd != null) {
                dialogLoadingAd.CanBeClosedByPhysicalBackBtn = false;
                dialogLoadingAd.onFinishedLoad += onStartPhoenixFinishedLoad;
                dialogLoadingAd.onButtonDoneClicked += onStartPhoenixButtonDoneClicked;
                dialogLoadingAd.SetActiveButtonDone(false);
            }
        }
    }

    /// <summary>
    /// When offline, the no-internet dialog's retry calls this method again. The
    /// isShowingNativeMoreGamesScreen flag stops a second show while one is open.
    /// </summary>
    public void OnBtnMoreGameClicked(string data = null) {

        if (!NetworkManager.Instance.IsConnect)
        {
            gameManager.CreateNoInternetDialog("", OnBtnMoreGameClicked);
            return;
        }

        if (_adManager.IsMoreAppsReady()) {
            PhoenixDebug.Log("TAPDAQ IS SHOWING NATIVE MORE GAMES SCREEN: " + _adManager.isShowingNativeMoreGamesScreen);
            if (!_adManager.isShowingNativeMoreGamesScreen) {
                _adManager.isShowingNativeMoreGamesScreen = true;
                _adManager.ShowMoreApps();
            }
        }
    }

    public void OnBtnNewsClicked(string data)
    {
        _analyticsManager.EmulationBoot();

        if (!NetworkManager.Instance.IsConnect)
        {
            gameManager.CreateNoInternetDialog("", OnBtnNewsClicked);
        }
        else
        {
            // Clears the news flag and refreshes the badge before the page opens, so the alert
            // goes away at once.
            AccountManager.Instance.IsNewNews = false;
            RefreshAlert();

            webviewNews.transform.SetAsLastSibling();
            webviewNews.gameObject.SetActive(true);

            _webviewManager.Show(_webviewManager.LinkNews, webViewRectTrans, true, true, true, OnCloseNews);
            HideNativeBanner();
            OnEnableIconLoading(true);
        }

        if (gameManager.SOUND_ENABLE)
            AudioController.PlaySfx(SFX_ID.OPEN);
    }

    /// <summary>
    /// Leaves the menu: opens the "Loading" scene, stops music and hides and destroys the banner
    /// ads, so none carry over into the game.
    /// </summary>
    public void StartPhoenix(string data = null)
    {
        sceneOpener.OpenScene("Loading");
        StopMusic();
	    CanPlayMusic = false;
        HideNativeBanner();
        _adManager.DestroyBanner();
    }

    /// <summary>
    /// Deletes the save in slot -1 and clears the current path, so the game starts with no file
    /// loaded.
    /// </summary>
    void StartOver(string data = null)
    {
        _accManager.HasLocalSaveForReconnect = false;
        GameSave.Instance.Delete(-1);
        GameSave.Instance.CurFilePath = null;

        StartPhoenix();
    }

    /// <summary>
    /// Points the current file path at slot -1, the same slot StartOver deletes, so the game loads
    /// that local save.
    /// </summary>
    void ResumeLocalSave(string data = null)
    {
        _accManager.HasLocalSaveForReconnect = false;
        GameSave.Instance.CurFilePath = GameSave.Instance.GetSlotPath(-1);

        StartPhoenix();
    }

    /// <summary>
    /// Polls every 0.5 s until the scene controller has a current scene. It signs in only with a
    /// previous sign-in and a valid token; otherwise it clears isSigningServer, which lets
    /// WaitThenLoadAllAds go on.
    /// </summary>
    public IEnumerator WaitThenSignInGenesis()
    {
        while (sceneController.CurrentGameScene == null)
            yield return new WaitForSeconds(0.5f);

        if (_servicesManager.hasSignedInBefore && _servicesManager.isAccessTokenValid())
        {
            _servicesManager.SignIn(_servicesManager.SelfSignInCallBack, true);
        }
        else
            _servicesManager.isSigningServer = false;
    }

    /// <summary>
    /// The wait ends as soon as a current scene exists or no server sign-in is running, whichever
    /// comes first.
    /// </summary>
    public IEnumerator WaitThenLoadAllAds()
    {
        while (sceneController.CurrentGameScene == null && _servicesManager.isSigningServer)
        {
            yield return new WaitForSeconds(0.2f);
        }
        LoadAllAds();
        // On first launch it opens the DorbetorForever offer 1 s after ads load and then marks
        // first launch done, enabling push, social and ads in the age-gate policy. On later
        // launches it may show the cross-promotion, from the second app open onward, and checks
        // connectivity.
        if (AgeGateGG.FirstTimeLauchGame)
        {
            if (NetworkManager.Instance.IsConnect)
            {
                AccountManager.Instance.LoadPremiumPrice();
            }

            yield return new WaitForSeconds(1.0f);
            dialogDorbetorForever = (DialogDorbetorForever)gameManager.DIALOG_OPENER.OpenDialog(prefabDorbetorForever);
            dialogDorbetorForever.SetupIAPManager(iapManager);
            dialogDorbetorForever.RemoveAdsThisGame = RemoveAdsThisGame;
            AgeGateGG.FirstTimeLauchGame = false;
            AgeGatePolicy.IsPushNotificationsAvailable = true;
            AgeGatePolicy.IsSocialNetworksAvailable = true;
            AgeGatePolicy.IsAdsAvailable = true;
        }
        else
        {
            if (_accManager.ShowCrossPromotionOnStartUp)
            {
                PhoenixDebug.Log("TAPDAQ CALL XPROMO ON START MAINMENU | APPOPEN = " + _analyticsManager.CacheCountAppOpen);
                if (!_adManager.hasXPromoShowed && _analyticsManager.CacheCountAppOpen > 1)
                {
                    ShowXPromotion();
                }
            }
            else
            {
                PhoenixDebug.Log("TAPDAQ SHOW ADS ON START UP = FALSE");
            }

            if (!NetworkManager.Instance.IsConnect)
            {
                // Checks the connection again with a 2.5 s argument before warning the player.
                NetworkManager.Instance.CheckConnection(NonPayerOffline, 2.5f);
            }
        }
    }

	/// <summary>
	/// The warning appears only when the recheck failed and the network manager still reports no
	/// connection.
	/// </summary>
	private void NonPayerOffline(bool online)
	{
		if (!online && !NetworkManager.Instance.IsConnect)
		{
			GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_TITLE"), MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_BODY"));
		}
	}

    /// <summary>
    /// Refreshes the ads through GameSceneComponent, then resets the persisted game-loaded flag.
    /// </summary>
    public void LoadAllAds ()
    {
        GameSceneComponent.UpdateAds();
        if(IsGameLoaded)
            IsGameLoaded = false;
    }

    /// <summary>
    /// The dismissal handler is attached before showing, so it is in place even if the promotion
    /// shows at once. When nothing is ready, the ad manager is asked to show it after loading.
    /// hasXPromoShowed is set in both cases.
    /// </summary>
    public void ShowXPromotion()
    {
        PhoenixDebug.Log("TAPDAQ SHOWXPROMOTION CALLED");
        _adManager.onActionCrossPromotionDismissedEvent += OnActionCrossPromotionDismissedEvent;
        if (_adManager.IsXPromotionReady("main_menu"))
        {
            _adManager.ShowXPromotion("main_menu");
        } else
        {
            _adManager.AutoShowXPromotionAfterLoading(true);
        }

        _adManager.hasXPromoShowed = true;
    }

    public void SetLoadFilePath(string filepath)
    {
        gameManager.LoadFilePath = filepath;
    }

    /// <summary>
    /// Attaches the loaded handler only when the event has no subscribers, so repeated refreshes do
    /// not stack handlers. The banner is kept hidden until that handler decides whether to show it.
    /// </summary>
    public void RefreshBanner()
    {
        if (_adManager.onActionBannerLoadedEvent == null)
        {
            _adManager.onActionBannerLoadedEvent += onActionBannerLoadedEvent;
        }

        LoadNativeBanner();
        HideNativeBanner();
    }

    /// <summary>
    /// Unsubscribes after one call, so RefreshBanner can attach it again next time. The banner is
    /// shown only in the foreground and only when ads apply to this player.
    /// </summary>
    void onActionBannerLoadedEvent(string arg)
    {
        _adManager.onActionBannerLoadedEvent -= onActionBannerLoadedEvent;

        if (IsForeground)
        {
            if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion)
                HideNativeBanner();
            else
                ShowNativeBanner();
        } else
        {
            HideNativeBanner();
        }
    }

    /// <summary>
    /// Shows the banner again after the news page closes, unless the player has no-ads or is under
    /// age in a region where ads are blocked.
    /// </summary>
    void OnCloseNews()
    {
        if (webviewNews != null)
        {
            webviewNews.gameObject.SetActive(false);

            if (!AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion && !AccountManager.Instance.IsNoAdsVersion)
                ShowNativeBanner();
        }
            
        OnEnableIconLoading(false);

        if (gameManager.SOUND_ENABLE)
            AudioController.PlaySfx(SFX_ID.CLOSE);
    }

    /// <summary>
    /// Keeps the banner in step with the scene's visibility: shown in the foreground when ads
    /// apply, and hidden in the background.
    /// </summary>
    public override void OnBecomeForeground()
    {
        base.OnBecomeForeground();
        if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion)
            HideNativeBanner();
        else
            ShowNativeBanner();
    }

    public override void OnBecomeBackground()
    {
        base.OnBecomeBackground();
        HideNativeBanner();
    }

    public AdsManager GetAdsManager()
    {
        return _adManager;
    }

    /// <summary>
    /// If injection gave no FacebookManager, it is looked up on the "GameCore(Clone)" object.
    /// </summary>
    public void Invite_Social(GameObject sender = null)
    {
        if (_facebookManager == null)
        {
            _facebookManager = GameObject.Find("GameCore(Clone)").GetComponent<FacebookManager>();
        }

        _facebookManager.OnInvite();
    }

    void OnEnableIconLoading(bool status)
    {
        webViewIconLoading.SetActive(status);
    }

    #region  Remove ad
    /// <summary>
    /// An existing loading dialog means a purchase is already running, so the tap is ignored.
    /// </summary>
    public void RemoveAdsThisGame()
    {
        if (GameManager.mLoadingDialog == null)
        {
            purchaseItem("RemoveAdsThisGame");
        }
    }

    public void RemoveAdsAllGames()
    {
        if (GameManager.mLoadingDialog == null)
        {
            purchaseItem("RemoveAdsAllGames", true);
        }
    }

    /// <summary>
    /// Replaces any open loading dialog with a processing dialog that has no button, then starts a
    /// one-time purchase or a subscription. The result arrives in OnPurchaseSuccessed or
    /// OnPurchaseFailed.
    /// </summary>
    public void purchaseItem(string productID, bool isSubscription = false)
    {
        PhoenixDebug.Log("TPX - purchaseItem CALLED");
        string title = MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING");
        if (GameManager.mLoadingDialog != null)
            GameManager.mLoadingDialog.FinishedLoading();
        GameManager.mLoadingDialog = gameManager.CreateLoadingDialog("", title);
        GameManager.mLoadingDialog.SetActiveButton(false);
        if (!isSubscription)
        {
            iapManager.purchaseProduct(productID, OnPurchaseSuccessed, OnPurchaseFailed);
        } else {
            iapManager.purchaseSubscription(productID, OnPurchaseSuccessed, OnPurchaseFailed);
        }
    }

    /// <summary>
    /// A purchase counts as a subscription when its SKU matches
    /// GameConfigs.Android_SubscriptionItem. The processing dialog is rebuilt while the payment is
    /// verified server-side with the selected SKU's currency, and the result goes to
    /// _OnCheckPayment.
    /// </summary>
    void OnPurchaseSuccessed(Purchase purchaseInfo)
    {
        PhoenixDebug.Log("TPX - OnPurchaseSuccess CALLED");
        bool isSubscription = false;
        if (purchaseInfo.Sku == GameConfigs.Android_SubscriptionItem)
        {
            isSubscription = true;
        }
        PhoenixDebug.Log("TPX - OnPurchaseSuccessed: " + purchaseInfo);
        if (GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading();
            GameManager.mLoadingDialog = null;
        }
        if (purchaseInfo != null)
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING");
            GameManager.mLoadingDialog = gameManager.CreateLoadingDialog("", title);
            GameManager.mLoadingDialog.SetActiveButton(false);

            _accManager.VerifyGooglePayment(purchaseInfo, iapManager.selectedSku.CurrencyCode, _OnCheckPayment, isSubscription);
        }
    }



    /// <summary>
    /// Closes the processing dialog. Only an "Item Already Owned" message gets a dialog for the
    /// player; other failures are just logged.
    /// </summary>
    void OnPurchaseFailed(int error, string message)
    {
        PhoenixDebug.LogError("TPX - OnPurchaseFailed: eror: " + error + " ; message: " + message);
        if (GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading();
            GameManager.mLoadingDialog = null;
        }
        if (message.Contains("Item Already Owned"))
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_ALREADY_OWNED");

            GameManager.CreateConfirmationDialog(string.Empty, title, content);
        }
    }

    /// <summary>
    /// The reply is one of three kinds. Empty means the purchase could not be made. Text containing
    /// "ERROR:" is shown as it stands. Anything else is a payment id. The role upgrade waits until
    /// the player confirms the success dialog, which passes the id on as confirmData.
    /// </summary>
    void _OnCheckPayment(string msg)
    {
        PhoenixDebug.Log("TPX - _OnCheckPayment CALLED - PAYMENT ID: " + msg);
        // Clears the selected SKU so the next purchase starts fresh.
        iapManager.selectedSku = null;
        if (string.IsNullOrEmpty(msg))
        {
            GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR" ), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_CANT_BUY"));
        }
        else if (msg.Contains("ERROR:"))
        {
            GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR"), msg);
        }
        else
        {
            FirebaseSubscribeTopic.SubscribeUserPays();
            //Make title
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS");
            //Make content
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_SUCCESS");
            dialogNoAdsPurchaseSuccess = GameManager.CreateConfirmationDialog(string.Empty, title, content);
            dialogNoAdsPurchaseSuccess.confirmAction = ClampUserRole;
            dialogNoAdsPurchaseSuccess.confirmData = msg;
        }
    }

    /// <summary>
    /// Runs when the player confirms the success dialog, with the payment id as its argument. It
    /// closes any loading dialog, tells an open DorbetorForever dialog the purchase succeeded, and
    /// asks the account manager to upgrade the role.
    /// </summary>
    void ClampUserRole(string paymentID)
    {
        PhoenixDebug.Log("TPX - ClampUserRole: " + paymentID);
        if (GameManager.mLoadingDialog != null)
        {
            PhoenixDebug.Log("TPX - ClampUserRole - GameManager.mLoadingDialog != null - CLOSING mLoadingDialog");
            GameManager.mLoadingDialog.FinishedLoading();
            GameManager.mLoadingDialog = null;
        }
        if (dialogDorbetorForever != null)
        {
            dialogDorbetorForever.PurchaseSuccess();
        }
        _accManager.ClampUserRole(paymentID, ClampUserRoleCallback);
    }



    /// <summary>
    /// A reply containing "ERROR:" is an error, and its code is the text after the last colon. For
    /// example, "ERROR:120" gives "120", which shows the already-used dialog; any other code goes
    /// through a connection check. Any other reply is success.
    /// </summary>
    void ClampUserRoleCallback(string msg)
    {
        PhoenixDebug.Log("ClampUserRoleCallback.msg: " + msg);

        if (msg.Contains("ERROR:"))
        {
            string errorCode = msg.Substring(msg.LastIndexOf(":") + 1);

            PhoenixDebug.Log("Cannot upgrade User's Role");

            if (errorCode == "120")
            {
                //Make title
                string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_UPDATE_USER_ERROR_ALREADY_USE");
                //Make content
                string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_UPDATE_USER_ERROR_ALREADY_USE");
                GameManager.CreateConfirmationDialog(string.Empty, title, content);
            }
            else
            {
                StartCoroutine(ServicesManager.Instance.checkInternetConnection(ClampUser_Error));
            }
        }
        else
        {
            string content = string.Empty;
            // The message depends on the role now held: premium gives the this-game text and
            // subscriber gives the all-games text; with neither, the content stays empty.
            if (AccountManager.Instance.IsPremiumUser)
            {
                content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME");
            }
            else if (AccountManager.Instance.IsSubscribeUser)
            {
                content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME");
            }
            PhoenixDebug.Log("TPX - CLAMP USER ROLE CALLBACK" +
                "\n - IS PREMIUM USER: " + AccountManager.Instance.IsPremiumUser +
                "\n - IS NO ADS VERSION: " + AccountManager.Instance.IsNoAdsVersion);
            dialogRemoveAdConfirmed = GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_REMOVE_ADS_TITLE"), content, CloseAllDialogsAfterBuyingNoAdsSuccess);


            // Refreshes the ads, the no-ads button and the badges so the menu matches the upgraded
            // role.
            GameSceneComponent.UpdateAds();
            GameSceneComponent.UpdateNoAdsButton();
            RefreshAlert();
        }
    }

    /// <summary>
    /// Called when the remove-ads confirmation is accepted; it passes that dialog to CloseAllDialog
    /// on the current scene.
    /// </summary>
    void CloseAllDialogsAfterBuyingNoAdsSuccess(string msg = "")
    {
        sceneController.CurrentGameScene.CloseAllDialog(dialogRemoveAdConfirmed);
    }

    /// <summary>
    /// Without a connection, the generic connection error is shown; otherwise the restore-purchase
    /// error dialog is shown.
    /// </summary>
    void ClampUser_Error(bool isConnected)
    {
        if (!isConnected)
        {
            ServicesManager.Instance.showConnectionError();
        }
        else
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_ERROR");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_ERROR");
            GameManager.CreateConfirmationDialog(string.Empty, title, content);
        }
    }
    #endregion

    /// <summary>
    /// The no-ads badge needs both an interactable no-ads button and IsNoAdsAlert; the news badge
    /// follows IsNewNews.
    /// </summary>
    public void RefreshAlert()
    {
        alertNoAds.SetActive(btnNoAds.interactable && IsNoAdsAlert);
        alertNews.SetActive(AccountManager.Instance.IsNewNews);
    }
    public void ShowNativeBanner()
    {
        // Shows the banner only when the main-menu native ad has loaded; hiding, below, needs no
        // such check.
        if(_adManager.IsNativeAdLoaded(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX))
        {
            _adManager.ShowNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX, isShow: true);
        }
    }

    public void HideNativeBanner()
    {
        _adManager.ShowNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX, isShow: false);
    }

    public void LoadNativeBanner()
    {
        _adManager.LoadNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX);
    }


    /// <summary>
    /// Offers the newsletter only on the first cross-promotion dismissal in this scene instance,
    /// and only if the game manager allows it and the player is at least the email collection age.
    /// The flag is cleared even when the dialog is not shown.
    /// </summary>
    private void ShowSubscribeDialog()
    {
        if (isFirstCrossPromotion && gameManager.ShouldShowSubscribeDialog() && AccountManager.Instance.UserAge >= AgeGatePolicy.EMAIL_COLLECTION_AGE)
        {
            dialogSubscribe = (DialogSubscribeNews)gameManager.DIALOG_OPENER.OpenDialog(prefabSubscribeNews);
            dialogSubscribe.onSubscribe = OnSubscribe;
        }

        isFirstCrossPromotion = false;
    }

    /// <summary>
    /// Records that an email was given before the request is sent, whatever its result.
    /// </summary>
    private void OnSubscribe(string data = null)
    {
        PlayerPrefs.SetInt(key_email_filled, 1);
        StartCoroutine(SubscribeNews(data));
    }

    /// <summary>
    /// Posts the email to the mailing-list service with a processing dialog open. The request is
    /// polled every 0.5 s until done. On success the subscribe dialog is hidden from now on and the
    /// game continues; on error the reply's title is shown in the dialog's error text.
    /// </summary>
    IEnumerator SubscribeNews(string email)
    {
        string title = MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING");
        GameManager.mLoadingDialog = gameManager.CreateLoadingDialog("", title);
        GameManager.mLoadingDialog.SetActiveButton(false);

        string MailChimpBasicAuthentication = "YOUR_MAILCHIMP_USER:YOUR_MAILCHIMP_API_KEY";
        string sURL = string.Format("https://{0}.api.mailchimp.com/3.0/lists/{1}/members/", "us10", "YOUR_MAILCHIMP_AUDIENCE_ID");

        WWWForm form = new WWWForm();
        form.AddField("email_address", email);
        form.AddField("status", "subscribed");

        // The request body is this JSON text, with the email placed between the quotes.
        string data = @"{""status"": ""subscribed"", ""email_address"": """ + email + @""" }";
        PhoenixDebug.Log("Form data: " + data);
        Dictionary<string, string> headers = form.headers;

        // Basic authentication: the credential string is encoded as ASCII, converted to Base64 and
        // sent in the Authorization header.
        headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(MailChimpBasicAuthentication));

        WWW www = new WWW(sURL, System.Text.Encoding.ASCII.GetBytes(data), headers);
        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.5f);
        }
        PhoenixDebug.Log(www.text);

        GameManager.mLoadingDialog.FinishedLoading();

        if (string.IsNullOrEmpty(www.error))
        {
            DialogSubscribeNews.HideSubscribeDialog = true;
            GoToActionPhase();
            PhoenixDebug.Log(www.text);
        }
        else
        {
            // The error text goes into dialogSubscribe, so this branch expects a subscribe dialog
            // to have been opened and the reply to be JSON matching MailChimpResult.
            dialogSubscribe.txtError.text = JsonUtility.FromJson<MailChimpResult>(www.text).title;
            PhoenixDebug.Log(www.error);
            PhoenixDebug.Log(www.text);
        }
    }
}
