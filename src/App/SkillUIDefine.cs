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

		/// <summary>The glow colour of a skill icon, by role.</summary>
		public static readonly UnityEngine.Color32[] ICON_EMISSION_COLOR = new UnityEngine.Color32[]
		{
			new UnityEngine.Color32(255, 255, 255, 255),
			new UnityEngine.Color32(255, 96, 96, 255),
			new UnityEngine.Color32(96, 160, 255, 255),
			new UnityEngine.Color32(96, 255, 128, 255),
			new UnityEngine.Color32(255, 224, 96, 255),
		};

		/// <summary>The look of a chip background: plain, or another state.</summary>
		public enum eRoleSpriteType
		{
			DEFAULT,
		}

		/// <summary>How an experience gauge is coloured: experience can be gained, cannot, or the level is at its top.</summary>
		public enum eExpGaugeColorType
		{
			POSSIBLE,
			IMPOSSIBLE,
			MAX,
		}

		/// <summary>The sprite of the connect (heart) mark for this connect pattern.</summary>
		public static string GetConnectSpriteName(int connect)
		{
			return string.Format("skill_connect_{0:D2}", connect);
		}

		/// <summary>The chip background of an active (memory) skill of this role.</summary>
		public static string GetActiveBGSpriteName(int role, eRoleSpriteType type)
		{
			return string.Format("skill_chip_active_{0}{1}", role, eRoleSpriteType.DEFAULT == type ? string.Empty : "_" + type.ToString().ToLower());
		}

		/// <summary>The chip background of a passive skill of this role.</summary>
		public static string GetPassiveBGSpriteName(int role, eRoleSpriteType type)
		{
			return string.Format("skill_chip_passive_{0}{1}", role, eRoleSpriteType.DEFAULT == type ? string.Empty : "_" + type.ToString().ToLower());
		}

		/// <summary>The rarity mark of an active skill.</summary>
		public static string GetActiveRareSpriteName(int rare)
		{
			return string.Format("skill_rare_active_{0}", rare);
		}

		/// <summary>The rarity mark of a passive skill.</summary>
		public static string GetPassiveRareSpriteName(int rare)
		{
			return string.Format("skill_rare_passive_{0}", rare);
		}

		/// <summary>The rare flash of a chip: shown from rarity 4 up, with the child of the skill type (MEMORY or the other) on.</summary>
		public static void SetupRareFlash(UnityEngine.Transform flash, string type, int rare)
		{
			if (null == flash) { return; }
			bool isFlash = 4 <= rare;
			flash.gameObject.SetActive(isFlash);
			if (!isFlash) { return; }
			bool isMemory = "MEMORY" == type;
			UnityEngine.Transform child = flash.Find("Active");
			if (null != child) { child.gameObject.SetActive(isMemory); }
			child = flash.Find("Passive");
			if (null != child) { child.gameObject.SetActive(!isMemory); }
		}

		/// <summary>The colour of an experience gauge.</summary>
		public static UnityEngine.Color32 GetExpGaugeColor(eExpGaugeColorType type)
		{
			switch (type)
			{
			case eExpGaugeColorType.IMPOSSIBLE: return new UnityEngine.Color32(128, 128, 128, 255);
			case eExpGaugeColorType.MAX: return new UnityEngine.Color32(255, 200, 0, 255);
			default: return new UnityEngine.Color32(0, 200, 255, 255);
			}
		}
	}
}
