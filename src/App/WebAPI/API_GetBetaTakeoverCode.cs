/*
 * Requests a beta takeover code and returns it in ResultData.takeoverCode. An old code given to
 * the constructor is sent as old_code only when it is non-empty. ERR lists one failure code.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetBetaTakeoverCode : API_Base<API_GetBetaTakeoverCode.ResultData>
    {
        private string m_OldCode;
        public API_GetBetaTakeoverCode() : base() { }
        public API_GetBetaTakeoverCode(string oldCode, System.Action<string, int, API_GetBetaTakeoverCode.ResultData> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            m_OldCode = oldCode;
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetBetaTakeoverCode"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);

            // For a null or empty old code, the request carries the base parameters only.
            if(!string.IsNullOrEmpty(m_OldCode))
            {
                request.SetParam("old_code", m_OldCode);
            }
        }

        #region //response structure classes

        public struct ERR
        {
            public const int _ERR00 = 290001;
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultData
        {
            public string takeoverCode;
        }

        #endregion
    }
}
