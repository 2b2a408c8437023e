/*
 * Fetches deck lists with only the base parameters. Each ResultData pairs a role number with a
 * panel array. Each PanelData gives a type string, a socket direction and number, an inventory id
 * and a level.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetDeckList : API_Base<API_GetDeckList.ResultList>
    {
        public API_GetDeckList() : base() { }
        public API_GetDeckList(
        System.Action<string, int, API_GetDeckList.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetDeckList"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);
        }

        #region //response structure classes

        public struct ERR
        {
            /// <summary>
            /// Per its note, this code is reported when no deck list is found.
            /// </summary>
            public const int _ERR00 = 180000; // デッキのリストが見つかりません
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class PanelData
        {
            public string type;
            /// <summary>
            /// socketDir and socketNo together place a panel; both are plain ints with no range
            /// checked here.
            /// </summary>
            public int socketDir;
            public int socketNo;

            public int inventoryId;
            public int level;
        }

        [System.Serializable]
        public class ResultData
        {
            public int role;
            public PanelData[] panelList;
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
