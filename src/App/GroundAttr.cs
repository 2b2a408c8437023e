namespace App
{
	/// <summary>
	/// The ground's material under a character, as the stage marks it (GroundAttr layer).
	/// </summary>
	public class GroundAttr
	{
		public enum eType
		{
			NONE = 0,
			SOIL,
			GRASS,
			CONCRETE,
			METAL,
			WOOD,
			WATER,
		}
	}
}
