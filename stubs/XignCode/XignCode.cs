// Stand-in for the XIGNCODE anti-cheat plugin: a service with no place here; nothing is scanned, so nothing is ever found.
namespace XignCode
{
	/// <summary>The plugin's engine as it answers on a device where it finds nothing.</summary>
	public static class XignCodePlugin
	{
		/// <summary>The engine's cookie for the server's seed: "seed:status", status 0 meaning nothing was found.</summary>
		public static string GetCookie(string seed)
		{
			return seed + ":0";
		}
	}
}
