// Stand-in for UnityEngine (the Unity engine is not here): PlayerPrefs, kept in memory and written by Save()
// (and Application.Quit) to PlayerPrefs.json in the data folder (EngineHost.DataPath), read back from there.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	/// <summary>
	/// Keeps prefs in three typed dictionaries, loaded lazily from a JSON file under
	/// EngineHost.DataPath rather than Unity's platform store. A missing or unreadable file starts
	/// empty. Save writes a temporary file, then moves it over the old one. Unload makes the next
	/// access reload.
	/// </summary>
	public static class PlayerPrefs
	{
		private const string FileName = "PlayerPrefs.json";

		private class Store
		{
			public Dictionary<string, string> strings = new Dictionary<string, string>();
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
		}

		private static readonly object s_lock = new object();
		private static Store s_store;

		private static Store Prefs
		{
			get
			{
				if (s_store == null) s_store = Load();
				return s_store;
			}
		}

		public static void SetString(string key, string value)
		{
			lock (s_lock)
			{
				// Clearing the key from all three dictionaries keeps one value per key, so GetInt
				// after SetString on that key gives the default.
				Remove(key);
				Prefs.strings[key] = value ?? "";
			}
		}

		public static string GetString(string key) { return GetString(key, ""); }

		// A missing key (or one that holds a number) gives the default, and "" when the default is null.
		public static string GetString(string key, string defaultValue)
		{
			lock (s_lock)
			{
				string value;
				if (key != null && Prefs.strings.TryGetValue(key, out value)) return value;
				return defaultValue ?? "";
			}
		}

		public static void SetInt(string key, int value)
		{
			lock (s_lock)
			{
				Remove(key);
				Prefs.ints[key] = value;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			lock (s_lock)
			{
				int value;
				return key != null && Prefs.ints.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static void SetFloat(string key, float value)
		{
			lock (s_lock)
			{
				Remove(key);
				Prefs.floats[key] = value;
			}
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static float GetFloat(string key, float defaultValue)
		{
			lock (s_lock)
			{
				float value;
				return key != null && Prefs.floats.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static bool HasKey(string key)
		{
			lock (s_lock)
			{
				return key != null && (Prefs.strings.ContainsKey(key) || Prefs.ints.ContainsKey(key) || Prefs.floats.ContainsKey(key));
			}
		}

		public static void DeleteKey(string key)
		{
			lock (s_lock)
			{
				Remove(key);
			}
		}

		public static void DeleteAll()
		{
			lock (s_lock)
			{
				s_store = new Store();
			}
		}

		// Writes the prefs to the data folder.
		public static void Save()
		{
			lock (s_lock)
			{
				if (s_store == null) return;
				string path = FilePath();
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				string temp = path + ".tmp";
				File.WriteAllText(temp, JsonConvert.SerializeObject(s_store, Formatting.Indented));
				File.Move(temp, path, true);
			}
		}

		private static void Remove(string key)
		{
			if (key == null) return;
			Prefs.strings.Remove(key);
			Prefs.ints.Remove(key);
			Prefs.floats.Remove(key);
		}

		private static string FilePath() { return Path.Combine(EngineHost.DataPath, FileName); }

		private static Store Load()
		{
			string path = FilePath();
			if (!File.Exists(path)) return new Store();
			try
			{
				Store store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
				if (store == null) return new Store();
				if (store.strings == null) store.strings = new Dictionary<string, string>();
				if (store.ints == null) store.ints = new Dictionary<string, int>();
				if (store.floats == null) store.floats = new Dictionary<string, float>();
				return store;
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
				return new Store();
			}
		}

		// Drops what is in memory; the next use reads the file of the current data folder.
		internal static void Unload()
		{
			lock (s_lock)
			{
				s_store = null;
			}
		}
	}
}
