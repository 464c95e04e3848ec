using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using MyClasses;

/// <summary>
/// Base of every scene script: the scene's dialog stack, its music and SFX, and the new-version
/// notice.
/// </summary>
public class BaseGameScene : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs key set to 1 by the version check when this version is no longer supported.
	/// </summary>
	public static string KEY_IS_FORCE_UPDATE = "KEY_IS_FORCE_UPDATE";

	[Inject]
	protected GameManager gameManager;
	[Inject]
	protected ISceneController sceneController;
	[Inject]
	private AudioController mAudioController;

	protected bool isCallingShowDialogUpdate = false;
	protected BaseGameDialog dialogForceUpdateNewVersion;

	private List<BaseGameDialog> mDialogs = new List<BaseGameDialog>();
	private bool mIsForceUpdate;

	protected GameManager GameManager
	{
		get { return gameManager; }
	}

	protected AudioController AudioController
	{
		get { return mAudioController; }
	}

	protected GameSceneComponent GameSceneComponent { get; set; }

	public virtual bool IsGame
	{
		get { return true; }
	}

	/// <summary>
	/// True while no dialog is open in front of the scene.
	/// </summary>
	public bool IsForeground
	{
		get
		{
			Prune(null);
			return mDialogs.Count == 0;
		}
	}

	public virtual void OnBecomeForeground()
	{
	}

	public virtual void OnBecomeBackground()
	{
	}

	internal void PushDialog(BaseGameDialog dialog)
	{
		Prune(null);
		mDialogs.Add(dialog);
		if (mDialogs.Count == 1)
		{
			OnBecomeBackground();
		}
	}

	internal void RemoveDialog(BaseGameDialog dialog)
	{
		Prune(dialog);
	}

	/// <summary>
	/// Drops the closed dialog and destroyed ones; the scene comes to the front when none is left.
	/// </summary>
	private void Prune(BaseGameDialog closed)
	{
		int count = mDialogs.Count;
		mDialogs.RemoveAll(d => d == null || d == closed);
		if (count > 0 && mDialogs.Count == 0)
		{
			OnBecomeForeground();
		}
	}

	/// <summary>
	/// Closes the top dialog unless the back button may not close it, then raises its
	/// onClosePopDialogAction.
	/// </summary>
	public void ClosePopDialog(string data = null)
	{
		Prune(null);
		if (mDialogs.Count == 0)
		{
			return;
		}
		BaseGameDialog top = mDialogs[mDialogs.Count - 1];
		if (!top.CanBeClosedByPhysicalBackBtn)
		{
			return;
		}
		top.OnCloseClicked(data);
		if (top.onClosePopDialogAction != null)
		{
			top.onClosePopDialogAction(top.gameObject);
		}
	}

	/// <summary>
	/// Closes dialog and every open dialog that may be closed indirectly, with one close sound.
	/// </summary>
	public void CloseAllDialog(BaseGameDialog dialog, string data = null)
	{
		PlaySfx(SFX_ID.CLOSE);
		foreach (BaseGameDialog d in mDialogs.ToArray())
		{
			if (d != null && (d == dialog || d.CanBeClosedIndirectly))
			{
				d.Close(data);
			}
		}
		if (dialog != null)
		{
			dialog.Close(data);
		}
	}

	/// <summary>
	/// Scales the music by volume (0 mutes, 1 restores the stored music level).
	/// </summary>
	public void SetMusicVolume(float volume)
	{
		if (AudioController != null && AudioController.audioSource != null)
		{
			AudioController.audioSource.volume = volume * AudioController.GetValue();
		}
	}

	public void PlayMusic(AudioClip clip)
	{
		if (IsSoundOn && clip != null)
		{
			AudioController.PlayMusic(clip);
		}
	}

	public void StopMusic()
	{
		if (AudioController != null)
		{
			AudioController.StopMusic();
		}
	}

	public void PlaySfx(AudioClip clip)
	{
		if (IsSoundOn && clip != null)
		{
			AudioController.PlaySfx(clip);
		}
	}

	private void PlaySfx(SFX_ID id)
	{
		if (IsSoundOn)
		{
			AudioController.PlaySfx(id);
		}
	}

	private bool IsSoundOn
	{
		get { return GameManager != null && GameManager.SOUND_ENABLE && AudioController != null; }
	}

	/// <summary>
	/// Shows the new-version notice once per scene. The forced notice cannot be dismissed: it
	/// comes back after each visit to the store page.
	/// </summary>
	protected IEnumerator ShowDialogUpdateNewVersion()
	{
		isCallingShowDialogUpdate = true;
		string url = PlayerPrefs.GetString(GameConfigs.KEY_URL_NEW_VERSION, string.Empty);
		string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_NEW_VERSION");
		mIsForceUpdate = PlayerPrefs.GetInt(KEY_IS_FORCE_UPDATE, 0) == 1;
		if (mIsForceUpdate)
		{
			dialogForceUpdateNewVersion = GameManager.CreateConfirmationDialog(url, title, MyLocalizationManager.LoadKey("_DIALOG_CONTENT_FORCE_UPDATE"), OpenNewVersionPage);
			dialogForceUpdateNewVersion.CanBeClosedByPhysicalBackBtn = false;
		}
		else
		{
			GameManager.CreateYesNoDialog(url, title, MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NEW_VERSION"),
				MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES"), MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO"), OpenNewVersionPage);
		}
		yield break;
	}

	private void OpenNewVersionPage(string url)
	{
		Application.OpenURL(url);
		if (mIsForceUpdate)
		{
			isCallingShowDialogUpdate = false;
		}
	}
}
