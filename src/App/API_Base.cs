/*
 * Provides the shared base for web API calls. Each instance computes a request id when
 * constructed, adds the common parameters, and registers itself as both the request and the
 * response notification handler. ResponseNotifyHandler checks each response with isSucceeded. On
 * failure it asks isOnErrorThrough whether to skip the OnError callback, and otherwise passes
 * result_info and result_code to OnError, whose enumerator (or null) is returned. Decoded results
 * reach OnComplete through apiCompleteProcess. Subclasses supply APIName and extra parameters, and
 * may replace either exclusion list.
 */
using System;
using System.Text;
using UnityEngine;
using Zenlavan;
using Zenlavan.WebAPI;

namespace App
{
	public abstract class API_Base<TResultData> : APIAccessBase<TResultData>, IAPIRequestNotification, IAPIResponseNotification
		where TResultData : class, new()
	{
		private string m_RequestId = string.Empty;
		
		public API_Base()
			: base()
		{
			// The id is the MD5 of "APIName_time", so two instances of the same API built while
			// the adjusted UTC time string is unchanged get the same id. APIName is read here in
			// the base constructor, before any subclass constructor body runs, so overrides must
			// not depend on subclass fields.
			this.m_RequestId = PluginInterface.CalcMD5(Encoding.UTF8.GetBytes(string.Format("{0}_{1}", APIName, DateTimePHP.AdjustUtcNow.ToString())), 0);
		}

		#region プロパティ
		public Action<string, int, TResultData> OnComplete
		{
			get;
			set;
		}

		public Func<string, int, EnhancedEnumerator> OnError
		{
			get;
			set;
		}
		#endregion

		#region リクエスト・レスポンス通知ハンドラ登録
		protected override IAPIRequestNotification RequestNotification
		{
			get
			{
				return this;
			}
		}

		protected override IAPIResponseNotification ResponseNotification
		{
			get
			{
				return this;
			}
		}
		#endregion

		#region リクエストパラメータ
		protected override void setRequestParam(APIRequest request)
		{
			request.SetParam("app_id"		, APIEnvironment.AccountData.app_id, false);
			request.SetParam("session_id"	, (string)null, false);
			request.SetParam("kpi_platform", APIEnvironment.KPIPlatform, false);	//KPI用
			request.SetParam("request_id"	, m_RequestId, false);	//KPI用
		}
		#endregion

		#region 正常レスポンス判定
		protected virtual string[] exclusionResultInfo{ get{ return null; } }
		protected override bool isSucceeded(APIResponse res)
		{
			// A response counts as a success when result_info is the empty string, or when it
			// appears in exclusionResultInfo. A null response or a null result_info counts as a
			// failure. For example, "not_found" from EndTakeover counts as a success because that
			// class lists it.
			var resultInfo = (null==res) ? null : res.result_info;
			var exclusionArray = exclusionResultInfo;
			if(null != resultInfo)
			{
				if(string.Empty == resultInfo)
				{
					return true;
				}
				else if(null != exclusionArray)
				{
					var index = Array.FindIndex(exclusionArray, (v)=>v==resultInfo);
					return (0 <= index);
				}
			}
			return false;
		}
		#endregion

		#region エラーレスポンスの通常ハンドリングをしない条件判定
		protected virtual string[] exclusionOnError{ get{ return new string[]{ 
			"invalid_session", "invalid_session_key", "invalid_ip", "time_out", "network_error" }; } }
		protected bool isOnErrorThrough(APIResponse res)
		{
			// Uses the same test as isSucceeded, but against exclusionOnError. A true result means
			// the failure skips OnError. With the default list, "time_out" or "network_error"
			// returns true.
			var resultInfo = (null==res) ? null : res.result_info;
			var exclusionArray = exclusionOnError;
			if(null != resultInfo)
			{
				if(string.Empty == resultInfo)
				{
					return true;
				}
				else if(null != exclusionArray)
				{
					var index = Array.FindIndex(exclusionArray, (v)=>v==resultInfo);
					return (0 <= index);
				}
			}
			return false;
		}
		#endregion

		#region レスポンス結果処理
		protected override void apiCompleteProcess (string result_info, int result_code, TResultData data)
		{
            // OnComplete may be left unset, and then the decoded result is dropped here.
            if (OnComplete != null)
            {
                OnComplete(result_info, result_code, data);
            }
		}
		#endregion



		#region リクエスト通知ハンドラ [IAPIRequestNotification]
		public virtual WWWForm RequestNotifyHandler(APIRequest request, SessionData sessionData, StringBuilder outDebugLog)
		{
			return APIConnection.DefaultRequestNotifyHandler(request, sessionData, outDebugLog);
		}
		#endregion

		#region レスポンス通知ハンドラ [IAPIResponseNotification]
		public virtual EnhancedEnumerator ResponseNotifyHandler(string apiName, APIContext context)
		{
			var res = (null != context) ? context.Response : null;
			// On success this returns a no-op enumerator. On failure it returns the error path's
			// value, which can be null.
			if( isSucceeded(res) )
			{
				return EnhancedEnumerator.NOP();
			}
			else
			{//失敗.
				return ErrorResponseNotifyHandler(res);
			}
		}

		private EnhancedEnumerator ErrorResponseNotifyHandler(APIResponse res)
		{
			if( isOnErrorThrough(res) )
			{
				// Listed error infos return null without calling OnError.
				return null;
			}
			var resultInfo = (null==res) ? null : res.result_info;
			// Past this guard, result_info is non-null, so res is non-null too and reading
			// res.result_code below is safe. With no OnError set, every failure returns null.
			if(null == resultInfo)	{ return null; }
            if (OnError != null)
			{
				return OnError(resultInfo, res.result_code);
			}
			return null;
		}
		#endregion

	}
}
