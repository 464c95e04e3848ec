/*
 * Two-button dialog whose button colors can be set from a JSON string given on load. That string
 * is kept and passed to whichever callback fires: positive, negative or close. Each button handler
 * plays its own sound, closes with "NO_SFX" and then invokes its callback if one is set.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class Dialog2Buttons : BaseGameDialog {

	public Text 	txtTitle;
	public Text 	txtContent;
	public Text 	txtButtonNamePositive;
	public Text 	txtButtonNameNegative;
	public Image 	bgPositiveButton;
	public Image 	bgNegativeButton;
	public Sprite[]	backgroundSprites;
	public Action<string> positiveAction;
	public Action<string> negativeAction;
	public Action<string> closeAction;
	public GameObject 	btnClose;
	private string dataString;
	public bool forceCloseAllDialogsWhenClose = true;

	public enum BackgroundColor
	{
		Red,
		Green,
		Blue
	}

	/// <summary>
	/// Expects an optional JSON object with "positiveColor" and/or "negativeColor" holding a
	/// BackgroundColor name such as "Green"; null or empty data skips parsing.
	/// </summary>
	public override void OnLoaded(string data)
	{
		dataString = data;
		// Any failure, such as an unknown color name, is swallowed; a color already applied before
		// the failure stays.
		try {
			if (!string.IsNullOrEmpty(data))
			{
				var deserialized = MoPubInternal.ThirdParty.MiniJSON.Json.Deserialize(data) as System.Collections.IDictionary;
				if (deserialized != null)
				{
					// parse positive color
					if (deserialized.Contains("positiveColor"))
					{
						BackgroundColor color = (BackgroundColor)System.Enum.Parse(typeof(BackgroundColor), (string)deserialized["positiveColor"]);
						UpdateBackground(bgPositiveButton, color);
					}
					
					// parse negative color
					if (deserialized.Contains("negativeColor"))
					{
						BackgroundColor color = (BackgroundColor)System.Enum.Parse(typeof(BackgroundColor), (string)deserialized["negativeColor"]);
						UpdateBackground(bgNegativeButton, color);
					}
				}
			}
		}
		catch (System.Exception)
		{
			
		}
	}

	public void OnButtonYesClicked () {

		if(gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.SELECT);
		}

		OnCloseClicked("NO_SFX");

		if (positiveAction != null)
		{
			positiveAction(dataString);
		}
	}
	
	public void OnButtonNoClicked() {
		
		if(gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.CANCEL);
		}

		OnCloseClicked("NO_SFX");

		if (negativeAction != null)
		{
			negativeAction(dataString);
		}
	}

    public void ActiveCloseButton(bool isActive)
    {
        btnClose.SetActive(isActive);
    }

    public void OnCloseAllDialog()
    {
		// When set, every dialog in the current scene is closed; otherwise only this one, with the
		// cancel sound. closeAction runs in both cases.
		if (forceCloseAllDialogsWhenClose) {
			sceneController.CurrentGameScene.CloseAllDialog (this);
		} else {
			if(gameManager.SOUND_ENABLE)
			{
				AudioController.PlaySfx(SFX_ID.CANCEL);
			}
			OnCloseClicked("NO_SFX");
		}

		if (closeAction != null)
		{
			closeAction(dataString);
		}
    }

	void UpdateBackground (Image image, BackgroundColor color)
	{
		if (backgroundSprites == null || backgroundSprites.Length == 0)
		{
			return;
		}

		// The enum order picks the sprite: Red 0, Green 1, Blue 2. An index past the array falls
		// back to 0, so Blue with only two sprites uses the first.
		int colorIndex = (int)color;
		if (colorIndex >= backgroundSprites.Length)
		{
			colorIndex = 0;
		}
		image.sprite = backgroundSprites[colorIndex];
	}
}
