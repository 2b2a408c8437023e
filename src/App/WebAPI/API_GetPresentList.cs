/*
 * Fetches the present list with only the base parameters. Each ResultData describes one present,
 * including a PresentData array of category, item id and count, and receive and limit dates kept
 * as DateTimePHP. DReceiveDate and DReceiveLimitDate convert those dates through
 * Utility.GetEnumParse, each with its own value field and init flag.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetPresentList : API_Base<API_GetPresentList.ResultList>
    {
        public API_GetPresentList() : base() { }
        public API_GetPresentList(System.Action<string, int, API_GetPresentList.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetPresentList"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);
        }

        #region //response structure classes

        public struct ERR
        {
            public const int _ERR00 = 140000;
        }

        //========================================================================
        // Web API response structure
        //========================================================================
        //プレゼントに含まれる商品情報用
    	[System.Serializable]
        public class PresentData
        {
            // 42:底上げ、39:ルード
            public int category;            // ギフトカテゴリ
            /// <summary>
            /// A string, not an int, so item ids can be non-numeric.
            /// </summary>
            public string itemId;             // アイテムID
            public int count;               // アイテム数
        }

        //プレゼント情報用
    	[System.Serializable]
        public class ResultData
        {
            public int index;
            public int type;
            public string title;
            public string viewDate;
            public string url;
            public string comment;
            public PresentData[] present;
            /// <summary>
            /// A raw int, and no enum or converted property is declared for it.
            /// </summary>
            public int received;
            public DateTimePHP receiveDate;	    // 受取日付
            public DateTimePHP receiveLimitDate;	// 受取期限

            /// <summary>
            /// Each date property has its own field and flag pair, so the two dates convert
            /// independently.
            /// </summary>
            private DateTime m_DReceiveDate; // Date化したものを代入
            private bool m_DReceiveDateInit;
            public DateTime DReceiveDate {
                get { return Utility.GetEnumParse(this.receiveDate, ref m_DReceiveDate, ref m_DReceiveDateInit); }
            }
            private DateTime m_DReceiveLimitDate; // Date化したものを代入
            private bool m_DReceiveLimitDateInit;
            public DateTime DReceiveLimitDate {
                get { return Utility.GetEnumParse(this.receiveLimitDate, ref m_DReceiveLimitDate, ref m_DReceiveLimitDateInit); }
            }
        }

        [System.Serializable]
        public class ResultList
        {
            /// <summary>
            /// Declared uint. Nothing here checks it against dataList's length.
            /// </summary>
            public uint dataNum;	            // リストデータ数
            public ResultData[] dataList;		// リストデータ
        }

        #endregion
    }
}
