/*
 * Holds game-wide settings as static fields filled by LoadConfig from a JSON text resource.
 * LoadConfig reads the required keys directly, so a missing key or a non-integer address throws
 * before configLoaded is set. The dynamic start button keys are optional and parse inside their
 * own try block. LoadConfig also derives GameClientVersion from the application version and resets
 * the stored new-version check flag.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameConfigs {

#region Const resources path 

	private const string resourceConfigPath = "Configs/Config";

	public const string romName = "RevengeOfShinobi";
	public const bool DEBUG_MODE = false;

	public static bool configLoaded = false;

	public static string gameKey = string.Empty;

	/// <summary>
	/// -1 means no address was loaded; gameModeAddress uses the same convention.
	/// </summary>
	public static int hiScoreAddress = -1;

	public static bool isDecimal = false;

	public static bool useDynamicStartButton = false;

	public static int gameModeAddress = -1;
	/// <summary>
	/// Holds the action modes parsed from a semicolon-separated config value; it is emptied when
	/// that parsing fails.
	/// </summary>
	public static List<int> actionModeList = new List<int> ();

	public static string Android_NoAdsItem = string.Empty;
	public static string Android_SubscriptionItem = string.Empty;
	public static string googlePublicKey = string.Empty;

	public static string IOS_NoAdsItem = string.Empty;
	public static string IOS_SubscriptionItem = string.Empty;
    public static string iOS_leaderboardName = string.Empty;
    public static string iOS_AppId = string.Empty;

    public static string androidNoahPassAppID = string.Empty;
    public static string androidNoahPassSecretKey = string.Empty;
	public static string androidNoahPassActionID = string.Empty;

	public static string iosNoahPassAppID = string.Empty;
	public static string iosNoahPassSecretKey = string.Empty;
	public static string iosNoahPassActionID = string.Empty;

	public static int GameClientVersion = 0;
	public static string KEY_IS_NEW_VERSION_AVAILABLE = "IS_NEW_VERSION_AVAILABLE";
	public static string KEY_URL_NEW_VERSION = "KEY_URL_NEW_VERSION";
	public static string KEY_IS_CHECKED_NEW_VERSION = "KEY_IS_CHECKED_NEW_VERSION";

#endregion

	static int internalGetClientVersion() {
		
		string version = UnityEngine.Application.version;

		// Strips the dots and parses the digits: 1.2.3 gives 123, 12.3 also gives 123, and 1.10
		// gives 110. Text that still fails to parse, such as 1.0b, gives 0.
		version = version.Replace (".","");

		int i;

		if (int.TryParse (version, out i)) {
			return i;
		}

		return 0;
	}

	
	// Load Game Config File
	public static void LoadConfig()
	{
		TextAsset data = Resources.Load<TextAsset>(resourceConfigPath);

		if (data != null)
		{
			Dictionary<string, System.Object> dic = MiniJSON.Json.Deserialize(data.text) as Dictionary<string, System.Object>;
			if (dic != null)
			{
				// Each required key is read with the indexer, so a missing one throws
				// KeyNotFoundException and the method exits before configLoaded is set.
				gameKey = dic["gameKey"].ToString();
				hiScoreAddress = int.Parse(dic["hiscoreAddress"].ToString());
				// Only the exact text 1 enables decimal scores; 0 or any other value leaves it
				// false.
				isDecimal = dic["hiscoreDecimal"].ToString() == "1";

                Android_NoAdsItem = dic["android_NoAds"].ToString();
				Android_SubscriptionItem = dic["android_Subscription"].ToString ();
				googlePublicKey = dic["android_publicKey"].ToString();

                IOS_NoAdsItem = dic["iOS_NoAds"].ToString();
				IOS_SubscriptionItem = dic ["iOS_Subscription"].ToString ();
                iOS_leaderboardName = dic["iOS_leaderboardName"].ToString();
                iOS_AppId = dic["iOS_AppId"].ToString();
                
                androidNoahPassAppID = dic["android_Noah_App_ID"].ToString();
                androidNoahPassSecretKey = dic["android_Noah_SecretKey"].ToString();
				androidNoahPassActionID = dic["android_Noah_ActionID"].ToString();

				iosNoahPassAppID = dic["iOS_Noah_App_ID"].ToString();
				iosNoahPassSecretKey = dic["iOS_Noah_SecretKey"].ToString();
				iosNoahPassActionID = dic["iOS_Noah_ActionID"].ToString();

                PhoenixDebug.LogError("[LoadConfig]: - NoahConfiguration:: iosNoahPassAppID=" + iosNoahPassAppID + " - iosNoahPassSecretKey=[hidden] - iOS_Noah_ActionID=" + iosNoahPassActionID);

                // This block is optional. A failure inside it disables the feature and empties the
                // mode list, but a gameModeAddress parsed before the failure is kept.
                if (dic.ContainsKey ("dynamicStartButton")) {
					try {
						useDynamicStartButton = int.Parse(dic["dynamicStartButton"].ToString()) > 0;
						gameModeAddress = int.Parse(dic["gameModeAddress"].ToString());
						// For example, 1;3;;5 yields 1, 3 and 5. Empty entries from doubled or
						// trailing semicolons are skipped, and a non-numeric entry triggers the
						// catch.
						string[] actionModeArray = dic["actionModeList"].ToString().Split(';');
						if (actionModeArray != null && actionModeArray.Length > 0){
							for (int i = 0; i < actionModeArray.Length; i++)
							{
								if (!string.IsNullOrEmpty(actionModeArray[i])) {
									
									actionModeList.Add(int.Parse(actionModeArray[i]));
								}
							}
						}
					} catch (System.Exception) {
						PhoenixDebug.LogError ("[LoadConfig] - Cannot config start button");
						useDynamicStartButton = false;
						actionModeList.Clear ();
					}
				}
			}
		}
		configLoaded = true;

		GameClientVersion = internalGetClientVersion ();
        // Each load that reaches this point resets the new-version check flag to 0 in PlayerPrefs.
        PlayerPrefs.SetInt(KEY_IS_CHECKED_NEW_VERSION, 0);
    }
}
