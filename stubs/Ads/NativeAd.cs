// Stand-in for the project's MoPub native-ad bridge: loads answer on a later frame by messages to the callback GameObject.
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Ads
{
	public class CaldeZaMoPubNativeAd : MonoBehaviour
	{
		string callbackObject;
		string keyword = "";
		readonly HashSet<int> loaded = new HashSet<int>();
		readonly HashSet<int> shown = new HashSet<int>();

		public void InitNativeAd(string goName) { callbackObject = goName; }

		public void SetKeywordNativeAd(string keyword) { this.keyword = keyword ?? ""; }

		public void LoadNativeAd(int index)
		{
			EngineHost.Post(() =>
			{
				if (this == null)
					return;
				if (callbackObject == null)
					return; // not initialised: nobody to answer
				loaded.Add(index);
				Send("onNativeAdLoadSucessEvent", index.ToString());
			});
		}

		public bool IsNativeAdLoaded(int index) { return loaded.Contains(index); }

		// Whether the ad at index is on screen (host-side inspection).
		public bool IsNativeAdShown(int index) { return shown.Contains(index); }

		public void ShowNativeAds(int index, bool isShow)
		{
			if (!isShow)
			{
				shown.Remove(index);
				return;
			}
			if (loaded.Contains(index) && shown.Add(index))
				EngineHost.Post(() => Send("onNativeAdLoadShownEvent", null));
		}

		void Send(string method, object arg)
		{
			GameObject go = GameObject.Find(callbackObject);
			if (go != null)
				go.SendMessage(method, arg);
		}
	}
}
