using System;
using UnityEngine;

namespace App
{
	/// <summary>
	/// The owner's active skills: each use spends one of its uses (useCount, -1 without limit) and
	/// starts its cool time; using puts the skill's effects on the owner.
	/// </summary>
	[Serializable]
	public class ActiveSkillCtrl
	{
		private CharacterCore m_Owner;
		private SkillSet m_SkillSet = new SkillSet();

		public SkillSet Skills { get { return m_SkillSet; } }

		public void SetOwner(CharacterCore owner)
		{
			m_Owner = owner;
		}

		/// <summary>Takes the deck's skills.</summary>
		public void SetSkills(string[] entries)
		{
			m_SkillSet.Set(entries);
		}

		/// <summary>Start of a battle: every skill gets its uses back and is ready.</summary>
		public void FirstReset()
		{
			foreach (SkillSet.Skill skill in m_SkillSet.Skills)
			{
				skill.useCount = skill.param.useCount;
				skill.coolTime = 0f;
			}
		}

		public void Reset()
		{
		}

		public void AnmReset()
		{
		}

		/// <summary>Cool times run down.</summary>
		public void Update(float deltaTime)
		{
			foreach (SkillSet.Skill skill in m_SkillSet.Skills)
			{
				skill.coolTime = Mathf.Max(0f, skill.coolTime - deltaTime);
			}
		}

		/// <summary>The active skill in slot no (0..), when it has uses left and has cooled down.</summary>
		public bool IsUsable(int no)
		{
			SkillSet.Skill skill = Get(no);
			return null != skill && 0f >= skill.coolTime && 0 != skill.useCount;
		}

		/// <summary>Uses the active skill in slot no: its effects go on the owner. False when it cannot be used.</summary>
		public bool Use(int no)
		{
			if (!IsUsable(no) || null == m_Owner)
			{
				return false;
			}
			SkillSet.Skill skill = Get(no);
			if (0 < skill.useCount)
			{
				skill.useCount--;
			}
			skill.coolTime = skill.param.coolTime;
			foreach (string eftId in new[] { skill.param.eftId1, skill.param.eftId2, skill.param.eftId3, skill.param.eftId4, skill.param.eftId5, skill.param.eftId6 })
			{
				if (!string.IsNullOrEmpty(eftId))
				{
					m_Owner.GetEffectiveCtrl.AddEffective(eftId, EffectiveCtrl.eEftType.POSITIVE);
				}
			}
			return true;
		}

		private SkillSet.Skill Get(int no)
		{
			int i = 0;
			foreach (SkillSet.Skill skill in m_SkillSet.Of(SkillDefine.SkillType.Active))
			{
				if (i++ == no)
				{
					return skill;
				}
			}
			return null;
		}
	}
}
