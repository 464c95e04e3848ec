// Stand-in for the Facebook Unity SDK: init, one local user's login, photo upload, link share and app invite.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { POST }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppInviteResult : IResult { }

	class FBResult : ILoginResult, IGraphResult, IShareResult, IAppInviteResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string RawResult { get { return ResultDictionary == null ? null : System.Text.Json.JsonSerializer.Serialize(ResultDictionary); } }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		const string LocalUserId = "100000000000001";
		static readonly List<(string id, byte[] data)> uploads = new List<(string, byte[])>();
		static readonly List<Uri> shared = new List<Uri>();
		static readonly List<Uri> invites = new List<Uri>();
		// Host side: what the code uploaded (photo id and the form body), the links it shared and the app links it sent as invites.
		static FB() { EngineHost.Resetting += () => { uploads.Clear(); shared.Clear(); invites.Clear(); IsInitialized = false; AccessToken.CurrentAccessToken = null; CancelLogin = false; LoginError = null; }; }

		// Host side: the player cancels the login dialogs, or they fail with this error; the token stays as it was.
		public static bool CancelLogin;
		public static string LoginError;

		public static IReadOnlyList<(string id, byte[] data)> Uploads { get { return uploads; } }
		public static IReadOnlyList<Uri> SharedLinks { get { return shared; } }
		public static IReadOnlyList<Uri> Invites { get { return invites; } }

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// <summary>
		/// onHideUnity and authResponse are ignored here, while the real SDK calls onHideUnity when
		/// its own interface covers or uncovers the game.
		/// </summary>
		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
		{
			EngineHost.Post(() => { IsInitialized = true; if (onInitComplete != null) onInitComplete(); });
		}

		/// <summary>
		/// An empty body in this stub, while the real call logs an app activation event to
		/// Facebook.
		/// </summary>
		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { LogIn(permissions, callback); }
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { LogIn(permissions, callback); }

		/// <summary>
		/// No dialog is shown: unless CancelLogin or LoginError is set, every asked permission is
		/// granted at once, while the real SDK lets the player decline.
		/// </summary>
		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			List<string> asked = permissions.ToList();
			EngineHost.Post(() =>
			{
				if (CancelLogin || LoginError != null) { if (callback != null) callback(new FBResult { Cancelled = CancelLogin, Error = LoginError }); return; }
				AccessToken t = AccessToken.CurrentAccessToken;
				List<string> granted = (t == null ? asked : t.Permissions.Union(asked)).Distinct().ToList();
				AccessToken.CurrentAccessToken = new AccessToken { UserId = LocalUserId, Permissions = granted };
				Answer(callback, new Dictionary<string, object> { { "user_id", LocalUserId }, { "granted_permissions", string.Join(",", granted) } });
			});
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		// A POST to */photos keeps the form's image bytes; the photo id is a hash of them.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
		{
			byte[] data = formData == null ? new byte[0] : formData.data;
			EngineHost.Post(() =>
			{
				string err = !IsLoggedIn ? "Not logged in" : !query.EndsWith("photos") ? "Unsupported request: " + query
					: !AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions") ? "Requires publish_actions permission" : null;
				if (err != null) { Answer(callback, null, err); return; }
				ulong h = 14695981039346656037UL;
				foreach (byte b in data) h = (h ^ b) * 1099511628211UL;
				string id = (h % 10000000000000000UL).ToString();
				uploads.Add((id, data));
				Answer(callback, new Dictionary<string, object> { { "id", id } });
			});
		}

		/// <summary>
		/// Title, description and photo are ignored and the share always succeeds without a dialog,
		/// unlike the real SDK, which shows one the player can cancel.
		/// </summary>
		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			EngineHost.Post(() =>
			{
				shared.Add(contentURL);
				Answer(callback, new Dictionary<string, object> { { "postId", LocalUserId + "_" + shared.Count } });
			});
		}

		static void Answer<T>(FacebookDelegate<T> callback, IDictionary<string, object> result, string error = null) where T : IResult
		{
			if (callback != null) callback((T)(IResult)new FBResult { ResultDictionary = result, Error = error });
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
			{
				EngineHost.Post(() =>
				{
					invites.Add(appLinkUrl);
					Answer(callback, new Dictionary<string, object> { { "didComplete", true } });
				});
			}
		}
	}
}
