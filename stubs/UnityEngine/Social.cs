// Stand-in for Unity's Social API: UnityEngine.Social forwards to the active platform (UnityEngine.SocialPlatforms).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile { string id { get; } string userName { get; } }
	public interface ILocalUser : IUserProfile { bool authenticated { get; } }
	public interface IScore { long value { get; set; } string userID { get; } int rank { get; } }

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowLeaderboardUI();
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		// The default platform: its user is never signed in, so reports fail and no users load.
		internal class Local : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser { get { return this; } }
			public string id { get { return "0"; } }
			public string userName { get { return ""; } }
			public bool authenticated { get { return false; } }
			public void ReportScore(long score, string board, Action<bool> callback) { EngineHost.Post(() => { if (callback != null) callback(false); }); }
			public void ShowLeaderboardUI() { }
			public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { EngineHost.Post(() => callback(new IUserProfile[0])); }
		}

		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
	}
}
