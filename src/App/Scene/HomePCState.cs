namespace App.Scene
{
	/// <summary>What the PC screen on the Home stage shows while the shop is open.</summary>
	public enum HomePCState
	{
		/// <summary>The shop list is loading.</summary>
		Load,
		/// <summary>The shop is shown.</summary>
		Shop,
	}
}
