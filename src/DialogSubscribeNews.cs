/*
 * Collects an email address for a newsletter sign-up. A privacy-policy checkbox gates the OK
 * button. A passing address is handed to onSubscribe, and a failing one shows a localized error. A
 * do-not-show-again checkbox is stored in PlayerPrefs through HideSubscribeDialog, so it persists
 * across restarts. The privacy policy opens in a web view inside a container found on the canvas,
 * with a loading icon shown until the web view closes.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;
public class DialogSubscribeNews : BaseGameDialog
{
    public InputField emailInputField;
    public GameObject doNotShowThisAgainCheck;
    public GameObject privacyPolicyAgreementCheck;

    [Header("Locallization")]
    public Text txtTitle;
    public Text txtContent;
    public Text txtPrivacyPolicy;
    public Text txtDisagree;
    public Text txtError;
    public Text txtEmailPlaceholder;
    public Button okButton;

    public System.Action<string> onSubscribe;
    public System.Action<string> closeAction;

    private string dataString;

    private bool isPrivacyPolicyChecked = false;

    /// <summary>
    /// Stored as an int because PlayerPrefs has no bool; any positive value reads as true, and a
    /// missing key reads as false.
    /// </summary>
    public static bool HideSubscribeDialog
    {
        get
        {
            return PlayerPrefs.GetInt("HideSubscribeDialog", 0) > 0;
        }
        set
        {
            int savedInt = value ? 1 : 0;
            PlayerPrefs.SetInt("HideSubscribeDialog", savedInt);
        }
    }

    public GameObject mWebviewDorbetor = null;
    RectTransform mWebviewRectTrans;

    GameObject mIconLoading = null;

    /// <summary>
    /// Texts are localized on every enable so a language change shows on the next opening; the
    /// privacy text inserts the game title into its format string.
    /// </summary>
    void OnEnable()
    {
        txtTitle.text = MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_TITLE").ToUpper();
        txtContent.text = MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_CONTENT");
        txtPrivacyPolicy.text = string.Format(MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_PRIVACY_POLICY"), AccountManager.Instance.GameTitle);
        txtDisagree.text = MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_DISAGREE");
        txtEmailPlaceholder.text = MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_EMAIL_PLACEHOLDER");
    }

    // Use this for initialization
    void Start()
    {
        // The checkbox starts from the stored preference.
        doNotShowThisAgainCheck.SetActive(HideSubscribeDialog);

        // The container is looked up only when not assigned in the inspector; its web view rect and
        // loading icon are found in either case.
        if (mWebviewDorbetor == null)
        {
            mWebviewDorbetor = MyUtilities.FindChildObject(MyUtilities.FindRootObject("Canvas"), "WebviewDorbetor");
        }
        mWebviewRectTrans = MyUtilities.FindChildObject(mWebviewDorbetor, "NewsWebview").GetComponent<RectTransform>();
        mIconLoading = MyUtilities.FindChildObject(mWebviewDorbetor, "IconLoading");
        if (mIconLoading != null)
            mIconLoading.SetActive(false);

        emailInputField.keyboardType = TouchScreenKeyboardType.ASCIICapable;
    }

    public void OnButtonOkClicked()
    {
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.SELECT);
        }

        string email = emailInputField.text;
        if (!IsValidEmail(email))
        {
            txtError.text = MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_EMAIL_INVALID");
        }
        else
        {
            txtError.text = "";
            if (onSubscribe != null)
                onSubscribe(email);
        }   
    }

    /// <summary>
    /// Moves the container to the end of its siblings so it draws above the rest of its parent. It
    /// then opens the policy link in the web view with OnCloseWebview as the close callback, and
    /// the loading icon stays on until that callback runs.
    /// </summary>
    public void OnButtonShowPrivacyPolicyClicked()
    {
        string url = MyLocalizationManager.LoadKey("Privacy Policy");
        var webViewManager = GameObject.FindObjectOfType<WebviewManager>();

        mWebviewDorbetor.transform.SetAsLastSibling();
        mWebviewDorbetor.SetActive(true);


        //This is when we want to show it directly from Main Menu 
        PhoenixDebug.Log("REQUESTED LINK: " + webViewManager.LinkPrivacyPolicy);
        webViewManager.Show(webViewManager.LinkPrivacyPolicy, mWebviewRectTrans, true, false, false, OnCloseWebview);
        
        OnEnableIconLoading(true);
    }

    /// <summary>
    /// Hides the container and loading icon, each only if it was found.
    /// </summary>
    void OnCloseWebview()
    {
        if (mWebviewDorbetor != null)
            mWebviewDorbetor.SetActive(false);
        OnEnableIconLoading(false);
        
        if (gameManager.SOUND_ENABLE )
        {
            AudioController.PlaySfx(SFX_ID.CLOSE);
        }
    }

    void OnEnableIconLoading(bool status)
    {
        if (mIconLoading != null)
            mIconLoading.SetActive(status);
    }

    /// <summary>
    /// Closes every dialog first, then reports dataString to closeAction if one is set.
    /// </summary>
    public void OnCloseAllDialog()
    {
        sceneController.CurrentGameScene.CloseAllDialog(this, "");
        if (closeAction != null)
        {
            closeAction(dataString);
        }

    }

    /// <summary>
    /// Flips the stored flag and shows the check mark for the new value.
    /// </summary>
    public void OnDoNotShowThisAgainCheckBoxClicked()
    {
        bool result = HideSubscribeDialog = !HideSubscribeDialog;
        doNotShowThisAgainCheck.SetActive(result);
    }

    /// <summary>
    /// The flag starts false, so the first click checks the box and makes OK interactable; the next
    /// click undoes both.
    /// </summary>
    public void OnPrivacyPolicyAgreementCheckBoxClicked()
    {
        isPrivacyPolicyChecked = !isPrivacyPolicyChecked;
        okButton.interactable = isPrivacyPolicyChecked;
        privacyPolicyAgreementCheck.SetActive(isPrivacyPolicyChecked);
    }

    private bool IsValidEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
            return false;
        int atIndex = email.IndexOf('@');
        if (atIndex <= 0)
            return false;
        int dotIndex = email.IndexOf('.', atIndex);
        if (dotIndex < 0)
            return false;

        return true;
    }
}
