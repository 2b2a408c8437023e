namespace App
{
	/// <summary>
	/// What decided a ranking tie: chips, deaths or c-data.
	/// </summary>
	public enum RankReason
	{
		None,
		Chip,
		Death,
		CData,
	}
}
