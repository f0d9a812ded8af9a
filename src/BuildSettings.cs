/*
 * Holds compile-time build constants for the distribution channel, the free-version flag, the
 * package identifier and a URL scheme suffix, exposed as static read-only properties.
 */
using UnityEngine;

public class BuildSettings : MonoBehaviour
{
	public enum AndroidDistributionChannel
	{
		GooglePlay,
		AmazonAppStore
	}

	public const AndroidDistributionChannel ANDROID_DISTRIBUTION_CHANNEL = AndroidDistributionChannel.GooglePlay;

	const bool m_isFreeVersion = true;

	const string m_facebookUrlSchemeSuffix = "free";

	public static bool IsFreeVersion
	{
		get { return m_isFreeVersion; }
	}

	public static string PackageName
	{
		get { return "com.dalribex.categorical.free"; }
	}

	public static string FacebookUrlSchemeSuffix
	{
		get { return m_facebookUrlSchemeSuffix; }
	}
}
