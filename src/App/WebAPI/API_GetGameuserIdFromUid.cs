/*
 * Looks up a game user id from a numeric uid. The ulong uid is sent as the uid parameter, and one
 * ResultData comes back holding gameuserId as a string.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetGameuserIdFromUid : API_Base<API_GetGameuserIdFromUid.ResultList>
    {
        /// <summary>
        /// Declared ulong and set only through the constructor, so the parameterless constructor
        /// sends 0.
        /// </summary>
        private ulong m_UserUid;
        public API_GetGameuserIdFromUid() : base() { }
        public API_GetGameuserIdFromUid(ulong userUid, System.Action<string, int, API_GetGameuserIdFromUid.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            m_UserUid = userUid;
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetGameuserIdFromUid"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);

            request.SetParam("uid", m_UserUid);
        }

        #region //response structure classes

        public struct ERR
        {
            public const int _ERR00 = 200050;
        }

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultData
        {
            public string gameuserId;
        }

        [System.Serializable]
        public class ResultList
        {
            /// <summary>
            /// A single object, not an array, even though the field is named dataList.
            /// </summary>
            public ResultData dataList; // 取れるのは一つのみ
        }

        #endregion
    }
}
