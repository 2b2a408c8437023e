/*
 * Default request and response hook for API calls. Before sending, it copies the request's
 * parameters into a WWWForm, putting the current session IDs into session_id and session_id2.
 * After a reply, it routes on result_info: an empty value goes to an overridable success hook. A
 * lost session or session key sends a Login request and retries the original call once login
 * succeeds. Subclasses change behaviour by overriding makeParamHandler, responseNotifyHandler or
 * the _default_ methods.
 */
#define UNITY_EDITOR_LOG

using UnityEngine;
using LitJson;

using System;
using System.Text;
using System.Collections.Generic;

using AppDebug;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// デフォルトネットワークハンドラクラス
	/// </summary>
	public class DefaultNetworkHandler : IAPIRequestNotification, IAPIResponseNotification
	{
		#region リクエスト通知
		//-----------------------------------------------------------------
		/// <summary>
		/// リクエスト通知
		/// </summary>
		/// <param name="request">リクエスト</param>
		public WWWForm RequestNotifyHandler(APIRequest request, SessionData sessionData, System.Text.StringBuilder outDebugLog)
		{
			// Needs non-null request, sessionData and outDebugLog; the loop dereferences all
			// three.
			WWWForm retForm = new WWWForm();
			string apiName = request.APIName;
			string value;
			string key;

			// The request enumerates its own parameter table, so every stored key is sent in
			// dictionary order.
			foreach (KeyValuePair<string, string> pair in request)
			{
				key = pair.Key;
				value = pair.Value;

				if (string.IsNullOrEmpty(key))
				{
					DebugLog.PrintErrorZenlavan("WebAPI : key parameter is null or empty [ api : {0} ]",apiName);
					continue;
				}

				// A subclass that returns true supplies the value itself; otherwise the session
				// placeholders stored by RequestBase and Relogin are replaced here from the
				// session data.
				if (!this.makeParamHandler(apiName, sessionData, key, out value))
				{
					switch (key)
					{
						case "session_id":	value = sessionData.session_id;	break;
						case "session_id2":	value = sessionData.session_id2;break;
						default:value = pair.Value;break;
					}
				}

				// A null value drops the field instead of sending it empty.
				if (value == null)
				{
					continue;
				}

				retForm.AddField(key, value);

				// The debug log gets each sent field, with the password masked.
				outDebugLog.AppendFormat("{0} = {1}\n", key, key == "password" ? "****" : value);
			}

			return retForm;
		}

		/// <summary>
		/// 特殊なパラメータの生成処理
		/// </summary>
		/// <returns><c>true</c>, if param handler was made, <c>false</c> otherwise.</returns>
		/// <param name="apiName">API名称</param>
		/// <param name="sessionData">セッションデータ</param>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		protected virtual bool makeParamHandler(string apiName, SessionData sessionData, string key, out string value)
		{
			// The default supplies nothing, so every key falls through to the switch in
			// RequestNotifyHandler.
			value = null;
			return false;
		}

		#endregion

		#region レスポンス通知
		//-----------------------------------------------------------------
		/// <summary>
		/// レスポンス通知
		/// </summary>
		/// <param name="apiName">利用したAPI</param>
		/// <param name="context">API実行コンテキスト</param>
		public EnhancedEnumerator ResponseNotifyHandler(string apiName, APIContext context)
		{
			return this.responseNotifyHandler(apiName, context);
		}

		/// <summary>
		/// 規定の処理
		/// </summary>
		protected virtual EnhancedEnumerator responseNotifyHandler(string apiName, APIContext context)
		{
			// Subclasses override this to route replies differently; the default sends them by
			// result_info.
			return defaultResponseNotifyHandler(apiName, context);
		}

		/// <summary>
		/// 規定の動作 result_info単位
		/// </summary>
		protected EnhancedEnumerator defaultResponseNotifyHandler(string apiName, APIContext context)
		{
			APIResponse response = context != null ? context.Response : null;
			EnhancedEnumerator ret_iterator = null;
			if (response == null)
			{
				DebugLog.PrintErrorZenlavan("WebAPI : response is null [ api : {0} ]", apiName);
				return null;
			}

			// A null result_info matches no case in a C# string switch and lands in the default
			// branch.
			switch (response.result_info)
			{
				// An empty string is the success marker that the JSON proxy also uses.
				case "":
					ret_iterator = this._default_Success(apiName, context);
					break;
				case "invalid_session":
					ret_iterator = this._default_InvalidSession(apiName, context);
					break;
				case "invalid_session_key":
					ret_iterator = this._default_InvalidSessionKey(apiName, context);
					break;
				// Unhandled values log a warning and return null, so no follow-up work runs.
				case "unknown":
				default:
					DebugLog.PrintWarningZenlavan("WebAPI : Unhandled result_info `{0}`", response.result_info);
					ret_iterator = null;
					break;
			}

			return ret_iterator;
		}

		//-----------------------------------------------------------------
		/// <summary>
		/// 規定の成功時動作 result_info単位
		/// </summary>
		protected virtual EnhancedEnumerator _default_Success(string apiName, APIContext context)
		{
			return null;
		}

		/// <summary>
		/// 規定の失敗時動作 result_info単位
		/// </summary>
		protected virtual EnhancedEnumerator _default_InvalidSession(string apiName, APIContext context)
		{
			// The callback retries the failed call only when the Login reply has an empty
			// result_info. The returned iterator waits for the login, so the caller's flow pauses
			// until it ends.
			APIContext iterator = this._loginRequest((APIResponse res) =>
			{
				if (string.Empty == res.result_info) {
					context.Retry();
				}
				return null;
			});
			return iterator.WaitForFinish();
		}

		/// <summary>
		/// 規定の失敗時動作 result_info単位
		/// </summary>
		protected virtual EnhancedEnumerator _default_InvalidSessionKey(string apiName, APIContext context)
		{
			APIContext iterator = this._loginRequest((APIResponse res) =>
			{
				if (string.Empty == res.result_info) {
					context.Retry();
				}
				return null;
			});
			return iterator.WaitForFinish();
		}

		/// <summary>
		/// ログインAPI
		/// </summary>
		protected virtual APIContext _loginRequest(System.Func<APIResponse, object> callback)
		{
			// Login without the resource version and with this handler as its response hook.
			Request.Login req = new Request.Login(false, null, this);
			return APICallInterface.Request(req, callback, ProxyType.None);
		}

		#endregion

		/// <summary>
		/// ユーザー情報
		/// </summary>
		/// <param name="response">レスポンスデータ</param>
		protected AccountData createAccountTmpData(APIResponse response)
		{
			// Copies the six account fields from a Login-style response; the response must not be
			// null.
			return new AccountData()
			{
				app_id = response.app_id,
				gameuser_id = response.gameuser_id,
				password = response.password,
				secret_code = response.secret_code,

				secure_token = response.secure_token,
				code = response.code
			};
		}
	}
}
