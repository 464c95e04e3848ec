/*
 * Controls menu dialog that opens the handheld controls dialog on request and closes every dialog
 * in the scene from its close button. Awake finds the game manager if none is assigned and looks
 * up the lock toggle and the message text by name.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;
using MyClasses;


public class DialogControls : BaseGameDialog
{
	public DialogButtonCustomizeGG prefabCtlCustomizeGG;
	public DialogControlsHandheld prefabHanheldDialog;

	private GameInputController mInputController;
	private AccountManager mAccountManager;

	private Text mMessage;
	private Toggle mLockDPad;
	private bool mIsCheckLogin = false;
	private bool mIsButtonChanged = false;
	private bool mIsUIReady = false;
	private string mCurrentButton = null;

	void Awake()
	{
		if (gameManager == null) {
			gameManager = FindObjectOfType<GameManager> ();
		}

		mLockDPad = MyUtilities.FindObject (gameObject, "LockDPad").GetComponent<Toggle> ();

		mMessage = MyUtilities.FindObject (gameObject, "Message_2").GetComponent<Text> ();
		mAccountManager = AccountManager.Instance;
		mInputController = GameInputController.Instance;
	}
	
	void OnEnable()
	{
		mIsUIReady = true;
	}

	public void OnClickDPad()
	{
	}

	public void OnClickLockDPad()
	{
		if(mIsUIReady) {
		}
	}

	public void OnBtnHanheldClicked()
	{
		gameManager.DIALOG_OPENER.OpenDialog (prefabHanheldDialog);
	}

	public void OnButtonCloseClicked ()
	{
		sceneController.CurrentGameScene.CloseAllDialog(this);
	}

}
