// Stand-in for UnityEngine (the Unity engine is not here): Time, advanced by EngineHost.Frame.
// During FixedUpdate, time and deltaTime report the fixed step as Unity does.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_time;
		internal static float s_deltaTime;
		internal static float s_unscaledTime;
		internal static float s_unscaledDeltaTime;
		internal static float s_fixedTime;
		internal static int s_frameCount;
		internal static bool s_inFixedStep;
		internal static Stopwatch s_realtime = Stopwatch.StartNew();

		// Game time in seconds at the start of this frame (scaled by timeScale).
		public static float time { get { return s_inFixedStep ? s_fixedTime : s_time; } }
		public static float deltaTime { get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; } }
		public static float unscaledTime { get { return s_unscaledTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float timeSinceLevelLoad { get { return time; } }
		public static float smoothDeltaTime { get { return s_deltaTime; } }
		public static float fixedTime { get { return s_fixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return s_frameCount; } }

		// Wall-clock seconds since start (or since EngineHost.Reset), independent of frames.
		public static float realtimeSinceStartup { get { return (float)s_realtime.Elapsed.TotalSeconds; } }

		internal static void Reset()
		{
			s_time = 0f;
			s_deltaTime = 0f;
			s_unscaledTime = 0f;
			s_unscaledDeltaTime = 0f;
			s_fixedTime = 0f;
			s_frameCount = 0;
			s_inFixedStep = false;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			s_realtime = Stopwatch.StartNew();
		}
	}
}
