/*
 * Fetches notices with only the base parameters. The response has a newsList of BannerData and a
 * pictureList of PictureData. BannerData keeps its start, end and update dates as DateTimePHP.
 * Three properties convert them to DateTime through Utility.GetEnumParse, each with its own
 * private value field and init flag. PictureData carries only an id, a banner name, a link and the
 * withUid flag.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetNoticeList : API_Base<API_GetNoticeList.ResultList>
    {
        public API_GetNoticeList() : base() { }
        public API_GetNoticeList(System.Action<string, int, API_GetNoticeList.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetNoticeList"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);
        }

        #region //response structure classes

        public struct ERR
        {
            public const int _ERR00 = 160000; // 参照失敗（予期しないエラー）
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class BannerData
        {
            public int noticeId;
            public string title; //タイトル
            public string message;
            /// <summary>
            /// A plain string, unlike the three DateTimePHP fields below, so it has no converted
            /// property.
            /// </summary>
            public string viewDate;
            public string genre; //バナーのシート種類： news / blog
            public string bannerName; //バナー種類：normal / sm
            public string url; //リンク先URL
            /// <summary>
            /// Only a flag; this class does not build the URL.
            /// </summary>
            public bool withUid; // URLパラメータにUIDを付けて送るかどうか(true：付ける)
            public string menuButton;

            public DateTimePHP startDate; //公開開始日時
            public DateTimePHP endDate;  //公開終了日時
            public DateTimePHP updateDate; //最終更新日時
            public bool isNew;

            /// <summary>
            /// Each date has its own value field and init flag, so converting one date leaves the
            /// other two unchanged.
            /// </summary>
            private DateTime m_DStartDate; // Date化したものを代入
            private bool m_DStartDateInit;
            private DateTime m_DEndDate; // Date化したものを代入
            private bool m_DEndDateInit;
            private DateTime m_DUpdateDate; // Date化したものを代入
            private bool m_DUpdateDateInit;
            public DateTime DStartDate {
                get { return Utility.GetEnumParse(this.startDate, ref m_DStartDate, ref m_DStartDateInit); }
            }
            public DateTime DEndDate {
                get { return Utility.GetEnumParse(this.endDate, ref m_DEndDate, ref m_DEndDateInit); }
            }
            public DateTime DUpdateDate {
                get { return Utility.GetEnumParse(this.updateDate, ref m_DUpdateDate, ref m_DUpdateDateInit); }
            }
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class PictureData
        {
            public int noticeId;
            public string bannerName; //バナー種類
            public string url; //リンク先URL
            /// <summary>
            /// Same meaning as BannerData.withUid.
            /// </summary>
            public bool withUid; // URLパラメータにUIDを付けて送るかどうか(true：付ける)
        }

        [System.Serializable]
        public class ResultList
        {
            /// <summary>
            /// The two lists are separate arrays with separate types.
            /// </summary>
            public BannerData[] newsList;
            public PictureData[] pictureList;
        }

        #endregion
    }
}
