// Stand-in for UnityEngine (the Unity engine is not here): Input. There is no keyboard or touch screen; the
// host presses a key for one frame with EngineHost.PressKey. Touch and mouse report nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKey(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool anyKeyDown { get { return s_down.Count > 0; } }
		public static bool anyKey { get { return s_down.Count > 0; } }

		public static int touchCount { get { return 0; } }
		public static bool multiTouchEnabled { get; set; }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static float GetAxis(string axisName) { return 0f; }

		internal static void Press(KeyCode key) { s_pending.Add(key); }

		internal static void BeginFrame()
		{
			s_down.Clear();
			s_down.UnionWith(s_pending);
			s_pending.Clear();
		}

		internal static void EndFrame() { s_down.Clear(); }

		internal static void Reset()
		{
			s_pending.Clear();
			s_down.Clear();
		}
	}

	// Unity's key codes (the numbering Unity uses); the scripts use Escape, Android's back key.
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
		Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}
}
