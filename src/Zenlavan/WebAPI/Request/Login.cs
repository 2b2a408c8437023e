/*
 * Builds the Login and Relogin requests. Login sends the app version, optionally joined with the
 * data version, plus the stored account credentials, locale and push notification IDs. Relogin
 * sends only the app ID and a session_id2 placeholder. Both set their credentials in InitParam,
 * which runs inside the base constructor before the constructor body. The saved account's file
 * name is also worked out here from the network setting.
 */
#define UNITY_EDITOR_LOG

using UnityEngine;
using LitJson;

using System.Text;

using AppDebug;

using Zenlavan.WebAPI;

namespace Zenlavan.WebAPI.Request
{
	/// <summary>
	/// ログイン リクエスト
	/// </summary>
	public class Login : RequestBase
	{
		/// <summary>Version of the saved account file.</summary>
		public const string ACCOUNT_DATA_VERSION = "1";

		/// <summary>The saved account's file name: the setting's AccountFilename, as MD5 when so set.</summary>
		public static string GetAccountDataFileName()
		{
			// A null AccountFilename is hashed as an empty string when MD5 is on, and returned as
			// null when it is off.
			var setting = global::Settings.SettingObject.GetInstance().Current.NetworkSetting;
			return setting.EnableMD5AccountFilename ? CommonUtility.MakeMD5String(Encoding.UTF8.GetBytes(setting.AccountFilename ?? string.Empty)) : setting.AccountFilename;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="isResourceCheck">リソースバージョンも送信するか</param>
		/// <param name="requestNotification">リクエスト前処理通知クラス</param>
		/// <param name="responseNotification">レスポンス通知クラス</param>
		public Login(bool isResourceCheck, IAPIRequestNotification requestNotification, IAPIResponseNotification responseNotification)
			: base("Login", paramList: null, requestNotification: requestNotification, responseNotification: responseNotification, dummy: 0)
		{
			// With AppVersion "1.2.0" and data version "345" this sends "1.2.0*345"; without the
			// resource check it sends "1.2.0". An empty data version leaves a trailing "*".
			StringBuilder versionString = new StringBuilder(APIEnvironment.AppVersion);
			if (isResourceCheck)
			{
				versionString.AppendFormat("*{0}", this.getResourceVersion());
			}
			this.SetParam("version", versionString.ToString());
			this.SetParam("version_type", APIEnvironment.AppVersionType);
		}

		/// <summary>
		/// リソースバージョンの生成
		/// </summary>
		/// <returns></returns>
		protected virtual string getResourceVersion()
		{
			// Falls back to an empty string when the stored version info is not an
			// OrthodoxVersionInfo or has no data version.
			OrthodoxVersionInfo info = APIConnection.VersionInfo as OrthodoxVersionInfo;
			string dataVersion = string.Empty;
			if (info != null && !string.IsNullOrEmpty(info.DataVersion))
			{
				dataVersion = info.DataVersion;
			}
			return dataVersion;
		}

		/// <summary>
		/// APIコール時にパラメータを初期化する
		/// </summary>
		/// <returns>変更が成功したらtrue</returns>
		public override bool InitParam()
		{
			// RequestBase has already set app_id from the same account, so setting it again below
			// stores the same value and logs no overwrite warning.
			if (!base.InitParam()) { return false; }
			AccountData account = APIEnvironment.AccountData;
			
			// The account data must be set before a Login is built, since its fields are read here
			// during construction.
			this.SetParam("app_id", account.app_id);
			this.SetParam("gameuser_id", account.gameuser_id);
			this.SetParam("password", account.password);

			string localeIso639, pushId, pushIdType;
			APIEnvironment.MakePushNotificationId(out pushId, out pushIdType, out localeIso639);

			this.SetParam("locale_iso639", localeIso639);
			this.SetParam("push_id", pushId);
			this.SetParam("push_id_type", pushIdType);

			// Debug builds add one extra flag parameter with value "1".
			if (AppDebug.Debug.isDebugBuild)
			{
				this.SetParam("efcvh_cvjme", "1");
			}

			return true;
		}
	}

	/// <summary>
	/// セッション再取得 リクエスト
	/// </summary>
	public class Relogin : RequestBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="requestNotification">リクエスト前処理通知クラス</param>
		/// <param name="responseNotification">レスポンス通知クラス</param>
		public Relogin(IAPIRequestNotification requestNotification, IAPIResponseNotification responseNotification) : base("Relogin", paramList: null, requestNotification: requestNotification, responseNotification: responseNotification, dummy: 0) { }

		/// <summary>
		/// APIコール時にパラメータを初期化する
		/// </summary>
		/// <returns>変更が成功したらtrue</returns>
		public override bool InitParam()
		{
			// Also keeps RequestBase's app_id, session_id placeholder and kpi_platform.
			if (!base.InitParam()) { return false; }
			AccountData account = APIEnvironment.AccountData;
			
			this.SetParam("app_id", account.app_id);
			// A null value is stored as "" and is replaced with the current session_id2 when the
			// default handler builds the form.
			this.SetParam("session_id2", null);

			return true;
		}
	}
}
