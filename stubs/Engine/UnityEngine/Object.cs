// Stand-in for UnityEngine (the Unity engine is not here): Object, the base of everything the engine owns.
// Keeps Unity's overloaded == (a destroyed object equals null), Instantiate, Destroy and DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextInstanceId;

		private readonly int m_instanceId = ++s_nextInstanceId;
		private string m_name = "";

		// Set once the object is really gone (end of frame after Destroy); == null is true from then on.
		internal bool m_destroyed;
		// Set when Destroy was called and the object waits for the end of the frame.
		internal bool m_destroyPending;

		public string name
		{
			get
			{
				Component component = this as Component;
				if (component != null && component.m_gameObject != null) return component.m_gameObject.name;
				return m_name;
			}
			set
			{
				Component component = this as Component;
				if (component != null && component.m_gameObject != null) component.m_gameObject.name = value;
				else m_name = value ?? "";
			}
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && o == null) return false;
			return this == o;
		}

		public override int GetHashCode() { return m_instanceId; }

		private static bool IsGone(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xGone = IsGone(x);
			bool yGone = IsGone(y);
			if (xGone || yGone) return xGone && yGone;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsGone(exists); }

		// Clones a GameObject (or the object a component sits on) with its children and components.
		// Returns the clone of what was passed: the GameObject, or the matching component of the clone.
		public static Object Instantiate(Object original)
		{
			if (IsGone(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (IsGone(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Clone(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		// Removes the object at the end of the current frame (Destroy(gameObject) takes its children with it).
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsGone(obj)) return;
			Scene.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsGone(obj)) return;
			Scene.DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			DestroyImmediate(obj);
		}

		// There is one scene and it never unloads, so nothing needs keeping.
		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// Active scene objects (and their components) of the given type.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Scene.Objects)
			{
				if (go.m_destroyed || !go.m_active) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components)
				{
					if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			return found.ToArray();
		}
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSave = 4,
		NotEditable = 8,
		HideAndDontSave = 13
	}
}
