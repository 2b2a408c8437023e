/*
 * Claims presents, either one id or a list of ids. Two constructors fill either m_PresentId or
 * m_PresentIds, and setRequestParam sends the parameter that matches which one is set. ResultList
 * returns the ids handled, a list of present type strings, and the user's money and point
 * balances.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetPresent : API_Base<API_GetPresent.ResultList>
    {
        private int m_PresentId;
        /// <summary>
        /// null means single-id mode. The array constructor stores the caller's array reference
        /// without copying it.
        /// </summary>
        private int[] m_PresentIds = null;
        public API_GetPresent() : base() { }
        public API_GetPresent(int presentId, System.Action<string, int, API_GetPresent.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            m_PresentId = presentId;
            // Cleared explicitly so single-id mode always wins for this instance.
            m_PresentIds = null;
            this.OnComplete = cbComplete;
            OnError = cbError;
        }
        public API_GetPresent(int[] presentIds, System.Action<string, int, API_GetPresent.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            // Zeroed, because in array mode only present_ids is sent.
            m_PresentId = 0;
            m_PresentIds = presentIds;
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetPresent"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);

            // The parameterless constructor also reaches this branch and sends present_id 0.
            if(m_PresentIds == null)
            {
                request.SetParam("present_id", m_PresentId);
            }else{
                // Joins the ids with "*" between them, for example {12, 34, 56} becomes
                // "12*34*56". An empty array sends an empty string.
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                for(int i = 0; i < m_PresentIds.Length; i++)
                {
                    // The separator is written before every id except the first, so there is no
                    // leading or trailing "*".
                    if(i != 0) builder.Append("*");
                    builder.Append(m_PresentIds[i]);
                }
                request.SetParam("present_ids", builder.ToString());
            }
        }

        #region //response structure classes

        public struct ERR
        {
            public const int _ERR00 = 141000;
            public const int _ERR01 = 141001;
            public const int _ERR02 = 141002;
            public const int _ERR03 = 141003;
            public const int _ERR04 = 141004;
            public const int _ERR05 = 141005;
            public const int _ERR06 = 141006;
            public const int _ERR07 = 141007;
            /// <summary>
            /// The codes jump from 141007 to 142000 here, so they fall into two ranges.
            /// </summary>
            public const int _ERR08 = 142000;
            public const int _ERR09 = 142001;
            public const int _ERR10 = 142002;
            public const int _ERR11 = 142003;
        }

        //========================================================================
        // Web API response structure
        //========================================================================
        //PresentData用
	    [System.Serializable]
        public class PresentData
        {
            public int presentId;             // ユーザプレゼントリスト固有のID
        }

        //UserData用
	    [System.Serializable]
        public class UserData
        {
            public int money;                 // ストーン
            public int unpaidPoint;           // 無償石
            public int paidPoint;             // 有償石
        }

        [System.Serializable]
        public class ResultList
        {
            /// <summary>
            /// An array of small objects, each holding one presentId, rather than a plain int
            /// array.
            /// </summary>
            public PresentData[] presentIds;        // プレゼントした際の結果が返って来る
            public string[] presentTypeList;
            public UserData userData;               // UserDataを取得
        }

        #endregion
    }
}
