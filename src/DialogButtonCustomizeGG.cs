/*
 * Lets the player arrange the on-screen d-pad and the A, B and C buttons. Opening places each item
 * from the ratio saved in TouchMapping. Closing reads each item's current ratio and saves it back,
 * so positions are stored only when the dialog closes.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class DialogButtonCustomizeGG : BaseGameDialog
{
	public CustomControlItem itemDpad;
	public CustomControlItem itemBtnA;
	public CustomControlItem itemBtnB;
	public CustomControlItem itemBtnC;

	public override void OnOpen (string data)
	{
		base.OnOpen (data);
		SetBtnPositions ();
	}

	public override void OnClose (string data)
	{
		base.OnClose (data);
		saveBtnsCustomize ();
	}

	private void saveBtnsCustomize ()
	{
		Vector2 ratioDpad = itemDpad.CalculateRatio ();
		Vector2 ratioButtonA = itemBtnA.CalculateRatio ();
		Vector2 ratioButtonB = itemBtnB.CalculateRatio ();
		Vector2 ratioButtonC = itemBtnC.CalculateRatio ();

		TouchMapping.SaveTouchMap (TouchMapping.TOUCH_MAP.DPAD, ratioDpad);
		TouchMapping.SaveTouchMap (TouchMapping.TOUCH_MAP.BUTTON_A, ratioButtonA);
		TouchMapping.SaveTouchMap (TouchMapping.TOUCH_MAP.BUTTON_B, ratioButtonB);
		TouchMapping.SaveTouchMap (TouchMapping.TOUCH_MAP.BUTTON_C, ratioButtonC);
	}

	private void SetBtnPositions ()
	{
		Vector2 ratioDpad = TouchMapping.LoadTouchMap (TouchMapping.TOUCH_MAP.DPAD);
		Vector2 ratioButtonC = TouchMapping.LoadTouchMap (TouchMapping.TOUCH_MAP.BUTTON_C);
		Vector2 ratioButtonA = TouchMapping.LoadTouchMap (TouchMapping.TOUCH_MAP.BUTTON_A);
		Vector2 ratioButtonB = TouchMapping.LoadTouchMap (TouchMapping.TOUCH_MAP.BUTTON_B);

		itemDpad.InitPosition (ratioDpad);
		itemBtnA.InitPosition (ratioButtonA);
		itemBtnB.InitPosition (ratioButtonB);
		itemBtnC.InitPosition (ratioButtonC);
	}

	/// <summary>
	/// Moves the items to their default ratios without saving; the defaults are stored only when
	/// the dialog is then closed.
	/// </summary>
	public void OnResetMappingBtnClick ()
	{
		Vector2 ratioDpad = itemDpad.GetDefaultRatio ();
		Vector2 ratioButtonA = itemBtnA.GetDefaultRatio ();
		Vector2 ratioButtonB = itemBtnB.GetDefaultRatio ();
		Vector2 ratioButtonC = itemBtnC.GetDefaultRatio ();

		itemDpad.InitPosition (ratioDpad);
		itemBtnA.InitPosition (ratioButtonA);
		itemBtnB.InitPosition (ratioButtonB);
		itemBtnC.InitPosition (ratioButtonC);
	}
}
