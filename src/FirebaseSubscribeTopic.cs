/*
 * Tracks one Firebase notification topic in each of three groups: age bracket, payer status and
 * app version. Each Subscribe method computes the current topic and compares it with the one last
 * stored in PlayerPrefs. On a change, it unsubscribes the stored topic, subscribes the new one and
 * stores it. Nothing happens while notifications are not allowed.
 */
using UnityEngine;

public class FirebaseSubscribeTopic
{
    const string subscribe_age = "subscribe_age";
    const string subscribe_user_pays = "subscribe_user_pays";
    const string subscribe_app_version = "subscribe_app_version";
    
    static string SubscribedAgeTopic
    {
        // An empty string means no topic has been recorded yet, so the first subscription skips
        // the unsubscribe step.
        get { return PlayerPrefs.GetString (subscribe_age, string.Empty); }
        set { PlayerPrefs.SetString (subscribe_age, value); }
    }

    static string SubscribedUserPaysTopic
    {
        get { return PlayerPrefs.GetString (subscribe_user_pays, string.Empty); }
        set { PlayerPrefs.SetString (subscribe_user_pays, value); }
    }

    static string SubscribedAppVersionTopic
    {
        get { return PlayerPrefs.GetString (subscribe_app_version, string.Empty); }
        set { PlayerPrefs.SetString (subscribe_app_version, value); }
    }

    public static void SubscribeAge(int age)
    {
        // Returning early leaves the stored topic untouched, so a later call made after permission
        // is granted still compares against the last recorded topic.
        if (!NofiticationPermission.AllowNotification) return;
        
        // Ages below AgeGatePolicy.STANDARD_AGE map to the Under_13 topic name; all other ages map
        // to Equal_Or_Greater_Than_13.
        string topic = age < AgeGatePolicy.STANDARD_AGE ? EnumCollection.SubscribedTopic.Under_13.ToString () : EnumCollection.SubscribedTopic.Equal_Or_Greater_Than_13.ToString ();
        
        if (!SubscribedAgeTopic.Equals (topic))
        {
            if (!string.IsNullOrEmpty (SubscribedAgeTopic)) FirebaseNotifications.UnsubscribeToTopic (SubscribedAgeTopic);
            
            FirebaseNotifications.SubscribeToTopic (topic);
            SubscribedAgeTopic = topic;
        }
    }

    public static void SubscribeUserPays()
    {
        if (!NofiticationPermission.AllowNotification) return;
        
        //Check for already purchase NoAds.
        string topic = AccountManager.Instance.IsNoAdsVersion ? EnumCollection.SubscribedTopic.Payers.ToString () : EnumCollection.SubscribedTopic.Non_Payers.ToString ();
        
        if (!SubscribedUserPaysTopic.Equals (topic))
        {
            if (!string.IsNullOrEmpty (SubscribedUserPaysTopic)) FirebaseNotifications.UnsubscribeToTopic (SubscribedUserPaysTopic);
            
            FirebaseNotifications.SubscribeToTopic (topic);
            SubscribedUserPaysTopic = topic;
        }
    }

    public static void SubscribeAppVersion()
    {
        if (!NofiticationPermission.AllowNotification) return;
        
        string osName = string.Empty;
        
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                osName = "Android";
                break;
            case RuntimePlatform.IPhonePlayer:
                osName = "Ios";
                break;
            // On other platforms the name stays empty, which gives a topic of App_Version__
            // followed by the build version.
            default:
                break;
        }

        // For example, Android with build version 1.2 gives App_Version_Android_1.2.
        string topic = EnumCollection.SubscribedTopic.App_Version.ToString () + "_" + osName + "_" + GetBuildVersion ();
        
        if (!SubscribedAppVersionTopic.Equals (topic))
        {
            if (!string.IsNullOrEmpty (SubscribedAppVersionTopic)) FirebaseNotifications.UnsubscribeToTopic (SubscribedAppVersionTopic);

            FirebaseNotifications.SubscribeToTopic (topic);

            SubscribedAppVersionTopic = topic;
        }
    }

    /// <summary>
    /// Gets the build version.
    /// </summary>
    /// <returns>The build version.</returns>
    static string GetBuildVersion()
    {
        TextAsset data = Resources.Load ("Configs/build_version") as TextAsset;
        
        if (data != null)
        {
            string[] dataArray = data.text.Split ('\n');
            // Takes the text after the first '=' on the first line, so version=1.2 yields 1.2. A
            // first line with no '=' throws, and any text after a second '=' is dropped.
            return dataArray[0].Split ('=')[1];
        }
        
        return string.Empty;
    }
}
