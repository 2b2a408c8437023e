/*
 * Sends the "EndTakeover" request with a uid, code and token set through the setter methods. It
 * overrides exclusionResultInfo so that several named failure infos count as success, and those
 * responses never reach OnError. The callback constructor sets only OnComplete.
 */
using Zenlavan.WebAPI;
using System;

namespace App.WebAPI
{
	public class API_EndTakeover : API_Base<API_EndTakeover.ResultData>
	{
		/// <summary>
		/// Being static, this list is shared by all instances and returned by reference from
		/// exclusionResultInfo.
		/// </summary>
		private static readonly string[] exclusionList = new string[]{ "same_user", "miss_lock_to", "miss_lock_from", "miss_lock_code", "expiration", "not_found",
		"invalid_param" };	//WebAPI仕様書エラーコードと連動すること
		
		public override string APIName { get { return "EndTakeover"; } }
		protected string uid = null;
		protected string code = null;
		private string token = null;

		public API_EndTakeover() : base() { }
		
		/// <summary>
		/// No OnError is set here, so failures not in the exclusion list just return null from the
		/// base error handler.
		/// </summary>
		public API_EndTakeover(Action<string, int, ResultData> callback) : this() {
			OnComplete = callback;
		}

		/// <summary>
		/// Must be called before the request parameters are built. Otherwise uid and code are sent
		/// as null.
		/// </summary>
		public void SetUIDAndCode(string uid, string code)
		{
			this.uid = uid;
			this.code = code;
		}

		public void SetGarnorexToken(string token)
		{
			this.token = token;
		}

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);
			request.SetParam("uid", this.uid, false);
			request.SetParam("code", this.code, false);
			// The token is sent even when SetGarnorexToken was never called, in which case it is
			// null.
			request.SetParam("garnorex_token", token, false);
		}

		// 除外レスポンス情報
		protected override string[] exclusionResultInfo { get { return exclusionList; } }

		#region 構造体

		//-----------------------------------------------------------------------
		///	"result_data"を表現した構造体.
		/// APIごとに構造が違うので適宜作成してください.
		//-----------------------------------------------------------------------
		[Serializable]
		public class ResultData
		{
			public string gameuserId;
		}

		#endregion
	}
}
