/*
 * Fetches a ranking page in one of three modes. setRequestParam sends the enum member's name as
 * the mode text rather than its number. Each ResultData row gives the rank, game user id,
 * nickname, cleared stage and score.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetRankingList : API_Base<API_GetRankingList.ResultList>
    {
        /// <summary>
        /// The parameterless constructor leaves this at its default of 0, which is Mode.top.
        /// </summary>
        private API_GetRankingList.Mode m_Mode;
        
        public API_GetRankingList() : base() { }

        public API_GetRankingList(
            API_GetRankingList.Mode mode, 
            System.Action<string, int, API_GetRankingList.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            this.m_Mode = mode;
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetRankingList"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);

            // ToString gives the member name, for example Mode.my is sent as "my", so renaming a
            // member changes the request.
            request.SetParam("mode", this.m_Mode.ToString());
        }

        #region //response structure classes
        /// <summary>
        /// Member names are lowercase because they go into the request text as they are.
        /// </summary>
        public enum Mode
        {
            top = 0,    // 上位50
            my,         // 自分から±5（上位50にランクインしている場合は要求しない）
            watch       // 監視モード
        }

        public struct ERR
        {
            public const int _ERR00 = 260000;
            public const int _ERR01 = 260001;
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultData
        {
            public int rank;            // 順位
            public string gameuserId;   // gameuser_id
            public string nickname;     // ニックネーム
            public int stage;           // クリアしたステージ
            public int score;           // スコア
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
