using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// The relief goods of the battle: the stage's drops (its reliefGoodsInfo rows) fall at the
	/// DROP_GOODS points once the battle has run for their startTime; a character near a free drop
	/// is offered it (GettingGoodsId); the convert drops become convert machines, which convert the
	/// c-data of the character standing at one (ConvertMachineId).
	/// </summary>
	public class ReliefGoodsManager : LocalSystem<ReliefGoodsManager>
	{
		/// <summary>How near a character must be to be offered a drop.</summary>
		public float m_GetRange = 2.0f;

		private List<ReliefGoods> m_ReliefGoodsList = new List<ReliefGoods>();
		private Dictionary<int, ConvertMachineCtrl> m_ConvertMachines = new Dictionary<int, ConvertMachineCtrl>();
		private List<KeyValuePair<float, string>> m_Schedule = null;
		private LocalParamGetter<ReliefGoodsParam> m_ResParam;
		private ReliefGoodsUICtrl m_UICtrl;
		private float m_BattleTime = 0f;
		private int m_DropNo = 0;

		public List<ReliefGoods> ReliefGoodsList { get { return m_ReliefGoodsList; } }

		/// <summary>The goods gauge on screen.</summary>
		public ReliefGoodsUICtrl UICtrl
		{
			get
			{
				if (null == m_UICtrl)
				{
					m_UICtrl = GetComponentInChildren<ReliefGoodsUICtrl>();
					if (null == m_UICtrl)
					{
						m_UICtrl = gameObject.AddComponent<ReliefGoodsUICtrl>();
					}
				}
				return m_UICtrl;
			}
		}

		/// <summary>The drop with this id, or null.</summary>
		public ReliefGoods GetReliefGoods(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			return m_ReliefGoodsList.Find(g => null != g && g.Id == id);
		}

		/// <summary>The character chrId lets go of the drop id.</summary>
		public void RequestCancel(string id, int chrId)
		{
			ReliefGoods goods = GetReliefGoods(id);
			if (null != goods)
			{
				goods.Cancel(chrId);
			}
		}

		/// <summary>The convert machine with this id, or null.</summary>
		public ConvertMachineCtrl GetConvertMachineCtrl(int id)
		{
			ConvertMachineCtrl ctrl;
			return m_ConvertMachines.TryGetValue(id, out ctrl) ? ctrl : null;
		}

		/// <summary>Removes every convert machine.</summary>
		public void DestroyAllConverter()
		{
			foreach (ConvertMachineCtrl ctrl in m_ConvertMachines.Values)
			{
				if (null != ctrl)
				{
					Destroy(ctrl.gameObject);
				}
			}
			m_ConvertMachines.Clear();
		}

		/// <summary>The tutorial's drop: the ReliefGoodsParam row id, at the respawn point num of the area.</summary>
		public ReliefGoods CreateTutorialReliefGoods(string id, string area, int num)
		{
			ReliefGoodsParam param = new LocalParamGetter<ReliefGoodsParam>().Get(id);
			PosPoint point = LocalSystem<StageObjectManager>.Instance.GetAreaRespawnPoint(area, num);
			if (null == param || null == point)
			{
				return null;
			}
			return Drop(param.index + "_" + (m_DropNo++), param, point.Position);
		}

		private ReliefGoods Drop(string id, ReliefGoodsParam param, Vector3 pos)
		{
			GameObject go = new GameObject("ReliefGoods_" + id);
			go.transform.SetParent(transform, false);
			go.transform.position = pos;
			if (ReliefGoods.TYPE_CONVERT == param.type)
			{
				ConvertMachineCtrl machine = go.AddComponent<ConvertMachineCtrl>();
				int no = m_ConvertMachines.Count;
				machine.Setup(no, param);
				m_ConvertMachines[no] = machine;
				return null;
			}
			ReliefGoods goods = go.AddComponent<ReliefGoods>();
			goods.Setup(id, param);
			m_ReliefGoodsList.Add(goods);
			return goods;
		}

		/// <summary>The stage's drops, by the time they fall.</summary>
		private void MakeSchedule()
		{
			m_Schedule = new List<KeyValuePair<float, string>>();
			m_ResParam = new LocalParamGetter<ReliefGoodsParam>();
			GameFlowManager flow = LocalSystem<GameFlowManager>.Instance;
			PUNManager pun = PUNUtil.GetPUN();
			if (null == pun || null == pun.StageParam || null == flow || flow.IsTutorial())
			{
				return;
			}
			List<int> ids = flow.IsStageUseLarge ? pun.StageParam.ReliefGoodsInfoLList : pun.StageParam.ReliefGoodsInfoSList;
			foreach (int id in ids)
			{
				ReliefGoodsParam param = m_ResParam.Get(id.ToString());
				if (null != param)
				{
					m_Schedule.Add(new KeyValuePair<float, string>(param.startTime, param.index));
				}
			}
			m_Schedule.Sort((a, b) => a.Key.CompareTo(b.Key));
		}

		private void Update()
		{
			GameFlowManager flow = LocalSystem<GameFlowManager>.Instance;
			if (null == flow || !flow.IsBattle())
			{
				return;
			}
			if (null == m_Schedule)
			{
				MakeSchedule();
			}
			m_BattleTime += Time.deltaTime;
			while (0 < m_Schedule.Count && m_Schedule[0].Key <= m_BattleTime)
			{
				ReliefGoodsParam param = m_ResParam.Get(m_Schedule[0].Value);
				m_Schedule.RemoveAt(0);
				Drop(param.index + "_" + (m_DropNo++), param, DropPosition());
			}
			OfferNearGoods();
			AttendConvertMachines();
		}

		/// <summary>A drop point of the stage, in turn; the stage's centre when it has none.</summary>
		private Vector3 DropPosition()
		{
			StageObjectManager stage = LocalSystem<StageObjectManager>.Instance;
			if (null != stage)
			{
				List<StageObjectManager.PosPointInfo> points = stage.GetAreaDropGoodsList();
				if (null != points && 0 < points.Count)
				{
					return points[m_DropNo % points.Count].m_PosPoint.Position;
				}
			}
			return Vector3.zero;
		}

		/// <summary>Each character is offered the nearest free drop within reach.</summary>
		private void OfferNearGoods()
		{
			CharacterManager mgr = LocalSystem<CharacterManager>.Instance;
			if (null == mgr)
			{
				return;
			}
			m_ReliefGoodsList.RemoveAll(g => null == g);
			foreach (CharacterCore chr in mgr.Characters)
			{
				if (null == chr)
				{
					continue;
				}
				ReliefGoods current = GetReliefGoods(chr.GettingGoodsId);
				if (null != current && current.GettingChrID == chr.UniqueId && !current.IsEnd())
				{
					continue;
				}
				string offer = string.Empty;
				float nearest = m_GetRange;
				foreach (ReliefGoods goods in m_ReliefGoodsList)
				{
					if (goods.IsEnd() || !goods.IsLanded || (null != goods.GettingChr && goods.GettingChrID != chr.UniqueId))
					{
						continue;
					}
					float distance = Vector3.Distance(goods.transform.position, chr.Position);
					if (distance <= nearest)
					{
						nearest = distance;
						offer = goods.Id;
					}
				}
				chr.GettingGoodsId = offer;
			}
		}

		/// <summary>
		/// Each player stands at the nearest convert machine within reach (ConvertMachineId, -1 at none;
		/// IsConverted starts again at another machine), and that machine converts the own characters' c-data.
		/// </summary>
		private void AttendConvertMachines()
		{
			CharacterManager mgr = LocalSystem<CharacterManager>.Instance;
			if (null == mgr)
			{
				return;
			}
			foreach (CharacterCore core in mgr.Characters)
			{
				Character chr = core as Character;
				if (null == chr)
				{
					continue;
				}
				ConvertMachineCtrl at = null;
				float nearest = m_GetRange;
				foreach (ConvertMachineCtrl machine in m_ConvertMachines.Values)
				{
					if (null == machine || machine.IsEnd)
					{
						continue;
					}
					float distance = Vector3.Distance(machine.transform.position, chr.Position);
					if (distance <= nearest)
					{
						nearest = distance;
						at = machine;
					}
				}
				int id = null != at ? at.Id : -1;
				bool arrived = id != chr.ConvertMachineId;
				if (arrived)
				{
					chr.ConvertMachineId = id;
					chr.IsConverted = false;
				}
				if (null != at && chr.IsMine())
				{
					at.Convert(chr, arrived);
				}
			}
		}
	}
}
