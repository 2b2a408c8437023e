namespace App
{
	/// <summary>Reward case status (API_GetCaseData status).</summary>
	public enum CaseState
	{
		Not = 0,	// no case in the slot
		Lock,		// waiting to be unlocked
		Release,	// unlocking, counting down
		Open,		// ready to open
	}
}

namespace App.WebAPI
{
	/// <summary>Sponsor status (API_GetSponsorData status: 0 contactable, 1 contacting, 2 result).</summary>
	public enum eSalesStatus
	{
		NONE = 0,
		SELLING = 1,
		CONTRACTED = 2,
		NOT_SALES = 3,
	}
}
