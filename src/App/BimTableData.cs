namespace App
{
	/// <summary>
	/// Bullet table names.
	/// </summary>
	public static class BimTableData
	{
		/// <summary>Special bullet types (BimParam.ESpType).</summary>
		public static class SP
		{
			public const BimDefine.eSpType NONE = BimDefine.eSpType.NONE;
			public const BimDefine.eSpType FLAME = BimDefine.eSpType.FLAME;
		}
	}
}
