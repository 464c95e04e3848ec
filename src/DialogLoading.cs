using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Waiting dialog with a title and an optional close button.
/// </summary>
public class DialogLoading : BaseGameDialog
{
	public Text txtTitle;
	public GameObject btnClose;
	public Action<string> closeAction;

	/// <summary>
	/// Hiding the button also stops the back key from closing the dialog.
	/// </summary>
	public void SetActiveButton(bool active)
	{
		if (btnClose != null)
		{
			btnClose.SetActive(active);
		}
		CanBeClosedByPhysicalBackBtn = active;
	}

	/// <summary>
	/// Closes the dialog and clears GameManager.mLoadingDialog when it is this one.
	/// </summary>
	public void FinishedLoading(string data = null)
	{
		if (GameManager.mLoadingDialog == this)
		{
			GameManager.mLoadingDialog = null;
		}
		OnCloseClicked("NO_SFX");
	}

	public void OnButtonCloseClicked()
	{
		FinishedLoading();
		if (closeAction != null)
		{
			closeAction(string.Empty);
		}
	}
}
