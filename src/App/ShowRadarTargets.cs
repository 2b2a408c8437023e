using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// The radar map's icons: one per other player (Target) and one per field object (FieldObj:
	/// relief goods, bullet materials, dropped items), each placed by its TargetPos.
	/// </summary>
	public class ShowRadarTargets : MonoBehaviour
	{
		/// <summary>A player's icon.</summary>
		[System.Serializable]
		public class Target
		{
			public int m_ChrId = -1;
			public Image m_Icon;
			public TargetPos m_Pos;
		}

		/// <summary>A field object's icon.</summary>
		[System.Serializable]
		public class FieldObj
		{
			public Image m_Icon;
			public TargetPos m_Pos;
		}

		public List<Target> m_Parents = new List<Target>();
		public List<FieldObj> m_ReliefGoodsInfo = new List<FieldObj>();
		public List<FieldObj> m_BimMatInfo = new List<FieldObj>();
		public List<FieldObj> m_DropItemInfo = new List<FieldObj>();

		/// <summary>The icon of a player near the goal.</summary>
		public Sprite TargetIcon_NearClear;
	}
}
