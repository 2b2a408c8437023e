// Stand-in for Unity (UnityEngine core): Behaviour.enabled and MonoBehaviour with coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour b) EngineLoop.Sync(b);
			}
		}
		public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken, m_started, m_onEnabled;
		[NonSerialized] internal EngineLoop.Messages m_msgs;
		[NonSerialized] internal List<Coroutine> m_coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var co in m_coroutines.ToArray()) if (co.m_method == methodName) EngineLoop.Stop(co);
		}
		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_owner == this) EngineLoop.Stop(routine);
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var co in m_coroutines.ToArray()) if (co.m_root == routine) EngineLoop.Stop(co);
		}
		public void StopAllCoroutines()
		{
			foreach (var co in m_coroutines.ToArray()) EngineLoop.Stop(co);
		}
	}
}
