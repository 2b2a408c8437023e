// Stand-in for Unity (UnityEngine.Events): UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Runtime listeners are not serialized: a copy made by Instantiate starts with none (as in Unity).
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal List<Delegate> m_calls = new List<Delegate>();
		public void RemoveAllListeners() { m_calls.Clear(); }
		protected void Add(Delegate d) { m_calls.Add(d); }
		protected void Remove(Delegate d) { m_calls.Remove(d); }
		protected Delegate[] Calls() { return m_calls.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (UnityAction d in Calls()) d(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in Calls()) d(arg0); }
	}
}
