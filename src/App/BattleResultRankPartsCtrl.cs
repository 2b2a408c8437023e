using UnityEngine;
using Zenlavan;

namespace App
{
	/// <summary>
	/// One row of the battle ranking: shows the parts that depend on the row (the own row mark, the
	/// rank icon) and on why the battle ended (the goal mark of the one who walked off).
	/// </summary>
	public class BattleResultRankPartsCtrl : MonoBehaviour
	{
		private GameObject m_Mine;
		private GameObject m_Goal;
		private GameObject[] m_Ranks = new GameObject[0];

		/// <summary>Finds the row's parts.</summary>
		public void SetUp(ListItem listItem)
		{
			Transform root = listItem.transform;
			Transform mine = root.Find("All/Mine");
			Transform goal = root.Find("All/Goal");
			m_Mine = null != mine ? mine.gameObject : null;
			m_Goal = null != goal ? goal.gameObject : null;
			m_Ranks = new GameObject[3];
			for (int i = 0; i < m_Ranks.Length; i++)
			{
				Transform rank = root.Find("All/Rank_" + (i + 1));
				m_Ranks[i] = null != rank ? rank.gameObject : null;
			}
		}

		/// <summary>Shows the row's data.</summary>
		public void ChangeData(ListItemData listData, EndReason endReason)
		{
			BattleResultInfo info = listData.ItemData as BattleResultInfo;
			if (null == info)
			{
				return;
			}
			if (null != m_Mine)
			{
				m_Mine.SetActive(info.isMine);
			}
			if (null != m_Goal)
			{
				m_Goal.SetActive(EndReason.WalkOff == endReason && 1 == info.rank);
			}
			for (int i = 0; i < m_Ranks.Length; i++)
			{
				if (null != m_Ranks[i])
				{
					m_Ranks[i].SetActive(info.rank == i + 1);
				}
			}
		}
	}
}
