using System;
using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// Effects on the owner (EffectiveParam rows): each lasts totalDuration seconds (negative: until
	/// reset) and is kept apart as positive (own skills) or negative (from attacks).
	/// </summary>
	[Serializable]
	public class EffectiveCtrl
	{
		public enum eEftType
		{
			POSITIVE,
			NEGATIVE,
		}

		/// <summary>One effect in force.</summary>
		public class EftInfo
		{
			public EffectiveParam param;
			public eEftType type;
			public float time;
		}

		private CharacterCore m_Owner;
		private LocalParamGetter<EffectiveParam> m_ResEffective;
		private List<EftInfo> m_EftList = new List<EftInfo>();

		public List<EftInfo> EftList { get { return m_EftList; } }

		public void SetOwner(CharacterCore owner)
		{
			m_Owner = owner;
		}

		public void Init()
		{
			m_ResEffective = new LocalParamGetter<EffectiveParam>();
			m_EftList.Clear();
		}

		/// <summary>Puts the effect id on the owner; an unknown id does nothing.</summary>
		public void AddEffective(string id, eEftType type)
		{
			if (string.IsNullOrEmpty(id))
			{
				return;
			}
			if (null == m_ResEffective)
			{
				Init();
			}
			EffectiveParam param = m_ResEffective.Get(id);
			if (null == param)
			{
				return;
			}
			m_EftList.Add(new EftInfo { param = param, type = type, time = param.totalDuration });
			if (null != m_Owner && null != LocalSystem<SkillLogManager>.Instance && null != LocalSystem<CharacterManager>.Instance && LocalSystem<CharacterManager>.Instance.IsMainChr(m_Owner.gameObject))
			{
				LocalSystem<SkillLogManager>.Instance.AddSkill(id);
			}
		}

		/// <summary>Start of a battle or a respawn: every effect ends.</summary>
		public void FirstReset()
		{
			m_EftList.Clear();
		}

		/// <summary>Negative effects end (a recovery).</summary>
		public void Reset()
		{
			m_EftList.RemoveAll(e => e.type == eEftType.NEGATIVE);
		}

		public void AnmReset()
		{
		}

		/// <summary>Timed effects run out.</summary>
		public void Update(float deltaTime)
		{
			for (int i = m_EftList.Count - 1; i >= 0; i--)
			{
				EftInfo info = m_EftList[i];
				if (info.time < 0f)
				{
					continue;
				}
				info.time -= deltaTime;
				if (info.time <= 0f)
				{
					m_EftList.RemoveAt(i);
				}
			}
		}
	}
}
