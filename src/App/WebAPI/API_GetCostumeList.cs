/*
 * Fetches the costume list with only the base parameters. The response is an array of AvatarParam,
 * the same type CostumeData holds in m_MstAvatar.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetCostumeList : API_Base<API_GetCostumeList.ResultList>
    {
        public API_GetCostumeList() : base() { }
        public API_GetCostumeList(
            System.Action<string, int, API_GetCostumeList.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetCostumeList"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);
        }

        #region //response structure classes
        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultList
        {
            /// <summary>
            /// Holds AvatarParam entries directly rather than CostumeData records.
            /// </summary>
            public AvatarParam[] dataList;       // リストデータ（コスチューム一覧）
        }

        #endregion
    }
}
