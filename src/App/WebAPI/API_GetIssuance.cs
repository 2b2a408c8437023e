/*
 * Fetches issuance results with only the base parameters. ERR names the known failure codes.
 * ResultList wraps a single ResultData, which reports type, status, stage, route, the gem and
 * money gained, the present amounts, and an array of skill units obtained.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetIssuance : API_Base<API_GetIssuance.ResultList>
    {
        public API_GetIssuance() : base() { }
        public API_GetIssuance(
            System.Action<string, int, API_GetIssuance.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetIssuance"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);
        }

        #region //response structure classes

        public struct ERR
        {
            public const int _ERR00 = 210000;   // リスト表示エラー(予期しないエラー)
            public const int _ERR01 = 210003;   // エラーメッセージの表示
            public const int _ERR02 = 210001;   // 存在しないスキルマスタID
            /// <summary>
            /// Falls outside the 210000 range used by the other codes here, and the ERR numbering
            /// is not in code order.
            /// </summary>
            public const int _ERR03 = 200003;   // 発行リストの参照失敗（予期しないエラー）
            public const int _ERR04 = 210008;   // リストに発行記録が見つかりません
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultData
        {
            public string error;
            public int masterId;
            /// <summary>
            /// type, status and route are raw ints; their meanings are listed in these notes, and
            /// no enum is declared for them.
            /// </summary>
            public int type;         // 0:gacha 1:prompt
            public int status;     // 0:未発行 1:発行中 2:発行失敗
            public int stage;     // 発行段階
            public int getGem;     // ガチャ石
            public SkillUIDefine.GetSkillUnit[] units;
            public int getMoney;           // お金
            public int route;               // 0:無料発行 1:プレミアム発行
            public int presentGem;
            public int presentMoney;
        }

        [System.Serializable]
        public class ResultList
        {
            /// <summary>
            /// A single object, not an array, despite the name dataList.
            /// </summary>
            public ResultData dataList;		// リストデータ
        }

        #endregion
    }
}
