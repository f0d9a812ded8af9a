// Stand-in for UnityEngine (the Unity engine is not here): the one scene — every live GameObject and
// MonoBehaviour — and the lifecycle that Unity's player runs: Awake/OnEnable on activation, Start before
// the first Update, FixedUpdate/Update/coroutines/LateUpdate each frame, destroys at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Scene
	{
		private struct DelayedDestroy
		{
			public Object target;
			public float time;
		}

		private static readonly List<GameObject> s_objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static readonly List<Object> s_destroyQueue = new List<Object>();
		private static readonly List<DelayedDestroy> s_delayedDestroys = new List<DelayedDestroy>();

		internal static IEnumerable<GameObject> Objects { get { return s_objects; } }

		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
		}

		// A script is live while it and its object exist, the object is in the scene and its flag is set.
		internal static bool IsLive(MonoBehaviour mb)
		{
			if (ReferenceEquals(mb, null) || mb.m_destroyed) return false;
			GameObject go = mb.m_gameObject;
			// Only the object's own active flag counts here, unlike Unity, where a script under an
			// inactive parent is not live either, because Unity goes by activeInHierarchy.
			return go != null && !go.m_destroyed && !go.m_inert && go.m_active;
		}

		private static bool Runs(MonoBehaviour mb) { return IsLive(mb) && mb.enabled; }

		#region Activation

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.m_gameObject.m_inert) return;
			s_behaviours.Add(mb);
			if (c.m_gameObject.m_active) Wake(mb);
		}

		// Awake once, then OnEnable if enabled.
		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Messages.Lifecycle(mb, "Awake");
			}
			if (Runs(mb) && !mb.m_enableCalled)
			{
				mb.m_enableCalled = true;
				Messages.Lifecycle(mb, "OnEnable");
			}
		}

		private static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_enableCalled) return;
			mb.m_enableCalled = false;
			Messages.Lifecycle(mb, "OnDisable");
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.m_active == value) return;
			go.m_active = value;
			if (go.m_inert || go.m_destroyed) return;
			// Only this object's own scripts are woken or disabled. Unity also runs OnEnable or
			// OnDisable on the scripts of the object's active children, but here the children are
			// left as they were.
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				// A script may flip the flag back from inside its own message; follow the current state.
				if (go.m_active) Wake(mb);
				else Disable(mb);
			}
			if (!go.m_active) Coroutines.StopAllOn(go);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!IsLive(mb) || !mb.m_awoken) return;
			if (mb.enabled && !mb.m_enableCalled)
			{
				mb.m_enableCalled = true;
				Messages.Lifecycle(mb, "OnEnable");
			}
			else if (!mb.enabled) Disable(mb);
		}

		#endregion

		#region Destroying

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (delay > 0f)
			{
				DelayedDestroy d = new DelayedDestroy();
				d.target = obj;
				d.time = Time.time + delay;
				s_delayedDestroys.Add(d);
				return;
			}
			if (obj.m_destroyPending) return;
			obj.m_destroyPending = true;
			s_destroyQueue.Add(obj);
		}

		internal static void ProcessDestroys()
		{
			for (int i = s_delayedDestroys.Count - 1; i >= 0; i--)
			{
				if (Time.time >= s_delayedDestroys[i].time)
				{
					Object target = s_delayedDestroys[i].target;
					s_delayedDestroys.RemoveAt(i);
					ScheduleDestroy(target, 0f);
				}
			}
			// OnDestroy may destroy more; those go in the same pass.
			for (int i = 0; i < s_destroyQueue.Count; i++)
			{
				if (!s_destroyQueue[i].m_destroyed) DestroyNow(s_destroyQueue[i]);
			}
			s_destroyQueue.Clear();
			s_objects.RemoveAll(go => go.m_destroyed);
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null) DestroyGameObject(go);
			else if (component is Transform)
			{
				obj.m_destroyPending = false;
				Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
			}
			else if (component != null) DestroyComponent(component);
			else obj.m_destroyed = true;
		}

		private static void DestroyGameObject(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(root, tree);
			foreach (GameObject go in tree)
			{
				if (go.m_inert) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_destroyed) Disable(mb);
				}
			}
			foreach (GameObject go in tree)
			{
				if (go.m_inert) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_destroyed && mb.m_awoken) Messages.Lifecycle(mb, "OnDestroy");
				}
			}
			foreach (GameObject go in tree)
			{
				Coroutines.StopAllOn(go);
				foreach (Component c in go.m_components) c.m_destroyed = true;
				go.m_destroyed = true;
			}
			Transform t = root.transform;
			if (t.m_parent != null) t.m_parent.m_children.Remove(t);
		}

		private static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.m_children.ToArray()) CollectTree(child.m_gameObject, tree);
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !(c.m_gameObject != null && c.m_gameObject.m_inert))
			{
				Disable(mb);
				if (mb.m_awoken) Messages.Lifecycle(mb, "OnDestroy");
				Coroutines.Stop(mb, co => true);
			}
			c.m_destroyed = true;
			if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
		}

		#endregion

		#region Frame

		internal static void Frame(float deltaTime)
		{
			Time.s_frameCount++;
			Time.s_unscaledDeltaTime = deltaTime;
			Time.s_unscaledTime += deltaTime;
			// The frame's delta is not capped here. Unity keeps Time.deltaTime at or below
			// maximumDeltaTime, while this stub uses that value only to bound how many fixed steps
			// one frame runs.
			Time.s_deltaTime = deltaTime * Time.timeScale;
			Time.s_time += Time.s_deltaTime;
			Input.BeginFrame();
			try
			{
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (!Runs(mb) || mb.m_started || !mb.m_awoken) continue;
					mb.m_started = true;
					IEnumerator routine = Messages.Lifecycle(mb, "Start") as IEnumerator;
					if (routine != null && IsLive(mb)) mb.StartCoroutine(routine);
				}

				FixedSteps();
				Call("Update");
				Coroutines.Tick();
				Call("LateUpdate");
				ProcessDestroys();
			}
			finally
			{
				Time.s_inFixedStep = false;
				Input.EndFrame();
			}
		}

		// As many fixed steps as fit in the time that passed (at most maximumDeltaTime worth a frame).
		private static void FixedSteps()
		{
			float step = Time.fixedDeltaTime;
			if (step <= 0f) return;
			int maxSteps = Math.Max(1, (int)Math.Ceiling(Time.maximumDeltaTime / step));
			int steps = 0;
			while (Time.s_fixedTime + step <= Time.s_time + 1E-5f)
			{
				if (steps >= maxSteps)
				{
					float behind = Time.s_time - Time.s_fixedTime;
					Time.s_fixedTime += (float)Math.Floor(behind / step) * step;
					break;
				}
				Time.s_fixedTime += step;
				Time.s_inFixedStep = true;
				Call("FixedUpdate");
				Time.s_inFixedStep = false;
				steps++;
			}
		}

		private static void Call(string message)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_started && Runs(mb)) Messages.Lifecycle(mb, message);
			}
		}

		internal static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_awoken && Runs(mb)) Messages.Lifecycle(mb, "OnApplicationPause", paused);
			}
		}

		internal static void Quit()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_awoken && Runs(mb)) Messages.Lifecycle(mb, "OnApplicationQuit");
			}
		}

		internal static IEnumerable<GameObject> Roots()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in s_objects)
			{
				if (!go.m_destroyed && go.transform.m_parent == null) roots.Add(go);
			}
			return roots;
		}

		internal static void Reset()
		{
			foreach (GameObject root in Roots()) DestroyNow(root);
			foreach (Object obj in s_destroyQueue) obj.m_destroyed = true;
			s_objects.Clear();
			s_behaviours.Clear();
			s_destroyQueue.Clear();
			s_delayedDestroys.Clear();
			Coroutines.Clear();
		}

		#endregion
	}
}
