/*
 * Sends the "Gacha" request with a gacha id. It switches the proxy type to JsonFile, and delivers
 * the drawn monsters and gacha state to OnComplete.
 */
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI {
	public class API_Gacha : API_Base<API_Gacha.ResultList> {
		protected int gachaId = 0;
		/// <summary>
		/// API_AvatarGacha uses the same API name.
		/// </summary>
		public override string APIName { get { return "Gacha"; } }
		public API_Gacha() : base() { }
		
		/// <summary>
		/// Only OnComplete is set, so failures reach no callback and the base error handler returns
		/// null.
		/// </summary>
		public API_Gacha(int gachaId, Action<string, int, ResultList> callback) : this() {
			this.gachaId = gachaId;
			OnComplete = callback;
		}
		/// <summary>
		/// This override is the only place any class here changes ProxyType.
		/// </summary>
		protected override ProxyType ProxyType { get { return ProxyType.JsonFile; } }

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);
			request.SetParam("gacha_id", gachaId);
		}

		#region Response受け取り用定義
		[Serializable]
		public class ResultData
		{
            public uint id;
            public string uid = string.Empty;
            public uint monsterId;
            public int skillIdLeader;
            public int skillIdUse;
            public uint skillLvUse;
            public int level;
            public float exp;
            public bool favorite;
            public DateTimePHP createDate;
		}

		[System.Serializable]
		public class ResultList {
            public uint point;
            public uint gachaNum;
            public ResultData[] gachaList;
            public uint gachaId;
            public string rewardTableId;
            public int[] rewardIds;
            public int discountUserCount;
            public int maxRetryCount;
            public int retryCount;
            public uint costType;
            public Gacha.GachaInfo nextGachaInfo;
            public int monsterCount;
            public int exMonsterCount;
            /// <summary>
            /// It starts at -1 rather than 0 when a ResultList is created.
            /// </summary>
            public int userStockCount = -1;
        }
        #endregion
    }
}
