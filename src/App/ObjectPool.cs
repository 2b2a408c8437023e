using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// Copies of one prefab kept for reuse: Instantiate hands out an inactive copy (or a new one up
	/// to the capacity; a fixed capacity refuses more), Destroy takes it back. Pooled components
	/// (IPoolItem) are told, or sent OnPoolInstantiate/OnPoolDestroy messages when useSendMessage.
	/// </summary>
	public class ObjectPool
	{
		private GameObject m_Prefab;
		private object m_Key;
		private int m_Capacity;
		private bool m_UseSendMessage;
		private bool m_IsFixedCreateCapacity;
		private GameObject m_Root;
		private List<GameObject> m_Free = new List<GameObject>();
		private List<GameObject> m_Used = new List<GameObject>();

		public object Key { get { return m_Key; } }
		public int UsedCount { get { return m_Used.Count; } }

		public ObjectPool(GameObject prefab, object key, int preload, int capacity, bool useSendMessage, bool isFixedCreateCapacity)
		{
			m_Prefab = prefab;
			m_Key = key;
			m_Capacity = capacity;
			m_UseSendMessage = useSendMessage;
			m_IsFixedCreateCapacity = isFixedCreateCapacity;
			m_Root = new GameObject("Pool_" + key);
			for (int i = 0; i < preload; i++)
			{
				GameObject go = Create();
				go.SetActive(false);
				m_Free.Add(go);
			}
		}

		private GameObject Create()
		{
			GameObject go = null != m_Prefab ? (GameObject)Object.Instantiate(m_Prefab) : new GameObject(m_Key.ToString());
			go.name = null != m_Prefab ? m_Prefab.name : m_Key.ToString();
			go.transform.SetParent(m_Root.transform, false);
			return go;
		}

		/// <summary>A copy at its prefab's place.</summary>
		public GameObject Instantiate()
		{
			return Instantiate((Transform)null);
		}

		/// <summary>A copy under parent (null: the pool's root).</summary>
		public GameObject Instantiate(Transform parent)
		{
			GameObject go = Take();
			if (null == go)
			{
				return null;
			}
			if (null != parent)
			{
				go.transform.SetParent(parent, false);
			}
			Activate(go);
			return go;
		}

		/// <summary>A copy at position and rotation, under parent.</summary>
		public GameObject Instantiate(Vector3 position, Quaternion rotation, Transform parent)
		{
			GameObject go = Take();
			if (null == go)
			{
				return null;
			}
			if (null != parent)
			{
				go.transform.SetParent(parent, false);
			}
			go.transform.position = position;
			go.transform.rotation = rotation;
			Activate(go);
			return go;
		}

		private GameObject Take()
		{
			m_Free.RemoveAll(g => null == g);
			m_Used.RemoveAll(g => null == g);
			GameObject go;
			if (0 < m_Free.Count)
			{
				go = m_Free[m_Free.Count - 1];
				m_Free.RemoveAt(m_Free.Count - 1);
			}
			else if (m_IsFixedCreateCapacity && 0 < m_Capacity && m_Used.Count >= m_Capacity)
			{
				AppDebug.Debug.LogWarning("ObjectPool full : " + m_Key);
				return null;
			}
			else
			{
				go = Create();
			}
			m_Used.Add(go);
			return go;
		}

		private void Activate(GameObject go)
		{
			go.SetActive(true);
			if (m_UseSendMessage)
			{
				go.SendMessage("OnPoolInstantiate", SendMessageOptions.DontRequireReceiver);
				return;
			}
			foreach (IPoolItem item in go.GetComponentsInChildren<IPoolItem>(true))
			{
				item.OnPoolInstantiate();
			}
		}

		/// <summary>Takes a copy back (hidden, under the pool's root).</summary>
		public void Destroy(GameObject go)
		{
			if (null == go || !m_Used.Remove(go))
			{
				return;
			}
			if (m_UseSendMessage)
			{
				go.SendMessage("OnPoolDestroy", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				foreach (IPoolItem item in go.GetComponentsInChildren<IPoolItem>(true))
				{
					item.OnPoolDestroy();
				}
			}
			go.SetActive(false);
			go.transform.SetParent(m_Root.transform, false);
			m_Free.Add(go);
		}

		/// <summary>Destroys every copy and the root.</summary>
		public void Clear()
		{
			foreach (GameObject go in m_Used)
			{
				if (null != go)
				{
					Object.Destroy(go);
				}
			}
			foreach (GameObject go in m_Free)
			{
				if (null != go)
				{
					Object.Destroy(go);
				}
			}
			m_Used.Clear();
			m_Free.Clear();
			if (null != m_Root)
			{
				Object.Destroy(m_Root);
			}
		}
	}
}
