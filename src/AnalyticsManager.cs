using UnityEngine;

/// <summary>
/// Analytics events, written to the log, and the number of app opens.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
	public enum EAdType
	{
		banner,
		interstitial,
		native
	}

	const string KEY_COUNT_APP_OPEN = "key_count_app_open";

	private int mCountAppOpen;

	/// <summary>
	/// App opens so far, this one included.
	/// </summary>
	public int CacheCountAppOpen { get { return mCountAppOpen; } }

	void Awake()
	{
		// GameCore is made once per app start and kept across scenes, so this counts each start once.
		mCountAppOpen = PlayerPrefs.GetInt(KEY_COUNT_APP_OPEN, 0) + 1;
		PlayerPrefs.SetInt(KEY_COUNT_APP_OPEN, mCountAppOpen);
		_Log("AppOpen " + mCountAppOpen);
	}

	public void AgeGateComplete(int age, bool isMale, bool isFemale)
	{
		// The entered age is what AccountManager.UserAge and the AgeGatePolicy permissions follow.
		AgeGatePolicy.UserAge = age;
		_Log("AgeGateComplete age=" + age + " male=" + isMale + " female=" + isFemale);
	}

	public void EmulationBoot() { _Log("EmulationBoot"); }
	public void AdInitialize() { _Log("AdInitialize"); }
	public void AdComplete() { _Log("AdComplete"); }
	public void AdRequest(EAdType adType) { _Log("AdRequest " + adType); }
	public void AdImpression(EAdType adType) { _Log("AdImpression " + adType); }
	public void AdClicked(EAdType adType) { _Log("AdClicked " + adType); }

	void _Log(string message)
	{
		Debug.Log("[Analytics] " + message);
	}
}
