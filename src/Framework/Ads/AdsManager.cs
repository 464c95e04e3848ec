using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using System.Xml.Serialization;
using Framework.Ads;
using Framework;
using MyClasses;
using NoahPass.Net;
using FyberPlugin;
using Zenject;

public class AdsManager : MonoBehaviour
{
    #region Variables

    [Inject]
    AnalyticsManager mAnalyticsManager;
    CaldeZaMoPubNativeAd mCaldeZaMoPubNativeAd;
    public bool isAdsManagerInited;
    public bool willShowXPromotionAfterLoading;
    public bool willShowMoreGamesAfterLoading;
	public bool hasXPromoShowed;
	public bool isShowingNativeMoreGamesScreen;
	public bool isInMoreGamesPhase;

    bool isInterstitialLoaded = false;
    bool isRewardedVideoLoadedFyber = false;
    bool isCrossPromotionLoaded = false;
    public static string NoahPass_AppID = string.Empty;
    public static string NoahPass_SecretKey = string.Empty;
    public static string NoahPass_ActionID = string.Empty;

    //Event
    public System.Action<string> onActionBannerLoadedEvent;
    public System.Action<string> onActionInterstitialLoadedEvent;
    public System.Action<string> onActionInterstitialFailedEvent;
    public System.Action<string> onActionInterstitialDismissedEvent;
    public System.Action<string> onActionRewardedVideoFyberLoadedEvent;
    public System.Action<string> onActionRewardedVideoFyberFailedEvent;
    public System.Action<string> onActionRewardedVideoFyberReceivedRewardEvent;
    public System.Action<string> onActionCrossPromotionLoadedEvent;
    public System.Action<string> onActionCrossPromotionFailedEvent;
    public System.Action<string> onActionCrossPromotionDismissedEvent;

    public static int NATIVE_ADS_MAIN_MENU_INDEX = 0;
    public static int NATIVE_ADS_PAUSE_MENU_INDEX = 1;
    private Ad rewardedVideoAdFyber = null;
    private AppsFlyerTrackerCallbacks appsFlyerTrackerCallbacks;


    #endregion

    public void Init()
    {

		NoahPass_AppID = GameConfigs.androidNoahPassAppID;
		NoahPass_SecretKey = GameConfigs.androidNoahPassSecretKey;
		NoahPass_ActionID = GameConfigs.androidNoahPassActionID;

        Configuration.LoadAdUnitIDConfig("IS_KID_CHAMELEON");

        if (appsFlyerTrackerCallbacks == null)
        {

            //Add and customize AppsFlyer TrackerCallbacks
            appsFlyerTrackerCallbacks = gameObject.AddComponent<AppsFlyerTrackerCallbacks>();

        }

        AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
        
        
        //These calls will generate a lot of logs - for debug purposes only!
        AppsFlyer.setIsDebug (false);

		string iosAppID = string.Empty;

#if UNITY_IOS && !UNITY_EDITOR
		AppsFlyer.getConversionData ();
		iosAppID = "YOUR_ITUNES_APP_ID";
		AppsFlyer.setAppID (iosAppID);
		AppsFlyer.trackAppLaunch ();
#else
        iosAppID = "YOUR_APPSFLYER_APP_ID";
        AppsFlyer.setAppID(iosAppID);
#endif


        if (mCaldeZaMoPubNativeAd == null)
        {
            mCaldeZaMoPubNativeAd = gameObject.AddComponent<CaldeZaMoPubNativeAd>();

            InitNativeAd("GameCore(Clone)");

        }

        //Banner Ad
        MoPubManager.onAdLoadedEvent += onAdLoadedEvent;
        MoPubManager.onAdFailedEvent += onAdFailedEvent;
        MoPubManager.onAdClickedEvent += onAdClickedEvent;
        MoPubManager.onAdExpandedEvent += onAdExpandedEvent;
        MoPubManager.onAdCollapsedEvent += onAdCollapsedEvent;


        //Interstitial Ad
        MoPubManager.onInterstitialLoadedEvent += onInterstitialLoadedEvent;
        MoPubManager.onInterstitialFailedEvent += onInterstitialFailedEvent;
        MoPubManager.onInterstitialShownEvent += onInterstitialShownEvent;
        MoPubManager.onInterstitialClickedEvent += onInterstitialClickedEvent;
        MoPubManager.onInterstitialDismissedEvent += onInterstitialDismissedEvent;
        MoPubManager.onInterstitialExpiredEvent += onInterstitialExpiredEvent;

        //Load Interstitial
        MoPub.loadInterstitialPluginsForAdUnits(Framework.Ads.Configuration.getInterstitialAdUnit(IAdType.Mopub));

        //Fyber
        FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
        FyberCallback.RequestFail += OnRequestFail;
        FyberCallback.AdAvailable += OnAdAvailable;
        FyberCallback.AdNotAvailable += OnAdNotAvailable;
        FyberCallback.AdStarted += OnAdStarted;
        FyberCallback.AdFinished += OnAdFinished;

        Fyber
          .With(Configuration.FyberAppId)
          .WithSecurityToken(Configuration.FyberSecurityToken)
          .Start();

        FyberLogger.EnableLogging(false);

        //NoahPass


        NoahHandler.Instance.Init(NoahPass_AppID, NoahPass_SecretKey);
        NoahHandler.NoahDebug = false;


        PhoenixDebug.Log("[FromGameConfig] :: " +
				 "NoahPass AppID: " + GameConfigs.iosNoahPassAppID + " - " +
				 "NoahPass Action ID: " + GameConfigs.iosNoahPassActionID);
        
        PhoenixDebug.Log("[AdsManager] :: " +
        "NoahPass AppID: " + NoahPass_AppID + " - " +
        "NoahPass Action ID: " + NoahPass_ActionID);
        
        if (!NoahHandler.Instance.IsAvailable)
        {
            NoahHandler.Instance.Connect();
        }


        //Tapdaq
        Tapdaq.TDCallbacks.AdAvailable += OnTDAdAvailable;
        Tapdaq.TDCallbacks.AdNotAvailable += OnTDAdNotAvailable;
        Tapdaq.TDCallbacks.AdClosed += OnTDAdClose;
        Tapdaq.TDCallbacks.TapdaqConfigLoaded += OnTDConfigLoaded;

        Tapdaq.AdManager.Init();

        isAdsManagerInited = true;
                
        mAnalyticsManager.AdInitialize();
    }

    void OnDisable()
    {
    }

    #region BANNER

    public void DestroyBanner()
    {
        if (!isAdsManagerInited)
            return;

        MoPub.destroyBanner(Framework.Ads.Configuration.getBannerAdUnit(IAdType.Mopub)[0]);
    }

    #endregion

    #region INTERSTITIAL
    public void LoadInterstitial()
    {
        if (!isAdsManagerInited)
            return;

        MoPub.requestInterstitialAd(Framework.Ads.Configuration.getInterstitialAdUnit(IAdType.Mopub)[0], "");
    }

    public bool IsInterstitialLoaded()
    {
        if (!isAdsManagerInited)
            return false;

        return isInterstitialLoaded;
    }

    public void ShowInterstitial()
    {
        if (!isAdsManagerInited)
            return;

        MoPub.showInterstitialAd(Framework.Ads.Configuration.getInterstitialAdUnit(IAdType.Mopub)[0]);
        isInterstitialLoaded = false;
    }
    #endregion

    #region NATIVE_AD
    /// <summary>
    /// Init the ad with the gameobject that will receive native ad callback
    /// </summary>
    /// <param name="goName"></param>
    public void InitNativeAd(string goName)
    {
        if (mCaldeZaMoPubNativeAd != null)
        {
            mCaldeZaMoPubNativeAd.InitNativeAd(goName);
        }
    }

    /// <summary>
    /// Set the keyword of targeting, must set before load ad
    /// </summary>
    /// <param name="kw"></param>
    public void SetKeywordNativeAd(string kw = "")
    {
        if (mCaldeZaMoPubNativeAd != null)
        {
            mCaldeZaMoPubNativeAd.SetKeywordNativeAd(kw);
        }
    }

    /// <summary>
    /// Load the ad with the specific index
    /// </summary>
    /// <param name="index"></param>
    public void LoadNativeAd(int index)
    {

        if (!isAdsManagerInited)
            return;

        if (mCaldeZaMoPubNativeAd != null)
        {
            mCaldeZaMoPubNativeAd.LoadNativeAd(index);
        }
    }

    /// <summary>
    /// Check if the ad is loaded
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool IsNativeAdLoaded(int index)
    {

        if (!isAdsManagerInited)
            return false;

        if (mCaldeZaMoPubNativeAd != null)
        {
            return mCaldeZaMoPubNativeAd.IsNativeAdLoaded(index);
        }

        return false;
    }

    /// <summary>
    /// Show the ad with specific index
    /// </summary>
    /// <param name="index"></param>
    /// <param name="isShow"></param>
    public void ShowNativeAd(int index, bool isShow)
    {

        if (!isAdsManagerInited)
            return;

        if (mCaldeZaMoPubNativeAd != null)
        {
            mCaldeZaMoPubNativeAd.ShowNativeAds(index, isShow);
        }
    }
    #endregion

    #region TAPDAQ
    private void OnTDAdAvailable(Tapdaq.TDAdEvent e)
    {
        if(e.adType == "INTERSTITIAL" && willShowXPromotionAfterLoading){
            willShowXPromotionAfterLoading = false;
            ShowXPromotion("main_menu");
        }
        if(e.adType == "MORE_APPS")
        {
        }

        if (onActionCrossPromotionLoadedEvent != null)
            onActionCrossPromotionLoadedEvent(e.message);
    }

    private void OnTDAdNotAvailable(Tapdaq.TDAdEvent e)
    {
        if (onActionCrossPromotionFailedEvent != null)
            onActionCrossPromotionFailedEvent(e.message);
    }

    private void OnTDAdClose(Tapdaq.TDAdEvent e)
    {
        if (e.adType == "MORE_APPS")
        {
            isShowingNativeMoreGamesScreen = false;
        }
        if (onActionCrossPromotionDismissedEvent != null)
            onActionCrossPromotionDismissedEvent(e.message);
    }

    private void OnTDConfigLoaded()
    {
        PhoenixDebug.Log("TAPDAQ CONFIG LOADED");
        LoadMoreAppsWithPredefinedConfig();
        LoadXPromotion();
    }

    /// <summary>
    /// Displays a panel of native ads.
    /// </summary>
    public void DisplayMoreApps()
    {
        if (IsMoreAppsReady())
        {
            ShowMoreApps();
        }
        else
        {
            LoadMoreAppsWithPredefinedConfig();
        }
    }

    /// <summary>
    /// This isn't strictly neccessary as moreapps load by default but you can preload mores apps early
    /// </summary>
    public void LoadMoreAppsWithPredefinedConfig()
    {
        PhoenixDebug.Log("TAPDAQ LOADING MORE APPS WITH CONFIG");
        var moreAppsConfig = new Tapdaq.TDMoreAppsConfig();

        moreAppsConfig.headerText = MyLocalizationManager.LoadKey("Tapdaq Header");
        moreAppsConfig.installedAppButtonText = "Play";

        moreAppsConfig.SetHeaderTextColor(Color.white);
        moreAppsConfig.SetHeaderColor(new Color(0.01176470588f, 0.01176470588f, 0.01568627451f));
        moreAppsConfig.SetHeaderCloseButtonColor(new Color(0.92156863f, 0.28627452f, 0.3019608f));

        moreAppsConfig.SetBackgroundColor(new Color(0.1294117647f, 0.1294117647f, 0.1294117647f));

        moreAppsConfig.SetAppNameColor(Color.white);

        moreAppsConfig.SetAppButtonColor(new Color(0.2313725490196079f, 0.5215686274509804f, 0.1450980392156863f));
        moreAppsConfig.SetAppButtonTextColor(Color.white);

        moreAppsConfig.SetInstalledAppButtonColor(new Color(0.1568627450980392f, 0.3529411764705882f, 0.9607843137254902f));
        moreAppsConfig.SetInstalledAppButtonTextColor(Color.white);

        Tapdaq.AdManager.LoadMoreAppsWithConfig(moreAppsConfig);
    }

    /// <summary>
    /// Calls to return the state of the received panel of native ads.
    /// </summary>
    public bool IsMoreAppsReady()
    {

        if (Tapdaq.AdManager.IsMoreAppsReady())
        {
            PhoenixDebug.Log("TAPDAQ MORE APPS READY");
        }
        else
        {
            PhoenixDebug.Log("TAPDAQ MORE APPS NOT READY");
        }
        return Tapdaq.AdManager.IsMoreAppsReady();
    }

    /// <summary>
    /// Displays the panel of tapdaq cross promoted apps.
    /// </summary>
    public void ShowMoreApps()
    {
        PhoenixDebug.Log("TAPDAQ MORE APPS SHOWING");
        Tapdaq.AdManager.ShowMoreApps();
    }

	public void LoadCrossPromotion()
	{
		if (!isAdsManagerInited)
			return;

		PhoenixDebug.Log("TAPDAQ LOADING INTERSTITIAL");
		Tapdaq.AdManager.LoadInterstitialWithTag("main_menu");
	}

    public void LoadXPromotion(bool showWhenDone = false, string tag = "main_menu")
    {
        AutoShowXPromotionAfterLoading(showWhenDone);
        PhoenixDebug.Log("TAPDAQ LOADING [" + tag + "]");
        Tapdaq.AdManager.LoadInterstitialWithTag(tag);  
    }

    public bool IsXPromotionReady(string tag = "main_menu")
    {
        if (!isAdsManagerInited)
        {
            PhoenixDebug.Log("TAPDAQ ADS NOT INITIALISED - NOT READY");
            return false;
        }

        if (Tapdaq.AdManager.IsInterstitialReadyWithTag(tag))
        {
            PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] READY");
            return true;
        }
        else
        {
            PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] NOT READY");
            return false;
        }
    }

    public void AutoShowXPromotionAfterLoading(bool enabled)
    {
        willShowXPromotionAfterLoading = enabled;
    }

    public void ShowXPromotion(string tag = "main_menu")
    {
        if (!isAdsManagerInited)
        {
            PhoenixDebug.Log("TAPDAQ ADS NOT INITIALISED - NOT SHOWING");
        }
        else if (Tapdaq.AdManager.IsInterstitialReadyWithTag(tag))
        {
            PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] SHOWING");
            Tapdaq.AdManager.ShowInterstitial(tag);            
        }
        else
        {
            PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] NOT SHOWING");
        }
        
    }

	public bool IsCrossPromotionLoaded(string tag = "main_menu")
	{
		PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] READY");
		if (!isAdsManagerInited)
			return false;

		return Tapdaq.AdManager.IsInterstitialReadyWithTag(tag);

	}

	public void ShowCrossPromotion(string tag = "main_menu")
	{
		if (!isAdsManagerInited)
			return;

		if (Tapdaq.AdManager.IsInterstitialReadyWithTag(tag))
		{
			PhoenixDebug.Log("TAPDAQ INTERSTITIAL ["+tag+"] SHOWING");
			Tapdaq.AdManager.ShowInterstitial(tag);
		}
	}
    #endregion

    #region FYBER
    public void LoadRewardedVideoFyber()
    {
        if (!isAdsManagerInited)
            return;

        RewardedVideoRequester.Create().NotifyUserOnCompletion(false).Request();
    }

    public bool IsFyberRewardVideoLoaded()
    {
        if (!isAdsManagerInited)
            return false;

        if (rewardedVideoAdFyber == null)
        {
            isRewardedVideoLoadedFyber = false;
        }
        else
        {
            isRewardedVideoLoadedFyber = true;
        }

        return isRewardedVideoLoadedFyber;
    }

    public void ShowRewardedVideoFyber()
    {
        if (!isAdsManagerInited)
            return;

        if (rewardedVideoAdFyber != null)
        {
            rewardedVideoAdFyber.Start();
            rewardedVideoAdFyber = null;
        }
    }

    #endregion

    #region BANNER

    void onAdLoadedEvent(float height)
    {
        mAnalyticsManager.AdComplete();
        mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.banner);
        mAnalyticsManager.AdImpression(AnalyticsManager.EAdType.banner);

        if (onActionBannerLoadedEvent != null)
            onActionBannerLoadedEvent("onAdLoadedEvent");
    }

    void onAdFailedEvent(string errorMsg)
    {
        mAnalyticsManager.AdComplete();
        mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.banner);
    }

    void onAdClickedEvent(string adUnitId)
    {
        mAnalyticsManager.AdClicked(AnalyticsManager.EAdType.banner);
    }

    void onAdExpandedEvent(string adUnitId)
    {

    }

    void onAdCollapsedEvent(string adUnitId)
    {

    }

    public void sendAppsFlyerAdViewEvent(string view_complete, string content_type, string ad_id = "")
    {
        //Create a map
        Dictionary<string, string> eventValueBanner = new Dictionary<string, string>();

        //Add ad unit id
        eventValueBanner.Add("view_complete", view_complete);

        //Add content type
        eventValueBanner.Add("content_type", content_type);

	//Add ad id
	eventValueBanner.Add("ad_id", ad_id);

        AppsFlyer.trackRichEvent("ad_view", eventValueBanner);
    }

    #endregion

    #region INTERSTITIAL

    void onInterstitialLoadedEvent(string adUnitId)
    {
        isInterstitialLoaded = true;


	mAnalyticsManager.AdComplete();
	mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.interstitial);
        mAnalyticsManager.AdImpression(AnalyticsManager.EAdType.interstitial);

        if (onActionInterstitialLoadedEvent != null)
            onActionInterstitialLoadedEvent(adUnitId);
    }

    void onInterstitialFailedEvent(string errorMsg)
    {
        isInterstitialLoaded = false;

        mAnalyticsManager.AdComplete();
        mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.interstitial);

        if (onActionInterstitialFailedEvent != null)
            onActionInterstitialFailedEvent(errorMsg);
    }

    void onInterstitialShownEvent(string adUnitId)
    {
        // The menu music is muted and restored only while the main menu is loaded.
        var mainMenuScene = GameObject.FindObjectOfType<MainMenuScene>();
        if (mainMenuScene != null)
            mainMenuScene.SetMusicVolume(0);
		isInterstitialLoaded = false;
    }

    void onInterstitialClickedEvent(string adUnitId)
    {
        mAnalyticsManager.AdClicked(AnalyticsManager.EAdType.interstitial);
        isInterstitialLoaded = false;
    }

    void onInterstitialDismissedEvent(string adUnitId)
    {
        // The menu music is muted and restored only while the main menu is loaded.
        var mainMenuScene = GameObject.FindObjectOfType<MainMenuScene>();
        if (mainMenuScene != null)
            mainMenuScene.SetMusicVolume(1);
        isInterstitialLoaded = false;


        if (onActionInterstitialDismissedEvent != null)
            onActionInterstitialDismissedEvent(adUnitId);
    }

    void onInterstitialExpiredEvent(string adUnitId)
    {
        isInterstitialLoaded = false;
    }

    #endregion

    #region NATIVE AD
    void onNativeAdLoadSucessEvent(string obj)
    {
        mAnalyticsManager.AdComplete();
        mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.native);
    }

    void onNativeAdLoadFailEvent(string obj)
    {
        mAnalyticsManager.AdComplete();
        mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.native);
    }


    void onNativeAdLoadClickedEvent()
    {

        mAnalyticsManager.AdClicked(AnalyticsManager.EAdType.native);
    }


    void onNativeAdLoadShownEvent()
    {
        mAnalyticsManager.AdImpression(AnalyticsManager.EAdType.native);
    }
    #endregion

    #region FYBER
    private void OnNativeExceptionReceivedFromSDK(string message)
    {
    }

    private void OnAdAvailable(Ad ad)
    {
        AdFormat adFormat = ad.AdFormat;
        switch (adFormat)
        {
            case AdFormat.REWARDED_VIDEO:
                rewardedVideoAdFyber = ad;

                if (onActionRewardedVideoFyberLoadedEvent != null)
                    onActionRewardedVideoFyberLoadedEvent("REWARDED_VIDEO");

                break;
        }
    }


    private void OnAdNotAvailable(AdFormat adFormat)
    {
        switch (adFormat)
        {
            case AdFormat.REWARDED_VIDEO:
                rewardedVideoAdFyber = null;

                if (onActionRewardedVideoFyberFailedEvent != null)
                    onActionRewardedVideoFyberFailedEvent("REWARDED_VIDEO");
                break;
        }
    }

    private void OnRequestFail(RequestError error)
    {
        if (onActionRewardedVideoFyberFailedEvent != null)
            onActionRewardedVideoFyberFailedEvent(error.Description);
    }

    private void OnAdStarted(Ad ad)
    {
        AdFormat adFormat = ad.AdFormat;
        switch (adFormat)
        {
            case AdFormat.REWARDED_VIDEO:
                rewardedVideoAdFyber = null;
                break;
        }
    }

    private void OnAdFinished(AdResult result)
    {
        AdFormat adFormat = result.AdFormat;
        switch (adFormat)
        {
            case AdFormat.REWARDED_VIDEO:
                string closeFinished = result.Message;

                if (closeFinished == "CLOSE_FINISHED")
                {
                    if (onActionRewardedVideoFyberReceivedRewardEvent != null)
                        onActionRewardedVideoFyberReceivedRewardEvent("REWARDED_VIDEO");
                }
                break;
        }
    }
    #endregion

}

namespace Framework.Ads
{
    public static class Configuration
    {
        static Dictionary<IAdType, string[]> _bannerDict = new Dictionary<IAdType, string[]>();
        static Dictionary<IAdType, string[]> _interstitialDict = new Dictionary<IAdType, string[]>();
        static Dictionary<IAdType, string[]> _nativeDict = new Dictionary<IAdType, string[]>();

        public static string FyberAppId = null;
        public static string FyberSecurityToken = null;

        #region getter

        public static string[] getAdUnits()
        {
            

            string[] ret = new string[0];
            foreach (string[] val in _bannerDict.Values)
            {
                ret = ret.Union(val).ToArray();
            }

            foreach (string[] val in _interstitialDict.Values)
            {
                ret = ret.Union(val).ToArray();
            }

            foreach (string[] val in _nativeDict.Values)
            {
                ret = ret.Union(val).ToArray();
            }

            for (int i = 0; i < ret.Length; i++)
            {
                Debug.Log(i + ": " + ret[i]);
            }
            return ret;
        }

        public static string[] getBannerAdUnit(IAdType adType)
        {
            if (_bannerDict.ContainsKey(adType))
                return _bannerDict[adType];
            else
                return null;
        }

        public static string[] getInterstitialAdUnit(IAdType adType)
        {
            if (_interstitialDict.ContainsKey(adType))
                return _interstitialDict[adType];
            else
                return null;
        }

        public static string[] getNativeAdUnit(IAdType adType)
        {
            if (_nativeDict.ContainsKey(adType))
                return _nativeDict[adType];
            else
                return null;
        }

        public static string getCrossPromotionAdUnit(IAdType adType, int index)
        {
            if (_interstitialDict.ContainsKey(adType) && _interstitialDict[adType].Length > index)
                return _interstitialDict[adType][index];
            else
                return null;
        }
        /// <summary>
        /// Create Ad for tablet or phone
        /// </summary>
        /// <returns></returns>
        public static bool IsTablet()
        {
            float screenSize = GetScreenSize();

            if (screenSize >= 6) //phone < 6, tablet >= 6
                return true;
            else
                return false;
        }

        /// <summary>
        /// Get screen size in inch
        /// </summary>
        /// <returns></returns>
        public static float GetScreenSize()
        {
            float dpi = Screen.dpi;
            if (dpi == 0)
                dpi = 96;
            return Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / dpi;
        }


        public static void LoadAdUnitIDConfig(string appName)
        {
            TextAsset jsonTextAsset = Resources.Load("Configs/AdUnitID") as TextAsset;
            if (jsonTextAsset != null)
            {
                var adsAssets = MiniJSON.Json.Deserialize(jsonTextAsset.text) as Dictionary<string, object>;

                if (adsAssets != null && adsAssets.ContainsKey(appName))
                {
                    var appNameAssets = adsAssets[appName] as Dictionary<string, object>;

                    if (appNameAssets != null)
                    {
                        foreach (var kv in appNameAssets)
                        {
                            PhoenixDebug.Log(kv.Key + " " + kv.Value);
                            if (!string.IsNullOrEmpty(kv.Value.ToString()))
                            {
                                string[] ids = kv.Value.ToString().Split(new char[] { ',' });

                                #region Android
                                if (kv.Key.Contains("Android"))
                                {
                                    if (kv.Key.Contains("Banner"))
                                    {
                                        if (IsTablet())
                                        {
                                            if (kv.Key.Contains("Tablet"))
                                                _bannerDict.Add(IAdType.Mopub, ids);
                                        }
                                        else
                                        {
                                            if (kv.Key.Contains("Phone"))
                                                _bannerDict.Add(IAdType.Mopub, ids);
                                        }
                                    }
                                    else if (kv.Key.Contains("Fullscreen"))
                                    {
                                        if (IsTablet())
                                        {
                                            if (kv.Key.Contains("Tablet"))
                                                _interstitialDict.Add(IAdType.Mopub, ids);
                                        }
                                        else
                                        {
                                            if (kv.Key.Contains("Phone"))
                                                _interstitialDict.Add(IAdType.Mopub, ids);
                                        }
                                    }
                                    else if (kv.Key.Contains("NativeAd"))
                                    {
                                        if (IsTablet())
                                        {
                                            if (kv.Key.Contains("Tablet"))
                                                _nativeDict.Add(IAdType.Mopub, ids);
                                        }
                                        else
                                        {
                                            if (kv.Key.Contains("Phone"))
                                                _nativeDict.Add(IAdType.Mopub, ids);
                                        }
                                    }

                                    else if (kv.Key.Contains("Fyber"))
                                    {
                                        FyberAppId = ids[0];
                                    }
                                    else if (kv.Key.Contains("Fy_Security_Token"))
                                    {
                                        FyberSecurityToken = ids[0];
                                    }

                                }
                                #endregion

                            }

                        }
                    }
                }
            }
        }
        #endregion
    }
}
