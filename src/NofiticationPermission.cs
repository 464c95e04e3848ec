/*
 * Shows a one-time push-notification permission dialog on Android and then hands control to the
 * main menu. Start first writes the app name to a native data file, then either shows the dialog
 * or moves on. The answer arrives in OnNotificationPermissionCallback, which stores it in
 * PlayerPrefs and also moves on. Both stored flags read as true until they are written.
 */
using System;
using UnityEngine;
using MyClasses;
using System.Collections.Generic;

public class NofiticationPermission: MonoBehaviour
{
	public GameObject MainMenu;

	private const string key_show_notification_permission = "key_show_notification_permission";
	private const string key_allow_notification_permission = "key_allow_notification_permission";

	public static bool ShowNotification
	{
		get
		{
			// An unset key returns 1, so the dialog is shown on first launch.
			return PlayerPrefs.GetInt(key_show_notification_permission, 1) > 0;
		}
		set
		{
			PlayerPrefs.SetInt(key_show_notification_permission, value ? 1 : 0); 
		}
	}

	public static bool AllowNotification
	{
		get
		{
			return PlayerPrefs.GetInt(key_allow_notification_permission, 1) > 0;
		}
		set
		{
			PlayerPrefs.SetInt(key_allow_notification_permission, value ? 1 : 0); 
		}
	}

	private void Start()
	{
		SaveAppDataToFile();

		if (ShowNotification)
		{
			ShowNotificationPermission();
		}
		else
		{
			Next();
		}
	}

	private void Next()
	{
		gameObject.SetActive(false);
		MainMenu.SetActive(true);
	}

	private void SaveAppDataToFile()
	{
		// The native class exists only on Android; elsewhere it is null and nothing is written or
		// shown.
		AndroidJavaClass android = Application.platform != RuntimePlatform.Android ? null : new AndroidJavaClass("net.caldeza.games.unity.plugins.pushnotification.NativeNotification");
		
		if (android != null)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("AppName", Application.productName);
			string jsonData = MiniJSON.Json.Serialize(data);
					
			//Save JSON String to file
			android.CallStatic("SaveData", "AppData.txt", jsonData);
		}
	}

	private void ShowNotificationPermission()
	{
		AndroidJavaClass android = Application.platform != RuntimePlatform.Android ? null : new AndroidJavaClass("net.caldeza.games.unity.plugins.pushnotification.NativeNotification");

		if (android != null)
		{
			String title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_PUSH_NOTIFICATION_PERMISSION");
			String gameName = "\"" + Application.productName + "\"";
			// The content text takes the quoted product name as its {0} argument.
			String content = string.Format(MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PUSH_NOTIFICATION_PERMISSION"), gameName);
			String allowText = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_ALLOW");
			String cancelText = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_DENY");

			// The GameObject name and the method name are handed to the native side so the answer
			// can be routed back to OnNotificationPermissionCallback.
			android.CallStatic("ShowMessagePopup", title, content, allowText, cancelText, this.name, "OnNotificationPermissionCallback");
		}
		else
		{
			Next();
		}
	}

	private void OnNotificationPermissionCallback(string data)
	{
		// Cleared whichever button was chosen, so the dialog is not shown again; only the value
		// "1" counts as allowed.
		ShowNotification = false;
		AllowNotification = data.Equals("1") ? true : false; 

		Next();
	}


}
