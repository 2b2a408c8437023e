namespace App
{
	/// <summary>
	/// The names the menus use for the user data bits (UserData.DATA_TYPE).
	/// </summary>
	public partial class UserDataManager
	{
		public static class eFLAG
		{
			public const uint PLAYER = (uint)E_UD_UPDATE.FLG_PLAYER;
			/// <summary>
			/// This holds two bits, so it asks for both the player data and the costume data.
			/// </summary>
			public const uint USER_PLAYER_DATACHARACTER = (uint)(E_UD_UPDATE.FLG_PLAYER | E_UD_UPDATE.FLG_COSTUME);
		}

		/// <summary>The user data bits the shop names.</summary>
		public static class Flag
		{
			public const uint Player = (uint)E_UD_UPDATE.FLG_PLAYER;
		}

		public static class NeedsBit
		{
			public const uint User = (uint)E_UD_UPDATE.FLG_PLAYER;
			/// <summary>
			/// Id, Item and Mtrl share FLG_INVENTORY, and Gem shares FLG_PLAYER with User, so
			/// or'ing them together adds no bit.
			/// </summary>
			public const uint Id = (uint)E_UD_UPDATE.FLG_INVENTORY, Costume = (uint)E_UD_UPDATE.FLG_COSTUME, Item = (uint)E_UD_UPDATE.FLG_INVENTORY, Case = (uint)E_UD_UPDATE.FLG_CASE, Mtrl = (uint)E_UD_UPDATE.FLG_INVENTORY, Gem = (uint)E_UD_UPDATE.FLG_PLAYER;
		}

		public enum ENEED_UPDATE : uint
		{
			Player = E_UD_UPDATE.FLG_PLAYER,
			Avatar = E_UD_UPDATE.FLG_COSTUME,
		}

		public enum Type : uint
		{
			PLAYER	= E_UD_UPDATE.FLG_PLAYER,
			/// <summary>
			/// AVATAR is the appearance bit, whereas ENEED_UPDATE.Avatar is the costume bit.
			/// </summary>
			AVATAR	= E_UD_UPDATE.FLG_APPEARANCE,
			EQUIP	= E_UD_UPDATE.FLG_EQUIP,
			COSTUME	= E_UD_UPDATE.FLG_COSTUME,
		}

		public enum eUD_FLAG_BIT : uint
		{
			PLAYER		= E_UD_UPDATE.FLG_PLAYER,
			TREASURE	= E_UD_UPDATE.FLG_INVENTORY,
			APPEARANCE	= E_UD_UPDATE.FLG_APPEARANCE,
			COSTUME		= E_UD_UPDATE.FLG_COSTUME,
			NAV			= E_UD_UPDATE.FLG_NAV_APPEARANCE,
		}
	}
}
