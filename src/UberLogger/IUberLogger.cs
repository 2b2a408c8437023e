namespace UberLogger
{
	/// <summary>
	/// IUberLogger.
	/// </summary>
	public interface IUberLogger
	{
		/// <summary>
		/// Implementations receive each log entry as one LogInfo value.
		/// </summary>
		void Log(LogInfo logInfo);
	}
}
