/*
 * Builds the StartTakeover web API request. It always sends auto_update as "true" and adds
 * old_code only when the constructor's code is neither null nor empty. The reply is read into a
 * uid, a code and an expiration time.
 */
using System;
using Zenlavan;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	// 引き継ぎ開始
	public class API_StartTakeover : API_Base<API_StartTakeover.ResultData>
	{
		private string m_OldCode;

		public API_StartTakeover()
		{
			// WebStorage用
		}

		public API_StartTakeover(string oldCode, Action<string, int, ResultData> cbComplete, Func<string,int,EnhancedEnumerator> cbError)
		{
			m_OldCode = oldCode;
			OnComplete = cbComplete;
			OnError = cbError;
		}

		public override string APIName { get { return "StartTakeover"; } }

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);
			request.SetParam("auto_update", "true", false);
			if (!String.IsNullOrEmpty(m_OldCode))
			{
				request.SetParam("old_code", m_OldCode, false);
			}
		}

		[Serializable]
		public class ResultData
		{
			public UInt64 uid;
			public string code;
            public DateTimePHP expiration;
		}
	}
}
