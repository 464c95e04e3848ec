using System;
using UnityEngine;

/// <summary>
/// Contact dialog: Send opens an e-mail to the support address.
/// </summary>
public class DialogSendMessage : BaseGameDialog
{
	public string emailAddress = "support@example.com";

	public void OnSendClicked()
	{
		Application.OpenURL("mailto:" + emailAddress + "?subject=" + Uri.EscapeDataString(Application.productName));
		OnCloseClicked(string.Empty);
	}
}
