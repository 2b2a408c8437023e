using UnityEngine;

namespace App
{
	/// <summary>
	/// A convert machine in the field (a relief goods drop of the convert type): turns a player's
	/// c-data into chips, ConvertNeedPoint at a time, each taking ConvertNeedTime seconds, for as long
	/// as its life lasts.
	/// </summary>
	public class ConvertMachineCtrl : MonoBehaviour
	{
		private int m_Id = -1;
		private ReliefGoodsParam m_Param;
		private float m_Life;

		public int Id { get { return m_Id; } }
		public int ConvertNeedPoint { get { return null != m_Param ? m_Param.convertNeedPoint : 0; } }
		public float ConvertNeedTime { get { return null != m_Param ? m_Param.convertNeedTime : 0f; } }
		public int ConvertGetChip { get { return null != m_Param ? m_Param.convertGetChip : 0; } }
		/// <summary>The machine is gone (its life ran out).</summary>
		public bool IsEnd { get { return null != m_Param && 0f < m_Param.convertLife && m_Life <= 0f; } }

		/// <summary>Sets the machine up from its goods row.</summary>
		public void Setup(int id, ReliefGoodsParam param)
		{
			m_Id = id;
			m_Param = param;
			m_Life = null != param ? param.convertLife : 0f;
		}

		private void Update()
		{
			if (null != m_Param && 0f < m_Param.convertLife && 0f < m_Life)
			{
				m_Life -= Time.deltaTime;
			}
		}
	}
}
