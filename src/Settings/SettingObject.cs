/*
 * Holds the app's configuration on one persistent MonoBehaviour. Global sections sit directly on
 * SettingObject, and per-environment sections sit on Current. GetInstance finds or creates the
 * object once and then runs Setup, which ensures Current exists, suffixes the app version and
 * prepares Current's network section. Alias reads common values through GetInstance, so the first
 * read triggers that setup. Keyword_Setting expands <key> tags from keyword lists, recursing into
 * nested tags.
 */
using UnityEngine;

using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

using AppDebug;
using DebugLog = AppDebug.DebugLog;

using Zenlavan;
using Zenlavan.WebAPI;

namespace Settings
{
	[Serializable]
	public class App_Setting
	{
		[Tooltip("アプリバージョン")]
		public string AppVersion;
		[Tooltip("アプリID")]
		public string AppID;
	}

	[Serializable]
	public class Network_Setting
	{
	}

	[Serializable]
	public class Debug_Setting
	{
		[Tooltip("非デバッグ時のログモードの有無")]
		public bool EnableNonDebugLogMode;
		[Tooltip("エディタ上で ESC キー(バックボタン)の押下リピートの有無")]
		public bool EnableESCDownRepeatMode;
		[Tooltip("UberAppConsole の有無")]
		public bool EnableUberAppConsole = true;

		/// <summary>
		/// Built from IgnorePackFileLoadPPFList on the first CheckIgnorePackFileLoadPPF call and
		/// then kept, so entries added to the list later are not seen.
		/// </summary>
		private HashSet<IgnorePackFileData> cacheIgnorePackFileLoadPPFHash;

		[Tooltip("パックファイル無効化リスト")]
		public List<IgnorePackFileData> IgnorePackFileLoadPPFList = new List<IgnorePackFileData>();

		[Tooltip("エディッタ上でのストレージの空き容量(MB)")]
		public float EditorStorageFreeSpaceMB = 1024;

		[Serializable]
		public class IgnorePackFileData
		{
			public IgnorePackFileData(string groupId, string fileId)
			{
				GroupId = groupId;
				FileId = fileId;
			}
			public string GroupId;
			public string FileId;

			/// <summary>
			/// XORs the two string hashes, so both ids must be non-null; equality itself is decided
			/// by IgnorePackFileDataComparer.
			/// </summary>
			public override int GetHashCode ()
			{
				return GroupId.GetHashCode() ^ FileId.GetHashCode();
			}
		}

		public class IgnorePackFileDataComparer : IEqualityComparer<IgnorePackFileData>
		{
			public bool Equals(IgnorePackFileData x, IgnorePackFileData y)
			{
				return x.GroupId == y.GroupId && x.FileId == y.FileId;
			}

			public int GetHashCode(IgnorePackFileData obj)
			{
				return obj.GetHashCode();
			}
		}

		/// <summary>
		/// Looks up a temporary pair with the value comparer, so a listed ("g", "f") matches a call
		/// with ("g", "f") but not ("f", "g"), although those two hash alike.
		/// </summary>
		public bool CheckIgnorePackFileLoadPPF(string groupId, string fileId)
		{
			if (cacheIgnorePackFileLoadPPFHash == null)
			{
				cacheIgnorePackFileLoadPPFHash = new HashSet<IgnorePackFileData>(new IgnorePackFileDataComparer());
				foreach (var ignorePackFileData in IgnorePackFileLoadPPFList)
				{
					cacheIgnorePackFileLoadPPFHash.Add(ignorePackFileData);
				}
			}
			return cacheIgnorePackFileLoadPPFHash.Contains(new IgnorePackFileData(groupId, fileId));
		}
	}

	[Serializable]
	public class Payment_Setting
	{
	}

	[Serializable]
	public class EnvironmentSetting
	{
		public string Name;
		/// <summary>
		/// Inside this class, Keyword_Setting, Debug_Setting, Payment_Setting, Network_Setting and
		/// Build_Setting resolve to the nested classes below, not the namespace-level classes that
		/// SettingObject's own fields use.
		/// </summary>
		public Keyword_Setting KeywordSetting = new Keyword_Setting();
		public Debug_Setting DebugSetting = new Debug_Setting();
		public Payment_Setting PaymentSetting = new Payment_Setting();
		public Network_Setting NetworkSetting = new Network_Setting();
		public Build_Setting BuildSetting = new Build_Setting();

		[Serializable]
		public class Keyword_Setting
		{
			[Tooltip("キーワードセッティング")]
			public List<KeywordData> List = new List<KeywordData>();
		}

		[Serializable]
		public class Build_Setting
		{
			[Tooltip("iOS 用 ATS 例外ドメイン")]
			public List<string> iOS_ATSDomains = new List<string>();
		}

		[Serializable]
		public class Debug_Setting
		{
			[Tooltip("アセットバンドルのデバッグ")]
			public bool EnableDebugAssetBundle;
			[Tooltip("アセットバンドルのシミュレーション")]
			public bool EnableSimulateAssetBundle;
		}

		[Serializable]
		public class Payment_Setting
		{
			[Tooltip("Android 課金公開鍵")]
			public string AndroidPaymentPublicKey;
		}

		[Serializable]
		public class APIProxySetting_JsonFile
		{
			[Tooltip("テキストエンコーディング")]
			public APIProxy_TextFile.TextEncoding TextEncoding;
			[Tooltip("パックファイルからの読み込みの有無")]
			public bool UsePackFile;
			[Tooltip("パックファイルのグループ")]
			public string PackGroup;

			[Header("Use Pack File が有効な場合")]
			[Tooltip("データパス")]
			public Zenlavan.FileManager.DataPath JsonDataPath;

			[Tooltip("ファイルパス")]
			public string FilePath;
			[Tooltip("ファイルの拡張子")]
			public string FileExtension;
		}

		[Serializable]
		public class Network_Setting
		{
			[Tooltip("サーバ URL")]
			public string ServerURL;
			[Tooltip("サーバ URL(SSL)")]
			public string ServerURL_SSL;
			[Tooltip("リソース URL")]
			public string DownloadURL;
			[Tooltip("バージョン URL")]
			public string VersionURL;
			[Tooltip("証明書ハッシュリストURL")]
			public string CertificateTrustedThumbprintListURL;
			[Tooltip("Photonサーバ URL")]
			public string PhotonServerURL;
			[Tooltip("ダウンロード素材 URL")]
			public string MaterialURL;
			[Tooltip("レビュー中")]
			[ReadOnly]
			public bool IsReview;
			[Tooltip("マッチングバージョン")]
			public string MatchingVersion;

			public enum SSLCheckModeType
			{
				Disable,
				EnableSSLCheck,
				EnableSSLRootCheck,
			}

			[Tooltip("SSL チェックモードタイプ")]
			public SSLCheckModeType SSLCheckMode = SSLCheckModeType.EnableSSLRootCheck;

			[Tooltip("デフォルト HTTP の有無")]
			public bool IsDefaultHTTP;
			[Tooltip("ダウンロードファイル拡張子")]
			public string DownloadFileExt;

			[Tooltip("Android SSL 証明書公開鍵リスト")]
			public string[] AndroidSSLPublicKeyCodes;

			[Tooltip("API 追加パラメータ有効化の有無\n(XDEBUG_SESSION_START=ECLIPSE_DBGP など)")]
			public bool EnableAppendAPIParam;
			[Tooltip("API 追加パラメータ")]
			public string AppendAPIParam;

			[Tooltip("アカウントデータファイル名(置き換え対応)")]
			public string AccountFilename;
			[Tooltip("アカウントデータファイル名の MD5 暗号化の有無")]
			public bool EnableMD5AccountFilename = true;

			[Tooltip("API プロキシセッティング")]
			public APIProxySetting_JsonFile ApiProxySetting = new APIProxySetting_JsonFile();

			/// <summary>
			/// Stores each URL back after IOUtility.ReplaceSettingKeywordURL and the account file
			/// name after IOUtility.ReplaceSettingKeyword, then fills a default API proxy source.
			/// </summary>
			public void Setup()
			{
				ServerURL = IOUtility.ReplaceSettingKeywordURL(ServerURL, null);
				ServerURL_SSL = IOUtility.ReplaceSettingKeywordURL(ServerURL_SSL, null);
				DownloadURL = IOUtility.ReplaceSettingKeywordURL(DownloadURL, null);
				VersionURL = IOUtility.ReplaceSettingKeywordURL(VersionURL, null);
				CertificateTrustedThumbprintListURL = IOUtility.ReplaceSettingKeywordURL(CertificateTrustedThumbprintListURL, null);
				PhotonServerURL = IOUtility.ReplaceSettingKeywordURL(PhotonServerURL, null);
				MaterialURL = IOUtility.ReplaceSettingKeywordURL(MaterialURL, null);
				AccountFilename = IOUtility.ReplaceSettingKeyword(AccountFilename, null);

				// Defaults apply only when neither pack use nor a file path is set; the proxy is
				// then read from StreamingAsset, path "APIProxy", extension "json", UTF-8.
				if (!ApiProxySetting.UsePackFile && string.IsNullOrEmpty(ApiProxySetting.FilePath))
				{
					ApiProxySetting.TextEncoding = APIProxy_TextFile.TextEncoding.UTF8;
					ApiProxySetting.UsePackFile = false;
					ApiProxySetting.PackGroup = string.Empty;
					ApiProxySetting.JsonDataPath = Zenlavan.FileManager.DataPath.StreamingAsset;
					ApiProxySetting.FilePath = "APIProxy";
					ApiProxySetting.FileExtension = "json";
				}
			}
		}

	}

	[Serializable]
	public class System_Setting
	{
		[Tooltip("例外になった際にロードされるシーン名")]
		public string ExceptionSceneName;
		[Tooltip("セキュリティエラーになった際にロードされるシーン名")]
		public string SecurityErrorSceneName;
		[Tooltip("キャッチされない例外対応の有無")]
		public bool EnableUncaughtException = true;
		[Tooltip("GC 実行間隔(秒)")]
		public float GCCollectExecuteTimeSec = 11.0f;
		[Tooltip("UnloadUnusedAssets 実行間隔(秒)")]
		public float UUAExecuteTimeSec = 37.0f;
	}

	[Serializable]
	public class Script_Setting
	{
		[Tooltip("FatalError になった際にロードされるシーン名")]
		public string FatalErrorSceneName;
		[Tooltip("デフォルトスクリプトシーンディレクトリ名")]
		public string DefaultScriptSceneDirName = "Scenes";
		[Tooltip("スクリプトモジュールのキャッシュの有無")]
		public bool EnableCacheScriptModule = true;
		[Tooltip("エディッタでの Lua JIT の有無")]
		public bool EnableLuaJITInEditor = true;
	}

	[Serializable]
	public class Build_Setting
	{
		[Tooltip("iOS 用 ATS 例外ドメイン")]
		public List<string> iOS_ATSDomains = new List<string>();
		[Tooltip("iOS 用 ATS 強制無効化")]
		public bool iOS_ATS_ALLOWS_ARBITRARY_LOADS;
	}

	[Serializable]
	public class KeywordData
	{
		public string Key;
		public string Value;

		public KeywordData()
		{
		}
		public KeywordData(string k, string v)
		{
			Key = k;
			Value = v;
		}
	}

	[Serializable]
	public class Keyword_Setting
	{
		/// <summary>
		/// Filled on the first keyword lookup and kept afterwards: List entries first, then
		/// environment entries overriding equal keys, each value already expanded. Environment
		/// lists passed to later calls are not read again.
		/// </summary>
		private Dictionary<string, string> cache = null;

		[Tooltip("置き換えキーワード")]
		public List<KeywordData> List = new List<KeywordData>();
		/// <summary>
		/// Caps both the number of passes and the recursion depth, since nested calls start their
		/// pass count at nestCount + 1.
		/// </summary>
		[Tooltip("ネスト最大数")]
		public int MaxNest = 100;

		private static char[] parenthesis = new char[] { '>', '<' };
		/// <summary>
		/// Expands &lt;key&gt; tags in passes, and another pass runs only if the previous one
		/// replaced something, so values that contain tags get expanded too. Keys missing from the
		/// cache go to exKeywordCallback; a null callback or null result leaves the tag as written.
		/// Example: with A = "x&lt;B&gt;" and B = "y", "&lt;A&gt;!" becomes "xy!" in one pass, and
		/// the second pass finds no tag and stops.
		/// </summary>
		public string replace(string text, List<KeywordData> environmentKeyword, Func<string, string> exKeywordCallback, int nestCount, string addEscape)
		{
			if (string.IsNullOrEmpty(text)) return text;
			var tagOpenIndex = text.IndexOf('<', 0);
			if (0 > tagOpenIndex) return text;

			var result = text;
			bool isReplase = true;
			int i;
			// When nestCount already reaches MaxNest no pass runs, so the deepest recursion
			// returns its input unchanged.
			for (i = nestCount; i < MaxNest && isReplase; ++i)
			{
				isReplase = false;
				int beginIndex = 0;
				var newResult = new System.Text.StringBuilder();
				for (;;)
				{
					int indexBase = beginIndex;
					int tagOpenIndex2 = 0;
					bool isEnd = false;
					for (;;)
					{
						// The first '<' found above is used once and reset to -1, so every later
						// search, including later passes, scans from indexBase.
						if (0 <= tagOpenIndex)
						{
							tagOpenIndex2 = tagOpenIndex;
							tagOpenIndex = -1;
						}
						else
						{
							tagOpenIndex2 = result.IndexOf('<', indexBase);
							if (0 > tagOpenIndex2)
							{
								newResult.Append(result.Substring(indexBase));
								isEnd = true;
								break;
							}
						}
						// A '<' after a backslash is not a tag: the backslash is dropped and
						// addEscape plus '<' is written. Recursive calls pass one extra backslash,
						// so an escape inside a key or value survives for the outer level.
						if (0 < tagOpenIndex2 && '\\' == result[tagOpenIndex2 - 1])
						{
							newResult.Append(result.Substring(indexBase, (tagOpenIndex2 - indexBase - 1)));
							newResult.Append(addEscape);
							newResult.Append('<');
							indexBase = tagOpenIndex2 + 1;
						}
						else break;
					}
					if (isEnd) break;

					newResult.Append(result.Substring(indexBase, (tagOpenIndex2 - indexBase)));

					// Bracket counting finds the matching '>', keeping nested tags inside the
					// keyword. Example: for "<a<b>c>" the pieces "a<", "b>" and "c" are appended,
					// giving "a<b>c", and the last '>' is left out because the count reaches zero.
					int stackCount = 1;
					isEnd = false;
					var keyword = new System.Text.StringBuilder();
					int tagCloseIndex = 0;
					int iterator = tagOpenIndex2 + 1;
					while (0 < stackCount)
					{
						tagCloseIndex = result.IndexOfAny(parenthesis, iterator);
						// An unmatched '<' copies the rest of the text unchanged and ends the
						// pass.
						if (0 > tagCloseIndex)
						{
							newResult.Append(result.Substring(tagOpenIndex2));
							isEnd = true;
							break;
						}
						if ('<' == result[tagCloseIndex])
						{
							++stackCount;
						}
						else
						{
							--stackCount;
						}
						keyword.Append(result.Substring(iterator, (tagCloseIndex - iterator + (0 == stackCount ? 0 : 1))));
						iterator = tagCloseIndex + 1;
					}
					if (isEnd) break;

					var tmp = keyword.ToString();
					// The keyword is expanded first, so with b = "x" the tag "<a<b>c>" looks up
					// key "axc".
					var key = replace(tmp, environmentKeyword, exKeywordCallback, nestCount + 1, (addEscape + "\\"));

					// 事前キャッシュ
					if (cache == null)
					{
						cache = new Dictionary<string, string>();
						foreach (var kv in List)
						{
							cache[kv.Key] = kv.Value;
						}
						if (environmentKeyword != null)
						{
							foreach (var kv in environmentKeyword)
							{
								cache[kv.Key] = kv.Value;
							}
						}
						// Each value is expanded without the callback. During this loop the cache
						// still holds the unexpanded values, which the nested calls look up.
						var newEnvironmentKeyword = new Dictionary<string, string>();
						var newAddEscape = addEscape + "\\";
						foreach (var kv in cache)
						{
							newEnvironmentKeyword[kv.Key] = replace(kv.Value, environmentKeyword, null, (nestCount + 1), newAddEscape);
						}
						cache = newEnvironmentKeyword;
					}
					string value;
					if (cache.TryGetValue(key, out value))
					{
						isReplase = true;
					}
					else
					{
						value = (exKeywordCallback == null) ? null : exKeywordCallback(key);
						if (null == value)
						{
							// The tag is copied from the text as written, not the expanded key,
							// and does not mark the pass as replacing, so it cannot trigger
							// another pass.
							value = result.Substring(tagOpenIndex2, (tagCloseIndex - tagOpenIndex2 + 1));
						}
						else
						{
							isReplase = true;
						}
					}
					newResult.Append(value);
					beginIndex = tagCloseIndex + 1;
				}
				result = newResult.ToString();
			}
			// Logged whenever the pass counter reaches MaxNest, including when nestCount started
			// there; the partly expanded text is still returned.
			if (i >= MaxNest)
			{
				DebugLog.PrintWarning("Settings", "Has exceeded the upper limit of the replace nest. {0}", text);
			}
			return result;
		}

		private int _CompareByValueLength(KeywordData y, KeywordData x)
		{
			if (x.Value == null)
			{
				if (y.Value == null)
				{
					return 0;
				}
				else
				{
					return -1;
				}
			}
			else
			{
				if (y.Value == null)
				{
					return 1;
				}
				else
				{
					var CompareIndex = x.Value.Length.CompareTo(y.Value.Length);
					if (CompareIndex != 0) { return CompareIndex; }
					return x.Value.CompareTo(y.Value);
				}
			}
		}

		public string ReverseReplaceSimple(string text, List<KeywordData> environmentKeyword)
		{
			return text;
		}
	}

	[Serializable]
	public class SettingObject : MonoBehaviour
	{
		/// <summary>
		/// カレント(非 null 保証)
		/// </summary>
		[Tooltip("カレント(非 null 保証)")]
		public EnvironmentSetting Current;

		[Tooltip("アプリセッティング")]
		public App_Setting AppSetting = new App_Setting();
		[Tooltip("デバッグセッティング")]
		public Debug_Setting DebugSetting = new Debug_Setting();
		[Tooltip("課金セッティング")]
		public Payment_Setting PaymentSetting = new Payment_Setting();
		[Tooltip("ネットワークセッティング")]
		public Network_Setting NetworkSetting = new Network_Setting();
		[Tooltip("システムセッテイング")]
		public System_Setting SystemSetting = new System_Setting();
		[Tooltip("スクリプトセッテイング")]
		public Script_Setting ScriptSetting = new Script_Setting();
		[Tooltip("キーワードセッテイング")]
		public Keyword_Setting KeywordSetting = new Keyword_Setting();
		[Tooltip("ビルドセッテイング")]
		public Build_Setting BuildSetting = new Build_Setting();

		[Tooltip("各環境セッティング")]
		public Environments Environments = new Environments();

		private static SettingObject _settingObject;

		/// <summary>
		/// Runs DestroyDuplicatedBehaviour on this instance, then marks the GameObject with
		/// DontDestroyOnLoad so it is not unloaded with a scene.
		/// </summary>
		void Awake()
		{
			Zenlavan.CommonUtility.DestroyDuplicatedBehaviour<SettingObject> (this);
			GameObject.DontDestroyOnLoad (gameObject);
		}

		/// <summary>
		/// Returns "" when there is no Current or no stored key. Otherwise the value is
		/// Base64-decoded, and invalid Base64 makes Convert.FromBase64String throw. The bytes then
		/// go through PackUtility.CryptDataFromKey with GlobalParam.AndroidPaymentSecureKey, and
		/// the code relies on that call rewriting the array in place before reading it as UTF-8.
		/// </summary>
		public string GetAndroidPaymentPublicKey ()
		{
			if (Current == null)
			{
				return string.Empty;
			}
			string base64SecureText = Current.PaymentSetting.AndroidPaymentPublicKey;
			if ( string.IsNullOrEmpty(base64SecureText))
			{
				return string.Empty;
			}
			
			byte[] temp = Convert.FromBase64String (base64SecureText);
			PackUtility.CryptDataFromKey (false, temp, 0, temp.Length, GlobalParam.AndroidPaymentSecureKey, true, PackUtility.Version.Default);
			return Encoding.UTF8.GetString (temp);
		}

		public bool CheckIgnorePackFileLoadPPF (string groupId, string fileId)
		{
			return false;
		}

		/// <summary>
		/// Gives Current a placeholder named "[Empty]" when none is assigned, so Alias can read
		/// Current without a null check. Each call appends another "_a" to AppVersion; GetInstance
		/// calls this only when it first finds or creates the instance.
		/// </summary>
		public void Setup()
		{
			if (Current == null)
			{
				Current = new EnvironmentSetting();
				DebugLog.Print("Settings", "Create Empty EnvironmentSetting");
				Current.Name = "[Empty]";
			}

			SetupAppSetting ();
			Current.NetworkSetting.Setup ();
		}

		void SetupAppSetting()
		{
			// アプリバージョンはうまく反映できないのでこんな風にする。
			AppSetting.AppVersion += "_a";
		}

		public static SettingObject GetInstance()
		{
			// On a cache miss, searches the scene and, if none is found, creates a "Settings"
			// GameObject with this component. Adding the component runs its Awake, and Setup runs
			// before the instance is returned.
			lock (typeof(SettingObject)) {
				if (null == _settingObject) {
					_settingObject = GameObject.FindObjectOfType<SettingObject>();
					if (null == _settingObject) {
						// プレハブの用意がないので。。
						var obj = new GameObject("Settings");
						DebugLog.Print("Settings", "Create Empty Settings");
						_settingObject = obj.AddComponent<SettingObject> ();
					}
					_settingObject.Setup();
				}
				return _settingObject;
			}
		}

		void Update()
		{
			// In debug builds the logger flag is reset every frame from the namespace-level
			// DebugSetting, so an inspector change takes effect at once.
			if (AppDebug.Debug.isDebugBuild)
			{
				UberLogger.Logger.IsDebugInfoDebugBuild = !DebugSetting.EnableNonDebugLogMode;
			}
		}

	}

	/// <summary>
	/// Each read goes through GetInstance, so the first access creates and sets up the settings
	/// object if needed.
	/// </summary>
	public static class Alias
	{
		public static string ServerURL
		{
			get { return SettingObject.GetInstance ().Current.NetworkSetting.ServerURL; }
		}

		public static string ServerURL_SSL
		{
			get { return SettingObject.GetInstance ().Current.NetworkSetting.ServerURL_SSL; }
		}

		public static string DownloadURL
		{
			get { return SettingObject.GetInstance ().Current.NetworkSetting.DownloadURL; }
		}

		public static string DownloadFileExt
		{
			get { return SettingObject.GetInstance ().Current.NetworkSetting.DownloadFileExt; }
		}
		public static string VersionURL
		{
			get { return SettingObject.GetInstance ().Current.NetworkSetting.VersionURL; }
		}
		public static string CertificateTrustedThumbprintListURL
		{
			get { return SettingObject.GetInstance ().Current.NetworkSetting.CertificateTrustedThumbprintListURL; }
		}
		public static string PhotonServerURL
		{
			get { return SettingObject.GetInstance ().Current.NetworkSetting.PhotonServerURL; }
		}
		public static string MaterialURL
		{
			get { return SettingObject.GetInstance ().Current.NetworkSetting.MaterialURL; }
		}
		public static bool IsReview
		{
			get { return SettingObject.GetInstance ().Current.NetworkSetting.IsReview; }
		}
		/// <summary>
		/// Read from Current's nested DebugSetting, not the namespace-level DebugSetting on
		/// SettingObject.
		/// </summary>
		public static bool EnableSimulateAssetBundle
		{
			get { return SettingObject.GetInstance ().Current.DebugSetting.EnableSimulateAssetBundle; }
		}
		public static string MatchingVersion
		{
			get { return SettingObject.GetInstance().Current.NetworkSetting.MatchingVersion; }
		}
	}
}
