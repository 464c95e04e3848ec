/*
 * Rebinds controller inputs for the A, B, C and Start actions. Clicking an entry selects that
 * action and shows its current input. While the dialog is enabled, the input controller is in
 * mapping mode and reports device input to UpdateControl, which binds the pressed control to the
 * selected action. Disabling leaves mapping mode and saves the controller configuration only if a
 * binding changed.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;
using MyClasses;

public class DialogControlSettingGG : BaseGameDialog 
{
	public GameInputController mInputController;
	public AccountManager mAccountManager;
	public DialogButtonCustomizeGG prefabCtlCustomizeGG;
	
	private Text 	mMessage;
	private bool 	mIsCheckLogin = false;
	private bool 	mIsButtonChanged = false;

	private string 	mCurrentButton = null;

	void Awake()
	{
		mMessage = MyUtilities.FindObject (gameObject, "Message_2").GetComponent<Text> ();
		mAccountManager = AccountManager.Instance;
		mInputController = GameInputController.Instance;
	}
	
	void OnEnable()
	{
		mInputController.enabled = true;
		mInputController.SetMappingMode (UpdateControl);
		mMessage.text = "Tap button A/B/C to set input";
		mIsButtonChanged = false;
		mIsCheckLogin = false;
		mCurrentButton = null;
	}
	
	void OnDisable()
	{
		mInputController.enabled = false;
		mInputController.SetMappingMode (null);

		if(mIsButtonChanged == true)
		{
			mAccountManager.SaveControllerConfig();
		}
	}

	void Update()
	{
		// Mapping mode is set again once, on the first frame the account is authenticated after
		// the dialog was enabled.
		if(mIsCheckLogin == false)
		{
			if(mAccountManager.IsAuthenticated == true)
			{
				mIsCheckLogin = true;
				mInputController.enabled = true;
				mInputController.SetMappingMode (UpdateControl);
				mMessage.text = "Tap button A/B/C to set input";
			}
		}
	}

	void UpdateControl(int playerIndex, InputDevice inputDevice)
	{
		// Input is ignored until an action has been selected through OnClickButton.
		if(mCurrentButton == null)
			return;

		// Every control type is tested for a press on the reporting device.
		foreach (InputControlType controlType in System.Enum.GetValues(typeof(InputControlType))) 
		{
			if(inputDevice.GetControl(controlType).WasPressed)
			{
				// A press from a device other than the current controller makes that device
				// current before the binding is changed.
				if(inputDevice.Name != ControllerConfig.Instance.CurrentController.Name)
				{
					ControllerConfig.Instance.SetController(inputDevice.Name);
				}
				PhoenixDebug.Log("[Control] press " + controlType + "(" + (int)controlType + ")", "");
				
				// Stick and d-pad controls, recognized by their type names, are rejected and the
				// selection stays, so the player can press another key.
				if(controlType.ToString().Contains("Stick") == true || controlType.ToString().Contains("DPad") == true)
				{
					mMessage.text = "<color=#00FF00FF>" + controlType + "</color> " + "<color=#AA0000FF>" + "is invalid input! Please choose another key!" + "</color>";
				}
				else
				{
					mMessage.text = "Change input from " + "<color=#00FF00FF>";
					if(mCurrentButton == "A")
					{
						mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.A;
						mAccountManager.ControllerConfigManager.CurrentController.A = controlType;
					}
					else if(mCurrentButton == "B")
					{
						mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.B;
						mAccountManager.ControllerConfigManager.CurrentController.B = controlType;
					}
					else if(mCurrentButton == "C")
					{
						mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.C;
						mAccountManager.ControllerConfigManager.CurrentController.C = controlType;
					}
					else if(mCurrentButton == "Start")
					{
						mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.Start;
						mAccountManager.ControllerConfigManager.CurrentController.Start = controlType;
					}
					mMessage.text += "</color>" + " to " + "<color=#00FF00FF>" + controlType + "</color>";
					// The selection is cleared after one binding, so another change needs a new
					// click.
					mIsButtonChanged = true;
					mCurrentButton = null;
				}
			}
		}
	}

	public void OnClickDPad()
	{
		gameManager.DIALOG_OPENER.OpenDialog (prefabCtlCustomizeGG);
	}

	public void OnClickButton(string button)
	{
		mCurrentButton = button;
		string text = "You clicked on " + "<color=#00FF00FF>" + button + "</color>. " 
			+ "Current input is " + "<color=#00FF00FF>";
		if(button == "A")
		{
			text += mAccountManager.ControllerConfigManager.CurrentController.A;
		}
		else if(button == "B")
		{
			text += mAccountManager.ControllerConfigManager.CurrentController.B;
		}
		else if(button == "C")
		{
			text += mAccountManager.ControllerConfigManager.CurrentController.C;
		}
		else if(button == "Start")
		{
			text += mAccountManager.ControllerConfigManager.CurrentController.Start;
		}
		else
		{
			// Names other than A, B, C or Start clear the selection and leave the message
			// unchanged.
			mCurrentButton = null;
			return;
		}
		text += "</color>" + ".\nPress a key on your device to change input.";
		mMessage.text = text;
	}
}
