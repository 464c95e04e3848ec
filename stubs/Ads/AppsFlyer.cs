// Stand-in for the AppsFlyer Unity SDK (attribution): records its settings and tracked events for the host to inspect.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	static readonly List<KeyValuePair<string, Dictionary<string, string>>> events = new List<KeyValuePair<string, Dictionary<string, string>>>();

	static AppsFlyer() { EngineHost.Resetting += () => { events.Clear(); DevKey = AppId = null; IsDebug = false; }; }

	public static string DevKey { get; private set; }
	public static string AppId { get; private set; }
	public static bool IsDebug { get; private set; }
	// Tracked rich events (name, copy of the values), in call order.
	public static IReadOnlyList<KeyValuePair<string, Dictionary<string, string>>> Events { get { return events; } }

	public static void setAppsFlyerKey(string key) { DevKey = key; }
	public static void setIsDebug(bool shouldEnable) { IsDebug = shouldEnable; }
	public static void setAppID(string appleAppId) { AppId = appleAppId; }

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName,
			eventValues == null ? null : new Dictionary<string, string>(eventValues)));
		if (IsDebug)
			Debug.Log("[AppsFlyer] " + eventName);
	}

	// iOS-only calls (compiled only with UNITY_IOS); nothing to answer here.
	public static void getConversionData() { }
	public static void trackAppLaunch() { }
}

// Receives the SDK's native callbacks; the stand-in sends none.
public class AppsFlyerTrackerCallbacks : MonoBehaviour { }
