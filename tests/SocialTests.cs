using System;
using System.Linq;
using System.Threading;
using CaldeZa;
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class SocialTests : EngineTest
{
	FacebookSignIn fbRow;
	GameCenterSignIn gcRow;

	static bool Shown(string key) { return Object.FindObjectsOfType<DialogConfirmation>().Any(d => d.txtContent.text == Key(key)); }
	static FacebookManager Fb { get { return Object.FindObjectOfType<FacebookManager>(); } }

	// GameCore, then a scene whose canvas holds the settings dialog's two sign-in rows (prefabs wired
	// like the editor), or the example's game screen.
	void Open(string scene = "Social")
	{
		GameObject core = Scenes.BuildGameCore();
		FacebookSignIn fb = Scenes.Dialog<FacebookSignIn>();
		GameCenterSignIn gc = Scenes.Dialog<GameCenterSignIn>();
		Scenes.Register(core);
		EngineHost.RegisterScene("Social", () =>
		{
			Transform canvas = Scenes.BuildContext(core).transform;
			fbRow = Object.Instantiate(fb, canvas);
			gcRow = Object.Instantiate(gc, canvas);
		});
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		EngineHost.RunFrames(3);
	}

	// The game screen runs the emulator, then the pause menu pauses it; its Share button is
	// PlayGameScene.ShareFB, which hands PhoenixManager's video to FacebookManager.
	PlayGameScene Paused()
	{
		Open("Game");
		for (int i = 0; i < 20; i++) { EngineHost.Frame(); Thread.Sleep(16); }
		PhoenixManager phoenix = Object.FindObjectOfType<PhoenixManager>();
		phoenix.PauseGame();
		Thread.Sleep(50);
		GameObject go = new GameObject("PlayGameScene");
		go.SetActive(false);
		PlayGameScene play = go.AddComponent<PlayGameScene>();
		play.phoenixManager = phoenix;
		return play;
	}

	// Facebook: the row logs in, relabels and shows its signed mark, then logs out.
	[Fact]
	public void FacebookRowLogsInAndOutWithItsLabel()
	{
		Open();
		Assert.Equal(Key("_SIGN_IN_FACEBOOK"), fbRow.text.text);
		fbRow.OnButtonClick();
		EngineHost.RunFrames(2);
		Assert.True(FB.IsLoggedIn);
		Assert.True(fbRow.signedObj.activeSelf);
		Assert.Equal(Key("_SIGN_IN_LOG_OUT"), fbRow.text.text);
		fbRow.OnButtonClick();
		EngineHost.RunFrames(2);
		Assert.False(FB.IsLoggedIn);
		Assert.False(fbRow.signedObj.activeSelf);
		Assert.Equal(Key("_SIGN_IN_FACEBOOK"), fbRow.text.text);
	}

	// Facebook: a share asked while logged out logs in, asks publish permission, uploads the frame
	// as an upright PNG (first PNG row = the emulator's top line) and shares the photo's link.
	[Fact]
	public void ShareWhileLoggedOutUploadsTheFlippedFrameAndSharesItsLink()
	{
		PlayGameScene play = Paused();
		VideoOutputHandler video = play.phoenixManager.videoHandler;
		byte[] raw = new byte[320 * 240 * 4];
		Buffer.BlockCopy(video.DATA, 0, raw, 0, raw.Length);
		Texture2D frame = new Texture2D(320, 240, TextureFormat.RGBA32, false), upright = new Texture2D(320, 240, TextureFormat.RGBA32, false);
		frame.LoadRawTextureData(raw);
		for (int y = 0; y < 240; y++)
			for (int x = 0; x < 320; x++)
				upright.SetPixel(x, 239 - y, frame.GetPixel(x, y));
		byte[] png = upright.EncodeToPNG();

		play.ShareFB();
		EngineHost.RunFrames(6);

		Assert.Contains("publish_actions", AccessToken.CurrentAccessToken.Permissions);
		var upload = Assert.Single(FB.Uploads);
		Assert.Equal("https://www.facebook.com/photo.php?fbid=" + upload.id, Assert.Single(FB.SharedLinks).ToString());
		Assert.NotEqual(-1, upload.data.AsSpan().IndexOf(png));
		Assert.Null(GameManager.mLoadingDialog);
	}

	// Facebook: an invite asked while logged out is sent after the login.
	[Fact]
	public void InviteWhileLoggedOutRunsAfterTheLogin()
	{
		Open();
		Fb.OnInvite();
		EngineHost.RunFrames(3);
		Assert.True(FB.IsLoggedIn);
		Assert.Equal("https://applink.example/invite", Assert.Single(FB.Invites).ToString());
	}

	// A cancelled or failed login leaves the player logged out and forgets the pending invite, so a
	// later plain login sends nothing.
	[Theory]
	[InlineData(true, null)]
	[InlineData(false, "Network error")]
	public void CancelledOrFailedLoginDropsThePendingInvite(bool cancel, string error)
	{
		Open();
		FB.CancelLogin = cancel;
		FB.LoginError = error;
		Fb.OnInvite();
		EngineHost.RunFrames(3);
		Assert.False(FB.IsLoggedIn);
		FB.CancelLogin = false;
		FB.LoginError = null;
		fbRow.OnButtonClick();
		EngineHost.RunFrames(3);
		Assert.True(FB.IsLoggedIn);
		Assert.Equal(Key("_SIGN_IN_LOG_OUT"), fbRow.text.text);
		Assert.Empty(FB.Invites);
	}

	// Logged in without publish permission: the share asks for it; declined, the processing dialog
	// closes and nothing is uploaded.
	[Fact]
	public void DeclinedPublishPermissionClosesTheDialogWithoutUpload()
	{
		PlayGameScene play = Paused();
		Fb.OnClickFB();
		EngineHost.RunFrames(2);
		FB.CancelLogin = true;
		play.ShareFB();
		Assert.NotNull(GameManager.mLoadingDialog);
		EngineHost.RunFrames(4);
		Assert.Null(GameManager.mLoadingDialog);
		Assert.DoesNotContain("publish_actions", AccessToken.CurrentAccessToken.Permissions);
		Assert.Empty(FB.Uploads);
	}

	static bool SignedIn { get { return ServicesManager.Instance.hasSignedInBefore && ServicesManager.Instance.isAccessTokenValid(); } }

	// Platform sign-in: the row signs in to the platform, then to the game server with the auth
	// code, and relabels; pressed again it signs out of both.
	[Fact]
	public void SignInRowSignsInToPlatformAndServerThenOut()
	{
		Open();
		Assert.Equal(Key("_SIGN_IN_APPLE_ID"), gcRow.text.text);
		gcRow.OnButtonClick(true);
		EngineHost.RunFrames(8);
		Assert.True(SignedIn);
		Assert.Equal(Social.localUser.id, Object.FindObjectOfType<PhoenixSDK>().UserId);
		Assert.True(gcRow.signedObj.activeSelf);
		Assert.Equal(Key("_SIGN_IN_LOG_OUT"), gcRow.text.text);
		Assert.Null(GameManager.mLoadingDialog);
		gcRow.OnButtonClick(true);
		EngineHost.RunFrames(2);
		Assert.False(SignedIn);
		Assert.False(Social.localUser.authenticated);
		Assert.False(AccountManager.Instance.IsAuthenticated);
		Assert.Equal(Key("_SIGN_IN_APPLE_ID"), gcRow.text.text);
	}

	// Offline the row shows the no-internet dialog; Try Again resumes the sign-in only once the
	// connection is back.
	[Fact]
	public void OfflineSignInResumesWhenTheConnectionIsBack()
	{
		Open();
		EngineHost.Reachability = NetworkReachability.NotReachable;
		for (int i = 0; i < 2; i++)
		{
			gcRow.OnButtonClick(true);
			Dialog2Buttons dialog = Object.FindObjectsOfType<Dialog2Buttons>().Single();
			Assert.Equal(Key("_DIALOG_CONTENT_NO_INTERNET_SIGN_IN_REQUIRED"), dialog.txtContent.text);
			EngineHost.Reachability = i == 0 ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaCarrierDataNetwork;
			dialog.OnButtonYesClicked();
			EngineHost.RunFrames(8);
			Assert.Equal(i == 1, SignedIn);
		}
	}

	// The required-sign-in prompt: Sign In signs in and keeps the pending purchase, also for a player
	// who signed in on an earlier run; a cancelled platform sign-in shows its error and drops it;
	// Cancel drops it.
	[Theory]
	[InlineData(true, false, false)]
	[InlineData(true, false, true)]
	[InlineData(true, true, false)]
	[InlineData(false, false, false)]
	public void RequiredSignInSignsInOrDropsThePendingPurchase(bool yes, bool cancelled, bool signedBefore)
	{
		if (signedBefore) PlayerPrefs.SetInt("hasSignedInOnce", 1);
		Open();
		AccountManager.Instance.buyAfterLogin = true;
		PlayGamesPlatform.CancelSignIn = cancelled;
		ServicesManager.Instance.ShowRequiredSignIn();
		Dialog2Buttons dialog = Object.FindObjectOfType<Dialog2Buttons>();
		Assert.Equal(Key("_DIALOG_CONTENT_SIGN_IN_REQUIRED_ANDROID"), dialog.txtContent.text);
		if (yes) dialog.OnButtonYesClicked(); else dialog.OnButtonNoClicked();
		EngineHost.RunFrames(8);
		bool signed = yes && !cancelled;
		Assert.Equal(signed, SignedIn);
		Assert.Equal(signed, AccountManager.Instance.buyAfterLogin);
		Assert.Equal(cancelled, Shown("_DIALOG_CONTENT_SIGN_IN_ERROR_ANDROID"));
	}

	// A returning player's silent sign-in that fails stops there: no game-server login, no loading
	// dialog, no error.
	[Fact]
	public void FailedSilentSignInStopsQuietly()
	{
		Open();
		PlayGamesPlatform.CancelSignIn = true;
		ServicesManager services = ServicesManager.Instance;
		services.SignIn(services.SelfSignInCallBack, true);
		EngineHost.RunFrames(4);
		Assert.False(Shown("_DIALOG_CONTENT_SIGN_IN_ERROR_GAME_SERVER"));
		Assert.Null(Object.FindObjectOfType<DialogLoading>());
		Assert.False(AccountManager.Instance.IsAuthenticated);
	}

	static T Prefab<T>() where T : MonoBehaviour { return Object.Instantiate(Scenes.Dialog<T>()); }

	// Leaderboard: a reported score is kept locally and on the board; the Friends tab (switched to
	// once) loads the board, the users are loaded, and the rows show ranks: the player's outlined,
	// ranks 1-3 of others coloured.
	[Fact]
	public void ReportedScoreLoadsIntoTheLeaderboardRows()
	{
		Open();
		gcRow.OnButtonClick(true);
		EngineHost.RunFrames(8);
		ServicesManager services = ServicesManager.Instance;
		bool reported = false;
		services.ReportScore(700, ok => reported = ok);
		Assert.Equal(700, ServicesManager.MyHighScore);
		EngineHost.RunFrames(2);
		Assert.True(reported);

		LeaderboardScoreData data = null;
		int loads = 0;
		TapButtonController global = Prefab<TapButtonController>(), friends = Prefab<TapButtonController>();
		global.Init(true, () => services.LoadLeaderBoardData(true, d => data = d));
		friends.Init(false, () => { loads++; services.LoadLeaderBoardData(false, d => data = d); });
		friends.OnTapClicked();
		friends.OnTapClicked();
		global.DeActiveTap();
		Assert.Equal(1, loads);
		Assert.True(friends.mActiveObj.activeSelf && !friends.mInActiveObj.activeSelf);
		Assert.True(!global.mActiveObj.activeSelf && global.mInActiveObj.activeSelf);
		EngineHost.RunFrames(2);
		IUserProfile[] users = null;
		services.LoadUsersFromIDs(data.Scores.Select(s => s.userID).ToArray(), u => users = u);
		EngineHost.RunFrames(2);

		Color[] podium = { new Color(1, 0.8f, 0), new Color(0.7f, 0.7f, 0.7f), new Color(0.8f, 0.5f, 0.2f) };
		LeaderboardUserController[] rows = new LeaderboardUserController[5];
		for (int i = 0; i < rows.Length; i++)
		{
			LeaderboardUserController prefab = Scenes.Dialog<LeaderboardUserController>();
			foreach (Text text in new[] { prefab.mRankText, prefab.mNameText, prefab.mScoreText })
				text.gameObject.AddComponent<Outline>().enabled = false;
			prefab.mFirstPlaceColor = podium[0];
			prefab.mSecondPlaceColor = podium[1];
			prefab.mThirdPlaceColor = podium[2];
			rows[i] = Object.Instantiate(prefab);
		}
		IScore mine = Assert.Single(data.Scores);
		rows[0].Init(mine.rank, users.Single(u => u.id == mine.userID).userName, mine.value, mine.userID == Social.localUser.id);
		for (int rank = 1; rank <= 4; rank++) rows[rank].Init(rank, "P" + rank, 1000 - rank);
		Assert.Equal(new[] { "1", "Local Player", "700" }, new[] { rows[0].name, rows[0].mNameText.text, rows[0].mScoreText.text });
		Assert.True(rows[0].mScoreText.GetComponent<Outline>().enabled);
		Assert.Equal(Color.white, rows[0].mRankText.color);
		Assert.Equal(podium.Append(Color.white), rows.Skip(1).Select(r => r.mRankText.color));
		Assert.False(rows[1].mNameText.GetComponent<Outline>().enabled);
	}

	// The board's own score is reported back only when higher than the cached best; a report kept
	// locally stays even when the report fails (signed out).
	[Fact]
	public void OwnScoreIsReReportedOnlyWhenAboveTheCachedBest()
	{
		Open();
		ServicesManager services = ServicesManager.Instance;
		services.SignIn(null);
		EngineHost.RunFrames(2);
		services.ReportScore(900, null);
		EngineHost.RunFrames(2);
		services.ReportScore(300, null);
		EngineHost.RunFrames(2);
		services.GetMyScore();
		EngineHost.RunFrames(3);
		Assert.Equal(900, ServicesManager.MyHighScore);

		services.SignOut();
		bool? reported = null;
		services.ReportScore(1000, ok => reported = ok);
		EngineHost.RunFrames(2);
		Assert.False(reported);
		services.GetMyScore();
		EngineHost.RunFrames(3);
		Assert.Equal(1000, ServicesManager.MyHighScore);
	}
}
