/*
 * Fetches costume data for the owner in m_OwnerId, where 0 means the logged-in user, and sends
 * both owner_id and equip. The response carries a CostumeData array, plus totals for showy points,
 * money and hustle.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetCostumeData : API_Base<API_GetCostumeData.ResultList>
    {
        public int m_OwnerId = 0;   // 誰の情報を取得するか 0:ログインユーザー
        public int m_Equip;     // 絶対装備中かどうか(-1 or 1 or 2)
        /// <summary>
        /// m_Equip is a plain int, so an E_FLAG value must be cast to int to fill it: -1 for every
        /// owned costume, 2 for equipped only.
        /// </summary>
        public enum E_FLAG { IN_COSTUME = -1, EQUIP = 2 }   // equip: -1 every owned costume, 2 equipped only
        public API_GetCostumeData() : base() { }
        public API_GetCostumeData(
            int ownerId, int equip, System.Action<string, int, API_GetCostumeData.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            m_OwnerId = ownerId;
            m_Equip = equip;
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetCostumeData"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);

            request.SetParam("owner_id", m_OwnerId);     // 指定したユーザーの情報を取る
            // Sent as given, with no check against E_FLAG.
            request.SetParam("equip", m_Equip);     // 装備中のものだけ取る
        }

        #region //response structure classes
        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultList
        {
            /// <summary>
            /// Declared uint. Nothing here ties it to dataList's length.
            /// </summary>
            public uint dataNum;

            public CostumeData[] dataList;       // リストデータ（装備情報一覧）
            public int totalShowyPoint;
            public int money;
            public int hustle;
        }

        #endregion
    }
}
