namespace App
{
	/// <summary>Text sheets (Utility.GetText categories) named by id; DailyDungeon is the sheet of the camp's sponsor texts.</summary>
	public enum eTextID
	{
		DailyDungeon = 2300,
	}
}
