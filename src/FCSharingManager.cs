using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's wrapper over the device's share services. Images are shared with an Android
/// ACTION_SEND intent that carries a content URI of the game's images provider
/// (content://AUTHORITY/FILE_NAME, serving GetImagesDirectory()), either through the system chooser
/// (ShareByIntent) or straight to the Twitter or Facebook app (the tweet and share sheets).
/// </summary>
public static class FCSharingManager
{
	#region Constants

	private const string IMAGES_DIRECTORY_NAME = "images";

	private const string UNITY_PLAYER_CLASS = "com.unity3d.player.UnityPlayer";
	private const string INTENT_CLASS = "android.content.Intent";
	private const string URI_CLASS = "android.net.Uri";
	private const string ACTION_SEND = "android.intent.action.SEND";
	private const string EXTRA_STREAM = "android.intent.extra.STREAM";
	private const string EXTRA_TEXT = "android.intent.extra.TEXT";
	private const int FLAG_GRANT_READ_URI_PERMISSION = 1;

	private const string TWITTER_PACKAGE = "com.twitter.android";
	private const string FACEBOOK_PACKAGE = "com.facebook.katana";

	private const string CHOOSER_TITLE = "Share via";

	#endregion

	#region Images

	/// <summary>
	/// Sharing goes through Android intents, so it is there on Android only.
	/// </summary>
	public static bool IsSharingAvailable()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	/// <summary>
	/// A new file name (without extension) for an image to share.
	/// </summary>
	public static string GenerateEntryName()
	{
		return "answer_" + Guid.NewGuid().ToString("N");
	}

	/// <summary>
	/// Where images to share are written; the images provider serves this folder. The caller creates it.
	/// </summary>
	public static string GetImagesDirectory()
	{
		return Path.Combine(Application.persistentDataPath, IMAGES_DIRECTORY_NAME);
	}

	/// <summary>
	/// Deletes the images shared before. A file that cannot be deleted (still being read by the app
	/// it was shared with) is left for the next time.
	/// </summary>
	public static void CleanUpTempFiles(string directory)
	{
		if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
		{
			return;
		}

		string[] files = Directory.GetFiles(directory);
		for (int i = 0; i < files.Length; ++i)
		{
			try
			{
				File.Delete(files[i]);
			}
			catch (Exception e)
			{
				FCUtility.Log("FCSharingManager: unable to delete " + files[i] + ": " + e.Message);
			}
		}
	}

	/// <summary>
	/// Offers the image at path to every app that takes mimeType, through the system chooser.
	/// authority names the content provider that serves the image's folder.
	/// </summary>
	public static void ShareByIntent(string authority, string path, string mimeType)
	{
		StartShareIntent(null, null, authority, path, mimeType);
	}

	#endregion

	#region Tweet And Share Sheets

	public static bool IsTweetSheetSupported()
	{
		return IsSharingAvailable();
	}

	public static bool IsShareSheetSupported()
	{
		return IsSharingAvailable();
	}

	/// <summary>
	/// True when the Twitter app is installed.
	/// </summary>
	public static bool IsTweetSheetAvailable()
	{
		return IsAppInstalled(TWITTER_PACKAGE);
	}

	/// <summary>
	/// True when the Facebook app is installed.
	/// </summary>
	public static bool IsShareSheetAvailable()
	{
		return IsAppInstalled(FACEBOOK_PACKAGE);
	}

	/// <summary>
	/// Opens the Twitter app's composer with the text, the url and the image (each may be null).
	/// </summary>
	public static void ShowTweetSheet(string text, string imagePath, string url)
	{
		StartShareIntent(TWITTER_PACKAGE, JoinText(text, url), GetImagesAuthority(), imagePath, GetMimeType(imagePath));
	}

	/// <summary>
	/// Opens the Facebook app's share screen with the text, the url and the image (each may be null).
	/// </summary>
	public static void ShowShareSheet(string text, string imagePath, string url)
	{
		StartShareIntent(FACEBOOK_PACKAGE, JoinText(text, url), GetImagesAuthority(), imagePath, GetMimeType(imagePath));
	}

	#endregion

	#region Private Methods

	private static string GetImagesAuthority()
	{
		return BuildSettings.PackageName + "." + IMAGES_DIRECTORY_NAME;
	}

	private static string GetMimeType(string imagePath)
	{
		if (null != imagePath && imagePath.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
		{
			return "image/png";
		}
		return "image/jpeg";
	}

	private static string JoinText(string text, string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return text;
		}
		if (string.IsNullOrEmpty(text))
		{
			return url;
		}
		return text + " " + url;
	}

	private static bool IsAppInstalled(string packageName)
	{
		if (!IsSharingAvailable())
		{
			return false;
		}

		try
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass(UNITY_PLAYER_CLASS))
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				if (null == activity)
				{
					return false;
				}

				using (AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager"))
				{
					if (null == packageManager)
					{
						return false;
					}

					using (AndroidJavaObject launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName))
					{
						return null != launchIntent;
					}
				}
			}
		}
		catch (Exception e)
		{
			FCUtility.Log("FCSharingManager: unable to look up " + packageName + ": " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// Sends an ACTION_SEND intent: to packageName when given, else through the chooser.
	/// </summary>
	private static void StartShareIntent(string packageName, string text, string authority, string imagePath, string mimeType)
	{
		if (!IsSharingAvailable())
		{
			return;
		}

		try
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass(UNITY_PLAYER_CLASS))
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaClass intentClass = new AndroidJavaClass(INTENT_CLASS))
			using (AndroidJavaObject intent = new AndroidJavaObject(INTENT_CLASS))
			{
				if (null == activity)
				{
					FCUtility.Log("FCSharingManager: no current activity to share from");
					return;
				}

				intent.Call<AndroidJavaObject>("setAction", ACTION_SEND);
				intent.Call<AndroidJavaObject>("setType", string.IsNullOrEmpty(imagePath) ? "text/plain" : mimeType);

				if (!string.IsNullOrEmpty(text))
				{
					intent.Call<AndroidJavaObject>("putExtra", EXTRA_TEXT, text);
				}

				if (!string.IsNullOrEmpty(imagePath))
				{
					using (AndroidJavaClass uriClass = new AndroidJavaClass(URI_CLASS))
					using (AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("parse",
						"content://" + authority + "/" + Path.GetFileName(imagePath)))
					{
						intent.Call<AndroidJavaObject>("putExtra", EXTRA_STREAM, uri);
					}
					intent.Call<AndroidJavaObject>("addFlags", FLAG_GRANT_READ_URI_PERMISSION);
				}

				if (null != packageName)
				{
					intent.Call<AndroidJavaObject>("setPackage", packageName);
					activity.Call("startActivity", intent);
					return;
				}

				using (AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intent, CHOOSER_TITLE))
				{
					activity.Call("startActivity", chooser);
				}
			}
		}
		catch (Exception e)
		{
			FCUtility.Log("FCSharingManager: unable to share: " + e.Message);
		}
	}

	#endregion
}
