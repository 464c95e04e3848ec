using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using MyClasses;

/// <summary>
/// Waits for an interstitial or a Fyber rewarded video to load. Data is JSON: "title" and
/// "btn-text-1" are localization keys, "interstitial" or "rewardedvideofyber" set to "true" picks
/// the ad, and "count" is the number of load attempts.
/// </summary>
public class DialogLoadingAd : BaseGameDialog
{
	const float ATTEMPT_SECONDS = 5f;

	public Text txtTitle;
	public Text txtButtonDone;
	public GameObject btnDone;
	public Action<bool> onFinishedLoad;
	public Action<GameObject> onButtonDoneClicked;

	[Inject]
	private AdsManager mAdsManager;

	public override void OnLoaded(string data)
	{
		Dictionary<string, object> json = MiniJSON.Json.Deserialize(data ?? string.Empty) as Dictionary<string, object>;
		if (json == null)
		{
			json = new Dictionary<string, object>();
		}
		if (txtTitle != null)
		{
			txtTitle.text = MyLocalizationManager.LoadKey(Read(json, "title"));
		}
		if (txtButtonDone != null)
		{
			txtButtonDone.text = MyLocalizationManager.LoadKey(Read(json, "btn-text-1"));
		}
		int count;
		int.TryParse(Read(json, "count"), out count);
		StartCoroutine(WaitForAd(Read(json, "rewardedvideofyber") == "true", Math.Max(1, count)));
	}

	public void SetActiveButtonDone(bool active)
	{
		if (btnDone != null)
		{
			btnDone.SetActive(active);
		}
	}

	public void OnButtonDoneClicked()
	{
		if (onButtonDoneClicked != null)
		{
			onButtonDoneClicked(gameObject);
		}
	}

	/// <summary>
	/// Starts a frame late so the opener's caller can subscribe first. Each attempt requests the
	/// ad and waits up to ATTEMPT_SECONDS; after the last failure the done button is shown.
	/// </summary>
	private IEnumerator WaitForAd(bool rewardedVideo, int count)
	{
		yield return null;
		for (int i = 0; i < count && !IsReady(rewardedVideo); i++)
		{
			if (rewardedVideo)
			{
				mAdsManager.LoadRewardedVideoFyber();
			}
			else
			{
				mAdsManager.LoadInterstitial();
			}
			float end = Time.time + ATTEMPT_SECONDS;
			while (!IsReady(rewardedVideo) && Time.time < end)
			{
				yield return null;
			}
		}
		bool loaded = IsReady(rewardedVideo);
		if (!loaded)
		{
			SetActiveButtonDone(true);
		}
		if (onFinishedLoad != null)
		{
			onFinishedLoad(loaded);
		}
	}

	private bool IsReady(bool rewardedVideo)
	{
		return rewardedVideo ? mAdsManager.IsFyberRewardVideoLoaded() : mAdsManager.IsInterstitialLoaded();
	}

	private static string Read(Dictionary<string, object> json, string key)
	{
		object value;
		return json.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
	}
}
