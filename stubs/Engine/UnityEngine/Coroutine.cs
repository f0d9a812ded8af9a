// Stand-in for UnityEngine (the Unity engine is not here): Coroutine and the yield instructions, and the
// scheduler that resumes coroutines once a frame after Update.
// `yield return null` (or 0, or anything else) waits a frame; WaitForSeconds waits game time; a WWW waits
// until it is done; a Coroutine or a nested IEnumerator waits until it finishes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal object m_wait;
		internal int m_waitFrame;
		internal float m_waitUntil;
		internal bool m_done;

		internal Coroutine()
		{
		}
	}

	internal static class Coroutines
	{
		private static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!Scene.IsLive(owner))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_owner = owner;
			c.m_routine = routine;
			c.m_methodName = methodName;
			s_running.Add(c);
			Step(c);
			return c;
		}

		// Runs the routine to its next yield and records what it waits for.
		private static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				EngineHost.ReportException(e);
				more = false;
			}
			if (!more || c.m_done)
			{
				c.m_done = true;
				return;
			}
			object wait = c.m_routine.Current;
			c.m_waitFrame = Time.frameCount;
			WaitForSeconds seconds = wait as WaitForSeconds;
			if (seconds != null) c.m_waitUntil = Time.time + seconds.m_seconds;
			IEnumerator nested = wait as IEnumerator;
			if (nested != null) wait = Start(c.m_owner, nested, null);
			c.m_wait = wait;
		}

		private static bool IsReady(Coroutine c)
		{
			if (Time.frameCount <= c.m_waitFrame) return false;
			object wait = c.m_wait;
			if (wait is WaitForSeconds) return Time.time >= c.m_waitUntil;
			WWW www = wait as WWW;
			if (www != null) return www.isDone;
			Coroutine nested = wait as Coroutine;
			if (nested != null) return nested.m_done;
			return true;
		}

		// One pass per frame: resumes every coroutine whose wait is over.
		internal static void Tick()
		{
			foreach (Coroutine c in s_running.ToArray())
			{
				if (c.m_done) continue;
				if (!Scene.IsLive(c.m_owner))
				{
					c.m_done = true;
					continue;
				}
				if (IsReady(c)) Step(c);
			}
			s_running.RemoveAll(c => c.m_done);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_running)
			{
				if (ReferenceEquals(c.m_owner, owner) && match(c)) c.m_done = true;
			}
		}

		internal static bool Any(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_running)
			{
				if (!c.m_done && ReferenceEquals(c.m_owner, owner) && match(c)) return true;
			}
			return false;
		}

		internal static void StopAllOn(GameObject go)
		{
			foreach (Coroutine c in s_running)
			{
				if (c.m_owner != null && ReferenceEquals(c.m_owner.m_gameObject, go)) c.m_done = true;
			}
		}

		internal static int Count { get { return s_running.Count; } }

		internal static void Clear()
		{
			foreach (Coroutine c in s_running) c.m_done = true;
			s_running.Clear();
		}
	}
}
