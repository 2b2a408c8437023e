// Stand-in for Unity (UnityEngine device): Screen, SystemInfo, QualitySettings, Input (no input device), Android Java bridge (no VM).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; } = true;
		/// <summary>
		/// Fixed at 160 here; Unity reports the density of the display it runs on.
		/// </summary>
		public static float dpi => 160f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			Screen.width = width; Screen.height = height; fullScreen = fullscreen;
		}
	}

	public sealed class SystemInfo
	{
		// Stable per data folder: derived from the persistent data path.
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (var md5 = MD5.Create())
				{
					var h = md5.ComputeHash(Encoding.UTF8.GetBytes(Application.persistentDataPath ?? ""));
					return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
				}
			}
		}
		public static string deviceModel => "Headless Device";
		public static string deviceName => Environment.MachineName;
		public static DeviceType deviceType => DeviceType.Handheld;
		public static string operatingSystem => "Android OS 8.0.0 / API-26 (headless)";
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static int graphicsMemorySize => 0;
		public static string graphicsDeviceName => "Null Device";
		public static int processorCount => Environment.ProcessorCount;
		public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
	}

	public sealed class QualitySettings
	{
		static int s_Level = 2;
		// The project's quality levels, as the game's code names them.
		public static string[] names => new[] { "Android_Low", "Android_Middle", "Android_High" };
		public static int GetQualityLevel() => s_Level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static float shadowDistance { get; set; } = 150f;
		public static int vSyncCount { get; set; }
		public static int antiAliasing { get; set; }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	// No input device: no touches, keys or buttons.
	public sealed class Input
	{
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static Vector3 mousePosition => Vector3.zero;
		public static bool anyKey => false;
		public static bool GetKey(KeyCode key) => false;
		public static bool GetKeyDown(KeyCode key) => false;
		public static bool GetKeyUp(KeyCode key) => false;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
	}

	// No Java VM. The Unity activity answers what a device answers about the app's own process, and the device keeps the
	// alarms of the local notifications that the game's notification plugin sets (none is ever shown); every other call
	// (the in-app-purchase manager's included: nothing is ever bought) does nothing and answers default values.
	public class AndroidJavaObject : IDisposable
	{
		const string Activity = "com.unity3d.player.UnityPlayerActivity";
		const string Notifications = "jp.co.evnodor.plugin.NotificationManager";
		// The scheduled alarms: "tag/id" -> their data.
		static readonly System.Collections.Generic.Dictionary<string, string> s_alarms = new System.Collections.Generic.Dictionary<string, string>();
		readonly string m_ClassName;
		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

		static T Result<T>(string name) =>
			typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(name) : default(T);

		T Answer<T>(string name, object[] args)
		{
			object r = null;
			if (m_ClassName == "com.unity3d.player.UnityPlayer" && name == "currentActivity") r = new AndroidJavaObject(Activity);
			else if (m_ClassName == "android.os.Build" && name == "MODEL") r = SystemInfo.deviceModel;
			else if (m_ClassName == "android.os.Build" && name == "DEVICE") r = SystemInfo.deviceName;
			else if (m_ClassName == Activity)
				switch (name)
				{
					case "getFilesDirPath": r = Application.persistentDataPath; break;
					case "getPackageName": r = Application.identifier; break;
					case "getVersionName": r = Application.version; break;
					case "isNetworkReachable": case "isNetworkReachableMobile": case "isNetworkReachableWiFi": r = true; break;
					case "getMemoryUsage": r = Environment.WorkingSet; break;
					case "getStorageFreeSpace":
						try { r = new DriveInfo(Path.GetFullPath((string)args[0])).AvailableFreeSpace; } catch (Exception) { r = -1L; }
						break;
				}
			else if (m_ClassName == Notifications)
				switch (name)
				{
					case "checkNotificationAlarm": lock (s_alarms) r = s_alarms.ContainsKey(args[0] + "/" + args[1]); break;
					case "getNotificationAlarmData": lock (s_alarms) r = s_alarms.TryGetValue(args[0] + "/" + args[1], out var data) ? data : string.Empty; break;
				}
			return r is T t ? t : Result<T>(name);
		}

		// The clipboard that the game's activity fills is shown on the console, as OpenURL's address is.
		public void Call(string methodName, params object[] args)
		{
			if (m_ClassName == Activity && methodName == "setClipboardString") Console.Out.WriteLine("Clipboard: " + args[1]);
			if (m_ClassName != Notifications) return;
			lock (s_alarms)
				switch (methodName)
				{
					case "setNotificationAlarmRepeating": s_alarms[args[0] + "/" + args[1]] = (string)args[5]; break;
					case "notificationAlarmCancel": s_alarms.Remove(args[0] + "/" + args[1]); break;
					case "notificationAlarmCancelIds":
						foreach (int id in (int[])args[0])
							foreach (var key in new System.Collections.Generic.List<string>(s_alarms.Keys))
								if (key.EndsWith("/" + id)) s_alarms.Remove(key);
						break;
				}
		}
		public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName, args);
		/// <summary>
		/// Static void calls do nothing here; in Unity they invoke the Java static method.
		/// </summary>
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName, args);
		public T Get<T>(string fieldName) => Answer<T>(fieldName, null);
		/// <summary>
		/// Field writes are dropped here; in Unity they set the Java field.
		/// </summary>
		public void Set<T>(string fieldName, T val) { }
		public T GetStatic<T>(string fieldName) => Answer<T>(fieldName, null);
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }
		public override string ToString() => m_ClassName;
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
