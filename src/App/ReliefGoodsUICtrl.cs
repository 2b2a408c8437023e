using UnityEngine;

namespace App
{
	/// <summary>
	/// The relief goods gauge on screen: shows the taking of m_RecoveryGoods (the drop the own
	/// character is taking) until it ends.
	/// </summary>
	public class ReliefGoodsUICtrl : MonoBehaviour
	{
		public ReliefGoods m_RecoveryGoods;
		public GameObject m_Gauge;

		private void Update()
		{
			bool show = null != m_RecoveryGoods && m_RecoveryGoods.IsGetting() && !m_RecoveryGoods.IsEnd();
			if (null != m_Gauge)
			{
				m_Gauge.SetActive(show);
			}
			if (null != m_RecoveryGoods && m_RecoveryGoods.IsEnd())
			{
				m_RecoveryGoods = null;
			}
		}
	}
}
