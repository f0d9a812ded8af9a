// Stand-in for the Prime31 AdMob plugin's AdMobAndroidManager: the static banner events AdManager listens
// to. The stand-in banner always fills, so failedToReceiveAdEvent is never raised.
using System;

public static class AdMobAndroidManager
{
	public static event Action receivedAdEvent;
	public static event Action<string> failedToReceiveAdEvent;

	internal static void RaiseReceivedAd()
	{
		if (receivedAdEvent != null)
		{
			receivedAdEvent();
		}
	}
}
