namespace App
{
	/// <summary>
	/// Values of the avatar making: the longest name, the costumes a remade avatar starts in, the colour kinds
	/// of the ChrCreateColorParam table.
	/// </summary>
	public static class ChrCreateDefine
	{
		/// <summary>The longest nickname, in characters.</summary>
		public const int NAME_MAX = 10;

		/// <summary>The MstAvatar row of the top a remade avatar wears (with a male and a female model).</summary>
		public const string DEFAULT_TOP = "top_default";

		/// <summary>The MstAvatar row of the bottom a remade avatar wears.</summary>
		public const string DEFAULT_BTM = "btm_default";

		/// <summary>The kinds of colour in ChrCreateColorParam: common (hair, eyes) and skin.</summary>
		public enum eColor
		{
			CMN,
			SKIN,
		}
	}
}
