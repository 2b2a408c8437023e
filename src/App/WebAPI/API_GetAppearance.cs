/*
 * Fetches a user's appearance data, sending owner_id, where 0 means the logged-in user. ResultList
 * wraps one ResultData. That record holds the raw strings for gender and colors, plus part names
 * and body scales. Its EGender, HairColor, SkinColor and EyeColor properties convert those strings
 * through Utility helpers, each given its own private value field and init flag by reference.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
    public class API_GetAppearance : API_Base<API_GetAppearance.ResultList>
    {
        /// <summary>
        /// Defaults to 0, so the parameterless constructor requests the logged-in user.
        /// </summary>
        public int m_OwnerId = 0;   // 誰の情報を取得するか 0:ログインユーザー
        public API_GetAppearance() : base() { }
        public API_GetAppearance(int owner_id, System.Action<string, int, API_GetAppearance.ResultList> cbComplete, System.Func<string, int, EnhancedEnumerator> cbError) : this()
        {
            m_OwnerId = owner_id;
            this.OnComplete = cbComplete;
            OnError = cbError;
        }

        public override string APIName { get { return "GetAppearanceData"; } }

        protected override void setRequestParam(APIRequest request)
        {
            base.setRequestParam(request);

            request.SetParam("owner_id", m_OwnerId);
        }

        #region //response structure classes

        //========================================================================
        // Web API response structure
        //========================================================================
    	[System.Serializable]
        public class ResultData
        {
            public int ownerId; //固有ID
            public string nickname;
            public string gender;
            public string hairColor;
            public string skinColor;
            public string eyeColor;
            public string voice;
            public int avatarTicket;
            public int operatorTicket;

            /// <summary>
            /// Part names start empty rather than null, so they are never null before any response
            /// data is applied.
            /// </summary>
            public string hairPart = string.Empty;
            public string facePart = string.Empty;

            /// <summary>
            /// Every scale starts at 1f, a neutral multiplier, before any response data is applied.
            /// </summary>
            public float bodyScale = 1f;
            public float headScale = 1f;
            public float breastScale = 1f;
            public float spineScale = 1f;
            public float hipScale = 1f;
            public float armsScale = 1f;
            public float legsScale = 1f;

            private ChrDefine.eGender m_EGender;
            private bool m_EGenderInit;
            /// <summary>
            /// The backing field and flag are passed by ref, so the helper can store its converted
            /// enum between reads of this property.
            /// </summary>
            public ChrDefine.eGender EGender { get { return Utility.GetEnumParse(this.gender, ref m_EGender, ref m_EGenderInit); } }

            private Color m_HairColor;
            private bool m_HairColorInit;
            /// <summary>
            /// Each color property has its own field and flag pair, so converting one color does
            /// not touch the cached state of another.
            /// </summary>
            public Color HairColor { get { return Utility.GetColorFromStr(this.hairColor, ref m_HairColor, ref m_HairColorInit); } }

            private Color m_SkinColor;
            private bool m_SkinColorInit;
            public Color SkinColor { get { return Utility.GetColorFromStr(this.skinColor, ref m_SkinColor, ref m_SkinColorInit); } }

            private Color m_EyeColor;
            private bool m_EyeColorInit;
            public Color EyeColor { get { return Utility.GetColorFromStr(this.eyeColor, ref m_EyeColor, ref m_EyeColorInit); } }

        }

        [System.Serializable]
        public class ResultList
        {
            public ResultData dataList;
        }

        #endregion
    }
}
