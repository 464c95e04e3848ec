/*
 * Graphics settings dialog with three PlayerPrefs-backed options: frame-rate cap, pixel boost and
 * an FPS counter. OnEnable writes each stored value into its label. Each button changes the stored
 * value, updates its label and, where the needed object exists, applies the change at once.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;
using Zenject;

public class DialogGraphicsSettings : BaseGameDialog
{
    const string KEY_FPS_CAP = "key_fps_cap";
    const string KEY_PIXEL_BOOST = "key_pixel_boost";
    const string KEY_SHOW_FPS = "key_show_fps";

    [Inject]
    public Text mTxtGraphic;

    public Text mTxtPixelBoost, mTxtFPS;

    PlayGameScene playGameScene;

    void OnEnable()
    {
        // Null when no PlayGameScene is loaded; the FPS button then only stores the setting.
        playGameScene = FindObjectOfType<PlayGameScene>();
        mTxtGraphic.text = "FPS CAP: " + PlayerPrefs.GetInt(KEY_FPS_CAP, 3);

        // Unset keys read as FPS cap 3, FPS counter off and pixel boost on.
        bool FPS = PlayerPrefs.GetInt(KEY_SHOW_FPS, 0) == 1;
        mTxtFPS.text = FPS ? "SHOW FPS: ON" : "SHOW FPS: OFF";

        //Pixel boost
        bool pixel = PlayerPrefs.GetInt(KEY_PIXEL_BOOST, 1) == 1;
        mTxtPixelBoost.text = pixel ? MyLocalizationManager.LoadKey("_SETTINGS_PIXEL_BOOST_ON") : MyLocalizationManager.LoadKey("_SETTINGS_PIXEL_BOOST_OFF");
    }

    public override void OnOpen (string data)
    {
        base.OnOpen (data);
    }

    public void OnButtonCloseClicked()
    {
        sceneController.CurrentGameScene.CloseAllDialog(this);
    }

    public void OnButtonFPSCapPressed()
    {
        // Cycles 1, 2, 3, then back to 1. When the key is unset this reads 3, the value the label
        // shows, so the first press stores 1.
        int cap = PlayerPrefs.GetInt(KEY_FPS_CAP, 3);
        if (cap == 3)
        {
            cap = 1;
        }
        else
        {
            cap++;
        }

        PlayerPrefs.SetInt(KEY_FPS_CAP, cap);
        
        mTxtGraphic.text = "FPS CAP: " + cap;
    }

    public void OnButtonPixelBoostPressed()
    {
         // Flips between 1 and 0, and an unset key reads as 1, so the first press turns pixel
         // boost off; if a PhoenixManager exists, its renderer mode is updated too.
         int value  = PlayerPrefs.GetInt(KEY_PIXEL_BOOST, 1);

        if (value == 1)
        {
            value = 0;
            PlayerPrefs.SetInt(KEY_PIXEL_BOOST, value);
            mTxtPixelBoost.text = MyLocalizationManager.LoadKey("_SETTINGS_PIXEL_BOOST_OFF");            
        }
        else
        {
            value = 1;
            PlayerPrefs.SetInt(KEY_PIXEL_BOOST, value);
            mTxtPixelBoost.text = MyLocalizationManager.LoadKey("_SETTINGS_PIXEL_BOOST_ON");   
        }

        //Set pixel boost for renderer
        if (FindObjectOfType<PhoenixManager>())
            FindObjectOfType<PhoenixManager>().SetPixelBoostMode(value == 1);        
    }

    public void OnButtonShowFPSPressed()
    {
        if (PlayerPrefs.GetInt(KEY_SHOW_FPS, 0) == 0)
        {
            PlayerPrefs.SetInt(KEY_SHOW_FPS, 1);
            mTxtFPS.text = "SHOW FPS: ON";
        }
        else
        {
            PlayerPrefs.SetInt(KEY_SHOW_FPS, 0);
            mTxtFPS.text = "SHOW FPS: OFF";
        }

        // The scene indicator follows the value just stored.
        if (playGameScene != null)
            playGameScene.SetFPSIndicatorStatus(PlayerPrefs.GetInt(KEY_SHOW_FPS, 0) == 1);
    }
}
