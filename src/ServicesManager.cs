/*
 * Handles Google Play Games sign-in, the leaderboard and the follow-up login to the game server,
 * with a dialog for each failure. Start activates the Play Games platform and restores the
 * remembered sign-in flag from PlayerPrefs. After a Play Games sign-in, the code requests a server
 * auth code and hands it to AccountManager. At each step the loading dialog in
 * GameManager.mLoadingDialog is finished before a new one is stored, so only one is tracked. When
 * a sign-in fails, a network ping decides between a no-internet dialog and a sign-in error dialog.
 */
using UnityEngine;
using System.Collections;
using MyClasses;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Zenject;
using CaldeZa;
public class ServicesManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the last instance to wake is the one Instance returns.
	/// </summary>
	static ServicesManager mInstance = null;
	[Inject]
	protected GameManager _gameManager;
	[Inject]
	protected AccountManager _accManager;
    protected PhoenixSDK _phoenixSDK;
	public bool isSigningServer = false;
	/// <summary>
	/// Mirrors the PlayerPrefs key hasSignedInOnce (1 or 0); SetSignInStatus keeps the field and
	/// the key in step.
	/// </summary>
	public bool hasSignedInBefore = false;
	public static ServicesManager Instance { get { return mInstance; } }
	/// <summary>
	/// Seconds that CheckForAuthenticateResult waits before treating Game Center sign-in as failed.
	/// </summary>
	public const int SIGN_IN_TIMEOUT = 8;	
	public bool SingleSignOn = false;
	/// <summary>
	/// PlayerPrefs key for the cached high score; SignOut deletes it, so MyHighScore then reads 0.
	/// </summary>
	public const string hiScorePrefs = "hiScoreGG";
	public LeaderboardStart mLeaderboardStart = LeaderboardStart.PlayerCentered;
	public LeaderboardCollection mLeaderboardCollections = LeaderboardCollection.Public;
	/// <summary>
	/// Rows requested by LoadLeaderBoardData.
	/// </summary>
	public int mNumRow = 10;
	int mCurPage = 0;
	public static int MyHighScore { 
		get
		{ 
			return PlayerPrefs.GetInt(hiScorePrefs, 0);
			
		} 
		set
		{ 
			PlayerPrefs.SetInt(hiScorePrefs, value);
			
		} 
	}
	/// <summary>
	/// Stored by PlatformSignin and called with false after a toggle sign-out; it may be null.
	/// </summary>
	public System.Action<bool> updateButtonStatusAction;
	void Awake()
	{
		mInstance = this;
	}	
	void Start()
	{
		// The platform is activated before any sign-in or score call here goes through
		// PlayGamesPlatform or Social.
		InitPlatformServices();

        int i = PlayerPrefs.GetInt("hasSignedInOnce", 0);

		if(i == 1)
            hasSignedInBefore = true;
        else
            hasSignedInBefore = false;

		SingleSignOn = hasSignedInBefore;

		// These lookups cover the case where injection left the fields empty.
		if(_gameManager == null)
			_gameManager = FindObjectOfType<GameManager>();

		if(_accManager == null)
			_accManager = FindObjectOfType<AccountManager>();

        if(_phoenixSDK == null)
		    _phoenixSDK = FindObjectOfType<PhoenixSDK>();
	}
    
	public void SignIn(System.Action<bool> SignIncallback, bool silence = false)
	{
		PhoenixDebug.Log("SignIn calling platform Authenticate function", "");
		// With silence true, a silent attempt is requested; the callback gets the success flag,
		// for example SelfSignInCallBack.
		PlayGamesPlatform.Instance.Authenticate(SignIncallback, silence);
	}

	IEnumerator CheckForAuthenticateResult()
	{
		PhoenixDebug.LogError("CheckForAuthenticateResult WaitForSeconds begin.", "");
		yield return new WaitForSeconds(ServicesManager.SIGN_IN_TIMEOUT);	
		// After the wait, a user who is still unauthenticated gets the sign-in error dialog; if
		// sign-in succeeded in the meantime, nothing happens.
		if(!Social.localUser.authenticated)
		{
            if (GameManager.mLoadingDialog != null)
                GameManager.mLoadingDialog.FinishedLoading();
			// show sign in fail prompt
			PhoenixDebug.LogError("iOS Game Center sign in FAILED.", "");
			string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_ERROR");
			string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGN_IN_REQUIRED_IOS");
			_gameManager.CreateConfirmationDialog("", title, content, null);
		}            
	}

	public void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();
        SetSignInStatus(false);
		// With the cache gone, the next GetMyScore re-reports any leaderboard score above 0.
		PlayerPrefs.DeleteKey(hiScorePrefs);

        AccountManager.Instance.SignOutGenesis();        
        AccountManager.Instance.OnLogOut();
	}
    
	public void SelfSignInCallBack(bool success)
	{
        PhoenixDebug.Log("Silence Sign In : " + success, "");
        // A failed silent sign-in does nothing, so no dialog appears.
        if (success)
            SignInGenesisServer();
	}

	public bool IsUserSignIn()
	{
		return Social.localUser.authenticated;
	}

	public string GetLeaderboardID()
	{
		return "YOUR_LEADERBOARD_ID";
	}
	
	public void GetMyScore()
	{
		// Only one row centred on the player is requested, because just PlayerScore, the player's
		// own all-time entry, is read.
		PlayGamesPlatform.Instance.LoadScores(GetLeaderboardID(), LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (scoreDatas)=>{
			
			UpdateMyScore(scoreDatas);
		});
	}

	public void SetSignInStatus(bool signed)
	{
		hasSignedInBefore = signed;
		int v = hasSignedInBefore ? 1 : 0;
		// Saved at once, so the flag persists without waiting for a later PlayerPrefs save.
		PlayerPrefs.SetInt("hasSignedInOnce", v);
		PlayerPrefs.Save();
	}

	public void ReportScore(int score, Action<bool> Callback)
	{
		// The score is cached locally before the report, so the cache changes whether or not the
		// report succeeds.
		MyHighScore = score;
		Social.ReportScore(score, GetLeaderboardID(), (bool success)=>  
		{	
			// report complete		
			if(Callback != null)
				Callback(success);
		});
	}

	public void ShowLeaderboardUI()
	{
		if (Social.localUser.authenticated)		
			Social.ShowLeaderboardUI();
	}

	void UpdateMyScore(LeaderboardScoreData scoreDatas)
	{
		// Leaderboard values are long; the cast to int drops anything beyond int range. A player
		// with no entry yet counts as 0.
		int score = scoreDatas.PlayerScore == null ? 0 : (int)scoreDatas.PlayerScore.value;
		int hiScore = MyHighScore;
		// Only a leaderboard score above the cache is re-reported, which also updates the cache.
		// For example, with 120 cached, a leaderboard score of 150 reports 150, while 90 does
		// nothing.
		if(score > hiScore)
		{
			ReportScore(score, null);
		}
	}

	public void LoadLeaderBoardData(bool isGlobal, Action<LeaderboardScoreData> callback)
	{
		// isGlobal picks the public collection or the friends (Social) one; the start position
		// comes from mLeaderboardStart.
		PlayGamesPlatform.Instance.LoadScores(GetLeaderboardID(), mLeaderboardStart, mNumRow,  isGlobal ? LeaderboardCollection.Public : LeaderboardCollection.Social, LeaderboardTimeSpan.AllTime, callback);
	}

	public void LoadUsersFromIDs(string[] ids, Action<IUserProfile[]> callback)
	{
		Social.LoadUsers(ids, callback);
	}

	/// <summary>
	/// This toggles: with a recorded sign-in whose access token is still valid it signs out and
	/// passes false to the callback, otherwise it signs in.
	/// </summary>
	public void PlatformSignin(System.Action<bool> UpdateButtonStatus)
	{
		updateButtonStatusAction = UpdateButtonStatus;

		PlatformSigninAndroid();
	}

	void SignInGenesisServer(string msg = "")
	{
        // Refreshes the cached high score from the leaderboard alongside the server login.
        GetMyScore();
        
		PhoenixDebug.Log("SignInGenesisServer", "");

		// The old loading dialog is finished before a new one is stored, so the reference never
		// points at a stale dialog.
		if(GameManager.mLoadingDialog != null)
			GameManager.mLoadingDialog.FinishedLoading();
		
		GameManager.mLoadingDialog = _gameManager.CreateLoadingDialog("", MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_GAME_SERVER"), null);
		
		GameManager.mLoadingDialog.SetActiveButton(false);
		
		// The result arrives in PlayServerAuthenicateCallBack, which passes the code to
		// AccountManager or shows an error.
		PlayGamesPlatform.Instance.GetServerAuthCode(PlayServerAuthenicateCallBack);
	}

	void PlatformSigninCallback(bool success)
	{
		PhoenixDebug.Log("PlatformSigninCallback: " + success, "");

		// The server login still goes ahead when the callback reports failure but Social already
		// shows an authenticated user.
		if (success || Social.localUser.authenticated)
		{
            if (GameManager.mLoadingDialog != null)
				GameManager.mLoadingDialog.FinishedLoading();
			
			SignInGenesisServer();
		}
		else
		{
			// On failure, a ping decides which dialog SignInCheckConnection shows.
			StartCoroutine(checkInternetConnection(SignInCheckConnection));
        }
	}

	void PlatformSigninAndroid()
	{
		// A sign-out needs both a recorded sign-in and a valid token. With a recorded sign-in but
		// an expired token, the code falls through and signs in again.
		if(hasSignedInBefore && isAccessTokenValid())
		{
            SignOut();
			if(updateButtonStatusAction != null)
			{
				updateButtonStatusAction(false);
			}
		}
		else
		{
			// A user already authenticated with Play Games skips straight to the server login.
			if(!PlayGamesPlatform.Instance.localUser.authenticated)
			{
				if(GameManager.mLoadingDialog != null)
					GameManager.mLoadingDialog.FinishedLoading();
				
				GameManager.mLoadingDialog = _gameManager.CreateLoadingDialog("", MyLocalizationManager.LoadKey("_DIALOG_SIGNING_IN"), null);	
			
				GameManager.mLoadingDialog.SetActiveButton(false);
				SignIn(PlatformSigninCallback);		
			}
			else
			{
				SignInGenesisServer();
			}
		}
	}

	void PlayServerAuthenicateCallBack(CommonStatusCodes code, string authCode)
	{
		// Zero and negative status codes count as success; any positive code closes the loading
		// dialog and shows the game-server error.
		if(code <= 0) 
		{
			PhoenixDebug.Log("PlayServerAuthenicateCallBack SUCCESS", "");
			_accManager.LoginGooglePlay(authCode);
		}
		else
		{
			if(GameManager.mLoadingDialog != null)
				GameManager.mLoadingDialog.FinishedLoading();

			PhoenixDebug.LogError("PlayServerAuthenicateCallBack FAILED, CODE: " + code, "");

			string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_ERROR");

			string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGN_IN_ERROR_GAME_SERVER");
			
			_gameManager.CreateConfirmationDialog("", title, content, null);
		}
	}
	
	public void InitPlatformServices()
	{
        PhoenixDebug.Log("[" + typeof(AccountManager).Name + "] InitPlatformServices()", "");
        //https://www.googleapis.com/auth/plus.me
        //https://www.googleapis.com/auth/userinfo.email
        //https://www.googleapis.com/auth/userinfo.profile
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .AddOauthScope("https://www.googleapis.com/auth/plus.me")
            .AddOauthScope("https://www.googleapis.com/auth/userinfo.email")
            .AddOauthScope("https://www.googleapis.com/auth/userinfo.profile")
            .Build();

		PlayGamesPlatform.DebugLogEnabled = true;
		// The instance is configured before Activate makes Play Games the active Social platform.
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
	}

	public void ShowRequiredSignIn()
	{
		string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_REQUIRED");

		string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGN_IN_REQUIRED_ANDROID");

		string cancel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");

		string signIn = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_SIGN_IN");

		// The sign-in button runs SigninToContinue, and cancel runs CancelBuyAfterLogin.
		_gameManager.CreateYesNoDialog("", title, content, signIn, cancel,
        		SigninToContinue, CancelBuyAfterLogin, allowDismiss:true, isTimed:true);
	}

    void SigninToContinue(string data)
	{
    	// Passing null means no button status is updated if this call ends up signing out.
    	PlatformSignin(null);
    }

    void CancelBuyAfterLogin(string data)
    {
		AccountManager.Instance.buyAfterLogin = false;
    }

	public bool isAccessTokenValid()
	{
		// Depends on the PhoenixSDK that Start locates.
		return _phoenixSDK.isAccessTokenValid();
	}

	public IEnumerator checkInternetConnection(Action<bool> action)
	{
		// The ping gets two seconds; an unfinished ping or a negative time counts as offline. Ping
		// takes an IP address only (no host name lookup): this is Google's public DNS.
		float timeoutDuration = 2;
		Ping ping = new Ping("8.8.8.8");
		float timeout = Time.time + timeoutDuration;
	    while(!ping.isDone && timeout > Time.time)
	    {
	        yield return null;
	    }

	    // For example, a ping that answers in 40 ms within the two seconds reports true.
	    if(!ping.isDone || ping.time < 0)
	        action(false);
	    else
	        action(true);
	}

	void SignInCheckConnection(bool isConnected)
	{
		if(GameManager.mLoadingDialog != null)
			GameManager.mLoadingDialog.FinishedLoading();
		
		string title;
		string content;
		// Connected means the network works, so the sign-in itself failed; only that path also
		// drops any pending purchase after login.
		if(!isConnected)
		{
			title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_NO_INTERNET");
			content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET");
		}
		else
		{
			_accManager.buyAfterLogin = false;
			title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_ERROR");
			content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGN_IN_ERROR_ANDROID");
		}		
		_gameManager.CreateConfirmationDialog("", title, content, null);
	}
		
	/// <summary>
	/// Returns the dialog so the caller can keep it; action is passed on to the dialog.
	/// </summary>
	public DialogConfirmation showConnectionError(Action<string> action = null)
	{
		string title = MyLocalizationManager.LoadKey ("_DIALOG_TITLE_NO_INTERNET");
		string content = MyLocalizationManager.LoadKey ("_DIALOG_CONTENT_NO_INTERNET");
		return _gameManager.CreateConfirmationDialog ("", title, content, action);
	}
}
