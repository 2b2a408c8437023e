namespace AppDebug
{
	/// <summary>
	/// UnityEngine.Debug with format arguments; the Debug classes of the global, App and App.Scene
	/// namespaces derive from it.
	/// </summary>
	public class Debug
	{
		public static bool isDebugBuild
		{
			get { return UnityEngine.Debug.isDebugBuild; }
		}

		public static void Log(object message, params object[] args)
		{
			UnityEngine.Debug.Log(Format(message, args));
		}

		public static void LogWarning(object message, params object[] args)
		{
			UnityEngine.Debug.LogWarning(Format(message, args));
		}

		public static void LogError(object message, params object[] args)
		{
			UnityEngine.Debug.LogError(Format(message, args));
		}

		public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end, UnityEngine.Color color)
		{
			UnityEngine.Debug.DrawLine(start, end, color);
		}

		/// <summary>
		/// Without arguments the message is passed on as it is, so text holding braces is safe.
		/// </summary>
		protected static object Format(object message, object[] args)
		{
			if (null == message || null == args || 0 == args.Length)
			{
				return message;
			}
			return string.Format(message.ToString(), args);
		}
	}
}
