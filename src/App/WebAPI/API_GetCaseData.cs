/*
 * Fetches the case list with only the base parameters. Each ResultData row keeps the raw openTime
 * and status. DOpenTime and EStatus convert them through Utility.GetEnumParse, each with its own
 * private value field and init flag passed by reference.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    // プロス保管庫バナー用
    public class API_GetCaseData : API_Base<API_GetCaseData.ResultList>
    {
        public API_GetCaseData() : base() { }
        public API_GetCaseData(System.Action<string, int, API_GetCaseData.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetCaseData"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);
        }

        #region //response structure classes

        public struct ERR
        {
            public const int _ERR00 = 200030;
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultData
        {
            public int caseId;
            public int masterId;
            public int position;
            /// <summary>
            /// Stored as the framework's DateTimePHP type. Use DOpenTime to get it as a
            /// System.DateTime.
            /// </summary>
            public DateTimePHP openTime;
            public int status;

            private DateTime m_DOpenTime; // Date化したものを代入
            private bool m_DOpenTimeInit;
            public DateTime DOpenTime {
                get { return Utility.GetEnumParse(this.openTime, ref m_DOpenTime, ref m_DOpenTimeInit); }
            }

            private CaseState m_EStatus; // enum化したものを代入
            private bool m_EStatusInit;
            public CaseState EStatus {
                // Uses the explicit generic form, GetEnumParse<CaseState>, to turn the int status
                // into the enum.
                get { return Utility.GetEnumParse<CaseState>(this.status, ref m_EStatus, ref m_EStatusInit); }
            }
        }

        [System.Serializable]
        public class ResultList
        {
            /// <summary>
            /// Declared uint and sent alongside dataList. Nothing here checks it against dataList's
            /// length.
            /// </summary>
            public uint dataNum;	            // リストデータ数
            public ResultData[] dataList;		// リストデータ
        }

        #endregion
    }
}
