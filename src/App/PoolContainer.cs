using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// The object pools by key.
	/// </summary>
	public class PoolContainer
	{
		private Dictionary<object, ObjectPool> m_Pools = new Dictionary<object, ObjectPool>();

		/// <summary>Makes the pool for key; a key already pooled keeps its pool.</summary>
		public void CreatePool(GameObject obj, object key, int preload, int capacity, bool useSendMessage, bool isFixedCreateCapacity)
		{
			if (null == key || m_Pools.ContainsKey(key))
			{
				return;
			}
			m_Pools.Add(key, new ObjectPool(obj, key, preload, capacity, useSendMessage, isFixedCreateCapacity));
		}

		public void DestroyPool(object key)
		{
			ObjectPool pool;
			if (null != key && m_Pools.TryGetValue(key, out pool))
			{
				pool.Clear();
				m_Pools.Remove(key);
			}
		}

		public bool Contains(object key)
		{
			return null != key && m_Pools.ContainsKey(key);
		}

		/// <summary>The pool of key, or null.</summary>
		public ObjectPool GetPool(object key)
		{
			ObjectPool pool;
			return null != key && m_Pools.TryGetValue(key, out pool) ? pool : null;
		}

		public void Clear()
		{
			foreach (ObjectPool pool in m_Pools.Values)
			{
				pool.Clear();
			}
			m_Pools.Clear();
		}
	}
}
