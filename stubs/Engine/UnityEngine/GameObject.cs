// Stand-in for UnityEngine (the Unity engine is not here): GameObject, a named, tagged holder of components
// with a parent/child hierarchy. `active` has Unity 3.5 meaning: the object's own flag; its behaviours run
// while the flag is set (a parent's flag does not switch its children off; SetActiveRecursively does).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active = true;
		// A prefab (EngineHost.NewPrefab) is inert: its behaviours never wake, run or appear in the scene.
		internal bool m_inert;
		private Transform m_transform;
		private string m_tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool inert)
		{
			this.name = name;
			m_inert = inert;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!inert) Scene.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored as the layer here; Unity rejects layers outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return m_tag; }
			// Any string is taken as the tag here, and null or empty becomes Untagged; Unity
			// throws for a tag the project does not define.
			set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag) { return m_tag == tag; }

		// Unity 3.5: the object's own flag. Setting it wakes/enables or disables this object's behaviours only.
		public bool active
		{
			get { return m_active; }
			set { Scene.SetActive(this, value); }
		}

		public bool activeSelf { get { return m_active; } }

		// True when this object and all its parents have their flags set.
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_active) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value) { Scene.SetActive(this, value); }

		// Sets the flag on this object and every descendant.
		public void SetActiveRecursively(bool state)
		{
			Scene.SetActive(this, state);
			foreach (Transform child in m_transform.m_children.ToArray()) child.m_gameObject.SetActiveRecursively(state);
		}

		#region Components

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in m_components)
			{
				T t = c as T;
				if (t != null && !c.m_destroyed) return t;
			}
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : class
		{
			List<T> found = new List<T>();
			foreach (Component c in m_components)
			{
				T t = c as T;
				if (t != null && !c.m_destroyed) found.Add(t);
			}
			return found.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		// Searches this object, then its descendants depth first; only active objects count.
		public T GetComponentInChildren<T>() where T : class
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
		{
			List<T> found = new List<T>();
			CollectInChildren(this, includeInactive, c => { T t = c as T; if (t != null) found.Add(t); });
			return found.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(this, includeInactive, c => { if (type.IsInstanceOfType(c)) found.Add(c); });
			return found.ToArray();
		}

		private static void CollectInChildren(GameObject go, bool includeInactive, Action<Component> add)
		{
			if (go.m_destroyed) return;
			if (includeInactive || go.m_active)
			{
				foreach (Component c in go.m_components)
				{
					if (!c.m_destroyed) add(c);
				}
			}
			foreach (Transform child in go.m_transform.m_children) CollectInChildren(child.m_gameObject, includeInactive, add);
		}

		public T GetComponentInParent<T>() where T : class
		{
			// Walks every ancestor whatever its active flag; Unity returns components only from
			// active objects.
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				T found = t.m_gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return null;
		}

		// Adds a component; on an active scene object a MonoBehaviour gets Awake and OnEnable at once.
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added.");
				return null;
			}
			if (componentType == typeof(Transform)) return m_transform;
			AddRequiredComponents(componentType);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			Scene.ComponentAdded(c);
			return c;
		}

		public Component AddComponent(string className)
		{
			foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(className, false);
				if (t != null) return AddComponent(t);
			}
			Debug.LogError("AddComponent: class '" + className + "' not found.");
			return null;
		}

		private void AddRequiredComponents(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (t != null && GetComponent(t) == null && !t.IsAbstract) AddComponent(t);
				}
			}
		}

		internal void AttachComponent(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
		}

		#endregion

		#region Messages

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// Calls the method on every MonoBehaviour of this object that has it (with the value if it takes one).
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.Send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }

		// The object and then each parent in turn.
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (Messages.Send(t.m_gameObject, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		// The object and all its descendants (active ones only).
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(this, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		private static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			bool received = Messages.Send(go, methodName, parameter);
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				if (Broadcast(child.m_gameObject, methodName, parameter)) received = true;
			}
			return received;
		}

		#endregion

		#region Finding

		// The first active scene object with the tag, or null.
		public static GameObject FindWithTag(string tag)
		{
			// A tag that is not defined just matches nothing here, giving null, unlike Unity,
			// which throws for a tag the project does not define.
			foreach (GameObject go in Scene.Objects)
			{
				if (!go.m_destroyed && go.m_active && go.m_tag == tag) return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			// An undefined tag gives an empty array here; Unity throws for it.
			foreach (GameObject go in Scene.Objects)
			{
				if (!go.m_destroyed && go.m_active && go.m_tag == tag) found.Add(go);
			}
			return found.ToArray();
		}

		// An active scene object by name, or by a path of names from a root ("Root/Child").
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string trimmed = name.TrimStart('/');
				int slash = trimmed.IndexOf('/');
				string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
				foreach (GameObject root in Scene.Objects)
				{
					if (root.m_destroyed || root.transform.m_parent != null || root.name != rootName) continue;
					Transform t = slash < 0 ? root.transform : root.transform.Find(trimmed.Substring(slash + 1));
					if (t != null && t.gameObject.m_active) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Scene.Objects)
			{
				if (!go.m_destroyed && go.m_active && go.name == name) return go;
			}
			return null;
		}

		#endregion
	}
}
