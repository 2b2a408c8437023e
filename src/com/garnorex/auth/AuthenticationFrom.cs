namespace com.garnorex.auth
{
	public enum AuthenticationFrom
	{
		/// <summary>
		/// None is 0, the default value of any uninitialised AuthenticationFrom.
		/// </summary>
		None,
		/// <summary>
		/// Mobile
		/// </summary>
		Mobile,
		/// <summary>
		/// GarnorexAccount
		/// </summary>
		GarnorexAccount,
		/// <summary>
		/// Facebook
		/// </summary>
		Facebook,
	}
}
