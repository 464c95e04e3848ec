// Stand-in for the push-notification (Firebase topics) wrapper: keeps the subscribed topics and the on/off flag.
using System.Collections.Generic;
using UnityEngine;

public static class FirebaseNotifications
{
	static readonly HashSet<string> topics = new HashSet<string>();
	// Host side: the topics subscribed now, and whether remote notifications are on.
	static FirebaseNotifications() { EngineHost.Resetting += () => { topics.Clear(); PushEnabled = false; }; }
	public static IReadOnlyCollection<string> Topics { get { return topics; } }
	public static bool PushEnabled { get; private set; }

	public static void SubscribeToTopic(string topic) { topics.Add(topic); }
	public static void UnsubscribeToTopic(string topic) { topics.Remove(topic); }
	public static void TogglePushNotificationStatus(bool enabled) { PushEnabled = enabled; }
}
