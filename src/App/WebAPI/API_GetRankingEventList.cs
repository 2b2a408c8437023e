/*
 * Web API call that fetches the ranking events using only the base request parameters. The result
 * holds an array of event records plus a count. Each record carries five PHP-format dates (start,
 * end, display start, display end, distribution) and exposes each one as a DateTime property.
 * Every property passes its source field, together with its own private DateTime and bool, by ref
 * to the same helper.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
    public class API_GetRankingEventList : API_Base<API_GetRankingEventList.ResultList>
    {
        public API_GetRankingEventList()
        { }

        public API_GetRankingEventList(Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
        {
            OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetRankingEventList"; } }

        protected override void setRequestParam(Zenlavan.WebAPI.APIRequest request)
        {
            base.setRequestParam(request);
        }

        [Serializable]
        public class RankingEventData
        {
            public Int32 eventId;
            public String name;
            public String rule;
            public Int32 type;
            public String scoreId;
            public String rewardId;
            public String effectId;
            public String imageName;
            public String url;
            /// <summary>
            /// These raw fields are filled by deserialization; the D-properties below convert them
            /// when read.
            /// </summary>
            public DateTimePHP startDate;
            public DateTimePHP endDate;
            public DateTimePHP dispStartDate;
            public DateTimePHP dispEndDate;
            public DateTimePHP distributionDate;
            public String periodText;


            /// <summary>
            /// Each DateTime/bool pair is used by exactly one property, so adding a date means
            /// adding a new pair and a property in the same pattern.
            /// </summary>
            private DateTime m_DStartDate;
            private bool m_DStartDateInit;

            private DateTime m_DEndDate;
            private bool m_DEndDateInit;

            private DateTime m_DDispStartDate;
            private bool m_DDispStartDateInit;

            private DateTime m_DDispEndDate;
            private bool m_DDispEndDateInit;

            private DateTime m_DDistributionDate;
            private bool m_DDistributionDateInit;

            public DateTime DStartDate { get { return Utility.GetEnumParse(startDate, ref m_DStartDate, ref m_DStartDateInit); } }
            public DateTime DEndDate { get { return Utility.GetEnumParse(endDate, ref m_DEndDate, ref m_DEndDateInit); } }
            public DateTime DDispStartDate { get { return Utility.GetEnumParse(dispStartDate, ref m_DDispStartDate, ref m_DDispStartDateInit); } }
            public DateTime DDispEndDate { get { return Utility.GetEnumParse(dispEndDate, ref m_DDispEndDate, ref m_DDispEndDateInit); } }
            public DateTime DDistributionDate { get { return Utility.GetEnumParse(distributionDate, ref m_DDistributionDate, ref m_DDistributionDateInit); } }


        }

        [Serializable]
        public class ResultList
        {
            public RankingEventData[] dataList;
            /// <summary>
            /// dataNum is read from the response as its own field and is not computed from
            /// dataList.Length.
            /// </summary>
            public int dataNum;
        }
    }
}
