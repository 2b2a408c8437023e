namespace Zenlavan
{
	/// <summary>
	/// Server result codes the callers switch on (API_AvatarGacha.ERR, API_ProductBuy.ERR, in order).
	/// </summary>
	public static class Error
	{
		/// <summary>
		/// These values must equal the codes the server sends; renumbering one breaks the callers'
		/// switch cases.
		/// </summary>
		public const int AP_AVATAR_GACHA_SELECTED_ITEM = 151000;
		public const int AP_AVATAR_GACHA_AVATAR_ADD_LIMIT_OVER = 151001;
		public const int AP_AVATAR_GACHA_AVATAR_REMAIN = 151002;

		public const int AP_PRODUCT_BUY_GET_MONEY_FAIL = 242000;
		public const int AP_PRODUCT_BUY_UPDATE_MONEY_FAIL = 242001;
		public const int AP_PRODUCT_BUY_NOT_SUFFICIENT_COST = 242002;
		public const int AP_PRODUCT_BUY_GET_SHOP_FAIL = 242003;
		public const int AP_PRODUCT_BUY_GET_TOWN_SHOP_FAIL = 242004;
		public const int AP_PRODUCT_BUY_CASE_NOT_FOUND = 242005;
		public const int AP_PRODUCT_BUY_UPDATE_PRISENT_FAIL = 242006;
		public const int AP_PRODUCT_BUY_FAILED_TO_UPDATE_UPDATETIMESTAMP = 242007;
		public const int AP_PRODUCT_BUY_ALREADY_EXPIRED = 242009;
		/// <summary>
		/// The shortage codes form their own range, starting at 242100.
		/// </summary>
		public const int AP_PRODUCT_BUY_MONEY_SHORTAGE_TC = 242100;
		public const int AP_PRODUCT_BUY_MONEY_SHORTAGE_PAID = 242101;
	}
}
