using System;

namespace App
{
	/// <summary>
	/// The owner's bullet skills: a bullet skill replaces the bullet created for its bullet type
	/// (SkillParam.createBimType) with its own (createBimId).
	/// </summary>
	[Serializable]
	public class BimSkillCtrl
	{
		private SkillSet m_SkillSet = new SkillSet();

		/// <summary>Takes the deck's skills.</summary>
		public void SetSkills(string[] entries)
		{
			m_SkillSet.Set(entries);
		}

		/// <summary>The bullet a skill creates for this type; null when no skill replaces it.</summary>
		public string GetCreateBimId(BimDefine.eBimType type)
		{
			foreach (SkillSet.Skill skill in m_SkillSet.Of(SkillDefine.SkillType.Bim))
			{
				if (skill.param.ECreateBimType == type && !string.IsNullOrEmpty(skill.param.createBimId))
				{
					return skill.param.createBimId;
				}
			}
			return null;
		}

		/// <summary>The bullet a skill creates in place of the bullet id; null when no skill replaces it.</summary>
		public string GetCreateBimId(string bimId)
		{
			if (string.IsNullOrEmpty(bimId))
			{
				return null;
			}
			BimParam param = new LocalParamGetter<BimParam>().Get(bimId);
			return null == param ? null : GetCreateBimId(param.EBimType);
		}
	}
}
