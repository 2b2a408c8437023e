/*
 * Web API call that requests the mission list using only the base request parameters, and reads
 * back a count plus an array of mission entries. Each entry exposes its PHP-format limit date as a
 * DateTime through a helper. Each entry also holds a reward array, which callers attach afterwards
 * with SetRewardList.
 */
using System;
using System.Collections.Generic;
using Zenlavan.WebAPI;


namespace App.WebAPI
{
    public class API_GetMissionList : API_Base<API_GetMissionList.ResultList>
    {
        public enum Mode
        {
            challenge,
            cleared,
            received,
        }

        Mode m_Mode;

        public API_GetMissionList()
        { }

        public API_GetMissionList(Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
			OnComplete = cbComplete;
			OnError = cbError;
		}

		public override string APIName { get { return "GetMissionList"; } }

		protected override void setRequestParam(Zenlavan.WebAPI.APIRequest request)
		{
            base.setRequestParam(request);
		}

        [Serializable]
        public class ResultData
        {
            public string   missionId;
            public string   title;
            public int      category;
            public int      value;
            public int      targetCount;
            public DateTimePHP   limitDate;
            DateTime        m_DLimitDate;
            bool            m_DLimitDateInit;
            public string   explanation;
            public int      classNo;
            public int      status;
            public string   rewardGroupId;

            RewardInfo[]    m_RewardList;

            /// <summary>
            /// The backing field and its flag are passed by ref, so the helper can write the
            /// converted date into them.
            /// </summary>
            public DateTime DLimitDate { get { return Utility.GetEnumParse(limitDate, ref m_DLimitDate, ref m_DLimitDateInit); } }

            public RewardInfo[] RewardList { get { return m_RewardList; } }

            public void SetRewardList(RewardInfo[] list)
            {
                // A null list returns early and keeps any rewards stored before; an empty list
                // gives a zero-length array.
                if (list == null)
                {
                    return;
                }

                // Because the elements are copied into a new array, later reassigning entries of
                // the caller's array leaves RewardList unchanged.
                m_RewardList = new RewardInfo[list.Length];
                list.CopyTo(m_RewardList, 0);
            }

        }

        [Serializable]
        public class ResultList
        {
            public uint dataNum;
            public ResultData[] missionList;
        }
    }
}
