using System.Collections.Generic;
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
		private Dictionary<int, float> m_ConvertTime = new Dictionary<int, float>();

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

		/// <summary>
		/// A frame of chr standing at the machine (arrived: its first). While it converts (IsConvertChip) its
		/// time runs down from ConvertNeedTime (faster by its LChipConvTimeRate); run out, the c-data that
		/// ConvertNeedPoint costs (times its LChipPerPtRate) becomes ConvertGetChip chips, or, short of it, the
		/// time waits at 0 (as ConvertMachineUICtrl's gauge shows).
		/// </summary>
		public void Convert(Character chr, bool arrived)
		{
			if (!chr.IsConvertChip)
			{
				m_ConvertTime.Remove(chr.UniqueId);
				return;
			}
			float time;
			if (arrived || !m_ConvertTime.TryGetValue(chr.UniqueId, out time))
			{
				time = ConvertNeedTime;
			}
			time -= Time.deltaTime * chr.ParamCurrent.LChipConvTimeRate;
			int cost = Mathf.RoundToInt(ConvertNeedPoint * chr.ParamCurrent.LChipPerPtRate);
			if (time < 0f)
			{
				if (chr.scoreCtrl.m_Info.DataGauge < cost)
				{
					time = 0f;
				}
				else
				{
					time += ConvertNeedTime;
					chr.scoreCtrl.AddDataGauge(-cost);
					chr.scoreCtrl.AddChip(ConvertGetChip);
					chr.IsConverted = true;
					AppDebug.DebugLog.PrintNC("ConvertMachine {0}: {1} c-data to {2} chips for {3}", m_Id, cost, ConvertGetChip, chr.name);
					if (LocalSystem<GameFlowManager>.Instance.IsTutorial())
					{
						LocalSystem<BattleTutorialManager>.Instance.IsGetChip = true;
					}
				}
			}
			m_ConvertTime[chr.UniqueId] = time;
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
