namespace Zenlavan
{
	/// <summary>
	/// Local notification settings; CalendarUnit is the repeat interval handed to the plugin.
	/// </summary>
	public class LocalNotificationUnit
	{
		public enum CalendarUnit
		{
			None = 0,
		}
	}
}
