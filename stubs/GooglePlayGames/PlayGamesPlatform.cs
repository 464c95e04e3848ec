// Stand-in for the Google Play Games plugin: one local player's sign-in, server auth codes and leaderboards kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes { Success = 0, SignInRequired = 4 }
	public enum LeaderboardCollection { Public = 1, Social = 2 }
	public enum LeaderboardStart { PlayerCentered = 2 }
	public enum LeaderboardTimeSpan { AllTime = 3 }

	public class LeaderboardScoreData
	{
		public IScore PlayerScore { get; internal set; }
		public IScore[] Scores { get; internal set; }
	}

	public struct PlayGamesClientConfiguration
	{
		internal string[] scopes;

		public class Builder
		{
			readonly List<string> scopes = new List<string>();
			public Builder AddOauthScope(string scope) { scopes.Add(scope); return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { scopes = scopes.ToArray() }; }
		}
	}
}

namespace GooglePlayGames
{
	class PlayGamesUser : ILocalUser
	{
		public string id { get; set; }
		public string userName { get; set; }
		public bool authenticated { get; set; }
	}

	class PlayGamesScore : IScore
	{
		public long value { get; set; }
		public string userID { get; set; }
		public int rank { get; set; }
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;
		static PlayGamesPlatform() { EngineHost.Resetting += () => { instance = null; CancelSignIn = false; }; }
		// Host side: sign-ins are cancelled by the player or fail (Authenticate answers false).
		public static bool CancelSignIn;
		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }
		public static bool DebugLogEnabled { get; set; }

		readonly PlayGamesUser user = new PlayGamesUser { id = "g01234567890123456789", userName = "Local Player" };
		readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
		PlayGamesClientConfiguration config;
		int codes;
		// Host side: how many times the leaderboard UI was asked for.
		public int LeaderboardUIShown { get; private set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Instance.config = configuration; }

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }

		public void Authenticate(Action<bool> callback, bool silent)
		{
			// The silent flag is ignored here, so a silent sign-in succeeds exactly as an
			// interactive one does unless CancelSignIn is set; the plugin's silent sign-in shows
			// no UI and fails for a player who has not signed in before.
			EngineHost.Post(() => { user.authenticated |= !CancelSignIn; if (callback != null) callback(!CancelSignIn); });
		}

		public void SignOut() { user.authenticated = false; }

		/// <summary>
		/// The code is built locally from the player id and a counter, so a game server cannot
		/// exchange it as it could a code from the plugin.
		/// </summary>
		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
		{
			EngineHost.Post(() =>
			{
				if (!user.authenticated) callback(CommonStatusCodes.SignInRequired, null);
				else callback(CommonStatusCodes.Success, "4/" + user.id + "-" + (++codes));
			});
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			EngineHost.Post(() =>
			{
				bool ok = user.authenticated;
				if (ok)
				{
					Dictionary<string, long> b;
					if (!boards.TryGetValue(board, out b)) boards[board] = b = new Dictionary<string, long>();
					long old;
					if (!b.TryGetValue(user.id, out old) || score > old) b[user.id] = score;
				}
				if (callback != null) callback(ok);
			});
		}

		/// <summary>
		/// Only a counter goes up here; the plugin opens its native leaderboard screen.
		/// </summary>
		public void ShowLeaderboardUI() { LeaderboardUIShown++; }

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			// Any id other than the local player's is dropped here, unlike the plugin, which looks
			// up other players' profiles.
			EngineHost.Post(() => callback(userIDs.Where(i => i == user.id).Select(i => (IUserProfile)new PlayGamesUser { id = i, userName = user.userName }).ToArray()));
		}

		// Rows ranked by score; a window of rowCount rows around the player's row. The player's row holds 0 until a score is kept.
		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			// The collection and time span arguments are ignored here and only the local player's
			// scores are ever kept, whereas the plugin filters by them and returns other players'
			// rows.
			EngineHost.Post(() =>
			{
				Dictionary<string, long> b;
				boards.TryGetValue(leaderboardId, out b);
				PlayGamesScore[] rows = (b ?? new Dictionary<string, long>()).OrderByDescending(p => p.Value)
					.Select((p, i) => new PlayGamesScore { userID = p.Key, value = p.Value, rank = i + 1 }).ToArray();
				int me = Array.FindIndex(rows, r => r.userID == user.id);
				int first = Math.Max(0, Math.Min(me - rowCount / 2, rows.Length - rowCount));
				callback(new LeaderboardScoreData
				{
					PlayerScore = me >= 0 ? rows[me] : new PlayGamesScore { userID = user.id },
					Scores = rows.Skip(first).Take(rowCount).ToArray()
				});
			});
		}
	}
}
