// Stand-in for the MoPub Unity SDK (interstitials, banners): keeps ad unit state and answers on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPubManager
{
	public static event Action<float> onAdLoadedEvent;
	public static event Action<string> onAdFailedEvent, onAdClickedEvent, onAdExpandedEvent, onAdCollapsedEvent;
	public static event Action<string> onInterstitialLoadedEvent, onInterstitialFailedEvent, onInterstitialShownEvent,
		onInterstitialClickedEvent, onInterstitialDismissedEvent, onInterstitialExpiredEvent;

	static MoPubManager()
	{
		EngineHost.Resetting += () => onAdLoadedEvent = null;
		EngineHost.Resetting += () => onAdFailedEvent = onAdClickedEvent = onAdExpandedEvent = onAdCollapsedEvent = null;
		EngineHost.Resetting += () => onInterstitialLoadedEvent = onInterstitialFailedEvent = onInterstitialShownEvent =
			onInterstitialClickedEvent = onInterstitialDismissedEvent = onInterstitialExpiredEvent = null;
	}

	internal static void InterstitialLoaded(string id) { onInterstitialLoadedEvent?.Invoke(id); }
	internal static void InterstitialFailed(string msg) { onInterstitialFailedEvent?.Invoke(msg); }
	internal static void InterstitialShown(string id) { onInterstitialShownEvent?.Invoke(id); }
	internal static void InterstitialDismissed(string id) { onInterstitialDismissedEvent?.Invoke(id); }
}

public static class MoPub
{
	// ad unit id -> loaded (registered units only)
	static readonly Dictionary<string, bool> interstitials = new Dictionary<string, bool>();
	static readonly List<string> destroyedBanners = new List<string>();

	static MoPub() { EngineHost.Resetting += () => { interstitials.Clear(); destroyedBanners.Clear(); }; }

	// Banner ad unit ids passed to destroyBanner, in call order.
	public static IReadOnlyList<string> DestroyedBanners { get { return destroyedBanners; } }

	public static void loadInterstitialPluginsForAdUnits(string[] interstitialAdUnitIds)
	{
		if (interstitialAdUnitIds == null)
			return;
		foreach (string id in interstitialAdUnitIds)
			if (!interstitials.ContainsKey(id))
				interstitials[id] = false;
	}

	public static void requestInterstitialAd(string adUnitId, string keywords)
	{
		EngineHost.Post(() =>
		{
			if (adUnitId == null || !interstitials.ContainsKey(adUnitId))
			{
				MoPubManager.InterstitialFailed("Ad unit not registered: " + adUnitId);
				return;
			}
			interstitials[adUnitId] = true;
			MoPubManager.InterstitialLoaded(adUnitId);
		});
	}

	public static void showInterstitialAd(string adUnitId)
	{
		bool loaded;
		if (adUnitId == null || !interstitials.TryGetValue(adUnitId, out loaded) || !loaded)
		{
			EngineHost.Post(() => MoPubManager.InterstitialFailed("No interstitial loaded for " + adUnitId));
			return;
		}
		interstitials[adUnitId] = false;
		// Shown and then dismissed follow on successive posts without the player closing anything,
		// unlike the real SDK, which waits for the player to dismiss the interstitial.
		EngineHost.Post(() =>
		{
			MoPubManager.InterstitialShown(adUnitId);
			EngineHost.Post(() => MoPubManager.InterstitialDismissed(adUnitId));
		});
	}

	/// <summary>
	/// Only records the id, while the real call removes the banner from the screen.
	/// </summary>
	public static void destroyBanner(string adUnitId)
	{
		destroyedBanners.Add(adUnitId);
	}
}
