// Stand-in helper for the plugin stand-ins (Facebook, Google billing, AdMob/MoPub): the real plugins answer
// from the device a frame or more after a call, never inside it. Their stand-ins queue each answer here,
// and a small hidden object runs the queue on the next frame. Tests without a frame loop call RunPending.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PluginEvents
{
	private struct Pending
	{
		public int frame;
		public Action action;
	}

	private static List<Pending> s_pending = new List<Pending>();
	private static PluginEventRunner s_runner;

	// Queues an answer for the next frame.
	public static void Post(Action action)
	{
		Pending pending = new Pending();
		pending.frame = Time.frameCount;
		pending.action = action;
		s_pending.Add(pending);
		EnsureRunner();
	}

	// Runs every queued answer now (answers queued while running wait for the next call).
	public static void RunPending()
	{
		Run(int.MaxValue);
	}

	// Drops every queued answer (for tests that start over).
	public static void Clear()
	{
		s_pending.Clear();
	}

	// Runs the answers queued before the given frame.
	internal static void Run(int beforeFrame)
	{
		if (s_pending.Count == 0)
		{
			return;
		}
		List<Pending> due = new List<Pending>();
		List<Pending> later = new List<Pending>();
		foreach (Pending pending in s_pending)
		{
			if (pending.frame < beforeFrame)
			{
				due.Add(pending);
			}
			else
			{
				later.Add(pending);
			}
		}
		s_pending = later;
		foreach (Pending pending in due)
		{
			pending.action();
		}
	}

	private static void EnsureRunner()
	{
		if (s_runner != null)
		{
			return;
		}
		GameObject go = new GameObject("PluginEvents");
		UnityEngine.Object.DontDestroyOnLoad(go);
		s_runner = go.AddComponent<PluginEventRunner>();
	}

	internal static void RunnerGone(PluginEventRunner runner)
	{
		if (ReferenceEquals(s_runner, runner))
		{
			s_runner = null;
		}
	}
}

// The hidden object's script: each frame it runs what was queued in earlier frames.
public class PluginEventRunner : MonoBehaviour
{
	void Update()
	{
		PluginEvents.Run(Time.frameCount);
	}

	void OnDestroy()
	{
		PluginEvents.RunnerGone(this);
	}
}
