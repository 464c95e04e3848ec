using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// GameCore component for the in-app web view. No browser is embedded here: it keeps which page
/// is showing, reports the page as loaded on the next frame, and closes it on Hide.
/// </summary>
public class WebviewManager : MonoBehaviour
{
	public delegate void OnSetIconLoading(bool status);

	/// <summary>
	/// Turns the caller's loading icon off once the page has loaded.
	/// </summary>
	public OnSetIconLoading onEnableIconLoading;

	private Action mOnCloseCallBack;

	public string LinkPrivacyPolicy { get { return "https://example.com/privacy"; } }
	public string LinkContact { get { return "https://example.com/contact"; } }
	public string LinkNews { get { return "https://example.com/news"; } }

	public bool IsShowing { get; private set; }
	public string CurrentUrl { get; private set; }

	/// <summary>
	/// Closes any page already showing first.
	/// </summary>
	public void Show(string url, RectTransform rectTransform, bool isRichContent = false, bool openSysBrowserIfConnectionFail = false,
		bool thirdFlag = false, Action onCloseCallBack = null, Camera camera = null)
	{
		Hide();
		CurrentUrl = url;
		IsShowing = true;
		mOnCloseCallBack = onCloseCallBack;
		StartCoroutine(PageLoaded(url));
	}

	public void Hide()
	{
		if (!IsShowing)
		{
			return;
		}
		IsShowing = false;
		CurrentUrl = null;
		Action callBack = mOnCloseCallBack;
		mOnCloseCallBack = null;
		if (callBack != null)
		{
			callBack();
		}
	}

	private IEnumerator PageLoaded(string url)
	{
		yield return null;
		if (IsShowing && CurrentUrl == url && onEnableIconLoading != null)
		{
			onEnableIconLoading(false);
		}
	}
}
