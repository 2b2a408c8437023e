namespace App
{
	/// <summary>
	/// Character flag and layer names as the NPC states write them, on the same flag words as ChrDefine.
	/// </summary>
	public static class CharacterInfo
	{
		/// <summary>The base animator layer.</summary>
		public const int ANMLAYER_DEF = 0;

		/// <summary>Animation index given as action flags; NONE adds no flag.</summary>
		public enum eAnmIndex : uint
		{
			NONE = 0,
		}

		/// <summary>m_AnmF flags.</summary>
		public struct FLAG_ANM
		{
			public const uint EVENT = ChrDefine.ANMF.ACTION;	// イベント動作中
		}

		/// <summary>m_NotF flags.</summary>
		public struct FLAG_NOT
		{
			public const uint NO_TAKEON = ChrDefine.NOTF._22;	// 着地しない
		}

		/// <summary>m_PrgF flags.</summary>
		public struct FLAG_PRG
		{
			public const uint NOT_DAMAGE = ChrDefine.PRGF._20;	// ダメージを受けない
		}
	}

	/// <summary>
	/// Action flags that SET_ACTION_ANMF adds for the aim states.
	/// </summary>
	public struct eACTION_ANMF
	{
		public const uint PAD = ChrDefine.ANMF.AIM;	// パッド操作の構え
	}
}
