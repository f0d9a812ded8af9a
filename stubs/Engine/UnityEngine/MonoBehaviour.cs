// Stand-in for UnityEngine (the Unity engine is not here): MonoBehaviour, the base of the scripts. The
// lifecycle messages (Awake, OnEnable, Start, Update, ...) are found by reflection and called by the frame
// loop in Scene; coroutines are run by Coroutines.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		// True between an OnEnable and the matching OnDisable.
		internal bool m_enableCalled;

		public bool useGUILayout { get; set; }

		public static void print(object message) { Debug.Log(message); }

		#region Coroutines

		// Runs the routine at once up to its first yield, then once a frame after Update while it waits.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new ArgumentNullException("routine");
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Messages.FindMethod(GetType(), methodName, value != null ? 1 : 0);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine = (IEnumerator)method.Invoke(this, args);
			return Coroutines.Start(this, routine, methodName);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => ReferenceEquals(c.m_routine, routine)); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => ReferenceEquals(c, routine)); }
		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

		#endregion

		#region Invoke

		// Calls the method after `time` seconds of game time (as a coroutine of this behaviour).
		public void Invoke(string methodName, float time)
		{
			Coroutines.Start(this, InvokeRoutine(methodName, time, -1f), "Invoke:" + methodName);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Coroutines.Start(this, InvokeRoutine(methodName, time, repeatRate), "Invoke:" + methodName);
		}

		public void CancelInvoke() { Coroutines.Stop(this, c => c.m_methodName != null && c.m_methodName.StartsWith("Invoke:")); }
		public void CancelInvoke(string methodName) { Coroutines.Stop(this, c => c.m_methodName == "Invoke:" + methodName); }

		public bool IsInvoking(string methodName) { return Coroutines.Any(this, c => c.m_methodName == "Invoke:" + methodName); }

		private IEnumerator InvokeRoutine(string methodName, float time, float repeatRate)
		{
			if (time > 0f) yield return new WaitForSeconds(time);
			else yield return null;
			while (true)
			{
				Messages.CallOn(this, methodName, null);
				if (repeatRate < 0f) yield break;
				yield return new WaitForSeconds(repeatRate);
			}
		}

		#endregion
	}
}
