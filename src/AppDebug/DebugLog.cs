namespace AppDebug
{
	/// <summary>
	/// Category-tagged log output; the *Zenlavan methods use the "Zenlavan" category and *NC has
	/// none. Zenlavan.DebugLog derives from it.
	/// </summary>
	public class DebugLog
	{
		const string ZENLAVAN = "Zenlavan";

		public static void Print(string category, string format, params object[] args)
		{
			UnityEngine.Debug.Log(makeText(category, format, args));
		}

		public static void PrintWarning(string category, string format, params object[] args)
		{
			UnityEngine.Debug.LogWarning(makeText(category, format, args));
		}

		public static void PrintError(string category, string format, params object[] args)
		{
			UnityEngine.Debug.LogError(makeText(category, format, args));
		}

		public static void PrintNC(string format, params object[] args)
		{
			UnityEngine.Debug.Log(makeText(null, format, args));
		}

		public static void PrintZenlavan(string format, params object[] args)
		{
			Print(ZENLAVAN, format, args);
		}

		public static void PrintWarningZenlavan(string format, params object[] args)
		{
			PrintWarning(ZENLAVAN, format, args);
		}

		public static void PrintErrorZenlavan(string format, params object[] args)
		{
			PrintError(ZENLAVAN, format, args);
		}

		public static void PrintExceptionZenlavan(System.Exception exception)
		{
			PrintError(ZENLAVAN, "{0}", exception);
		}

		/// <summary>
		/// "[category] text"; the format is applied only when there are arguments.
		/// </summary>
		static string makeText(string category, string format, object[] args)
		{
			string text = (null != args && 0 < args.Length && null != format) ? string.Format(format, args) : format;
			return string.IsNullOrEmpty(category) ? text : "[" + category + "] " + text;
		}
	}
}
