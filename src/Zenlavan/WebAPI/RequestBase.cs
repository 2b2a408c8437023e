/*
 * Base for concrete requests that adds the common parameters app_id, a session_id placeholder and
 * kpi_platform each time the parameter table is initialized; its constructors forward to
 * APIRequest.
 */
#define UNITY_EDITOR_LOG

using AppDebug;
using UnityEngine;

using Zenlavan.WebAPI;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// Concrete requests derive from this so the common parameters are set before their own.
	/// </summary>
	public class RequestBase : APIRequest
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RequestBase(string apiName, APIParam[] paramList, IAPIRequestNotification requestNotification, IAPIResponseNotification responseNotification, int dummy) :
			base(apiName, paramList, requestNotification, responseNotification, dummy) {}
		public RequestBase(string apiName, APIParam[] paramList, BindFunction requestNotification, BindFunction responseNotification) :
			base(apiName, paramList, requestNotification, responseNotification) { }
		public RequestBase(string apiName, APIParam[] paramList, Protocol protocol, bool isEnableTimeout, IAPIRequestNotification requestNotification, IAPIResponseNotification responseNotification, int dummy) :
			base(apiName, paramList, protocol, isEnableTimeout, requestNotification, responseNotification, dummy) {}

		/// <summary>
		/// APIコール時にパラメータを初期化する
		/// </summary>
		/// <returns>変更が成功したらtrue</returns>
		public override bool InitParam()
		{
			// An override that returns false here makes derived overrides stop before setting
			// anything.
			if (!base.InitParam()) { return false; }

			this.SetParam("app_id", APIEnvironment.AccountData.app_id);
			// Stored as an empty string; DefaultNetworkHandler fills in the live session ID when
			// it builds the form.
			this.SetParam("session_id", null);
			this.SetParam("kpi_platform", APIEnvironment.KPIPlatform);

			return true;
		}
	}
}
