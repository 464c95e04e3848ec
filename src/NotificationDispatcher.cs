/*
 * Schedules a series of comeback reminders, one per interval in the chosen table, each with a
 * localized text and the app name as its title. RemindUserToComeback resolves the
 * PushNotificationManager once and picks the interval table. It then passes each interval through
 * GetScheduledTime, which moves day-scale delays to 17:15 local time on the target day. Nothing is
 * scheduled when the player has not allowed notifications.
 */
using System;
using UnityEngine;
using MyClasses;
using CaldeZa;
using Zenject;

public class NotificationDispatcher
{
	[Inject]
	static PushNotificationManager pushNotificationManager;

	static NOTIFICATION_MODE testMode = NOTIFICATION_MODE.RELEASE;

	//TIME COUNT IN SECOND UNIT_____________________________________
	static int[] repeatIntervals = null;
	
	static int[] repeatIntervals_TEST = new int[]{30, 30, 30, 30, 30 ,30, 30}; //30 seconds
	static int[] repeatIntervals_QA = new int[]{1 * 60, 5 * 60, 5 * 60, 5 * 60, 5 * 60, 5 * 60, 5 * 60}; //1 minute, 5 minutes
	/// <summary>
	/// Seconds from now for each reminder; for example, 2 * DAY is 172800 and (30 + 15) * DAY is
	/// 3888000.
	/// </summary>
	static int[] repeatIntervals_RELEASE = new int[]{HOUR, 2 * DAY, 3 * DAY, 7 * DAY, 14 * DAY, 30 * DAY, (30 + 15) * DAY}; //1 hour, 2 days, 3 days, 1 week, 2 weeks, 1 month, 1.5 month
	const int HOUR = 60 * 60;
	const int DAY = 60 * 60 * 24;
	
	static bool notificationScheduled;
	
	#region PUBLIC FUNCTION
	public static void RemindUserToComeback()
	{
		// The mode is set to RELEASE on every call, so the release table is the one used here.
		testMode = NOTIFICATION_MODE.RELEASE;
		
		if (NofiticationPermission.AllowNotification)
		{			
			if (pushNotificationManager == null)
			{
				// Looked up by GameObject name only the first time; the static field keeps it
				// afterwards.
				pushNotificationManager = GameObject.Find("GameCore(Clone)").GetComponent<PushNotificationManager>();
			}
			
			// Starts at 1 and grows with each reminder, so the zero-based enum gives TYPE_2 for
			// the first reminder and TYPE_8 for the seventh.
			int notificationType = 1;
			
			//set what kind of schedule is using.
			switch (testMode)
			{
				case NOTIFICATION_MODE.TEST:
					repeatIntervals = repeatIntervals_TEST;
					break;					
				case NOTIFICATION_MODE.QA:
					repeatIntervals = repeatIntervals_QA;
					break;
				case NOTIFICATION_MODE.RELEASE:
					repeatIntervals = repeatIntervals_RELEASE;
					break;
				default:
					break;
			}
			
			string appName = MyLocalizationManager.LoadKey(Application.productName);
			
			string description = string.Empty;
			string iconName = "app_icon";
			string largeIcon = "app_icon"; //Default icon on file: android/res/mipmap-mdpi.
			PhoenixDebug.Log("#LCN - DEPLOYING NOTIFICATIONS \n - MODE: " + testMode + "\n - TOTAL: " + repeatIntervals.Length); 
			
			DateTime currentTime = DateTime.Now.ToLocalTime();
			DateTime scheduledTime;
			
			long timeCount = repeatIntervals[0];
			for (int i = 0; i < repeatIntervals.Length; i++) 
			{
				timeCount = repeatIntervals[i];
				scheduledTime = GetScheduledTime(currentTime, timeCount);
				description = MyLocalizationManager.LoadKey("_LOCAL_NOTIFICATION_" + (i + 1));
				pushNotificationManager.ScheduleNotifications(i, appName, description, scheduledTime, (PushNotificationManager.NotificationType)notificationType++, iconName, largeIcon, true, true, true, 0);
			}
		}
		else
		{
			PhoenixDebug.Log("NOTIFICATION NOT ALLOWED. NofiticationPermission.AllowNotification = " + NofiticationPermission.AllowNotification + " | AgeGatePolicy.IsPushNotificationAvailable = " + AgeGatePolicy.IsPushNotificationsAvailable);
		}
	}
	#endregion
	
	#region PRIVATE FUNCTION
	private static DateTime GetScheduledTime(DateTime originTime, long seconds)
	{
		
		DateTime scheduledTime = originTime.AddSeconds(seconds);
		// Only intervals longer than an hour are moved. Example: at 20:00 the one-hour reminder
		// stays at 21:00, while the two-day one lands on that calendar day at 17:15, nearly three
		// hours before two full days.
		if (testMode == NOTIFICATION_MODE.RELEASE && seconds > HOUR)
		{
			//Schedule time must be 17:15
			DateTime returnTime = new DateTime(scheduledTime.Year, scheduledTime.Month, scheduledTime.Day, 17, 15, 0, DateTimeKind.Local);
			
			return returnTime;
		}
		else
		{
			//Schedule time is unchanged.
			return scheduledTime;
		}
	}
	#endregion
}
