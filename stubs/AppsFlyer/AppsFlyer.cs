// Stand-in for AppsFlyer (install-tracking SDK): no tracking service here, so the settings are kept and nothing is sent.
public static class AppsFlyer
{
	static string s_DevKey, s_AppId;
	static bool s_IsDebug;

	public static void setAppsFlyerKey(string key) { s_DevKey = key; }
	public static void setAppID(string appId) { s_AppId = appId; }
	public static void setIsDebug(bool isDebug) { s_IsDebug = isDebug; }
	public static void trackAppLaunch()
	{
		if (s_IsDebug) UnityEngine.Debug.Log("AppsFlyer: not available, launch of " + s_AppId + " not tracked");
	}
}
