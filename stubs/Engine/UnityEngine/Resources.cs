// Stand-in for UnityEngine (the Unity engine is not here): Resources. There is no asset folder; Load
// returns what the host registered under that path (EngineHost.RegisterResource), else null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object found;
			return path != null && s_registered.TryGetValue(path, out found) && found ? found : null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object found = Load(path);
			if (found == null) return null;
			if (systemTypeInstance.IsInstanceOfType(found)) return found;
			GameObject go = found as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static void UnloadUnusedAssets()
		{
		}
	}
}
