/*
 * Connects the game to the Facebook SDK for login, logout, screenshot sharing and friend invites.
 * Awake starts SDK initialization. The UI entry points OnClickFB, OnShare and OnInvite act at
 * once, or, when the user is not logged in, set DoRequireShare or DoRequireInvite and log in so
 * AuthReadCallback can resume the request. Sharing runs CreateScreenShot, ProcessPostScreenshot,
 * an optional publish-permission login, UploadScreenshot, CallBackFBApi and then
 * ShareScreenshotToFB, with GameManager.mLoadingDialog open in between. mAccountStatusCallback is
 * a one-shot hook that runs after a successful login or a completed logout.
 */
using UnityEngine;
using Facebook.Unity;
using Zenject;
using System.Collections;
using System.Collections.Generic;

public class FacebookManager : MonoBehaviour
{

    #region public variables
    [Inject]
    public GameManager mGamemanager;
    /// <summary>
    /// Set true only when the SDK reports it is initialized, either at once in InitFB or later in
    /// InitCallback; nothing in this class reads it.
    /// </summary>
    public bool IsInitialized = false;
    #endregion

    #region private variables
    private Texture2D CurScreenshot = null;
    /// <summary>
    /// Supplies the raw frame bytes for CreateScreenShot; its DATA array must hold at least
    /// tempData.Length bytes or the block copy throws.
    /// </summary>
    public VideoOutputHandler VideoHandler = null;
    private bool DoRequireShare = false;
    private bool DoRequireInvite = false;
    private Dictionary<string, System.Object> FBInviteConfigDic = null;
    /// <summary>
    /// Reusable buffer for one 320 by 240 RGBA32 frame at four bytes per pixel, so 307200 bytes,
    /// matching the texture made in Start; LoadRawTextureData needs the two sizes to agree.
    /// </summary>
    private byte[] tempData = new byte[320 * 240 * 4];
    #endregion

    /// <summary>
    /// One-shot hook: it is invoked and then cleared after a successful read login or once logout
    /// completes, so a caller must set it again before each OnClickFB.
    /// </summary>
    public System.Action mAccountStatusCallback;

    #region public getters
    public bool IsLoggedIn
    {
        // Reports false while the SDK is still initializing, because FB.IsLoggedIn is only
        // consulted after FB.IsInitialized.
        get { return FB.IsInitialized ? FB.IsLoggedIn : false; }
    }


    private string AppLinkURL
    {
        get
        {
            // The invite config loads lazily. If the resource or the named section is missing, the
            // dictionary stays null, so every later access tries the load again and then falls
            // back to the fixed link.
            if (FBInviteConfigDic == null) LoadFBInviteConfig("IS_KID_CHAMELEON");

            if (FBInviteConfigDic != null && FBInviteConfigDic.ContainsKey("AppLinkURL"))
            {
                return FBInviteConfigDic["AppLinkURL"].ToString();
            }
            else return "https://applink.example/invite";
        }
    }

    private string AppImageURL
    {
        get
        {
            if (FBInviteConfigDic == null) LoadFBInviteConfig("IS_KID_CHAMELEON");

            if (FBInviteConfigDic != null && FBInviteConfigDic.ContainsKey("AppImageURL"))
            {
                return FBInviteConfigDic["AppImageURL"].ToString();
            }
            else return "https://images.example/app-icon.png";
        }
    }
    #endregion

    #region Monobehaviour functions
    void Awake()
    {
        // FB.Init completes asynchronously, so the log below can still report false for a user who
        // ends up logged in.
        InitFB();
        PhoenixDebug.Log("Is facebook logged in: " + IsLoggedIn);
    }

    IEnumerator Start()
    {
        // The screenshot texture exists only after Start runs, so a CreateScreenShot call before
        // that has no texture to fill.
        CurScreenshot = new Texture2D(320, 240, TextureFormat.RGBA32, false);
        yield return null;
    }
    #endregion

    #region Public functions
    #region Components
    void InitFB()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity, null);
        }
        else
        {
            // When the SDK was already initialized, no init callback will come, so activation and
            // the flag are handled here instead.
            FB.ActivateApp();
            IsInitialized = true;
        }
    }


    void LoadFBInviteConfig(string appName)
    {
        TextAsset data = Resources.Load("Configs/FacebookAppInvite") as TextAsset;

        if (data != null)
        {
            // Expects a top-level JSON object keyed by app name whose value is itself an object;
            // any other shape leaves FBInviteConfigDic unchanged.
            Dictionary<string, System.Object> dic = MiniJSON.Json.Deserialize(data.text) as Dictionary<string, System.Object>;
            if (dic != null)
            {
                if (dic.ContainsKey(appName))
                {
                    Dictionary<string, System.Object> data_level1 = dic[appName] as Dictionary<string, System.Object>;
                    if (data_level1 != null) FBInviteConfigDic = data_level1;
                }
            }
        }
    }
    #endregion

    #region FUNCTIONS

    void CreateScreenShot()
    {
        // Copies exactly one frame's bytes from the start of the video buffer; any further bytes
        // in DATA are ignored.
        System.Buffer.BlockCopy(VideoHandler.DATA, 0, tempData, 0, tempData.Length);
        CurScreenshot.LoadRawTextureData(tempData);
        // Mirroring columns and then rotating 180 degrees nets a top-to-bottom flip: row 0 ends up
        // as row 239, columns unchanged. Each step makes a new texture, so the one it replaces is
        // destroyed.
        Texture2D previous = CurScreenshot;
        CurScreenshot = FlipScreenshot(CurScreenshot);
        Destroy(previous);
        previous = CurScreenshot;
        CurScreenshot = UpSideDownScreenshot(CurScreenshot);
        Destroy(previous);
    }


    void ProcessPostScreenshot()
    {
        // Any loading dialog already open is finished first, so only the new Processing dialog
        // stays tracked; each outcome of the later callbacks finishes that one.
        if (GameManager.mLoadingDialog != null)
            GameManager.mLoadingDialog.FinishedLoading("");

        GameManager.mLoadingDialog = mGamemanager.CreateLoadingDialog("", "Processing...", null);

        AccessToken accessToken = AccessToken.CurrentAccessToken;
        bool havePermission = false;
        // Scans every granted permission for an exact publish_actions match. Without it, a
        // publish-permission login is requested and AuthPublishCallback continues the upload.
        foreach (string str in accessToken.Permissions)
        {
            if (str.Equals("publish_actions")) havePermission = true;
        }

        if (havePermission)
            UploadScreenshot();
        else
        {
            List<string> permissions = new List<string>() { "publish_actions" };
            FB.LogInWithPublishPermissions(permissions, AuthPublishCallback);
        }
    }


    void UploadScreenshot()
    {
        byte[] screenshot = CurScreenshot.EncodeToPNG();
        var wwwForm = new WWWForm();
        // The photo is uploaded unpublished; CallBackFBApi turns the returned id into a link that
        // ShareScreenshotToFB then shares.
        wwwForm.AddField("published", "false");
        wwwForm.AddBinaryData("image", screenshot, "Screenshot.png");
        FB.API("me/photos", HttpMethod.POST, CallBackFBApi, wwwForm);
    }

    void ShareScreenshotToFB(string imageUrl)
    {
        string titleName = Application.productName;

        FB.ShareLink(new System.Uri(imageUrl), titleName, Application.bundleIdentifier,
            null, CallBackShareLink);
    }

    Texture2D FlipScreenshot(Texture2D screenshot)
    {
        Texture2D flipScreenshot = new Texture2D(screenshot.width, screenshot.height, TextureFormat.RGBA32, false);

        int width = flipScreenshot.width;
        int height = flipScreenshot.height;

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                // Mirrors columns only: with width 320, pixel (0, j) lands at (319, j).
                flipScreenshot.SetPixel(width - i - 1, j, screenshot.GetPixel(i, j));
            }
        }
        flipScreenshot.Apply();

        return flipScreenshot;
    }

    Texture2D UpSideDownScreenshot(Texture2D screenshot)
    {
        Texture2D upSideDownScreenshot = new Texture2D(screenshot.width, screenshot.height, TextureFormat.RGBA32, false);

        int width = upSideDownScreenshot.width;
        int height = upSideDownScreenshot.height;

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                // Rotates by 180 degrees: in a 320 by 240 image, pixel (0, 0) lands at (319, 239).
                upSideDownScreenshot.SetPixel(width - i - 1, height - j - 1, screenshot.GetPixel(i, j));
            }
        }
        upSideDownScreenshot.Apply();

        return upSideDownScreenshot;
    }


    void ResetVariables()
    {

        // Clears both pending-action flags so that a share or invite deferred behind a login does
        // not fire on a later, unrelated login.
        DoRequireShare = false;
        DoRequireInvite = false;
    }

    #endregion

    #region Call from UI
    public void OnClickFB()
    {
        if (FB.IsInitialized)
        {
            if (!FB.IsLoggedIn)
            {
                OnLogin();
            }
            else
            {
                OnLogout();
            }
        }
        else
        {
            // If the SDK never initialized, a click only clears the pending flags; initialization
            // is not retried from here.
            ResetVariables();
        }
    }

    public void OnShare()
    {
        if (FB.IsInitialized)
        {
            if (FB.IsLoggedIn)
            {
                CreateScreenShot();
                ProcessPostScreenshot();
            }
            else
            {
                // The share is deferred: AuthReadCallback sees this flag after a successful login
                // and runs the screenshot steps then.
                DoRequireShare = true;
                OnLogin();
            }
        }
        else
        {
            ResetVariables();
        }
    }

    public void OnInvite()
    {
        if (FB.IsInitialized)
        {
            if (FB.IsLoggedIn)
            {
                CallAppInvite();
            }
            else
            {
                // Same deferral as sharing; if both flags are set, AuthReadCallback runs the share
                // and not the invite.
                DoRequireInvite = true;
                OnLogin();
            }
        }
        else
        {
            ResetVariables();
        }
    }
    #endregion
    #endregion

    #region private Fuctions


    void CallAppInvite()
    {
        // Both URIs come from the invite config or its fallbacks; a config value that is not an
        // absolute URI makes the Uri constructor throw.
        FB.Mobile.AppInvite(new System.Uri(AppLinkURL), new System.Uri(AppImageURL), InviteCallBack);
    }

    void OnLogin()
    {
        List<string> permissions = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(permissions, AuthReadCallback);
    }

    void OnLogout()
    {
        FB.LogOut();
        // No logout callback is passed here, so the coroutine below polls the login state instead.
        StartCoroutine(WaitForLogoutCallback());
    }

    IEnumerator WaitForLogoutCallback()
    {
        // While still logged in, waits one frame and starts a fresh copy of this coroutine, so the
        // check repeats every frame until logout shows through; then the status hook runs once.
        if (FB.IsLoggedIn)
        {
            yield return null;
            StartCoroutine(WaitForLogoutCallback());
            yield break;
        }
        if (mAccountStatusCallback != null)
        {
            mAccountStatusCallback();
            mAccountStatusCallback = null;
        }
    }

    #endregion

    #region Facebook callbacks
    void InitCallback()
    {
        if (FB.IsInitialized)
        {
            IsInitialized = true;
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            IsInitialized = false;
            PhoenixDebug.LogError("[INIT CALL BACK] - Failed to Initialize the Facebook SDK");
        }
    }

    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // A time scale of zero pauses time-based game updates while an SDK dialog hides the
            // game; 1 restores normal speed.
            Time.timeScale = 0.0f;
        }
        else
        {
            Time.timeScale = 1.0f;
        }
    }


    void AuthReadCallback(ILoginResult result)
    {
        // The cancel and error paths return before the status hook runs, which leaves
        // mAccountStatusCallback set for the next attempt.
        if (result.Cancelled)
        {
            PhoenixDebug.LogError("[LOGIN CALL BACK] - User cancelled");
            ResetVariables();
            return;
        }
        if (!string.IsNullOrEmpty(result.Error))
        {
            PhoenixDebug.LogError("[LOGIN CALL BACK] - Error: " + result.Error.ToString());
            ResetVariables();
            return;
        }
        if (FB.IsLoggedIn)
        {
            AccessToken aToken = AccessToken.CurrentAccessToken;
            PhoenixDebug.Log("FB UID:" + aToken.UserId);
            PhoenixDebug.Log("FB Token: [hidden]");
            PhoenixDebug.Log("Return JSON: ");

            if (mAccountStatusCallback != null)
            {
                mAccountStatusCallback();
                mAccountStatusCallback = null;
            }

            // Share takes priority over invite; the flags are cleared below on every path that
            // reaches this point.
            if (DoRequireShare)
            {
                CreateScreenShot();
                ProcessPostScreenshot();
            }
            else if (DoRequireInvite)
            {
                CallAppInvite();
            }
        }
        else
        {
            PhoenixDebug.Log("User cancelled login");
        }
        ResetVariables();
    }

    void AuthPublishCallback(ILoginResult result)
    {
        // On any failure, the Processing dialog from ProcessPostScreenshot is closed here; on
        // success it stays open until CallBackFBApi.
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
        {
            GameManager.mLoadingDialog.FinishedLoading("");
        }

        if (result.Cancelled)
        {
            PhoenixDebug.Log("[SHARE SCREENSHOT] USER CANCELLED");
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            PhoenixDebug.Log("[SHARE SCREENSHOT] ERROR: " + result.Error.ToString());
        }
        else if (!FB.IsLoggedIn)
        {
            PhoenixDebug.Log("[SHARE SCREENSHOT] USER DID NOT LOGIN YET");
        }
        else
        {
            PhoenixDebug.Log("[SHARE SCREENSHOT] PUBLISH PERMISSION GRANTED");
            UploadScreenshot();
        }
    }

    void CallBackFBApi(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            PhoenixDebug.Log("[SHARE SCREENSHOT] ERROR: " + result.Error.ToString());
            GameManager.mLoadingDialog.FinishedLoading("");
            return;
        }
        // A result without an id only closes the dialog; no share is attempted.
        if (result.ResultDictionary != null)
        {
            if (result.ResultDictionary.ContainsKey("id"))
            {
                // The returned photo id is appended to a fixed photo-page address to form the link
                // that is shared.
                string imageUrl = @"https://www.facebook.com/photo.php?fbid=" + result.ResultDictionary["id"].ToString();
                ShareScreenshotToFB(imageUrl);
            }
        }
        GameManager.mLoadingDialog.FinishedLoading("");
    }

    void CallBackShareLink(IShareResult result)
    {
        if (result.Cancelled)
        {
            PhoenixDebug.LogError("[SHARE SCREENSHOT] USER CANCELLED");
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            PhoenixDebug.LogError("[SHARE SCREENSHOT] ERROR: " + result.Error.ToString());
        }
        else
        {
            PhoenixDebug.LogError("[SHARE SCREENSHOT] SHARE SUCCEED");
        }
    }

    void InviteCallBack(IResult result)
    {
        if (result.Cancelled)
        {
            PhoenixDebug.Log("[INVITE FRIEND] - User cancelled");
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            PhoenixDebug.LogError("[INVITE FRIEND] - Error : " + result.Error.ToString());

        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            // Success is logged only when the raw result is non-empty; an empty result with no
            // error and no cancel is not reported.
            PhoenixDebug.LogError("[INVITE FRIEND] - Succeeded");
        }
    }
    #endregion
}
