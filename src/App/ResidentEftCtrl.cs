using System;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// Effects that stay on the owner while a state lasts (one bit each in EftF, which the network
	/// copies to the other players): the effect object is shown while its bit is set.
	/// </summary>
	[Serializable]
	public class ResidentEftCtrl
	{
		private CharacterCore m_Owner;
		private uint m_EftF = 0;
		private Dictionary<int, GameObject> m_EftObjects = new Dictionary<int, GameObject>();

		/// <summary>The resident effects in force, one bit each.</summary>
		public uint EftF { get { return m_EftF; } set { m_EftF = value; } }

		public void SetOwner(CharacterCore owner)
		{
			m_Owner = owner;
		}

		public void Init()
		{
			m_EftF = 0;
		}

		/// <summary>Registers the effect object shown while bit no is set.</summary>
		public void SetEftObject(int no, GameObject eft)
		{
			m_EftObjects[no] = eft;
		}

		public void ClearEftF()
		{
			m_EftF = 0;
		}

		public void FirstReset()
		{
			m_EftF = 0;
		}

		public void Reset()
		{
		}

		public void AnmReset()
		{
		}

		/// <summary>Shows each registered effect object while its bit is set.</summary>
		public void Update(float deltaTime)
		{
			foreach (KeyValuePair<int, GameObject> pair in m_EftObjects)
			{
				if (null != pair.Value)
				{
					pair.Value.SetActive(0 != (m_EftF & (1u << pair.Key)));
				}
			}
		}

		/// <summary>Destroys every effect object (the owner goes away).</summary>
		public void DestroyAllEft()
		{
			foreach (GameObject eft in m_EftObjects.Values)
			{
				if (null != eft)
				{
					GameObject.Destroy(eft);
				}
			}
			m_EftObjects.Clear();
			m_EftF = 0;
		}
	}
}
