// Stand-in for the Simple Android Notifications plug-in: scheduled notifications are kept in a list.
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon { Message }

	public static class NotificationManager
	{
		static readonly List<NotificationParams> scheduled = new List<NotificationParams>();
		// Host side: the notifications scheduled and not cancelled.
		static NotificationManager() { EngineHost.Resetting += () => scheduled.Clear(); }
		public static IReadOnlyList<NotificationParams> Scheduled { get { return scheduled; } }

		public static int SendCustom(NotificationParams notificationParams)
		{
			scheduled.Add(notificationParams);
			return notificationParams.Id;
		}

		public static void CancelAll() { scheduled.Clear(); }
	}
}
