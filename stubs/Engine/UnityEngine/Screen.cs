// Stand-in for UnityEngine (the Unity engine is not here): Screen. Nothing is drawn; the size is what the
// host sets (EngineHost.SetScreenSize), 320 x 480 by default.
namespace UnityEngine
{
	public static class Screen
	{
		internal static int s_width = 320;
		internal static int s_height = 480;
		internal static float s_dpi = 160f;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static float dpi { get { return s_dpi; } }
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

		internal static void Reset()
		{
			s_width = 320;
			s_height = 480;
			s_dpi = 160f;
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
