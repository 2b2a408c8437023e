/*
 * Web API call named CheckXigncode that sends one cookie string and expects an empty result. The
 * constructor with arguments stores the cookie and the callbacks, and setRequestParam adds the
 * cookie after the base parameters.
 */
using System;

namespace App.WebAPI
{
    public class API_CheckXCCookie : API_Base<API_CheckXCCookie.ResultData>
    {
        string m_Cookie = null;

        public struct ERR
        {
            public const int _ERR00 = 330000;
        }

        public API_CheckXCCookie()
        { }

        public API_CheckXCCookie(string cookie, Action<string, int, ResultData> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
		    m_Cookie = cookie;

			OnComplete = cbComplete;
			OnError = cbError;
		}

		public override string APIName { get { return "CheckXigncode"; } }

		protected override void setRequestParam(Zenlavan.WebAPI.APIRequest request)
		{
			base.setRequestParam(request);
			request.SetParam("cookie", m_Cookie);
		}

        [Serializable]
        public class ResultData
        { }
    }
}
