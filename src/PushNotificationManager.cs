/*
 * Reschedules local comeback reminders whenever the app loses focus or quits. Awake binds the
 * Android native notification class once. DeployLocalNotifications then cancels every pending
 * notification through that class and the SimpleAndroidNotifications manager, clears shown ones,
 * and calls NotificationDispatcher. The dispatcher calls back into ScheduleNotifications once per
 * reminder, so the schedule restarts from the moment the player leaves.
 */
using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications;

public class PushNotificationManager : MonoBehaviour
{
	public enum NotificationType
	{
		TYPE_1,
		TYPE_2,
		TYPE_3,
		TYPE_4,
		TYPE_5,
		TYPE_6,
		TYPE_7,
		TYPE_8,
		TYPE_9,
		TYPE_10,
		TYPE_11,
		TYPE_12,
		TYPE_13,
		TYPE_14,
		TYPE_15,
	}
	
	AndroidJavaClass nativeNotification;
	bool wasRunningInBackground;
	
	private void Awake()
	{
		wasRunningInBackground = false;
		
		RegisterForNotification();
	}
	
	
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus) // Game will be suspended
		{
			if (!wasRunningInBackground)
			{
				wasRunningInBackground = true;
			}
		}
		else // Game will be resume
		{
			if (wasRunningInBackground)
			{
				wasRunningInBackground = false;
			}
		}
	}
	
	private void OnApplicationFocus(bool hasFocus)
	{
		if (!hasFocus)
		{
			DeployLocalNotifications("LOSE FOCUS");
		}
	}
	
	private void OnApplicationQuit()
	{	
		DeployLocalNotifications("QUIT");
	}
	
	private void RegisterForNotification()
	{
		//Android
		if (nativeNotification == null)
		{
			// The native class is bound once and reused for the cancel and clear calls. It exists only
			// on Android; elsewhere it stays null.
			nativeNotification = Application.platform != RuntimePlatform.Android ? null : new AndroidJavaClass("net.caldeza.games.unity.plugins.pushnotification.NativeNotification");
		}
	}
	
	void DeployLocalNotifications(string launchPoint = "")
	{
		// The default is empty, in which case nothing is logged.
		if (! launchPoint.Equals(string.Empty))
		{
			PhoenixDebug.Log("#LCN - CALL LOCAL NOTIFICATIONS ON " + launchPoint);
		}
		
		// Cancelling before rescheduling keeps repeated focus losses from piling up duplicate
		// reminders.
		CancelAllNotifications();
		ClearAllNotification();
		NotificationDispatcher.RemindUserToComeback();
	}
	
	public void ScheduleNotifications(int id, string title, string message, DateTime scheduledTime, NotificationType notiType = NotificationType.TYPE_1, string largeIcon = "", string smallIcon = "", bool sound = true, bool vibrate = true, bool lights = true, int colorRGB = 0)
	{
		PhoenixDebug.Log("#LCN - NOTIFICATION_" + (id + 1) + "\n - TITLE  : " + title + "\n - TEXT   : " + message + "\n - CURRENT: " + DateTime.Now.ToLocalTime().ToString() + "\n - NEXT   : " + scheduledTime.ToLocalTime().ToString() + "\n - DELAY  : " + (scheduledTime.ToLocalTime() - DateTime.Now.ToLocalTime()).Seconds);
		
		// The delay is the scheduled local time minus now. A fresh random id is drawn for each
		// notification, so earlier ones are removed through CancelAll rather than by id.
		NotificationParams notificationParams = new NotificationParams
		{
			Id = UnityEngine.Random.Range(0, int.MaxValue),
			Delay = scheduledTime.ToLocalTime () - DateTime.Now.ToLocalTime(),
			Title = title,
			Message = message,
			Sound = sound,
			Vibrate = vibrate,
			Light = lights,
			SmallIcon = Assets.SimpleAndroidNotifications.NotificationIcon.Message,
			SmallIconColor = new Color(0,0.5f,0),
			LargeIcon = largeIcon
		};

		NotificationManager.SendCustom(notificationParams);
	}
	
	void CancelAllNotifications()
	{
		if (nativeNotification != null)
		{
			// Calls the native cancel once per NotificationType value, passing its int, 0 through
			// 14.
			foreach (NotificationType notificationType in System.Enum.GetValues(typeof(NotificationType))) 
			{
				nativeNotification.CallStatic("CancelAllLocalNotifications", (int) notificationType);
			}
		}
		// Runs on every platform, even when the native class is null.
		NotificationManager.CancelAll();
	}
	
	void ClearAllNotification()
	{
		if (nativeNotification != null)
		{
			nativeNotification.CallStatic("ClearLocalNotifications");
		}
	}
}
