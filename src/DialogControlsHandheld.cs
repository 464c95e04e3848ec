/*
 * Dialog that closes itself, passing "true", when back is clicked.
 */
using UnityEngine;

public class DialogControlsHandheld : BaseGameDialog {
	public override void OnOpen (string data)
	{
		base.OnOpen (data);
	}

	public void OnBtnBackClicked()
	{
		OnCloseClicked("true");
	}
}
