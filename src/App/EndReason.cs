namespace App
{
	/// <summary>
	/// Why a battle ended: time ran out, or a player walked off with the goal.
	/// </summary>
	public enum EndReason
	{
		None,
		TimeUp,
		WalkOff,
	}
}
