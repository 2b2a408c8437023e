/*
 * Web API call that reports one of three log types to the LogOutPut endpoint and expects an empty
 * result.
 */
using System;

namespace App.WebAPI
{
    /// <summary>
    /// デバッグログ出力
    /// </summary>
    public class API_LogOutPut : API_Base<API_LogOutPut.ResultData>
	{
	    public enum eLogType
	    {
	        login,
            title,
            character_create,
	    }

	    private eLogType m_Type;

		public API_LogOutPut()
        { }

        public API_LogOutPut(eLogType type, Action<string, int, ResultData> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
		    m_Type = type;

			OnComplete = cbComplete;
			OnError = cbError;
		}

		public override string APIName { get { return "LogOutPut"; } }

		protected override void setRequestParam(Zenlavan.WebAPI.APIRequest request)
		{
			base.setRequestParam(request);
			// The name of the enum member is sent, so renaming login, title or character_create
			// changes the string the server receives.
			request.SetParam("log_type", m_Type.ToString());
		}

        [Serializable]
        public class ResultData
        { }
    }
}
