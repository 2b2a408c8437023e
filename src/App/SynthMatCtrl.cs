using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// The materials a character carries and the synthesis that spends them: a pouch's bullet is
	/// strengthened into its powerUpBimId, or a cartridge becomes a new bullet, each for the
	/// needCreateItemNum materials and after needCreateTime seconds.
	/// </summary>
	public class SynthMatCtrl : MonoBehaviour
	{
		private Character m_Owner;
		private Dictionary<string, int> m_Materials = new Dictionary<string, int>();

		private bool	m_IsReq = false;
		private bool	m_IsSynthesize = false;
		private bool	m_IsEnd = false;
		private float	m_Time = 0f;
		private float	m_NeedTime = 0f;
		private int		m_PouchId = -1;
		private string	m_MaterialName = null;
		private BimParam m_Result = null;

		public void SetOwner(Character owner)
		{
			m_Owner = owner;
		}

		/// <summary>A synthesis was asked for and the character has not started it yet.</summary>
		public bool IsReqBehaviour { get { return m_IsReq; } }
		/// <summary>A synthesis runs.</summary>
		public bool IsSynthesize { get { return m_IsSynthesize; } }

		/// <summary>Materials of this id carried.</summary>
		public int GetMaterialNum(string id)
		{
			int num;
			return m_Materials.TryGetValue(id, out num) ? num : 0;
		}

		/// <summary>Picks up materials.</summary>
		public void AddMaterial(string id, int num)
		{
			m_Materials[id] = GetMaterialNum(id) + num;
		}

		/// <summary>Materials given by the master client (a drop shared in the room).</summary>
		public void AddMaterialCalledFromMasterClient(string id, int num)
		{
			AddMaterial(id, num);
		}

		/// <summary>The bullet that strengthening the pouch's bullet gives; null when it cannot be done (checkOnly: same check).</summary>
		public BimParam IsSynthesizeOK(int pouchId, string materialName, bool checkOnly)
		{
			if (null == m_Owner || null == m_Owner.GetBimCtrl)
			{
				return null;
			}
			BimCtrl.BimInfo info = m_Owner.GetBimCtrl.GetBimPouch(pouchId);
			if (null == info || null == info.m_Param || string.IsNullOrEmpty(info.m_Param.powerUpBimId))
			{
				return null;
			}
			BimParam next = m_Owner.GetBimCtrl.GetBimParam(info.m_Param.powerUpBimId);
			return HasMaterial(next, materialName) ? next : null;
		}

		/// <summary>The bullet that the cartridge gives; null when the materials are short.</summary>
		public BimParam IsGenerateBimOK(string cartridgeName, string materialName, bool checkOnly)
		{
			if (null == m_Owner || null == m_Owner.GetBimCtrl)
			{
				return null;
			}
			BimDefine.eBimType type = BimDefine.GetBimTypeFromCartridge(cartridgeName);
			string bimId = m_Owner.GetBimSkillCtrl.GetCreateBimId(type);
			if (string.IsNullOrEmpty(bimId))
			{
				bimId = BimDefine.GetDefaultBimIdFromType(type);
			}
			BimParam param = m_Owner.GetBimCtrl.GetBimParam(bimId);
			return HasMaterial(param, materialName) ? param : null;
		}

		private bool HasMaterial(BimParam param, string materialName)
		{
			return null != param && !string.IsNullOrEmpty(materialName) && GetMaterialNum(materialName) >= param.needCreateItemNum;
		}

		/// <summary>Asks for a synthesis (pouchId -1: from the cartridge); the character's synthesis action then runs it.</summary>
		public void ReqSynthesize(int pouchId, string cartridgeName, string materialName)
		{
			m_Result = 0 <= pouchId ? IsSynthesizeOK(pouchId, materialName, false) : IsGenerateBimOK(cartridgeName, materialName, false);
			if (null == m_Result)
			{
				return;
			}
			m_PouchId = pouchId;
			m_MaterialName = materialName;
			m_NeedTime = m_Result.needCreateTime;
			m_Time = 0f;
			m_IsEnd = false;
			m_IsReq = true;
			m_IsSynthesize = true;
		}

		/// <summary>How far the synthesis has come, 0..1.</summary>
		public float GetSynthesizeProgress()
		{
			return 0f < m_NeedTime ? Mathf.Clamp01(m_Time / m_NeedTime) : 1f;
		}

		/// <summary>The last synthesis was completed (not cancelled).</summary>
		public bool IsSynthesizeEnd()
		{
			return m_IsEnd;
		}

		/// <summary>Stops the synthesis; nothing is spent.</summary>
		public void CancelSynthesize()
		{
			m_IsReq = false;
			m_IsSynthesize = false;
			m_IsEnd = false;
			m_Result = null;
		}

		private void Update()
		{
			if (!m_IsSynthesize)
			{
				return;
			}
			m_IsReq = false;
			m_Time += Time.deltaTime;
			if (m_Time < m_NeedTime)
			{
				return;
			}
			// The materials are spent and the bullet goes into the pouch (or a free one).
			m_Materials[m_MaterialName] = GetMaterialNum(m_MaterialName) - m_Result.needCreateItemNum;
			if (0 <= m_PouchId)
			{
				m_Owner.GetBimCtrl.SetBim(m_PouchId, m_Result.index, Mathf.Max(1, m_Result.createNum));
			}
			else
			{
				m_Owner.GetBimCtrl.AddBim(m_Result.index, Mathf.Max(1, m_Result.createNum));
			}
			m_IsSynthesize = false;
			m_IsEnd = true;
		}
	}
}
