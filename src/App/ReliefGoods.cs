using UnityEngine;

namespace App
{
	/// <summary>
	/// One relief goods drop in the field (a ReliefGoodsParam row): it falls for fallTime seconds,
	/// then a character may claim it (the first to ask gets it), walks up to it and takes it over
	/// GET_TIME seconds; taken, it gives its points (c-data) and chips and ends. A convert drop
	/// (type 3) becomes a convert machine instead.
	/// </summary>
	public class ReliefGoods : MonoBehaviour
	{
		/// <summary>Seconds the taking lasts.</summary>
		public const float GET_TIME = 3.0f;
		/// <summary>Type of a convert machine drop.</summary>
		public const int TYPE_CONVERT = 3;

		private string m_Id = string.Empty;
		private ReliefGoodsParam m_Param;
		private CharacterCore m_GettingChr = null;
		private bool m_IsGetting = false;
		private bool m_IsEnd = false;
		private float m_FallTime = 0f;
		private float m_GetTime = 0f;

		public string Id { get { return m_Id; } }
		public ReliefGoodsParam Param { get { return m_Param; } }
		public int GoodsType { get { return null != m_Param ? m_Param.type : 0; } }
		/// <summary>The character that claimed it.</summary>
		public CharacterCore GettingChr { get { return m_GettingChr; } }
		public int GettingChrID { get { return null != m_GettingChr ? m_GettingChr.UniqueId : -1; } }
		/// <summary>Landed (it can be claimed).</summary>
		public bool IsLanded { get { return null == m_Param || m_FallTime >= m_Param.fallTime; } }

		/// <summary>Sets the drop up from its row.</summary>
		public void Setup(string id, ReliefGoodsParam param)
		{
			m_Id = id;
			m_Param = param;
			m_FallTime = 0f;
			m_IsEnd = false;
		}

		/// <summary>
		/// Whether chrId holds it: 1 it does (a free, landed drop goes to the first who asks), 0
		/// another holds it or it cannot be taken, -1 it has not landed yet.
		/// </summary>
		public int IsGettingMyself(int chrId)
		{
			if (m_IsEnd)
			{
				return 0;
			}
			if (!IsLanded)
			{
				return -1;
			}
			if (null == m_GettingChr)
			{
				CharacterManager mgr = LocalSystem<CharacterManager>.Instance;
				m_GettingChr = null != mgr ? mgr.GetCharacter(chrId) : null;
			}
			return GettingChrID == chrId ? 1 : 0;
		}

		/// <summary>The holder reached it: the taking starts.</summary>
		public void SetGettingState()
		{
			m_IsGetting = true;
			m_GetTime = 0f;
		}

		/// <summary>Being taken now.</summary>
		public bool IsGetting()
		{
			return m_IsGetting;
		}

		/// <summary>Taken (or gone).</summary>
		public bool IsEnd()
		{
			return m_IsEnd;
		}

		/// <summary>The holder let go: it is free again.</summary>
		public void Cancel(int chrId)
		{
			if (GettingChrID != chrId)
			{
				return;
			}
			m_GettingChr = null;
			m_IsGetting = false;
			m_GetTime = 0f;
		}

		private void Update()
		{
			if (m_IsEnd)
			{
				return;
			}
			if (!IsLanded)
			{
				m_FallTime += Time.deltaTime;
				return;
			}
			if (!m_IsGetting || null == m_GettingChr)
			{
				return;
			}
			m_GetTime += Time.deltaTime;
			if (m_GetTime >= GET_TIME)
			{
				Give();
			}
		}

		/// <summary>The holder gets the contents.</summary>
		private void Give()
		{
			m_IsEnd = true;
			m_IsGetting = false;
			CharacterCore chr = m_GettingChr;
			chr.GettingGoodsId = string.Empty;
			AppDebug.DebugLog.PrintNC("ReliefGoods {0} taken by {1}", m_Id, chr.name);
			BattleParam param = chr.GetBattleParam();
			Character player = chr as Character;
			if (null != player && null != player.scoreCtrl && null != param)
			{
				bool large = 2 <= GoodsType;
				player.scoreCtrl.AddDataGauge(large ? param.reliefgoodsLargePoint : param.reliefgoodsMediumPoint);
				player.scoreCtrl.AddChip(large ? param.reliefgoodsLargeChip : param.reliefgoodsMediumChip);
			}
			if (null != m_Param && !string.IsNullOrEmpty(m_Param.contentId) && null != player && null != player.GetSynthMatCtrl)
			{
				player.GetSynthMatCtrl.AddMaterial(m_Param.contentId, 1);
			}
			if (LocalSystem<GameFlowManager>.Instance.IsTutorial())
			{
				LocalSystem<BattleTutorialManager>.Instance.IsGetReliefGoods = true;
			}
			gameObject.SetActive(false);
		}
	}
}
