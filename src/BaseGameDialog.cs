using System;
using UnityEngine;
using Zenject;

/// <summary>
/// Base of every dialog: lifecycle hooks fed the open data, closing, and the services that
/// injection or GameManager's dialog opener hands it.
/// </summary>
public class BaseGameDialog : MonoBehaviour
{
	[Inject]
	protected GameManager gameManager;
	[Inject]
	protected ISceneController sceneController;
	[Inject]
	private AudioController mAudioController;

	protected Canvas canvas;

	/// <summary>
	/// Raised with this dialog's object when the scene pops it (back key or ClosePopDialog).
	/// </summary>
	public Action<GameObject> onClosePopDialogAction;

	private BaseGameScene mScene;
	private bool mIsClosed;

	public bool CanBeClosedByPhysicalBackBtn { get; set; } = true;

	/// <summary>
	/// False keeps the dialog open when another dialog closes all dialogs.
	/// </summary>
	public bool CanBeClosedIndirectly { get; set; } = true;

	protected GameManager GameManager
	{
		get { return gameManager; }
	}

	protected AudioController AudioController
	{
		get { return mAudioController; }
	}

	/// <summary>
	/// Called by the dialog opener before OnOpen; scene is the one whose stack holds the dialog.
	/// </summary>
	internal void Setup(GameManager manager, ISceneController controller, AudioController audio, Canvas parentCanvas, BaseGameScene scene)
	{
		gameManager = manager;
		sceneController = controller;
		if (audio != null)
		{
			mAudioController = audio;
		}
		canvas = parentCanvas;
		mScene = scene;
	}

	public virtual void OnOpen(string data)
	{
		PlayDialogSfx(SFX_ID.OPEN);
	}

	public virtual void OnLoaded(string data)
	{
	}

	public virtual void OnClose(string data)
	{
	}

	/// <summary>
	/// Closes this dialog only; "NO_SFX" skips the close sound.
	/// </summary>
	public void OnCloseClicked(string data)
	{
		if (data != "NO_SFX")
		{
			PlayDialogSfx(SFX_ID.CLOSE);
		}
		Close(data);
	}

	/// <summary>
	/// Runs OnClose once, leaves the scene's stack and destroys the dialog.
	/// </summary>
	internal void Close(string data)
	{
		if (mIsClosed)
		{
			return;
		}
		mIsClosed = true;
		OnClose(data);

		BaseGameScene scene = mScene;
		if (scene == null && sceneController != null)
		{
			scene = sceneController.CurrentGameScene;
		}
		if (scene != null)
		{
			scene.RemoveDialog(this);
		}
		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	private void PlayDialogSfx(SFX_ID id)
	{
		if (GameManager != null && GameManager.SOUND_ENABLE && AudioController != null)
		{
			AudioController.PlaySfx(id);
		}
	}
}
