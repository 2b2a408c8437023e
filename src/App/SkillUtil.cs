namespace App
{
	/// <summary>
	/// Skill effect texts for the skill log.
	/// </summary>
	public static class SkillUtil
	{
		/// <summary>
		/// The effect's text: the range row named by the effect's first category, its text formatted
		/// with the first value ({0}); null when either row is missing.
		/// </summary>
		public static string GetEffectText(string id, LocalParamGetter<EffectiveParam> effective, LocalParamGetter<EffectiveRangeParam> range)
		{
			EffectiveParam param = effective.Get(id);
			if (null == param || string.IsNullOrEmpty(param.category1))
			{
				return null;
			}
			EffectiveRangeParam rangeParam = range.Get(param.category1);
			if (null == rangeParam || string.IsNullOrEmpty(rangeParam.effectText))
			{
				return null;
			}
			return string.Format(rangeParam.effectText, param.param1_1, param.param1_2, param.param1_3);
		}

		/// <summary>The value the log shows for the effect; 0 when it is unknown.</summary>
		public static float GetDispParam(string id, LocalParamGetter<EffectiveParam> effective)
		{
			EffectiveParam param = effective.Get(id);
			return null == param ? 0f : param.dispParam1;
		}
	}
}
