/*
 * Keeps a registry of asset bundle handles found by BundleId and of prefab GameObjects found by
 * name. Update runs each frame and drops handles that are null or report IsDestroyed, and prefabs
 * that compare equal to null. Lookups and removals scan linearly and act on the first match. The
 * lists only hold references; nothing here destroys or unloads the objects.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenlavan;

namespace App
{
	public class ShareResManager : SingletonGO<ShareResManager>
	{
		private List<AssetBundleHandleBase> m_ABundleList = new List<AssetBundleHandleBase>();
		private List<GameObject> m_PrefabList = new List<GameObject>();

		/// <summary>
		/// In both loops the index advances only when an element is kept, because RemoveAt shifts
		/// the next element into slot i. For example, with [A destroyed, B], A is removed at i=0
		/// and B is then checked at i=0.
		/// </summary>
		private void Update()
		{
			//ABStock    
			for (int i = 0; i < m_ABundleList.Count; )
			{
				AssetBundleHandleBase abHandle = m_ABundleList[i];
				if(abHandle == null)
				{
					m_ABundleList.RemoveAt(i);
					continue;
				}
				
				if(abHandle.IsDestroyed)
				{
					m_ABundleList.RemoveAt(i);
					continue;
				}

				++i;
			}

			//UIPrefab等の.   
			for (int i = 0; i < m_PrefabList.Count; )
			{
				GameObject goTemp = m_PrefabList[i];
				// Unity overloads == for GameObject, so this also catches prefabs destroyed
				// elsewhere, not just null references.
				if(null == goTemp)
				{
					m_PrefabList.RemoveAt(i);
					continue;
				}

				++i;
			}
		}
  
		public void ClearAll()
		{
			m_ABundleList.Clear();
			m_PrefabList.Clear();
		}

		/// <summary>
		/// Removes only the first handle whose BundleId equals name; null entries are skipped.
		/// </summary>
		public void RemoveAB(string name)
		{
			for (int i = 0; i < m_ABundleList.Count; i++)
			{
				AssetBundleHandleBase saveData = m_ABundleList[i];
				if (saveData == null)
				{
					continue;
				}
				
				if (saveData.BundleId == name)
				{
					m_ABundleList.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// Matches on GameObject.name, so when several prefabs share a name only the first is
		/// removed.
		/// </summary>
		public void RemovePrefab(string name)
		{
			for (int i = 0; i < m_PrefabList.Count; i++)
			{
				GameObject saveData = m_PrefabList[i];
				if (null == saveData)
				{
					continue;
				}
				
				if (saveData.name == name)
				{
					m_PrefabList.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// Removes by reference rather than by BundleId.
		/// </summary>
		public void Remove(AssetBundleHandleBase ab)
		{
			m_ABundleList.Remove(ab);



		}

		public void Remove(GameObject go)
		{
			m_PrefabList.Remove(go);
		}

		public bool ContainAB(string name)
		{
			var data = GetDataAB(name);
			return (null != data);
		}
		public bool ContainPrefab(string name)
		{
			var data = GetDataPrefab(name);
			return (null != data);
		}

		/// <summary>
		/// Returns the stored handle itself, so changes made through it affect the registry's
		/// entry.
		/// </summary>
		public AssetBundleHandleBase GetDataAB(string name)
		{
			for (var i = 0; i < m_ABundleList.Count; i++)
			{
				AssetBundleHandleBase saveData = m_ABundleList[i];
				if (saveData == null)
				{
					continue;
				}

				if (saveData.BundleId == name)
				{
					return saveData;
				}
			}

			return null;
		}

		public GameObject GetDataPrefab(string name)
		{
			for (var i = 0; i < m_PrefabList.Count; i++)
			{
				GameObject saveData = m_PrefabList[i];
				if (null == saveData)
				{
					continue;
				}

				if (saveData.name == name)
				{
					return saveData;
				}
			}

			return null;
		}

		/// <summary>
		/// Keeps the first registration: a later handle with the same BundleId is ignored rather
		/// than replacing it. A null newData is appended, and the next Update removes it.
		/// </summary>
		public void AddData(AssetBundleHandleBase newData)
		{
			for (var i = 0; i < m_ABundleList.Count; i++)
			{
				AssetBundleHandleBase saveData = m_ABundleList[i];
				if (saveData == null)
				{
					continue;
				}
				
				if (newData != null && saveData.BundleId == newData.BundleId)
				{
					return;
				}
			}
			
			m_ABundleList.Add(newData);
		}

		public void AddData(GameObject newData)
		{
			for (var i = 0; i < m_PrefabList.Count; i++)
			{
				GameObject saveData = m_PrefabList[i];
				if (null == saveData)
				{
					continue;
				}
				
				// Checks for the same object, not the same name, so two distinct prefabs with one
				// name can both be registered.
				if (m_PrefabList.Contains(newData)) 
				{
					return;
				}
			}
			
			m_PrefabList.Add(newData);
		}
	}
}
