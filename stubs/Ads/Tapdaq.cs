// Stand-in for the Tapdaq Unity SDK (cross-promotion interstitials, more-apps panel): loads answer on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tapdaq
{
	public class TDAdEvent
	{
		public string adType;
		public string message;
		internal TDAdEvent(string adType, string message) { this.adType = adType; this.message = message; }
	}

	public static class TDCallbacks
	{
		public static event Action<TDAdEvent> AdAvailable, AdNotAvailable, AdClosed;
		public static event Action TapdaqConfigLoaded;

		static TDCallbacks() { EngineHost.Resetting += () => { AdAvailable = AdNotAvailable = AdClosed = null; TapdaqConfigLoaded = null; }; }

		internal static void Available(TDAdEvent e) { AdAvailable?.Invoke(e); }
		internal static void NotAvailable(TDAdEvent e) { AdNotAvailable?.Invoke(e); }
		internal static void Closed(TDAdEvent e) { AdClosed?.Invoke(e); }
		internal static void ConfigLoaded() { TapdaqConfigLoaded?.Invoke(); }
	}

	public class TDMoreAppsConfig
	{
		public string headerText;
		public string installedAppButtonText;
		/// <summary>
		/// Colours are stored but nothing in this stub reads them, unlike the real SDK, which
		/// applies them to its more-apps panel.
		/// </summary>
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public void SetHeaderTextColor(Color color) { colors["headerText"] = color; }
		public void SetHeaderColor(Color color) { colors["header"] = color; }
		public void SetHeaderCloseButtonColor(Color color) { colors["headerCloseButton"] = color; }
		public void SetBackgroundColor(Color color) { colors["background"] = color; }
		public void SetAppNameColor(Color color) { colors["appName"] = color; }
		public void SetAppButtonColor(Color color) { colors["appButton"] = color; }
		public void SetAppButtonTextColor(Color color) { colors["appButtonText"] = color; }
		public void SetInstalledAppButtonColor(Color color) { colors["installedAppButton"] = color; }
		public void SetInstalledAppButtonTextColor(Color color) { colors["installedAppButtonText"] = color; }
	}

	public static class AdManager
	{
		const string INTERSTITIAL = "INTERSTITIAL", MORE_APPS = "MORE_APPS";
		static bool inited, moreAppsReady;
		static TDMoreAppsConfig moreAppsConfig;
		static readonly HashSet<string> readyTags = new HashSet<string>();

		static AdManager() { EngineHost.Resetting += () => { inited = moreAppsReady = false; moreAppsConfig = null; readyTags.Clear(); }; }

		public static void Init()
		{
			EngineHost.Post(() => { inited = true; TDCallbacks.ConfigLoaded(); });
		}

		public static void LoadMoreAppsWithConfig(TDMoreAppsConfig config)
		{
			EngineHost.Post(() =>
			{
				if (!inited) { TDCallbacks.NotAvailable(new TDAdEvent(MORE_APPS, "Tapdaq not initialised")); return; }
				moreAppsConfig = config;
				moreAppsReady = true;
				TDCallbacks.Available(new TDAdEvent(MORE_APPS, config.headerText));
			});
		}

		public static bool IsMoreAppsReady() { return moreAppsReady; }

		public static void ShowMoreApps()
		{
			if (!moreAppsReady)
				return;
			moreAppsReady = false;
			EngineHost.Post(() => TDCallbacks.Closed(new TDAdEvent(MORE_APPS, moreAppsConfig.headerText)));
		}

		public static void LoadInterstitialWithTag(string tag)
		{
			EngineHost.Post(() =>
			{
				if (!inited) { TDCallbacks.NotAvailable(new TDAdEvent(INTERSTITIAL, tag)); return; }
				readyTags.Add(tag);
				TDCallbacks.Available(new TDAdEvent(INTERSTITIAL, tag));
			});
		}

		public static bool IsInterstitialReadyWithTag(string tag) { return readyTags.Contains(tag); }

		/// <summary>
		/// No ad appears: AdClosed follows on a later post, whereas the real SDK reports closing
		/// only after the player dismisses the shown interstitial.
		/// </summary>
		public static void ShowInterstitial(string tag)
		{
			if (readyTags.Remove(tag))
				EngineHost.Post(() => TDCallbacks.Closed(new TDAdEvent(INTERSTITIAL, tag)));
		}
	}
}
