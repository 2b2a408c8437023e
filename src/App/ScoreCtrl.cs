using UnityEngine;

namespace App
{
	/// <summary>
	/// The score of one player character: kills, deaths, chips and the c-data gauge (ScoreInfo),
	/// with the points each event is worth from BattleParam; every change is sent on to PointManager.
	/// </summary>
	public class ScoreCtrl : MonoBehaviour
	{
		public ScoreInfo m_Info = new ScoreInfo();

		private CharacterCore m_Owner;
		private int m_Point = 0;

		/// <summary>Points gathered so far.</summary>
		public int Point { get { return m_Point; } }

		private void Awake()
		{
			m_Owner = GetComponent<CharacterCore>();
			m_Info.Init();
		}

		private BattleParam Param
		{
			get { return null != m_Owner ? m_Owner.GetBattleParam() : null; }
		}

		/// <summary>
		/// A kill of the character targetId: recorded, worth the support points (damagePoint) for the number of times that
		/// character has been defeated (damageNum); one not known here counts as defeated once.
		/// </summary>
		public void AddKillPoint(int targetId, Vector3 pos)
		{
			m_Info.mKillList.Add(targetId);
			BattleParam param = Param;
			CharacterManager manager = LocalSystem<CharacterManager>.Instance;
			Character target = null != manager ? manager.GetCharacter(targetId) as Character : null;
			int defeated = null != target && null != target.scoreCtrl ? target.scoreCtrl.m_Info.DeathCount : 1;
			int point = 0;
			if (null != param && null != param.damageNum && null != param.damagePoint)
			{
				// damageNum lists defeat counts in rising order; the point of the last step reached counts.
				for (int i = 0; i < param.damageNum.Length && i < param.damagePoint.Length; i++)
				{
					if (defeated >= param.damageNum[i])
					{
						point = param.damagePoint[i];
					}
				}
			}
			AddPoint(point);
		}

		/// <summary>Being killed by the character killerId.</summary>
		public void AddDeath(int killerId)
		{
			m_Info.mDeathList.Add(killerId);
			Send();
		}

		/// <summary>Damage dealt fills the c-data gauge up to cdataGaugeMax.</summary>
		public void AddDamagePoint(float value, Vector3 pos)
		{
			AddDataGauge(Mathf.RoundToInt(value));
		}

		/// <summary>C-data gathered (damage dealt, relief goods taken) up to cdataGaugeMax, or spent when negative (converted to chips).</summary>
		public void AddDataGauge(int value)
		{
			BattleParam param = Param;
			int gauge = m_Info.DataGauge + value;
			if (null != param && 0 < param.cdataGaugeMax)
			{
				gauge = Mathf.Min(gauge, param.cdataGaugeMax);
			}
			m_Info.DataGauge = gauge;
			Send();
		}

		/// <summary>A field item picked up.</summary>
		public void AddGetItemPoint(Vector3 pos)
		{
			BattleParam param = Param;
			AddPoint(null != param ? param.getItemPoint : 0);
		}

		/// <summary>A bullet pouch picked up.</summary>
		public void AddGetBimPouchPoint(Vector3 pos)
		{
			BattleParam param = Param;
			AddPoint(null != param ? param.getPouchPoint : 0);
		}

		/// <summary>Chips gained (or spent when negative).</summary>
		public void AddChip(int chip)
		{
			m_Info.Chip = Mathf.Max(0, m_Info.Chip + chip);
			Send();
		}

		/// <summary>Adds points and sends the score on.</summary>
		public void AddPoint(int point)
		{
			m_Point = Mathf.Max(0, m_Point + point);
			Send();
		}

		/// <summary>The result line "points,c-data,deaths" that PointManager collects.</summary>
		public string CalcResultPoint()
		{
			return m_Point + "," + m_Info.DataGauge + "," + m_Info.DeathCount;
		}

		private void Send()
		{
			if (null != m_Owner && null != LocalSystem<PointManager>.Instance)
			{
				LocalSystem<PointManager>.Instance.SendPointToMaster(m_Owner.UniqueId, m_Point, m_Info.DataGauge, m_Info.DeathCount);
			}
		}
	}
}
