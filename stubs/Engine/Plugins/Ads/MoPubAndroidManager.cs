// Stand-in for the MoPub plugin's MoPubAndroidManager: the static interstitial events AdManager listens to.
// The stand-in interstitial always loads, so onInterstitialFailedEvent is never raised.
using System;

public static class MoPubAndroidManager
{
	public static event Action onInterstitialLoadedEvent;
	public static event Action onInterstitialFailedEvent;

	internal static void RaiseInterstitialLoaded()
	{
		if (onInterstitialLoadedEvent != null)
		{
			onInterstitialLoadedEvent();
		}
	}
}
