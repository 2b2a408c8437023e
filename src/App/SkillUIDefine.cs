namespace App
{
	/// <summary>
	/// Skill unit UI definitions.
	/// </summary>
	public static class SkillUIDefine
	{
		/// <summary>A skill unit obtained, as listed in the issuance/case/purchase responses.</summary>
		[System.Serializable]
		public class GetSkillUnit
		{
		}
	}
}
