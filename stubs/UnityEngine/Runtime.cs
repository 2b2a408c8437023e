// Stand-in for Unity (UnityEngine runtime): Time on the fixed frame step, Application, Debug log to the console, Profiler.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time, s_unscaled;
		internal static int s_frame;
		internal static float s_fixed = -1f;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get { return EngineLoop.FrameStep * timeScale; } }
		public static float realtimeSinceStartup { get { return (float)s_unscaled; } }
		public static int frameCount { get { return s_frame; } }
		public static float timeScale { get; set; } = 1f;
		// FixedUpdate runs once a frame, so its step is the frame step unless set.
		public static float fixedDeltaTime { get { return s_fixed >= 0f ? s_fixed : EngineLoop.FrameStep; } set { s_fixed = value; } }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, PS4 = 25,
	}

	public static class Application
	{
		/// <summary>
		/// This is always Android, whatever the host machine, so platform checks take their Android
		/// branch.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string identifier { get { return "jp.co.evnodor.game"; } }
		public static string version { get { return "1.0.0"; } }

		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		// Beside the persistent folder, as the cache folder is beside files/ on Android.
		public static string temporaryCachePath
		{
			get { var p = persistentDataPath.TrimEnd('/') + "-cache"; Directory.CreateDirectory(p); return p; }
		}
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "base.apk"); } }

		public static void Quit() { EngineLoop.QuitRequested = true; }
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
	}

	public static class Debug
	{
		// A release player build.
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
		/// <summary>
		/// The context object is dropped, and only the message is printed.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + (message ?? "Null")); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + (message ?? "Null")); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public sealed class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
		public static uint GetMonoUsedSize() { return usedHeapSize; }
	}
}
