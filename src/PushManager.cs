/*
 * Keeps a single persistent push-notification receiver alive across scene loads and answers static
 * queries about the push setup. Awake lets the first instance register itself through Initialize
 * and removes any later copy, so GetInstance returns that first object. Platform and Service
 * always return fixed constants, Variant follows the build's free or paid setting, and Token is
 * read from the Android push plugin. Of the three callbacks, only received notifications trigger a
 * game data refresh.
 */
using UnityEngine;

public class PushManager : MonoBehaviour
{
    private static PushManager s_singletonInstance;

    public static PushManager GetInstance()
    {
        return s_singletonInstance;
    }

    void Awake()
    {
        // A second PushManager, for example one in a newly loaded scene, is switched off and
        // destroyed so the registered instance stays the only one.
        if ((null != s_singletonInstance) && (this != s_singletonInstance))
        {
            // Destroy only takes effect at the end of the frame, so deactivating first stops the
            // duplicate from running in the meantime.
            gameObject.active = false;
            Destroy(gameObject);
            return;
        }

        Initialize();
    }

    void Initialize()
    {
        s_singletonInstance = this;
        // Without this the registered instance would be destroyed on the next scene load, and
        // GetInstance would return a destroyed object.
        DontDestroyOnLoad(this);
    }

    public class PushService
    {
        public const int Pushwoosh = 0;
    }

    public class PushPlatform
    {
        public const int Unsupported = -1;
        public const int APNS = 0;
        public const int GCM = 1;
    }

    public class PushVariant
    {
        public const int Free = 0;
        public const int Paid = 1;
    }

    public static int Platform
    {
        get
        {
            return PushPlatform.GCM;
        }
    }

    public static int Service
    {
        get
        {
            return PushService.Pushwoosh;
        }
    }

    public static int Variant
    {
        get
        {
            // Free builds report 0 and paid builds report 1.
            return BuildSettings.IsFreeVersion ? PushVariant.Free : PushVariant.Paid;
        }
    }

    public static string Token
    {
        get
        {
            return PushNotificationsAndroid.getPushToken();
        }
    }

    public void OnRegisteredForPushNotifications(string pushToken)
    {
    }

    public void OnFailedToRegisterForPushNotifications(string error)
    {
    }

    /// <summary>
    /// Any payload, whatever its content, triggers a full game data update; the string itself is
    /// not read.
    /// </summary>
    public void OnPushNotificationsReceived(string payload)
    {
        SocialCoreManager.GetInstance().UpdateGameData();
    }
}
