namespace App
{
	/// <summary>Item numbers of the items a new player gets.</summary>
	public static class ItemData
	{
		/// <summary>The item indices.</summary>
		public enum eItemIndex
		{
			/// <summary>The head band a new avatar wears first.</summary>
			FirstUse_Accessory_HeadBand = 1,
		}
	}
}
