namespace com.garnorex.auth
{
	public enum AuthenticationType
	{
		/// <summary>
		/// None is 0, so an unassigned AuthenticationType field reads as None.
		/// </summary>
		None,
		/// <summary>
		/// マスターデータ取得操作
		/// </summary>
		Master,
		/// <summary>
		/// Android
		/// </summary>
		Android,
		/// <summary>
		/// iPhone
		/// </summary>
		Ios,
	}
}
