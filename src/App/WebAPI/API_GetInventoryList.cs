/*
 * Fetches the user's inventory with only the base parameters. Each ResultData row has the
 * inventory id, master id string, level and exp, plus a SkillUnitInfo and a skill index string.
 * ResultList pairs a uint count with the row array.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetInventoryList : API_Base<API_GetInventoryList.ResultList>
    {
        public API_GetInventoryList() : base() { }
        public API_GetInventoryList(
            System.Action<string, int, API_GetInventoryList.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetInventoryList"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);
        }

        #region //response structure classes

        public struct ERR
        {
            public const int _ERR00 = 170000;
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultData
        {
            public int userInventoryId;
            public string mstId;
            public int level;
            public int exp;

            /// <summary>
            /// Public like the server fields above, so it is part of the same serializable class.
            /// </summary>
            public SkillUnitInfo m_MstSklUnit;
            public string m_SkillIdxFull;
        }

        [System.Serializable]
        public class ResultList
        {
            public uint dataNum;	            // リストデータ数
            public ResultData[] dataList;		// リストデータ
        }

        #endregion
    }
}
