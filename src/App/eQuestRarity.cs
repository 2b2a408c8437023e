namespace App
{
	/// <summary>
	/// Rarity grades counted from 0 (platinum is the fourth, 3). The master's rarity counts from 1, so a master rarity
	/// above ePlatinum is platinum or higher.
	/// </summary>
	public enum eQuestRarity
	{
		ePlatinum = 3,
	}
}
