namespace App
{
	/// <summary>
	/// The bloom camera effect that GraphicUtil turns on only at the High level; nothing is drawn headless.
	/// </summary>
	public class BloomCustom : PostEffects
	{
	}
}
