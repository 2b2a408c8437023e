/*
 * Sends a takeover code to claim beta points. The code given to the constructor goes out as
 * takeover_code. ERR names the known failure codes. ResultData declares no fields, so results
 * reach the caller only through the callback's string and int arguments.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetBetaPointFromTakeoverCode : API_Base<API_GetBetaPointFromTakeoverCode.ResultData>
    {
        /// <summary>
        /// Set only by the constructor that takes a code. The parameterless constructor leaves it
        /// null, and it is still sent.
        /// </summary>
        private string m_Code;
        public API_GetBetaPointFromTakeoverCode() : base() { }
        public API_GetBetaPointFromTakeoverCode(string code, System.Action<string, int, API_GetBetaPointFromTakeoverCode.ResultData> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            m_Code = code;
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetBetaPointFromTakeoverCode"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);

            // Sent even when m_Code is null or empty; no check is made here.
            request.SetParam("takeover_code", m_Code);
        }

        #region //response structure classes

        public struct ERR
        {
            public const int _ERR00 = 290005; // 移行コード認証失敗（存在しない、すでに誰かが使用しているなど）
            public const int _ERR01 = 290004; // すでにポイント受取済み
            public const int _ERR02 = 290006; // iosアカウントで自分の移行コードを認証（バグ）
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultData
        {
        }

        #endregion
    }
}
