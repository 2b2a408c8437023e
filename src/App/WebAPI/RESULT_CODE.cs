namespace App.WebAPI
{
	/// <summary>
	/// result_code values of the game server that the client tells apart.
	/// </summary>
	public enum RESULT_CODE
	{
		ERROR_NONE			= 0,
		ERR_USER_NOT_FOUND	= 100004,	// no user with the requested id
	}
}
