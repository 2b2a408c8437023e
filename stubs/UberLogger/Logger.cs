// Stand-in for UberLogger (Logger, LogInfo): the logger hub the game sets up; log output goes to Debug.Log.
namespace UberLogger
{
	/// <summary>
	/// One log entry as handed to an IUberLogger.
	/// </summary>
	public class LogInfo
	{
	}

	public static class Logger
	{
		/// <summary>
		/// Whether debug-info entries are kept in a debug build; SettingObject sets it each frame.
		/// </summary>
		public static bool IsDebugInfoDebugBuild { get; set; } = true;

		/// <summary>
		/// The thread that SetupThread was called on (the main thread).
		/// </summary>
		public static System.Threading.Thread MainThread { get; private set; }

		public static void SetupThread()
		{
			MainThread = System.Threading.Thread.CurrentThread;
		}
	}
}
