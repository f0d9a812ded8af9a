// Stand-in for UnityEngine (the Unity engine is not here): EngineHost is not Unity API. It is the handle
// the program that stands in for the Unity player (stubs/Player) and the tests use to run the engine:
// frames, pause, keys, the data folder, the screen size, prefabs, resources and a full reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class EngineHost
	{
		private static string s_dataPath;

		// The player's data folder: Application.persistentDataPath, where PlayerPrefs.json lives. Setting it
		// drops the PlayerPrefs in memory (they are read again from the new folder). Unset: a folder per process under the temp folder.
		public static string DataPath
		{
			get
			{
				if (string.IsNullOrEmpty(s_dataPath))
				{
					s_dataPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
					Directory.CreateDirectory(s_dataPath);
				}
				return s_dataPath;
			}
			set
			{
				s_dataPath = string.IsNullOrEmpty(value) ? null : Path.GetFullPath(value);
				if (s_dataPath != null) Directory.CreateDirectory(s_dataPath);
				PlayerPrefs.Unload();
			}
		}

		// Silences Debug.Log/LogWarning/LogError/LogException output (LogHandler still sees every line).
		public static bool Quiet { get; set; }

		// Called with every Debug line (type, text), whether Quiet or not. Null by default.
		public static Action<LogType, string> LogHandler;

		// When true, an exception thrown by a script callback, message or coroutine leaves Frame (or the call
		// that ran the script) instead of being logged and skipped as Unity does. False by default.
		public static bool ThrowExceptions { get; set; }

		// Exceptions thrown by scripts and caught by the engine since the last Reset (the latest 100).
		public static readonly List<Exception> Exceptions = new List<Exception>();

		// Set by Application.Quit; the host loop should stop.
		public static bool QuitRequested { get; set; }

		// Application.platform (RuntimePlatform.Android, the game's build, by default).
		public static RuntimePlatform Platform
		{
			get { return Application.s_platform; }
			set { Application.s_platform = value; }
		}

		// Screen.width / Screen.height (320 x 480 by default) and Screen.dpi (160 by default).
		public static void SetScreenSize(int width, int height) { Screen.s_width = width; Screen.s_height = height; }
		public static void SetScreenDpi(float dpi) { Screen.s_dpi = dpi; }

		// Runs one frame: advances Time by deltaTime (scaled by Time.timeScale), then Start for scripts not yet
		// started, FixedUpdate (once per fixed step that fits), Update, coroutines, LateUpdate, destroys.
		public static void Frame(float deltaTime)
		{
			if (deltaTime < 0f) throw new ArgumentOutOfRangeException("deltaTime");
			Scene.Frame(deltaTime);
		}

		// How many WWW requests are waiting for their answer (game time must not outrun real time meanwhile).
		public static int RequestsInFlight { get { return WWW.s_inFlight; } }

		// Sends OnApplicationPause(paused) to every enabled script on an active object.
		public static void Pause(bool paused) { Scene.Pause(paused); }

		// The scene's root objects (no parent), prefabs excluded.
		public static IEnumerable<GameObject> Roots { get { return Scene.Roots(); } }

		// Input.GetKeyDown(key) is true during the next frame only.
		public static void PressKey(KeyCode key) { Input.Press(key); }

		// Makes an inert object, as a prefab asset is: its scripts never wake or run and it is not in the scene;
		// Instantiate makes live copies. With a parent, the new object is a child of that (prefab) object.
		public static GameObject NewPrefab(string name, GameObject parent = null)
		{
			GameObject go = new GameObject(name, true);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			return go;
		}

		// What Resources.Load(path) returns (null removes the entry).
		public static void RegisterResource(string path, Object asset)
		{
			if (asset == null) Resources.s_registered.Remove(path);
			else Resources.s_registered[path] = asset;
		}

		// For tests: destroys every object (OnDisable/OnDestroy run), stops coroutines, forgets resources and
		// keys, sets Time, the screen, the platform and Exceptions back, and drops the PlayerPrefs in memory
		// (the file stays). DataPath, Quiet, ThrowExceptions and LogHandler are kept.
		public static void Reset()
		{
			bool throwing = ThrowExceptions;
			ThrowExceptions = false;
			try
			{
				Scene.Reset();
			}
			finally
			{
				ThrowExceptions = throwing;
			}
			Resources.s_registered.Clear();
			Input.Reset();
			Time.Reset();
			Screen.Reset();
			Application.s_platform = RuntimePlatform.Android;
			Application.targetFrameRate = -1;
			QuitRequested = false;
			PlayerPrefs.Unload();
			lock (Exceptions) Exceptions.Clear();
		}

		// How the engine reports a script's exception: logged and kept in Exceptions, or rethrown.
		internal static void ReportException(Exception e)
		{
			if (ThrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
			lock (Exceptions)
			{
				Exceptions.Add(e);
				if (Exceptions.Count > 100) Exceptions.RemoveAt(0);
			}
			Debug.LogException(e);
		}
	}
}
