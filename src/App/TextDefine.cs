namespace App
{
	/// <summary>Text categories (the localized text sheets) the shop pop-ups name.</summary>
	public static class TextDefine
	{
		/// <summary>The sheet of the common button labels.</summary>
		public const int TEXTSHEET_COMMON = (int)Utility.TextType.COMMON;

		/// <summary>The category of the multipurpose messages (shop, cases, errors).</summary>
		public const int TEXTCATEGORY_MULTIPURPOSE = 1000;
	}

	/// <summary>Text categories the shop menu names.</summary>
	public static class TEXTID
	{
		/// <summary>The category of the common messages.</summary>
		public const int Cmn = TextDefine.TEXTCATEGORY_MULTIPURPOSE;
	}

	/// <summary>The answer of a two-button dialog, as its callback's first parameter gives it.</summary>
	public enum DialogResult
	{
		No = DialogDefine.CheckedButtonLeft,
		Yes = DialogDefine.CheckedButtonRight,
	}
}
