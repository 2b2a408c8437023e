namespace App
{
	/// <summary>
	/// Navigator lines during battle: a warning to the player, the player or an enemy reaching the goal.
	/// </summary>
	public enum BattleNavVoice
	{
		Warning,
		PlayerReach,
		EnemyReach,
	}
}
