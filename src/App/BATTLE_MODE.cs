namespace App
{
	/// <summary>
	/// Battle modes sent to the server with StartBattle (MULTI_16: sixteen players in teams).
	/// </summary>
	public enum BATTLE_MODE
	{
		SINGLE = 0,
		MULTI_8,
		MULTI_16,
	}
}
