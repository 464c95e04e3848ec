/*
 * Forwards each pause-menu button press to its subscribed callback with this dialog's GameObject,
 * except Main, which passes an empty string; a callback nobody set is skipped.
 */
using System;
using UnityEngine;

/// <summary>
/// Pause menu; its buttons raise the events the game scene subscribes. Only Resume closes it.
/// </summary>
public class DialogPause : BaseGameDialog
{
	public Action<GameObject> onResumeButtonClicked;
	public Action<string> onMainButtonClicked;
	public Action<GameObject> onShareButtonClicked;
	public Action<GameObject> onSaveButtonClicked;
	public Action<GameObject> onOptionsButtonClicked;

	public void OnResumeClicked()
	{
		// The close runs before the callback, so a resume handler runs only after this dialog's
		// close.
		OnCloseClicked(string.Empty);
		Raise(onResumeButtonClicked);
	}

	public void OnMainClicked()
	{
		if (onMainButtonClicked != null)
		{
			onMainButtonClicked(string.Empty);
		}
	}

	public void OnShareClicked()
	{
		Raise(onShareButtonClicked);
	}

	public void OnSaveClicked()
	{
		Raise(onSaveButtonClicked);
	}

	public void OnOptionsClicked()
	{
		Raise(onOptionsButtonClicked);
	}

	/// <summary>
	/// Shared null check for the four GameObject events.
	/// </summary>
	private void Raise(Action<GameObject> action)
	{
		if (action != null)
		{
			action(gameObject);
		}
	}
}
