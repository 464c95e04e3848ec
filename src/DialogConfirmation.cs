/*
 * One-button dialog: the button passes confirmData (empty by default) to confirmAction, and
 * OnClose passes "closed" to closeAction. Both close the dialog first and play the select sound
 * when sound is on.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
public class DialogConfirmation : BaseGameDialog
{
	public Text txtTitle;
	public Text txtContent;
	public Text txtPositiveButton;
	public Action<string> confirmAction;
	public Action<string> closeAction;
	public string confirmData = string.Empty;

	public override void OnLoaded (string data)
	{
		
	}

	public void OnButtonClicked()
	{
		if(gameManager.SOUND_ENABLE){
			AudioController.PlaySfx(SFX_ID.SELECT);
		}

		OnCloseClicked("NO_SFX");

		if (confirmAction != null)
		{
			confirmAction(confirmData);
		}
	}
	
	public void OnClose()
	{
		if(gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.SELECT);
		}

		OnCloseClicked("NO_SFX");

		if (closeAction != null)
		{
			closeAction("closed");
		}
	}
}
