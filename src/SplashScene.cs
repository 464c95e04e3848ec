/*
 * Records in PlayerPrefs that the game has loaded when the splash scene starts. If the ads manager
 * has not been set up, it initialises it and loads the main-menu native ad.
 */
using UnityEngine;
using Zenject;

public class SplashScene : BaseGameScene  
{
	public AudioClip clip;

    const string key_game_loaded = "key_game_loaded";

    public bool IsGameLoaded
    {
        get
        {
            // Any stored value above zero counts as loaded.
            return PlayerPrefs.GetInt(key_game_loaded, 0) > 0;
        }

        set
        {
            PlayerPrefs.SetInt(key_game_loaded, value ? 1:0);
        }
    }

    [Inject]
    protected AdsManager _adManager;

    public override bool IsGame
    {
        get { return false; }
    }

    void Start()
    {
        this.IsGameLoaded = true;

        if(!_adManager.isAdsManagerInited)
        {
            _adManager.Init();
            _adManager.LoadNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX);
        }
    }
}
