using UnityEngine;

using System.Security.Cryptography;

using AppDebug;

namespace Zenlavan
{
	/// <summary>
	/// AndroidPaymentSecureKey is the key SettingObject.GetAndroidPaymentPublicKey decrypts with.
	/// </summary>
	public static class GlobalParam
	{
		/// <summary>
		/// const values are copied into the reading code when it is compiled, while the readonly
		/// fields below are read at run time.
		/// </summary>
		public const int GameId = 1000;
		public const bool IsPersistentTemporary = false;

		/// <summary>
		/// マスター暗号化キー
		/// （PackUtility のシード値。パックファイル作成時に、この値とファイルリスト情報を元に暗号化をしています。）
		/// </summary>
		public const uint MasterDataCryptKey = 1809495169;

		/// <summary>
		/// 課金 Android 素材用シークレットキー
		/// </summary>
		public static readonly string AndroidPaymentSecureKey = "YOUR_ANDROID_PAYMENT_SECURE_KEY";

		/// <summary>
		/// SSL 証明書 Android 素材用シークレットキー
		/// </summary>
		public static readonly string AndroidSSLSecureKey = "YOUR_ANDROID_SSL_SECURE_KEY";

		private static bool supportedAndroidStreamingAsset = true;
		public static bool SupportedAndroidStreamingAsset { get { return supportedAndroidStreamingAsset; } }
	}
}
