/*
 * Holds one WebAPI request: its name, protocol, timeout flag, a string parameter table and
 * optional request and response hooks, given either as C# interfaces or as Lua BindFunctions.
 * Constructors fill the table through the virtual InitParam and then through the passed APIParam
 * list. Subclass parameter setup therefore runs before the subclass constructor body. Before
 * sending, CallRequestNotification lets the hook turn the table into a WWWForm. After the reply,
 * CallResponseNotification lets it return follow-up work. Enumerating a request yields its
 * parameter pairs; DefaultNetworkHandler relies on that to build the form.
 */
#define UNITY_EDITOR_LOG

using UnityEngine;
using LitJson;

using System;
using System.Collections;
using System.Collections.Generic;
using AppDebug;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// WebAPIリクエスト情報
	/// </summary>
	public class APIRequest : IEnumerable
	{
		/// <summary>
		/// WebAPI名を取得
		/// </summary>
		public string APIName { get; private set; }

		/// <summary>
		/// タイムアウトを使用するか？
		/// </summary>
		public bool IsUseTimeout { get; private set; }

		/// <summary>
		/// API通信プロトコルを取得
		/// </summary>
		public Protocol Protocol { get; private set; }

		/// <summary>
		/// レスポンスのデバッグ出力を行うか
		/// </summary>
		public bool IsEndDump { get; set; }

		/// <summary>
		/// リクエストデータはデバッグ出力するか
		/// </summary>
		public bool IsDataDump { get; set; }

		/// <summary>
		/// request notification delegate
		/// </summary>
		private IAPIRequestNotification _requestNotification;
		
		/// <summary>
		/// response notification delegate
		/// </summary>
		private IAPIResponseNotification _responseNotification;
		
		/// <summary>
		/// request notification lua delegate
		/// </summary>
		private BindFunction _luaRequestNotification;
		
		/// <summary>
		/// response notification lua delegate
		/// </summary>
		private BindFunction _luaResponseNotification;
		
		/// <summary>
		/// WebAPIパラメータ
		/// </summary>
		private Dictionary<string,string> _apiParam = new Dictionary<string,string>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="apiName">WebAPI名</param>
		/// <param name="paramList">WebAPIに渡すパラメータ</param>
		/// <param name="requestNotification">リクエスト直前に実行する処理</param>
		/// <param name="responseNotification">レスポンス受信直後に実行する処理</param>
		/// <param name="dummy"> dummy</param>
		public APIRequest(string apiName, APIParam[] paramList, IAPIRequestNotification requestNotification, IAPIResponseNotification responseNotification,int dummy)
			: this(apiName, paramList, Protocol.DEFAULT, true, requestNotification, responseNotification, dummy)
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="apiName">WebAPI名</param>
		/// <param name="paramList">WebAPIに渡すパラメータ</param>
		/// <param name="requestNotification">リクエスト直前に実行する処理(lua)</param>
		/// <param name="responseNotification">レスポンス受信直後に実行する処理(lua)</param>
		public APIRequest(string apiName, APIParam[] paramList, BindFunction requestNotification, BindFunction responseNotification)
			: this(apiName, paramList, Protocol.DEFAULT, true, requestNotification, responseNotification)
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="apiName">WebAPI名</param>
		/// <param name="paramList">WebAPIに渡すパラメータ</param>
		/// <param name="protocol">通信プロトコル</param>
		/// <param name="isUseTimeout">タイムアウトを使用するか</param>
		/// <param name="requestNotification">リクエスト直前に実行する処理</param>
		/// <param name="responseNotification">レスポンス受信直後に実行する処理</param>
		/// <param name="dummy"> dummy</param>
		public APIRequest(string apiName, APIParam[] paramList, Protocol protocol, bool isUseTimeout, IAPIRequestNotification requestNotification, IAPIResponseNotification responseNotification,int dummy)
		{
			// Each constructor sets only one pair of hooks. The trailing int is never read, but
			// its presence decides which constructor a call with null hooks binds to.
			_initialize(apiName, paramList, protocol, isUseTimeout);
			_requestNotification = requestNotification;
			_responseNotification = responseNotification;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="apiName">WebAPI名</param>
		/// <param name="paramList">WebAPIに渡すパラメータ</param>
		/// <param name="protocol">通信プロトコル</param>
		/// <param name="isUseTimeout">タイムアウトを使用するか</param>
		/// <param name="requestNotification">リクエスト直前に実行する処理(lua)</param>
		/// <param name="responseNotification">レスポンス受信直後に実行する処理(lua)</param>
		public APIRequest(string apiName, APIParam[] paramList, Protocol protocol, bool isUseTimeout, BindFunction requestNotification,BindFunction responseNotification)
		{
			// With Lua hooks set, the two Call methods use them ahead of any interface hooks.
			_initialize(apiName, paramList, protocol, isUseTimeout);
			_luaRequestNotification = requestNotification;
			_luaResponseNotification = responseNotification;
		}

		/// <summary>
		/// Initialize()
		/// </summary>
		private void _initialize(string apiName, APIParam[] paramList, Protocol protocol, bool isUseTimeout)
		{
			this.APIName	= apiName;
			this.Protocol	= protocol;
			this.IsUseTimeout = isUseTimeout;
			// Both dump flags start on; callers switch them off after construction.
			this.IsEndDump	= true;
			this.IsDataDump = true;

			// InitParam is virtual and is called from this constructor path, so an override runs
			// before the derived constructor's body. Values the caller passes in paramList are
			// applied after it and can replace them.
			this.InitParam();

			if (paramList != null)
			{
				for (int i = 0; i < paramList.Length; i++)
				{
					this.SetParam(paramList[i]);
				}
			}
		}

		/// <summary>
		/// APIコール時にパラメータを初期化する
		/// </summary>
		/// <returns>変更が成功したらtrue</returns>
		public virtual bool InitParam()
		{
			// Overrides call this first and stop if it returns false, then add their fixed
			// parameters to the emptied table.
			this._apiParam.Clear();
			return true;
		}

		/// <summary>
		/// パラメータを設定
		/// </summary>
		public void SetParam(string key, string value, bool ignoreWarning = false)
		{
			// Empty keys are rejected with an error log and never stored, so the table never holds
			// an empty key.
			if (string.IsNullOrEmpty(key))
			{
				DebugLog.PrintErrorZenlavan("key is null or empty");
				return;
			}

			// The warning fires only when an existing key gets a different value. Setting "a" to
			// "1" and then to "2" logs "overwrite `a` value:`1` => `2`" and stores "2"; setting
			// "1" twice is silent.
			if (this._apiParam.ContainsKey(key) && !ignoreWarning && value != this._apiParam[key])
			{
				DebugLog.PrintWarningZenlavan("overwrite `{0}` value:`{1}` => `{2}`", key, this._apiParam[key], value);
			}
			// A null value is stored as an empty string. Callers use null as a placeholder that
			// the request hook later fills, for example for session_id.
			this._apiParam[key] = value ?? string.Empty;
		}

		/// <summary>
		/// パラメータを設定
		/// </summary>
		public void SetParam(string key, int value)
		{
			// The uint and ulong overloads below are hidden from Lua, so scripts reach those types
			// through the SetParam_uint and SetParam_ulong names instead.
			SetParam(key, value.ToString(), false);
		}

		/// <summary>
		/// パラメータを設定
		/// </summary>
		[SLua.DoNotToLua()]
		public void SetParam(string key, uint value)
		{
			SetParam(key, value.ToString(), false);
		}

		/// <summary>
		/// パラメータを設定
		/// </summary>
		[SLua.DoNotToLua()]
		public void SetParam(string key, ulong value)
		{
			SetParam(key, value.ToString(), false);
		}

		/// <summary>
		/// パラメータを設定
		/// </summary>
		public void SetParam_uint(string key, uint value)
		{
			SetParam(key, value.ToString(), false);
		}

		/// <summary>
		/// パラメータを設定
		/// </summary>
		public void SetParam_ulong(string key, ulong value)
		{
			SetParam(key, value.ToString(), false);
		}

		/// <summary>
		/// パラメータを設定
		/// </summary>
		public void SetParam_float(string key, float value)
		{
			// The invariant culture keeps the decimal point fixed, so 1.5f is always sent as "1.5"
			// whatever the device locale.
			SetParam(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
		}

		/// <summary>
		/// パラメータを設定
		/// </summary>
		public void SetParam(APIParam param)
		{
			SetParam(param.key, param.value, false);
		}

		/// <summary>
		/// サーバー負荷待ち時間指定を無効化する
		/// </summary>
		public void SetIgnoreSVC(bool isIgnore)
		{
			// Passing false removes the key, and does nothing when it was never set.
			if (isIgnore)
			{
				SetParam("ignore_svc", "1");
			}
			else if (_apiParam.ContainsKey("ignore_svc"))
			{
				_apiParam.Remove("ignore_svc");
			}
		}

		/// <summary>
		/// 設定済みパラメータ数を取得
		/// </summary>
		public int GetParamCount()
		{
			return this._apiParam.Count;
		}

		/// <summary>
		/// パラメータを取得
		/// </summary>
		[SLua.DoNotToLua()]
		public bool GetParam(string key, out string value)
		{
			// Returns false both for an empty key and for a key that was never set; a key set to
			// null reads back as "".
			if (string.IsNullOrEmpty(key))
			{
				DebugLog.PrintErrorZenlavan("`{0}` is null or empty", key);
				value = null;
				return false;
			}

			return this._apiParam.TryGetValue(key, out value);
		}

		/// <summary>
		/// パラメータを取得
		/// </summary>
		public string GetParam(string key)
		{
			// Returns null for both a missing key and an empty key, unlike a key that was set,
			// which never reads back as null.
			if (string.IsNullOrEmpty(key))
			{
				DebugLog.PrintErrorZenlavan("`{0}` is null or empty", key);
				return null;
			}

			string val;
			this._apiParam.TryGetValue(key, out val);
			return val;
		}

		/// <summary>
		/// 設定済みパラメータを取得
		/// </summary>
		public KeyValuePair<string, string>[] GetParams()
		{
			// The array is a snapshot of the table; changing it does not change the request.
			ICollection<KeyValuePair<string, string>> dic = this._apiParam;
			var ret = new KeyValuePair<string, string>[this._apiParam.Count];
			if (null != dic)
			{
				dic.CopyTo(ret, 0);
			}
			return ret;
		}

		/// <summary>
		/// リクエスト直前に呼び出される
		/// </summary>
		/// <returns>リクエスト直前に送信されるパラメータ</returns>
		public WWWForm CallRequestNotification(SessionData sessionData, System.Text.StringBuilder dbgLog)
		{
			WWWForm retForm = null;
			// With no session data, neither hook runs and no form is produced.
			if (sessionData == null)
			{
				DebugLog.PrintErrorZenlavan("CallRequestNotification() : sessionData is null [ api : {0} ]", APIName);
				return null;
			}

			// The Lua hook wins when both kinds are set. A Lua return value that is not a WWWForm
			// becomes null, as it does when no hook is set.
			if (this._luaRequestNotification != null)
			{
				retForm = this._luaRequestNotification.Call(this,sessionData,dbgLog) as WWWForm;
			}
			else if (!CommonUtility.IsNullObject(this._requestNotification))
			{
				retForm = this._requestNotification.RequestNotifyHandler(this, sessionData, dbgLog);
			}

			return retForm;
		}

		/// <summary>
		/// レスポンス受信直後に呼ばれる
		/// </summary>
		public EnhancedEnumerator CallResponseNotification(APIContext context)
		{
			EnhancedEnumerator enumerator = null;
			// A null context skips both hooks and returns null.
			if (context == null)
			{
				DebugLog.PrintErrorZenlavan("CallResponseNotification() : context is null [ api : {0} ]", APIName);
				return null;
			}

			if (this._luaResponseNotification != null)
			{
				// The Lua hook gets the API name and context; a return value that is not an
				// EnhancedEnumerator becomes null.
				enumerator = this._luaResponseNotification.Call(APIName, context) as EnhancedEnumerator;
			}
			else if (!CommonUtility.IsNullObject(this._responseNotification))
			{
				enumerator = this._responseNotification.ResponseNotifyHandler(APIName, context);
			}

			return enumerator;
		}

		/// <summary>
		/// 情報を文字列で取得
		/// </summary>
		public string GetString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendFormat("API={0}, Protocol={1}, isUseTimeout={2}\n", this.APIName, this.Protocol.ToString(), this.IsUseTimeout);
			if (this._apiParam.Count > 0)
			{
				sb.AppendLine("parameters -----");
				foreach (var pair in this._apiParam)
				{
					// Any key named "password" is masked as "****" so the dump never shows it.
					sb.AppendFormat("{0} => {1}\n", pair.Key, pair.Key == "password" ? "****" : (pair.Value ?? "(null)"));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// デフォルトのIEnumerator取得
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// Yields boxed KeyValuePair<string,string> items from the table, in dictionary order.
			return (IEnumerator)this._apiParam.GetEnumerator();
		}
	}
}
