using MyClasses;
using OnePF;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class MainMenuTests : EngineTest
{
	// A returning adult player by default: GameCore, the splash, then the main menu.
	static MainMenuScene Open(bool firstLaunch = false, int age = 20)
	{
		if (!firstLaunch) AgeGateGG.FirstTimeLauchGame = false;
		AgeGatePolicy.UserAge = age;
		GameObject core = Scenes.BuildGameCore();
		Scenes.Register(core);
		MenuScene(core);
		SceneManager.LoadScene("Splash");
		EngineHost.RunFor(1);
		SceneManager.LoadScene("MainMenu");
		EngineHost.RunFrames(3);
		return Object.FindObjectOfType<MainMenuScene>();
	}

	static void SaveSlot(int slot)
	{
		string path = GameSave.Instance.GetSlotPath(slot);
		System.IO.File.WriteAllBytes(path, new byte[] { 1 });
	}

	static void AssertPlaying(bool banner = true)
	{
		Assert.Equal("Loading", SceneManager.GetActiveScene().name);
		Assert.False(Object.FindObjectOfType<AudioController>().audioSource.isPlaying);
		Assert.False(Object.FindObjectOfType<Framework.Ads.CaldeZaMoPubNativeAd>().IsNativeAdShown(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX));
		Assert.Equal(banner, MoPub.DestroyedBanners.Count > 0);
	}

	// Start button: the menu preloads an interstitial once sign-in is settled; Start shows it at once
	// and its dismissal opens the game with music and banner gone. Outside the menu an interstitial's
	// dismissal still reaches its listeners.
	[Fact]
	public void StartShowsThePreloadedInterstitialThenPlays()
	{
		MainMenuScene menu = Open();
		Find<MainMenuAnimator>().PlayMusic();
		EngineHost.RunFor(1);
		Assert.True(Find<AudioController>().audioSource.isPlaying);
		AdsManager ads = Find<AdsManager>();
		Assert.True(ads.IsInterstitialLoaded());

		menu.OnBtnStartClicked();
		Assert.Null(Find<DialogLoadingAd>());
		Assert.False(ads.IsInterstitialLoaded());
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		EngineHost.RunFrames(10);
		AssertPlaying();
		int dismissed = 0;
		ads.onActionInterstitialDismissedEvent += id => dismissed++;
		ads.LoadInterstitial();
		EngineHost.RunFrames(2);
		ads.ShowInterstitial();
		EngineHost.RunFrames(3);
		Assert.Equal(1, dismissed);
	}

	// Start button with the interstitial used up: the loading-ad dialog waits for the next one; a
	// second tap within 0.5 s is ignored; the ad loads, shows, and its dismissal opens the game.
	[Fact]
	public void StartWaitsForTheInterstitialThenPlays()
	{
		MainMenuScene menu = Open();
		Find<AdsManager>().ShowInterstitial();
		EngineHost.RunFrames(3);

		menu.OnBtnStartClicked();
		menu.OnBtnStartClicked();
		DialogLoadingAd wait = Find<DialogLoadingAd>();
		Assert.Single(Object.FindObjectsOfType<DialogLoadingAd>());
		Assert.False(wait.btnDone.activeSelf);
		Assert.Equal(Key("_DIALOG_ADS_LOADING"), wait.txtTitle.text);
		EngineHost.RunFrames(10);
		AssertPlaying();
	}

	// Start-button rules: the prompts that come before play, and the paths that play at once or
	// after the ad.
	[Theory]
	[InlineData("reconnect")]
	[InlineData("rateUs")]
	[InlineData("newsletter")]
	[InlineData("saves")]
	[InlineData("offline")]
	[InlineData("noAds")]
	[InlineData("blocked")]
	[InlineData("noAd")]
	public void StartBranches(string branch)
	{
		if (branch == "reconnect") { PlayerPrefs.SetInt("key_user_role", 1); PlayerPrefs.SetInt("key_has_local_save_for_reconnect", 1); }
		if (branch == "rateUs") PlayerPrefs.SetInt("key_rate_us_count_MainMenu", 2);
		if (branch == "newsletter") PlayerPrefs.SetInt("key_count_app_open", 2);
		if (branch == "noAds") PlayerPrefs.SetInt("key_user_role", 2);
		MainMenuScene menu = Open(age: branch == "blocked" ? 9 : 20);
		if (branch == "saves") SaveSlot(1);
		if (branch == "offline") EngineHost.Reachability = NetworkReachability.NotReachable;
		if (branch == "blocked") AgeGatePolicy.IsAdsAvailable = false;
		AdsManager ads = Find<AdsManager>();
		if (branch == "noAd") ads.isAdsManagerInited = false;
		EngineHost.RunFrames(3);
		if (branch == "noAds") Assert.False(ads.IsInterstitialLoaded());
		foreach (BaseGameDialog open in Object.FindObjectsOfType<BaseGameDialog>()) open.OnCloseClicked("");
		EngineHost.Frame();

		menu.OnBtnStartClicked();
		Dialog2Buttons prompt = Find<Dialog2Buttons>();
		if (branch == "reconnect")
		{
			Assert.Equal(Key("_DIALOG_TITLE_HAVE_LOCAL_SAVE_NO_INTERNET"), prompt.txtTitle.text);
			prompt.OnButtonYesClicked();
			Assert.Equal(GameSave.Instance.GetSlotPath(-1), GameSave.Instance.CurFilePath);
			Assert.False(AccountManager.Instance.HasLocalSaveForReconnect);
		}
		if (branch == "rateUs")
		{
			Assert.Equal(Key("_DIALOG_TITLE_RATE_US"), prompt.txtTitle.text);
			prompt.OnCloseAllDialog();
		}
		if (branch == "newsletter") Find<DialogSubscribeNews>().OnCloseAllDialog();
		if (branch == "saves")
		{
			Assert.NotNull(Find<DialogStartGame>());
			return;
		}
		if (branch == "noAd")
		{
			EngineHost.RunFor(16);
			Assert.True(Find<DialogLoadingAd>().btnDone.activeSelf);
			Find<DialogLoadingAd>().OnButtonDoneClicked();
		}
		EngineHost.RunFrames(10);
		AssertPlaying(branch != "noAd");
	}

	// Remove ads, this game or all games: signed in, the store answers unpaid, so the purchase fails
	// and its loading dialog closes; once a purchase is allowed it is verified, confirmed, the role
	// updated and ads are gone; a stale inventory then meets "Item Already Owned".
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void RemoveAdsPurchase(bool allGames)
	{
		MainMenuScene menu = Open();
		SignIn();
		menu.OnNoAdsButtonClicked("");
		DialogRemoveAds dialog = Find<DialogRemoveAds>();
		System.Action buy = allGames ? dialog.OnBtnAllGamesClicked : dialog.OnBtnThisGameClicked;
		Assert.True((allGames ? dialog.btnAllGames : dialog.btnThisGame).activeSelf);
		Assert.Equal("$0.99", (allGames ? dialog.txtPriceAllGames : dialog.txtPriceThisGame).text);
		buy();
		Assert.NotNull(GameManager.mLoadingDialog);
		EngineHost.RunFrames(3);
		Assert.True(GameManager.mLoadingDialog == null);
		Assert.Null(Find<DialogLoading>());
		Assert.False(AccountManager.Instance.IsNoAdsVersion);

		OpenIAB.TestAllowPurchase(allGames ? IAPManager.SKU_REMOVE_ADS_ALL_GAMES : IAPManager.SKU_REMOVE_ADS_THIS_GAME);
		buy();
		EngineHost.RunFrames(5);
		DialogConfirmation success = Find<DialogConfirmation>();
		Assert.Equal(Key("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS"), success.txtTitle.text);
		success.OnButtonClicked();
		EngineHost.RunFrames(5);
		Assert.Equal(allGames, AccountManager.Instance.IsSubscribeUser);
		Assert.True(AccountManager.Instance.IsNoAdsVersion);
		Assert.Equal(Key(allGames ? "_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME" : "_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME"), Find<DialogConfirmation>().txtContent.text);
		Assert.True(GameManager.mLoadingDialog == null);
		Find<DialogConfirmation>().OnButtonClicked();
		Assert.Null(Find<DialogRemoveAds>());
		if (allGames) return;

		menu.RemoveAdsThisGame();
		EngineHost.RunFrames(3);
		Assert.Equal(Key("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_ALREADY_OWNED"), Find<DialogConfirmation>().txtContent.text);
	}

	// Remove-ads gates: offline retries the tap, and the retry unauthenticated asks to sign in.
	[Fact]
	public void RemoveAdsNeedsConnectionAndSignIn()
	{
		MainMenuScene menu = Open();
		EngineHost.Reachability = NetworkReachability.NotReachable;
		menu.OnNoAdsButtonClicked("");
		Assert.Equal(Key("_DIALOG_TITLE_NO_INTERNET"), Find<Dialog2Buttons>().txtTitle.text);
		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Find<Dialog2Buttons>().OnButtonYesClicked();
		Assert.Equal(Key("_DIALOG_TITLE_SIGN_IN_REQUIRED"), Find<Dialog2Buttons>().txtTitle.text);
		Assert.Null(Find<DialogRemoveAds>());
	}

	// Settings: from the menu every row shows; the music toggle is stored and stops or plays the
	// menu music; the Facebook row and invite; a sign-in change refreshes the dialog.
	[Fact]
	public void SettingsFromTheMenu()
	{
		MainMenuScene menu = Open();
		AudioSource music = Find<AudioController>().audioSource;
		Find<MainMenuAnimator>().PlayMusic();
		EngineHost.RunFor(1);
		menu.OnBtnSettingsClicked();
		DialogSettings settings = Find<DialogSettings>();
		Assert.Equal(Key("_SETTINGS_TITLE"), settings.txtTitle.text);
		foreach (string row in System.Enum.GetNames(typeof(EnumCollection.SettingsType)))
			Assert.True(MyUtilities.FindObject(settings.gameObject, row).activeSelf);
		Assert.True(settings.musicToggle.isOn);

		settings.OnMusicToggled(false);
		Assert.False(music.isPlaying);
		Assert.Equal(0f, PlayerPrefs.GetFloat(AudioController.MUS_KEY));
		music.clip = null;
		settings.OnMusicToggled(true);
		EngineHost.RunFor(1);
		Assert.True(music.isPlaying);
		Assert.Same(Find<MainMenuAnimator>().backgroundMusic, music.clip);

		FacebookSignIn fb = settings.gameObject.GetComponentsInChildren<FacebookSignIn>()[0];
		Assert.Equal(Key("_SIGN_IN_FACEBOOK"), fb.text.text);
		settings.OnFBInviteClicked();
		EngineHost.RunFrames(10);
		Assert.Single(Facebook.Unity.FB.Invites);
		settings._Refresh();
		Assert.Equal(Key("_SIGN_IN_LOG_OUT"), fb.text.text);
		Assert.True(settings.musicToggle.isOn);
	}

	// Menu buttons: controls and e-mail dialogs; the news check finds published news (first 0.5 s
	// after enabling, then every 120 s), the news page clears the alert and the back key closes it
	// back to the menu with the banner; back with nothing open asks to exit, then closes that
	// prompt.
	[Fact]
	public void MenuButtonsNewsAndBackKey()
	{
		MainMenuScene menu = Open();
		menu.OnBtnSocialClicked("");
		Assert.NotNull(Find<DialogControls>());
		menu.OnBtnEmailClicked();
		Assert.NotNull(Find<DialogSendMessage>());
		menu.CloseAllDialog(null);
		EngineHost.Frame();

		EngineHost.RunFor(1);
		Find<CaldeZa.PhoenixSDK>().PublishNews();
		EngineHost.RunFor(60);
		Assert.False(menu.alertNews.activeSelf);
		EngineHost.RunFor(61);
		Assert.True(menu.alertNews.activeSelf);
		menu.OnBtnNewsClicked("");
		WebviewManager web = Find<WebviewManager>();
		Assert.Equal(web.LinkNews, web.CurrentUrl);
		Assert.True(menu.webviewNews.activeSelf);
		EngineHost.Frame();
		Assert.False(menu.alertNews.activeSelf);

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		EngineHost.ReleaseKey(KeyCode.Escape);
		EngineHost.RunFrames(2);
		Assert.False(menu.webviewNews.activeSelf);
		Assert.True(Find<Framework.Ads.CaldeZaMoPubNativeAd>().IsNativeAdShown(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX));

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		EngineHost.ReleaseKey(KeyCode.Escape);
		Assert.Equal(Key("_DIALOG_TITLE_EXIT_GAME"), Find<Dialog2Buttons>().txtTitle.text);
		EngineHost.Frame();
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		EngineHost.ReleaseKey(KeyCode.Escape);
		EngineHost.Frame();
		Assert.Null(Find<Dialog2Buttons>());
	}

	// More games: offline retries; online it shows once until the screen is dismissed.
	[Fact]
	public void MoreGames()
	{
		MainMenuScene menu = Open();
		AdsManager ads = Find<AdsManager>();
		EngineHost.Reachability = NetworkReachability.NotReachable;
		menu.OnBtnMoreGameClicked();
		Dialog2Buttons retry = Find<Dialog2Buttons>();
		Assert.Equal(Key("_DIALOG_TITLE_NO_INTERNET"), retry.txtTitle.text);
		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		retry.OnButtonYesClicked();
		Assert.True(ads.isShowingNativeMoreGamesScreen);
		Assert.False(ads.IsMoreAppsReady());
		EngineHost.RunFrames(2);
		Assert.False(ads.isShowingNativeMoreGamesScreen);
	}

	// The first launch opens the offer once prices are known and turns the permissions on; on a
	// later start (second app open) the menu shows the cross-promotion interstitial once.
	[Fact]
	public void FirstLaunchOfferThenCrossPromotion()
	{
		PlayerPrefs.SetInt("key_count_app_open", 1);
		Open(firstLaunch: true, age: 9);
		EngineHost.RunFor(1.5f);
		DialogDorbetorForever offer = Find<DialogDorbetorForever>();
		Assert.Equal("$0.99", offer.txtPrice.text);
		Assert.False(AgeGateGG.FirstTimeLauchGame);
		Assert.True(AgeGatePolicy.IsPushNotificationsAvailable && AgeGatePolicy.IsSocialNetworksAvailable && AgeGatePolicy.IsAdsAvailable);
		AdsManager ads = Find<AdsManager>();
		Assert.False(ads.hasXPromoShowed);
		Assert.True(Tapdaq.AdManager.IsInterstitialReadyWithTag("main_menu"));

		SceneManager.LoadScene("MainMenu");
		EngineHost.RunFrames(3);
		Assert.True(ads.hasXPromoShowed);
		Assert.False(Tapdaq.AdManager.IsInterstitialReadyWithTag("main_menu"));
	}

	// After reconnecting, a paid player with an offline save is asked once to upload it.
	[Fact]
	public void CloudSaveTransferPromptOnce()
	{
		PlayerPrefs.SetInt("key_has_local_save_for_reconnect", 1);
		Open();
		SignIn();
		PlayerPrefs.SetInt("key_user_role", 1);
		EngineHost.Frame();
		Assert.Equal(Key("_DIALOG_TITLE_CONNECTION_DETECTED"), Find<Dialog2Buttons>().txtTitle.text);
		Find<Dialog2Buttons>().OnButtonYesClicked();
		EngineHost.RunFrames(3);
		Assert.True((bool)Field(Find<DialogSaveLoad>(), "mIsUploadLocalSave"));
		Assert.Null(Find<Dialog2Buttons>());
	}

	// Start dialog: Load offline retries, unauthenticated asks to sign in; while the sign-in's sync
	// runs a syncing dialog waits, a timeout offers try again / continue, and the retried sync ends
	// in the load dialog; single play offline plays at once.
	[Fact]
	public void StartDialogLoadAndPlay()
	{
		MainMenuScene menu = Open();
		SaveSlot(0);
		menu.OnBtnStartClicked();
		DialogStartGame start = Find<DialogStartGame>();
		EngineHost.Frame();
		EngineHost.Reachability = NetworkReachability.NotReachable;
		start.OnLoadButtonClicked();
		Assert.Equal(Key("_DIALOG_TITLE_NO_INTERNET"), Find<Dialog2Buttons>().txtTitle.text);
		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Find<Dialog2Buttons>().OnButtonYesClicked();
		Assert.Equal(Key("_DIALOG_TITLE_SIGN_IN_REQUIRED"), Find<Dialog2Buttons>().txtTitle.text);
		Find<Dialog2Buttons>().OnButtonNoClicked();

		CaldeZa.PhoenixSDK server = Find<CaldeZa.PhoenixSDK>();
		server.responseDelay = 25;
		ServicesManager.Instance.PlatformSignin(null);
		EngineHost.RunFor(30);
		Assert.True(AccountManager.Instance.IsSaveSyncing);
		start.OnLoadButtonClicked();
		Assert.Equal(Key("_DIALOG_SAVE_SYNCING"), Find<DialogLoading>().txtTitle.text);
		EngineHost.RunFor(20);
		Assert.Null(Find<DialogLoading>());
		Assert.Equal(Key("_DIALOG_TITLE_SAVE_SYNCING_TIMEOUT"), Find<Dialog2Buttons>().txtTitle.text);
		server.responseDelay = 0;
		Find<Dialog2Buttons>().OnButtonYesClicked();
		Assert.NotNull(Find<DialogLoading>());
		EngineHost.RunFrames(3);
		Assert.Null(Find<DialogLoading>());
		Assert.False((bool)Field(Find<DialogSaveLoad>(), "mIsSaveMode"));

		EngineHost.Reachability = NetworkReachability.NotReachable;
		start.OnSinglePlayClicked();
		EngineHost.Frame();
		AssertPlaying();
	}

	// Newsletter: consent gates OK, a bad address shows the error, "don't show again" flips and
	// persists, the privacy policy opens in the web view; a valid address is stored and posted to
	// the list: a new one is subscribed, the offer hidden for good and play goes on; a repeated one
	// shows the list's error title.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Newsletter(bool alreadyMember)
	{
		const string list = "YOUR_MAILCHIMP_AUDIENCE_ID", email = "player@example.com";
		using (MailingList.MailingListServer server = new MailingList.MailingListServer())
		{
			WWW.Redirect = server.Url;
			if (alreadyMember) server.Members(list).Add(email);
			PlayerPrefs.SetInt("key_count_app_open", 2);
			Open();
			EngineHost.RunFrames(5);
			DialogSubscribeNews dialog = Find<DialogSubscribeNews>();
			dialog.OnPrivacyPolicyAgreementCheckBoxClicked();
			Assert.True(dialog.okButton.interactable);
			dialog.OnPrivacyPolicyAgreementCheckBoxClicked();
			Assert.False(dialog.okButton.interactable);
			dialog.OnPrivacyPolicyAgreementCheckBoxClicked();
			dialog.OnDoNotShowThisAgainCheckBoxClicked();
			Assert.True(DialogSubscribeNews.HideSubscribeDialog && dialog.doNotShowThisAgainCheck.activeSelf);
			dialog.OnDoNotShowThisAgainCheckBoxClicked();
			Assert.False(DialogSubscribeNews.HideSubscribeDialog || dialog.doNotShowThisAgainCheck.activeSelf);
			dialog.OnButtonShowPrivacyPolicyClicked();
			Assert.Equal(Find<WebviewManager>().LinkPrivacyPolicy, Find<WebviewManager>().CurrentUrl);
			Find<WebviewManager>().Hide();
			Assert.False(GameObject.Find("WebviewDorbetor"));

			dialog.emailInputField.text = "player@example";
			dialog.OnButtonOkClicked();
			Assert.Equal(Key("_SUBSCRIBE_NEWS_EMAIL_INVALID"), dialog.txtError.text);
			dialog.emailInputField.text = email;
			dialog.OnButtonOkClicked();
			Assert.True(AccountManager.Instance.IsEmailFilled);
			Assert.NotNull(GameManager.mLoadingDialog);
			for (int i = 0; i < 500 && GameManager.mLoadingDialog != null; i++) { EngineHost.Frame(); System.Threading.Thread.Sleep(5); }
			Assert.Contains(email, server.Members(list));
			Assert.Equal(!alreadyMember, DialogSubscribeNews.HideSubscribeDialog);
			Assert.Equal(alreadyMember ? "Member Exists" : "", dialog.txtError.text);
			EngineHost.RunFrames(10);
			Assert.Equal(alreadyMember ? "MainMenu" : "Loading", SceneManager.GetActiveScene().name);
		}
	}

	// The privacy policy in a web view container set on the dialog: its web view rect is found, and
	// its loading icon hides once the page closes.
	[Fact]
	public void PrivacyPolicyInTheDialogsOwnWebview()
	{
		Open();
		DialogSubscribeNews prefab = Scenes.Dialog<DialogSubscribeNews>();
		Webview(prefab.mWebviewDorbetor);
		DialogSubscribeNews dialog = (DialogSubscribeNews)Find<GameManager>().DIALOG_OPENER.OpenDialog(prefab);
		EngineHost.Frame();
		dialog.OnButtonShowPrivacyPolicyClicked();
		Assert.NotNull(Field(dialog, "mWebviewRectTrans"));
		Find<WebviewManager>().Hide();
		Assert.False(MyUtilities.FindChildObject(dialog.mWebviewDorbetor, "IconLoading").activeSelf);
	}

	// Credits: the format filled with the four coloured names, then the version line.
	[Fact]
	public void Credits()
	{
		MainMenuScene menu = Open();
		menu.OnBtnSettingsClicked();
		Find<DialogSettings>().OnOpenDialogClicked(Scenes.Dialog<DialogCredit>());
		EngineHost.Frame();
		string c = "<color=#3FA3F8>{0}</color>";
		Assert.Equal(string.Format(Key("_CREDITS"), string.Format(c, Key("_CREDITS_PUBLISHER")), string.Format(c, Key("_CREDITS_DEVELOPER")),
			string.Format(c, Key("_CREDITS_CALDEZA_TEAM")), string.Format(c, Key("_CREDITS_SOE_QA"))) + "\n \n" + string.Format(c, "Wrapper v1.0.1"),
			Find<DialogCredit>().contentText.text);
	}

	// The movie loads and plays muted under the menu music; a hard press switches to the highlight
	// view and a release back; once the movie ends, a crossfaded slide every timePerPage + fadeTime,
	// then the movie again after two; a highlight movie loads with its sound; the animator's hooks
	// play their sound and the music; the destroyed slide show leaves the movie's events.
	[Fact]
	public void MovieSlideshowAndAnimatorHooks()
	{
		Open();
		SlideShowController show = Find<SlideShowController>();
		VideoController video = show.videoController;
		MainMenuAnimator animator = Find<MainMenuAnimator>();
		Assert.True(video.IsPlaying && (bool)Field(video.mediaPlayer, "playing"));
		Assert.Equal(0f, Field(video.mediaPlayer, "volume"));
		animator.EnableSlideShow();

		TouchPressureHelper.TestSupported = true;
		TouchPressureHelper.TestForce = 1;
		show.slideShowItems[0].OnPointerDown(new UnityEngine.EventSystems.PointerEventData { pointerId = 1 });
		EngineHost.RunFrames(2);
		Assert.Equal(VideoController.VideoMode.Highlight, video.Mode);
		Assert.True(video.hilightMovieRoot.activeSelf);
		TouchPressureHelper.TestForce = 0;
		show.slideShowItems[0].OnPointerUp(new UnityEngine.EventSystems.PointerEventData { pointerId = 1 });
		EngineHost.Frame();
		Assert.Equal(VideoController.VideoMode.SlideShow, video.Mode);

		video.mediaPlayer.OnEnd();
		EngineHost.Frame();
		Assert.False(video.IsPlaying);
		Sprite first = show.foregroundImage.sprite;
		EngineHost.RunFor(5.4f);
		Assert.Same(first, show.foregroundImage.sprite);
		EngineHost.RunFor(0.7f);
		Sprite second = show.foregroundImage.sprite;
		Assert.NotSame(first, second);
		EngineHost.RunFor(5.5f);
		Assert.NotSame(second, show.foregroundImage.sprite);
		Assert.False(video.IsPlaying);
		EngineHost.RunFor(5.5f);
		Assert.True(video.IsPlaying);
		video.mediaPlayer.OnVideoError(MediaPlayerCtrl.MEDIAPLAYER_ERROR.MEDIA_ERROR_IO, MediaPlayerCtrl.MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN);
		Assert.False(video.IsPlaying);
		video.PlayMovie(VideoController.VideoMode.Highlight);
		EngineHost.RunFrames(3);
		Assert.Equal(1f, Field(video.mediaPlayer, "volume"));

		animator.PlayFlySfx();
		Assert.Contains(Find<AudioController>().gameObject.GetComponentsInChildren<AudioElement>(), e => e.IsPlaying && e.audioSource.clip == animator.flySfx);
		animator.PlayMusic();
		EngineHost.RunFor(1);
		Assert.Same(animator.backgroundMusic, Find<AudioController>().audioSource.clip);
		Object.Destroy(show.gameObject);
		EngineHost.Frame();
		Assert.Null(Field(video, "onMoviePlayEnd"));
	}
}
