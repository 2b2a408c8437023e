using Zenlavan;

namespace App
{
	/// <summary>
	/// Server user data cached by UserDataManager; AccessSerializer adds its fetch steps.
	/// </summary>
	public interface IUserDataBase
	{
		void AccessSerializer(CoroutineManager.Serializer serializer);
	}

	/// <summary>
	/// Update flags of the user data, one bit per type (UserData.DATA_TYPE).
	/// </summary>
	public enum E_UD_UPDATE : uint
	{
		FLG_PLAYER			= 1U,
		FLG_INVENTORY		= 2U,
		FLG_DECK			= 4U,
		FLG_CASE			= 8U,
		FLG_APPEARANCE		= 16U,
		FLG_EQUIP			= 32U,
		FLG_COSTUME			= 64U,
		FLG_NAV_APPEARANCE	= 128U,
		FLG_NAV_EQUIP		= 256U,
		FLG_NAV_COSTUME		= 512U,
		FLG_SPONSOR			= 1024U,
	}

	public enum UDDataCategory : uint
	{
		Sponsor			= E_UD_UPDATE.FLG_SPONSOR,
		SponsorResearch	= E_UD_UPDATE.FLG_SPONSOR | E_UD_UPDATE.FLG_PLAYER,
	}
}
