// Stand-in for the MoPub plugin's MoPubAndroid (no ads are served here): interstitials as state only. A
// request loads a frame later (MoPubAndroidManager.onInterstitialLoadedEvent); showing a loaded one counts
// it and uses it up. The misspelt method names are the plugin's, as AdManager calls them.
public static class MoPubAndroid
{
	private static bool s_interstitialLoaded;
	private static int s_interstitialsShown;

	public static bool IsInterstitialLoaded { get { return s_interstitialLoaded; } }
	public static int InterstitialsShown { get { return s_interstitialsShown; } }

	public static void requestInterstitalAd(string adUnitId)
	{
		PluginEvents.Post(delegate
		{
			s_interstitialLoaded = true;
			MoPubAndroidManager.RaiseInterstitialLoaded();
		});
	}

	public static void showInterstitalAd()
	{
		if (!s_interstitialLoaded)
		{
			return;
		}
		s_interstitialLoaded = false;
		s_interstitialsShown++;
	}

	// For tests only: nothing loaded or shown.
	public static void TestReset()
	{
		s_interstitialLoaded = false;
		s_interstitialsShown = 0;
	}
}
