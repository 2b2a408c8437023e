using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// The skills of one deck, each entry "skill index|skill unit index" (UDDeckData.GetSkillListFromDeck),
	/// with their SkillParam rows; the active, passive and bullet skill controls read it.
	/// </summary>
	public class SkillSet
	{
		/// <summary>One skill of the deck: its row, its unit, uses left and cool time left.</summary>
		public class Skill
		{
			public SkillParam param;
			public string unitIndex;
			public int useCount;
			public float coolTime;
		}

		private List<Skill> m_Skills = new List<Skill>();

		public List<Skill> Skills { get { return m_Skills; } }

		/// <summary>Reads the deck's entries; unknown or empty entries are left out.</summary>
		public void Set(string[] entries)
		{
			m_Skills.Clear();
			if (null == entries)
			{
				return;
			}
			LocalParamGetter<SkillParam> res = new LocalParamGetter<SkillParam>();
			foreach (string entry in entries)
			{
				if (string.IsNullOrEmpty(entry))
				{
					continue;
				}
				string[] ids = entry.Split('|');
				SkillParam param = res.Get(ids[0]);
				if (null == param)
				{
					continue;
				}
				m_Skills.Add(new Skill { param = param, unitIndex = 1 < ids.Length ? ids[1] : null, useCount = param.useCount, coolTime = 0f });
			}
		}

		/// <summary>The skills of one kind.</summary>
		public IEnumerable<Skill> Of(SkillDefine.SkillType type)
		{
			foreach (Skill skill in m_Skills)
			{
				if (skill.param.ESkillType == type)
				{
					yield return skill;
				}
			}
		}
	}
}
