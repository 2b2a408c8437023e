using Zenlavan.WebAPI;
using System;
#if !BATTLE_SERVER
#endif
using UnityEngine;

namespace App.WebAPI
{
	public class API_ExchangeCostume : API_Base<API_ExchangeCostume.ResultList>
	{
		private string	m_CostumeIds;
		public override string APIName { get { return "ExchangeCostume"; } }

		public API_ExchangeCostume() : base(){}

		public API_ExchangeCostume(string costume_ids,
			Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError
		) : this() {
			m_CostumeIds = costume_ids;												//売却するアバターのIDLIST
			OnComplete = cbComplete;												//売却完了時
			OnError = cbError;											//売却失敗時
		}

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);
			request.SetParam("costume_ids",m_CostumeIds,false);
		}

		//=================================================================================================//
		//Response受け取り用定義
		[System.Serializable]
		public class ResultData
        {
            public string result;
            public int recycleTicket;      //回収ポイント
		}

		[System.Serializable]
		public class ResultList
		{
			public ResultData dataList;
		}

		public struct ERR {
			public const int _ERR00 = 200003;		//アバター売却失敗:所持ユーザで無いものが含まれています
			public const int _ERR01 = 200009;		//アバター売却失敗:売却アバターの枚数が0です
			public const int _ERR02 = 200015;		//アバター売却失敗:DB上の枚数情報とクライアント上の枚数情報に差異があります
		}
	}
}
