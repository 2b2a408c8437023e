using System;

using UnityEngine;
using Zenlavan;
using Settings;

using AppDebug;

namespace Zenlavan.WebAPI
{
	// WebAPI環境設定
	// APIで固定する値など
	public static class APIEnvironment
	{
		public const string	SCHEMA_HTTP = "http";
		public const string	SCHEMA_HTTPS = "https";
		
		// APIサーバー
		public static string APIServerURL { get; private set; }
		public static string APIServerURL_SSL { get; private set; }
		
		public static string AppVersion { get; private set; }		// アプリバージョン
		public static string AppVersionType { get; private set; }	// アプリバージョンタイプ
		public static string KPIPlatform { get; private set; }
		public static string LocaleISO639 { get; set; }			// 国際化
		public static bool	IsNotPushNotification { get; set; }

		public static int ProviderId { get; private set; }	// プラットフォームID

		private static bool	_isDefaultHTTP;

		public static EnvironmentSetting.Network_Setting CurrentSetting { get; private set; }

		private static AccountData _accountData = new AccountData();
		public static AccountData AccountData
		{
			get
			{
				lock( _accountData )
				{
					return	_accountData.Clone() as AccountData;
				}
			}
		}

		/**
		 * 初期化
		 */
		public static void Initialize( string appVerType, string kpiPlatform, string localeISO639 = "jpn" )
		{
			SettingObject so = SettingObject.GetInstance();
			AppVersion = so.AppSetting.AppVersion;
			AppVersionType = appVerType;
			KPIPlatform = kpiPlatform;
			LocaleISO639 = localeISO639;
			ProviderId = 2;

			// WebAPI共通インターフェイス初期化
			APICallInterface.Initialize();

			// APIサーバーURLセット
			SetServerEnvironment( so.Current.NetworkSetting, GlobalParam.AndroidSSLSecureKey );
		}

		/// <summary>
		/// Sets the server environment.
		/// </summary>
		public static void SetServerEnvironment( EnvironmentSetting.Network_Setting setting, string sslSecureKey )
		{
			if( setting == null )
			{
				var eSetting = SettingObject.GetInstance().Current;
				setting = eSetting.NetworkSetting;
			}

			CurrentSetting = setting;

			APIServerURL = IOUtility.ReplaceSettingKeywordURL( setting.ServerURL );
			APIServerURL_SSL = IOUtility.ReplaceSettingKeywordURL( setting.ServerURL_SSL );

			bool isEnabledSSL = ( EnvironmentSetting.Network_Setting.SSLCheckModeType.Disable != setting.SSLCheckMode );
			_isDefaultHTTP = setting.IsDefaultHTTP;

			if( !string.IsNullOrEmpty( APIServerURL_SSL ) )
			{
				if( isEnabledSSL )
				{
					bool ignoreRootCheck = ( EnvironmentSetting.Network_Setting.SSLCheckModeType.EnableSSLRootCheck != setting.SSLCheckMode );
					byte[][] sslPublicKeyCodes = GetHttpsPublicKeysBytes( sslSecureKey, setting.AndroidSSLPublicKeyCodes );

					PluginInterface.EnableSSL( APIServerURL_SSL, ignoreRootCheck, sslPublicKeyCodes );
				}
				else
				{
					PluginInterface.DisableSSL( APIServerURL_SSL );
				}
			}

			DebugLog.PrintZenlavan( "WebAPI : APIEnvironment.SerServerURL\n API Server URL:{0}\n SSLCheckMode:{1}", APIServerURL_SSL, setting.SSLCheckMode );
		}

		/**
		 * アカウントデータ設定
		 */
		public static void SetAccountData( AccountData ad )
		{
			if( ad == null )
			{
				return;
			}

			lock( _accountData )
			{
				_accountData.app_id = ad.app_id;
				_accountData.gameuser_id = ad.gameuser_id;
				_accountData.password = ad.password;
				_accountData.secret_code = ad.secret_code;
				_accountData.secure_token = ad.secure_token;
				_accountData.code = ad.code;
				
				AppDebug.Debug.Log( "SetAccountData : \n{0}\n{1}", _accountData.app_id, _accountData.gameuser_id );
			}
		}

		/**
		 * プッシュ通知用端末IDの生成
		 * 
		 * @param	pushID			通知ID	
		 * @param	pushIDType      	通知IDの種類
		 * @param	localeISO639		端末の国際化設定
		 */
		public static void MakePushNotificationId( out string pushID, out string pushIDType, out string localeISO639 )
		{
			localeISO639 = LocaleISO639;
			pushID = string.Empty;
			pushIDType = string.Empty;
			byte[] token = PluginInterface.GetDeviceToken();
			
			// iOSとAndroidのハードコーディング（アプリ開発者向けに公開している関係上、環境変数判定が使えない）
#if UNITY_IOS
			// iOS
			pushIDType = "ios";

			if( ( token != null ) && ( token.Length > 0 ) )
			{
				System.Text.StringBuilder	sb = new System.Text.StringBuilder();
				foreach( byte b in token )
				{
					sb.AppendFormat( "{0:x2}", b );
				}
				pushID = sb.ToString();
			}
#else
			// Android
			pushIDType = "android";

			if( ( token != null ) && ( token.Length > 0 ) )
			{
				pushID = System.Text.Encoding.UTF8.GetString( token );
			}
#endif
			
			if( ! string.IsNullOrEmpty( pushIDType ) && IsNotPushNotification )
			{
				pushIDType = "!" + pushIDType;
			}
		}

		/// <summary>
		/// Gets the https public keys bytes.
		/// </summary>
		public static byte[][] GetHttpsPublicKeysBytes( string secureKey, string[] publicKeyCodes )
		{
			if( ( publicKeyCodes == null ) || ( 0 >= publicKeyCodes.Length ) )
			{
				return null;
			}

			// 復号化された鍵がシリアライズ化されているため、secureKeyもそれに合わせる
			byte[][] listByteCodes = new byte[publicKeyCodes.Length][];
			int pos = 0;
			foreach( string pbKey in publicKeyCodes )
			{
				byte[] codes = Convert.FromBase64String( pbKey );
				PackUtility.CryptDataFromKey( false, codes, 0, codes.Length, secureKey, true, PackUtility.Version.Default );
				listByteCodes[pos++] = codes;
			}

			return listByteCodes;
		}

		/// <summary>
		/// Gets the server URL.
		/// </summary>
		/// <returns>The server URL.</returns>
		public static string GetServerURL( Protocol protocol )
		{
			var url = ( _isDefaultHTTP ) ? APIServerURL : APIServerURL_SSL;

			switch( protocol )
			{
				case Protocol.HTTP: url = APIServerURL; break;
				case Protocol.HTTPS: url = APIServerURL_SSL; break;
			}

			return url;
		}
	}
}
