namespace App
{
	/// <summary>
	/// Camera rates and sensitivities picked by the 1-based option settings (default 4 = 1.0).
	/// </summary>
	public static class ConfigDefine
	{
		/// <summary>
		/// A setting n reads entry n-1, so 4 gives 1.0. Each table has seven entries, for settings
		/// 1-7.
		/// </summary>
		public static readonly float[] CamLRRate		= { 0.4f, 0.6f, 0.8f, 1.0f, 1.25f, 1.5f, 2.0f };
		public static readonly float[] CamUDRate		= { 0.4f, 0.6f, 0.8f, 1.0f, 1.25f, 1.5f, 2.0f };
		public static readonly float[] CamAimLRRate		= { 0.4f, 0.6f, 0.8f, 1.0f, 1.25f, 1.5f, 2.0f };
		public static readonly float[] CamAimUDRate		= { 0.4f, 0.6f, 0.8f, 1.0f, 1.25f, 1.5f, 2.0f };
		public static readonly float[] CamLRSensitive	= { 0.4f, 0.6f, 0.8f, 1.0f, 1.25f, 1.5f, 2.0f };
		public static readonly float[] CamUDSensitive	= { 0.4f, 0.6f, 0.8f, 1.0f, 1.25f, 1.5f, 2.0f };
	}
}
