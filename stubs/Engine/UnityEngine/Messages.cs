// Stand-in for UnityEngine (the Unity engine is not here): calling script methods by name, as Unity does for
// the lifecycle messages and SendMessage/BroadcastMessage. Private and inherited methods count.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> s_cache = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

		// Methods of that name with at most one parameter, most derived class first.
		private static List<MethodInfo> Candidates(Type type, string name)
		{
			Dictionary<string, List<MethodInfo>> byName;
			if (!s_cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, List<MethodInfo>>();
				s_cache[type] = byName;
			}
			List<MethodInfo> list;
			if (!byName.TryGetValue(name, out list))
			{
				list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Flags))
					{
						if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
						bool overridden = false;
						foreach (MethodInfo seen in list)
						{
							if (seen.GetBaseDefinition() == m.GetBaseDefinition() && seen.GetParameters().Length == m.GetParameters().Length) overridden = true;
						}
						if (!overridden) list.Add(m);
					}
				}
				byName[name] = list;
			}
			return list;
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			foreach (MethodInfo m in Candidates(type, name))
			{
				if (m.GetParameters().Length == parameterCount) return m;
			}
			return null;
		}

		// Picks the overload: with a value, a one-parameter method that accepts it, else one without
		// parameters; without a value (or null), one without parameters, else one taking a reference (given null).
		private static MethodInfo Pick(Type type, string name, object value, out bool passValue)
		{
			passValue = false;
			MethodInfo noArgs = null;
			MethodInfo takesNull = null;
			foreach (MethodInfo m in Candidates(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (noArgs == null) noArgs = m;
					continue;
				}
				Type pt = ps[0].ParameterType;
				if (value != null && pt.IsInstanceOfType(value))
				{
					passValue = true;
					return m;
				}
				if (value == null && takesNull == null && (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null)) takesNull = m;
			}
			if (noArgs != null) return noArgs;
			if (takesNull != null) passValue = true;
			return takesNull;
		}

		// Calls the method on one script; true when it had one.
		internal static bool CallOn(MonoBehaviour mb, string name, object value)
		{
			bool passValue;
			MethodInfo m = Pick(mb.GetType(), name, value, out passValue);
			if (m == null) return false;
			Invoke(mb, m, passValue ? new object[] { value } : null);
			return true;
		}

		// SendMessage: every script on an active object (enabled or not) that has the method.
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go == null || go.m_destroyed || !go.m_active) return false;
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				if (CallOn(mb, name, value)) received = true;
			}
			return received;
		}

		// A lifecycle message without arguments (or with the one given); returns what the method returned.
		internal static object Lifecycle(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			if (m == null) return null;
			return Invoke(mb, m, args.Length > 0 ? args : null);
		}

		internal static bool Has(MonoBehaviour mb, string name, int parameterCount)
		{
			return FindMethod(mb.GetType(), name, parameterCount) != null;
		}

		private static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				EngineHost.ReportException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				EngineHost.ReportException(e);
			}
			return null;
		}
	}
}
