namespace App
{
	/// <summary>
	/// Why a battle ended: time ran out, a player walked off with the goal, or the tutorial's steps are done.
	/// </summary>
	public enum EndReason
	{
		None,
		TimeUp,
		WalkOff,
		TutorialEnd,
	}
}
