/*
 * Instantiates a prefab by name from a serialized prefab array under a given parent, and builds a
 * cached table of prefab names on first use.
 */
using UnityEngine;

namespace App
{
	public class PrefabList : MonoBehaviour
	{
		[SerializeField]GameObject[] m_Prefabs;
		string[] m_PrefabName;
		public void SetPrefabs(GameObject[] gos)
		{
			m_Prefabs = gos; 
			m_PrefabName = null;
		}
		
		void SetupName()
		{
			if(m_Prefabs==null)return;
			if(m_Prefabs.Length==0)return;
		
			m_PrefabName = new string[m_Prefabs.Length];
			for(int i = 0; i < m_Prefabs.Length; ++i)
			{
				if(null == m_Prefabs[i])
					m_PrefabName[i] = string.Empty;
				else
					m_PrefabName[i] = m_Prefabs[i].name;
			}
		}
		
		public GameObject Instantiate(string name, Transform parent)
		{
			if(string.IsNullOrEmpty(name))return null;
			if(m_Prefabs==null)return null;
			if(m_Prefabs.Length==0)return null;
			// The name table is built lazily and dropped by SetPrefabs, so a new array gets a
			// fresh table; duplicate names resolve to the first match.
			if(m_PrefabName==null) { SetupName(); if(m_PrefabName==null)return null; }
			for(int i = 0; i < m_Prefabs.Length; ++i)
			{
				if(m_Prefabs[i]==null)continue;
				if(m_PrefabName[i].Equals(name))
					return GameObject.Instantiate(m_Prefabs[i], parent, false) as GameObject;
			}
			return null;
		}
	}
}
