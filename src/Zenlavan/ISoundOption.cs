namespace Zenlavan
{
	/// <summary>
	/// User sound options that SoundManager consults.
	/// </summary>
	public interface ISoundOption
	{
		bool IsEnableBGM { get; }
	}
}
