using UnityEngine;

/// <summary>
/// Age thresholds (AgeGateGG overrides them from Configs/AgeGateConfig) and the permissions that
/// follow the age entered at the age gate until they are set explicitly.
/// </summary>
public static class AgeGatePolicy
{
	public const int STANDARD_AGE = 13;
	public static int REQUIRED_AGE = 1;
	public static int MAX_AGE = 99;
	public static int EMAIL_COLLECTION_AGE = 13;
	public static int PUSHNOTIFICATIONS_AGE = 13;
	public static int SOCIALNETWORKS_AGE = 13;
	public static int ADS_AGE = 13;

	const string KEY_USER_AGE = "key_user_age";
	const string KEY_PUSH = "key_policy_push";
	const string KEY_SOCIAL = "key_policy_social";
	const string KEY_ADS = "key_policy_ads";

	/// <summary>
	/// The age entered at the age gate; 0 until one is entered.
	/// </summary>
	public static int UserAge
	{
		get { return PlayerPrefs.GetInt(KEY_USER_AGE, 0); }
		set { PlayerPrefs.SetInt(KEY_USER_AGE, value); }
	}

	public static bool IsValidAge(int age)
	{
		return age >= REQUIRED_AGE && age <= MAX_AGE;
	}

	public static bool IsPushNotificationsAvailable
	{
		get { return _Get(KEY_PUSH, PUSHNOTIFICATIONS_AGE); }
		set { PlayerPrefs.SetInt(KEY_PUSH, value ? 1 : 0); }
	}

	public static bool IsSocialNetworksAvailable
	{
		get { return _Get(KEY_SOCIAL, SOCIALNETWORKS_AGE); }
		set { PlayerPrefs.SetInt(KEY_SOCIAL, value ? 1 : 0); }
	}

	public static bool IsAdsAvailable
	{
		get { return _Get(KEY_ADS, ADS_AGE); }
		set { PlayerPrefs.SetInt(KEY_ADS, value ? 1 : 0); }
	}

	// An explicitly stored value wins; otherwise the entered age is compared with the threshold.
	static bool _Get(string key, int minAge)
	{
		return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) == 1 : UserAge >= minAge;
	}
}
