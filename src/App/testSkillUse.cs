using UnityEngine;

namespace App
{
	/// <summary>
	/// Skill parameters of the icon-change test panel (ChangeIcon): which skill slot it stands for.
	/// </summary>
	public class testSkillUse : MonoBehaviour
	{
		public int m_SkillNo;
	}
}
