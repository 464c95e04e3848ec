// Stand-in for the Fyber Unity SDK (rewarded video): requests answer on a later frame (and fail offline); a started ad plays to completion.
using System;
using UnityEngine;

namespace FyberPlugin
{
	public enum AdFormat { REWARDED_VIDEO }

	public class Settings { }

	public class Fyber
	{
		internal static Fyber started;
		internal string appId, securityToken;

		static Fyber() { EngineHost.Resetting += () => started = null; }

		public static Fyber With(string appId) { return new Fyber { appId = appId }; }

		public Fyber WithSecurityToken(string securityToken) { this.securityToken = securityToken; return this; }

		public Settings Start()
		{
			started = this;
			return new Settings();
		}
	}

	public static class FyberLogger
	{
		internal static bool logging;

		public static void EnableLogging(bool shouldLog) { logging = shouldLog; }

		internal static void Log(string msg) { if (logging) Debug.Log("[Fyber] " + msg); }
	}

	public class RequestError
	{
		public string Description { get; private set; }
		internal RequestError(string description) { Description = description; }
	}

	public class Ad
	{
		bool played;
		public AdFormat AdFormat { get; private set; }
		internal Ad(AdFormat format) { AdFormat = format; }

		/// <summary>
		/// Nothing is shown here: AdStarted and then an AdFinished with the message CLOSE_FINISHED
		/// follow on later posts with no player input, whereas the real SDK plays a video and
		/// reports when the player closes it.
		/// </summary>
		public void Start()
		{
			if (played)
			{
				EngineHost.Post(() => FyberCallback.Error("Ad already played"));
				return;
			}
			played = true;
			EngineHost.Post(() =>
			{
				FyberLogger.Log("started " + AdFormat);
				FyberCallback.Started(this);
				EngineHost.Post(() =>
				{
					FyberLogger.Log("finished " + AdFormat);
					FyberCallback.Finished(new AdResult(AdFormat, "CLOSE_FINISHED"));
				});
			});
		}
	}

	public class AdResult
	{
		public AdFormat AdFormat { get; private set; }
		public string Message { get; private set; }
		internal AdResult(AdFormat format, string message) { AdFormat = format; Message = message; }
	}

	public class RewardedVideoRequester
	{
		bool notifyUser;

		public static RewardedVideoRequester Create() { return new RewardedVideoRequester(); }

		public RewardedVideoRequester NotifyUserOnCompletion(bool shouldNotifyUserOnCompletion)
		{
			notifyUser = shouldNotifyUserOnCompletion;
			return this;
		}

		public void Request()
		{
			EngineHost.Post(() =>
			{
				if (Fyber.started == null || string.IsNullOrEmpty(Fyber.started.appId))
					FyberCallback.Fail(new RequestError("Fyber SDK not started"));
				else if (Application.internetReachability == NetworkReachability.NotReachable)
					FyberCallback.Fail(new RequestError("No internet connection"));
				else
					FyberCallback.Available(new Ad(AdFormat.REWARDED_VIDEO));
			});
		}
	}

	public static class FyberCallback
	{
		public static event Action<string> NativeError;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;

		static FyberCallback() { EngineHost.Resetting += () => { NativeError = null; RequestFail = null; AdAvailable = AdStarted = null; AdNotAvailable = null; AdFinished = null; }; }

		internal static void Error(string m) { NativeError?.Invoke(m); }
		internal static void Fail(RequestError e) { RequestFail?.Invoke(e); }
		internal static void Available(Ad ad) { AdAvailable?.Invoke(ad); }
		internal static void Started(Ad ad) { AdStarted?.Invoke(ad); }
		internal static void Finished(AdResult r) { AdFinished?.Invoke(r); }
	}
}
