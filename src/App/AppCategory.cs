namespace App
{
	/// <summary>
	/// Asset bundle categories (the category label of ResourceLoader loads).
	/// </summary>
	public static class AppCategory
	{
		public const string Character = "Character";
	}
}
