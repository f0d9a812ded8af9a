// Stand-in for UnityEngine (the Unity engine is not here): Application. The platform is what the host says
// (Android, the game's build, by default); persistentDataPath is EngineHost.DataPath; Quit saves the
// PlayerPrefs, sends OnApplicationQuit and raises EngineHost.QuitRequested for the host loop.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static RuntimePlatform s_platform = RuntimePlatform.Android;

		public static RuntimePlatform platform { get { return s_platform; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return s_platform == RuntimePlatform.OSXWebPlayer || s_platform == RuntimePlatform.WindowsWebPlayer; } }
		public static bool isMobilePlatform { get { return s_platform == RuntimePlatform.Android || s_platform == RuntimePlatform.IPhonePlayer; } }
		public static string unityVersion { get { return "4.0.0f0"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }

		public static string persistentDataPath { get { return EngineHost.DataPath; } }
		public static string temporaryCachePath { get { return Path.Combine(EngineHost.DataPath, "cache"); } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }

		public static void Quit()
		{
			PlayerPrefs.Save();
			Scene.Quit();
			EngineHost.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		PS3 = 9,
		XBOX360 = 10,
		Android = 11,
		LinuxPlayer = 13
	}
}
