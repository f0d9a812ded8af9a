// Stand-in for the Prime31 AdMob plugin's AdMobAndroid (no ads are served here): the banner calls AdManager
// makes, kept as state. createBanner fills a frame later (AdMobAndroidManager.receivedAdEvent); hide and
// destroy only change the state, which the player's show and tests read through the Is… properties.
public enum AdMobAndroidAd
{
	BANNER
}

public enum AdMobAdPlacement
{
	BOTTOM_CENTER
}

public static class AdMobAndroid
{
	// The height in pixels of a filled phone banner (320x50).
	public const float BannerHeightPixels = 50f;

	private static bool s_initialized;
	private static bool s_bannerRequested;
	private static bool s_bannerLoaded;
	private static bool s_bannerHidden;
	private static int s_bannerRequest;

	public static bool IsInitialized { get { return s_initialized; } }
	public static bool IsBannerLoaded { get { return s_bannerLoaded; } }
	public static bool IsBannerHidden { get { return s_bannerHidden; } }
	public static bool IsBannerShowing { get { return s_bannerLoaded && !s_bannerHidden; } }

	public static void init(string publisherId)
	{
		s_initialized = true;
	}

	// A new request replaces the banner; a destroy before it fills cancels it.
	public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		s_bannerRequested = true;
		s_bannerLoaded = false;
		int request = ++s_bannerRequest;
		PluginEvents.Post(delegate
		{
			if (!s_bannerRequested || request != s_bannerRequest)
			{
				return;
			}
			s_bannerLoaded = true;
			AdMobAndroidManager.RaiseReceivedAd();
		});
	}

	public static void destroyBanner()
	{
		s_bannerRequested = false;
		s_bannerLoaded = false;
		s_bannerHidden = false;
	}

	public static void hideBanner(bool shouldHide)
	{
		s_bannerHidden = shouldHide;
	}

	public static float getAdViewHeight()
	{
		return s_bannerLoaded ? BannerHeightPixels : 0f;
	}

	// For tests only: back to no banner and not initialised.
	public static void TestReset()
	{
		destroyBanner();
		s_initialized = false;
	}
}
