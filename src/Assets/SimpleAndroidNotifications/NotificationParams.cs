/*
 * Holds the settings for one notification: an id, a delay, texts, icons and sound, vibration and
 * light switches that start on.
 */
using UnityEngine;
using System;

namespace Assets.SimpleAndroidNotifications
{
	public class NotificationParams
	{
		public int Id;
		public TimeSpan Delay;
		public string Title;
		public string Message;
		public string Ticker;
		public NotificationIcon SmallIcon;
		public Color SmallIconColor;
		public string LargeIcon;
		public bool Sound = true;
		public bool Vibrate = true;
		public bool Light = true;
	}
}
