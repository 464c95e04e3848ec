using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MyClasses;

/// <summary>
/// Settings dialog. Each row is a child named after an EnumCollection.SettingsType member and is
/// shown only when Preconfigure enables that type. The sign-in rows hold GameCenterSignIn and
/// FacebookSignIn.
/// </summary>
public class DialogSettings : BaseGameDialog
{
	public Text txtTitle;
	public Toggle musicToggle;
	public Action<GameObject> onBtnFBInvitedClicked;

	private BaseGameScene mScene;
	private AudioClip mMusic;
	private List<EnumCollection.SettingsType> mEnabledSettings;

	public void Preconfigure(BaseGameScene scene, AudioClip backgroundMusic, string title, List<EnumCollection.SettingsType> enabledSettings)
	{
		mScene = scene;
		mMusic = backgroundMusic;
		mEnabledSettings = enabledSettings;
		if (txtTitle != null)
		{
			txtTitle.text = title;
		}
		_Refresh();
	}

	/// <summary>
	/// Shows the enabled rows and re-reads the music and sign-in state.
	/// </summary>
	public void _Refresh()
	{
		foreach (string name in Enum.GetNames(typeof(EnumCollection.SettingsType)))
		{
			GameObject row = MyUtilities.FindObject(gameObject, name);
			if (row != null && mEnabledSettings != null)
			{
				row.SetActive(mEnabledSettings.Contains((EnumCollection.SettingsType)Enum.Parse(typeof(EnumCollection.SettingsType), name)));
			}
		}
		if (musicToggle != null && AudioController != null)
		{
			musicToggle.isOn = AudioController.IsTurnOn();
		}
		foreach (FacebookSignIn signIn in gameObject.GetComponentsInChildren<FacebookSignIn>(true))
		{
			if (signIn.isActiveAndEnabled)
			{
				signIn.UpdateButtonName();
			}
		}
	}

	/// <summary>
	/// Stores the music setting and plays or stops the scene's music; a repeated value does nothing.
	/// </summary>
	public void OnMusicToggled(bool on)
	{
		if (AudioController == null || on == AudioController.IsTurnOn())
		{
			return;
		}
		if (on)
		{
			AudioController.TurnOn();
			if (mScene != null)
			{
				mScene.PlayMusic(mMusic);
			}
		}
		else
		{
			AudioController.TurnOff();
			AudioController.StopMusic();
		}
	}

	public void OnFBInviteClicked()
	{
		if (onBtnFBInvitedClicked != null)
		{
			onBtnFBInvitedClicked(gameObject);
		}
	}

	/// <summary>
	/// Opens a dialog on top of this one (controls, graphics, credits rows).
	/// </summary>
	public void OnOpenDialogClicked(BaseGameDialog prefab)
	{
		if (prefab != null)
		{
			gameManager.DIALOG_OPENER.OpenDialog(prefab);
		}
	}

	/// <summary>
	/// Purchases come back with the account's role from the game server, so restoring needs a
	/// connection and a signed-in account, then reports what the account owns.
	/// </summary>
	public void OnRestorePurchasesClicked()
	{
		AccountManager acc = AccountManager.Instance;
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetDialog(string.Empty, data => OnRestorePurchasesClicked());
		}
		else if (!acc.IsAuthenticated)
		{
			ServicesManager.Instance.ShowRequiredSignIn();
		}
		else if (acc.IsPremiumUser || acc.IsSubscribeUser)
		{
			gameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_REMOVE_ADS_TITLE"),
				MyLocalizationManager.LoadKey(acc.IsPremiumUser ? "_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME" : "_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME"));
		}
		else
		{
			gameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_ERROR"),
				MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_ERROR"));
		}
	}
}
