/*
 * Requests a beta point grant with only the base request parameters. ERR lists the result codes
 * this call can report. ResultData declares a single private addPoint field.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetBetaPointFromGarnorexId : API_Base<API_GetBetaPointFromGarnorexId.ResultData>
    {
        public API_GetBetaPointFromGarnorexId() : base() { }
        public API_GetBetaPointFromGarnorexId(System.Action<string, int, API_GetBetaPointFromGarnorexId.ResultData> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetBetaPointFromGarnorexId"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);
        }

        #region //response structure classes

        /// <summary>
        /// 290004 and 290006 have the same values as _ERR01 and _ERR02 in
        /// API_GetBetaPointFromTakeoverCode's ERR.
        /// </summary>
        public struct ERR
        {
            public const int _ERR00 = 290002;
            public const int _ERR01 = 290003;
            public const int _ERR02 = 290004;
            public const int _ERR03 = 290006;
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultData
        {
            /// <summary>
            /// Private, and no member of this class reads it.
            /// </summary>
            private int addPoint;
        }

        #endregion
    }
}
