/*
 * Fetches policy entries with only the base parameters. The response is an array of id,
 * DateTimePHP updateDate and url.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetPolicyInfo : API_Base<API_GetPolicyInfo.ResultList>
    {
        public API_GetPolicyInfo() : base() { }
        public API_GetPolicyInfo(System.Action<string, int, API_GetPolicyInfo.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetPolicyInfo"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);
        }

        #region //response structure classes

        public struct ERR
        {
            public const int _ERR00 = 161000;
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultData
        {
            public string id;
            /// <summary>
            /// Unlike the dated fields in the other responses here, this has no converted DateTime
            /// property, so readers get the raw DateTimePHP.
            /// </summary>
            public DateTimePHP updateDate; //最終更新日時
            public string url;
        }

        [System.Serializable]
        public class ResultList
        {
            public ResultData[] dataList;
        }

        #endregion
    }
}
