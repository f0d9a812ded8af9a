using UnityEngine;
//Added when loading unity package for ads

/// <summary>
/// Ad manager.
/// </summary>
public class AdManager : MonoBehaviour
{
    private const string INTERSTITIAL_AD_UNIT_ID_IOS_PHONE = "YOUR_INTERSTITIAL_AD_UNIT_ID_IOS_PHONE";
    // Static interstitial ad unit ID
    private const string INTERSTITIAL_AD_UNIT_ID_IOS_TABLET = "YOUR_INTERSTITIAL_AD_UNIT_ID_IOS_TABLET";
    // Banner ad unit ID
    private const string BANNER_AD_UNIT_ID_IOS_PHONE = "YOUR_BANNER_AD_UNIT_ID_IOS_PHONE";
    // Banner ad unit ID
    private const string BANNER_AD_UNIT_ID_IOS_TABLET = "YOUR_BANNER_AD_UNIT_ID_IOS_TABLET";
    // Static interstitial ad unit ID
    private const string INTERSTITIAL_AD_UNIT_ID_ANDROID_TABLET = "YOUR_INTERSTITIAL_AD_UNIT_ID_ANDROID_TABLET";
    // Static interstitial ad unit ID
    private const string INTERSTITIAL_AD_UNIT_ID_ANDROID_PHONE = "YOUR_INTERSTITIAL_AD_UNIT_ID_ANDROID_PHONE";
    // Banner ad unit ID
    private const string BANNER_AD_UNIT_ID_ANDROID_PHONE = "YOUR_BANNER_AD_UNIT_ID_ANDROID_PHONE";
    // Banner ad unit ID
    private const string BANNER_AD_UNIT_ID_ANDROID_TABLET = "YOUR_BANNER_AD_UNIT_ID_ANDROID_TABLET";
    // AdMob Publisher ID
    private const string ADMOB_PUBLISHER_ID_ANDROID = "YOUR_ADMOB_PUBLISHER_ID_ANDROID";

    public GameListPanel m_gameListPanel;
    public TransitionManager m_transitionManager;
    public Transform m_adMobCollider;

    /// <summary>
    /// Static so the static entry points can reach them without an instance; Awake resets them.
    /// </summary>
    private static bool s_interstitialLoaded;
    private static bool s_bannerCreating;
    private static bool s_bannerCreated;
    private static bool s_adMobInitialized;
    private static bool s_adsRemoved;
    private static Transform s_adMobCollider;

    public static bool AreAdsEnabled()
    {
        return ! s_adsRemoved;
    }

    // Use this for initialization
    private void Awake()
    {
        s_interstitialLoaded = false;
        s_bannerCreating = false;
        s_bannerCreated = false;
        s_adMobInitialized = false;
        // Ad removal is read from persistent data, so a paid removal holds across restarts while
        // the other flags start clear.
        s_adsRemoved = PersistentData.AreAdsRemoved();

        s_adMobCollider = m_adMobCollider;
    }

    void OnEnable()
    {
        // These events are static and keep a reference to this object; each subscription is undone
        // in OnDisable.
        AdMobAndroidManager.receivedAdEvent += OnAdViewLoaded;
        AdMobAndroidManager.failedToReceiveAdEvent += OnAdViewFailedToLoadWithError;
        MoPubAndroidManager.onInterstitialLoadedEvent += OnInterstitialLoaded;
        MoPubAndroidManager.onInterstitialFailedEvent += OnInterstitialFailedToLoad;
    }

    void OnDisable()
    {
        AdMobAndroidManager.receivedAdEvent -= OnAdViewLoaded;
        AdMobAndroidManager.failedToReceiveAdEvent -= OnAdViewFailedToLoadWithError;
        MoPubAndroidManager.onInterstitialLoadedEvent -= OnInterstitialLoaded;
        MoPubAndroidManager.onInterstitialFailedEvent -= OnInterstitialFailedToLoad;
    }

    private static bool IsTablet()
    {
        return DisplayMetrics.IsTablet;
    }

    private static string GetBannerAdUnitId()
    {
        // Chosen by width rather than IsTablet: 800 dp gives the tablet unit, 600 dp the phone
        // unit.
        if (DisplayMetrics.ScreenWidthDp >= 768)
        {
            return BANNER_AD_UNIT_ID_ANDROID_TABLET;
        }
        return BANNER_AD_UNIT_ID_ANDROID_PHONE;
    }

    private static string GetInterstitialAdUnitId()
    {
        if (DisplayMetrics.ScreenWidthDp >= 768)
        {
            return INTERSTITIAL_AD_UNIT_ID_ANDROID_TABLET;
        }
        return INTERSTITIAL_AD_UNIT_ID_ANDROID_PHONE;
    }

    private static string GetKeywords()
    {
        return null;
    }

    public static void RemoveAds()
    {
        // Set first so every later entry point and callback returns early. The collider is turned
        // off so taps reach the game tiles again.
        s_adsRemoved = true;
        if (s_adMobInitialized)
        {
            DestroyBanner();
        }
        s_adMobCollider.gameObject.SetActiveRecursively(false);
    }

    public static void CreateBanner()
    {
        if (s_adsRemoved)
        {
            return;
        }

        // Don't try to create the Banner again, if is currently being created
        if (s_bannerCreating)
        {
            return;
        }

        // Cleared only by the load or failure callback or by DestroyBanner, so repeated calls
        // while a banner is pending are ignored.
        s_bannerCreating = true;

        // Create AdMob Ad banner
        if (! s_adMobInitialized)
        {
            // Runs only before the first banner request since the flags were last reset in Awake.
            AdMobAndroid.init(ADMOB_PUBLISHER_ID_ANDROID);

            s_adMobInitialized = true;
        }

        AdMobAndroid.createBanner(AdMobAndroidAd.BANNER, AdMobAdPlacement.BOTTOM_CENTER);
    }

    public static void DestroyBanner()
    {
        // Clearing both flags lets a later ShowBanner(true) create a fresh banner.
        s_bannerCreated = false;
        s_bannerCreating = false;

        // Destroy ad banner
        AdMobAndroid.destroyBanner();
    }

    public static void ShowBanner(bool shouldShow)
    {
        if (s_adsRemoved)
        {
            return;
        }

        // A hide request destroys the pending banner. A show request just waits, because
        // OnAdViewLoaded hides the banner unless the game list is active.
        if (s_bannerCreating)
        {
            if (!shouldShow)
            {
                // Destroy banner. Otherwise, the banner will be hidden when available
                DestroyBanner();
            }

            // Banner is currently being created, re-check in OnAdViewLoaded.
            return;
        }

        if (! s_bannerCreated)
        {
            // No banner created yet.
            if (shouldShow)
            {
                CreateBanner();
            }
            return;
        }

        // Hide or show Banner
        AdMobAndroid.hideBanner(! shouldShow);
    }

    public static void RequestInterstitialAd()
    {
        if (s_adsRemoved)
        {
            return;
        }

        // No new request while a loaded ad is still waiting to be shown.
        if (s_interstitialLoaded)
        {
            return;
        }

        // Request Interstitial ad
        MoPubAndroid.requestInterstitalAd(GetInterstitialAdUnitId());
    }

    public static void ShowInterstitialAd()
    {
        if (s_adsRemoved)
        {
            return;
        }

        // Cleared before showing so the next request fetches a new ad.
        s_interstitialLoaded = false;

        // Show Interstitial ad
        MoPubAndroid.showInterstitalAd();
    }

    private void OnAdViewLoaded()
    {
        if (s_adsRemoved)
        {
            return;
        }

        if (s_bannerCreating)
        {
            s_bannerCreated = true;
            s_bannerCreating = false;

            // Set AdMob collider enough to contain the ad, so that the ads can recieve touch events. Otherwise, taps on the ad just go through to the game list tiles. The ad will take whatever space it needs, not more. The ad is anchored on the bottom center of the screen.
            SetAdMobColliderSize(AdMobAndroid.getAdViewHeight());
        }

        // The banner stays visible only on the game list panel.
        if (m_transitionManager.ActivePanel != m_gameListPanel)
        {
            // Hide banner
            ShowBanner(false);
        }
    }

    private void SetAdMobColliderSize(float heightPixels)
    {
        float scaleFactor = FCGUI.ScaleFactor;
        Vector3 scale = s_adMobCollider.transform.localScale;
        // Converts pixels to GUI units: 100 px at scale factor 2 gives 50.
        scale.y = Mathf.Round(heightPixels / scaleFactor);
        s_adMobCollider.transform.localScale = scale;
    }

    private void OnAdViewFailedToLoad()
    {
        if (s_adsRemoved)
        {
            return;
        }

        s_bannerCreating = false;
    }

    private void OnAdViewFailedToLoadWithError(string error)
    {
        if (s_adsRemoved)
        {
            return;
        }

        // Clearing the pending flag lets a later ShowBanner or CreateBanner retry.
        s_bannerCreating = false;
    }

    private void OnInterstitialLoaded()
    {
        if (s_adsRemoved)
        {
            return;
        }

        s_interstitialLoaded = true;
    }

    private void OnInterstitialFailedToLoad()
    {

    }

    private void OnInterstitialDismissed()
    {

    }

    private void OnInterstitialExpired()
    {
        
    }
}
