// Stand-in for Unity (UnityEngine core): coroutine handle, yield instructions and async operations.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal readonly string m_method;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;       // what the coroutine waits for
		internal int m_frame;         // frame of its last yield
		internal double m_until;      // WaitForSeconds end time
		internal bool m_done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			m_owner = owner;
			m_root = routine;
			m_method = method;
			m_stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// Yielded as a nested enumerator: polled once a frame until keepWaiting is false.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		internal float m_progress;
		internal int m_doneFrame = int.MaxValue;   // done from this frame on

		public bool isDone { get { return m_done || Time.frameCount >= m_doneFrame; } }
		public float progress { get { return isDone ? 1f : m_progress; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return m_asset; } }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_bundle;
		public AssetBundle assetBundle { get { return m_bundle; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object[] m_assets;
		public Object asset { get { return m_assets != null && m_assets.Length > 0 ? m_assets[0] : null; } }
		public Object[] allAssets { get { return m_assets; } }
	}
}
