using System;

namespace App
{
	/// <summary>
	/// The owner's lasting passive skills: their effects are put on the owner at the start of a
	/// battle and after each respawn.
	/// </summary>
	[Serializable]
	public class LPassiveSkillCtrl
	{
		private CharacterCore m_Owner;
		private SkillSet m_SkillSet = new SkillSet();

		public void SetOwner(CharacterCore owner)
		{
			m_Owner = owner;
		}

		/// <summary>Takes the deck's skills.</summary>
		public void SetSkills(string[] entries)
		{
			m_SkillSet.Set(entries);
		}

		/// <summary>Start of a battle or a respawn: the passive effects go on again.</summary>
		public void FirstReset()
		{
			if (null == m_Owner)
			{
				return;
			}
			foreach (SkillSet.Skill skill in m_SkillSet.Of(SkillDefine.SkillType.LPassive))
			{
				foreach (string eftId in new[] { skill.param.eftId1, skill.param.eftId2, skill.param.eftId3, skill.param.eftId4, skill.param.eftId5, skill.param.eftId6 })
				{
					if (!string.IsNullOrEmpty(eftId))
					{
						m_Owner.GetEffectiveCtrl.AddEffective(eftId, EffectiveCtrl.eEftType.POSITIVE);
					}
				}
			}
		}

		public void Reset()
		{
		}

		public void AnmReset()
		{
		}

		public void Update(float deltaTime)
		{
		}
	}
}
