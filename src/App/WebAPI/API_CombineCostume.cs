using Zenlavan.WebAPI;
using System;
#if !BATTLE_SERVER
#endif
using UnityEngine;

namespace App.WebAPI
{
	public class API_CombineCostume : API_Base<API_CombineCostume.ResultList>
	{
		private int m_BaseId;
		private string m_FeedIds;

		public override string APIName { get { return "CombineCostume"; } }

		public API_CombineCostume() : base(){}

		public API_CombineCostume(int base_id, string feed_ids,
			Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		: this() {
			m_BaseId = base_id;														//素材にするアバターID
			m_FeedIds = feed_ids;													//餌にするアバターID
			OnComplete = cbComplete;												//報酬受取成功時
			OnError = cbError;														//報酬受取失敗時
		}

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);
			request.SetParam("base_id",m_BaseId);
			request.SetParam("feed_ids",m_FeedIds,false);
		}

		//=================================================================================================//
		//Response受け取り用定義
		[System.Serializable]
		public class ResultList
		{
			public int exp;															//増減後の経験値
			public int level;														//増減後のレベル
			public int cp;															//増減後のcp
			public int cost;														//コスト
		}

		public struct ERR {
			public const int _ERR00 = 200004;		//強化失敗:合成が成功しませんでした。時間をおいて試してください
			public const int _ERR01 = 200005;		//強化失敗:合成素材が本人の所有ではありません。
			public const int _ERR02 = 200040;		//アバター強化失敗 現在のユーザランクでの所有上限値を越えています
			public const int _ERR03 = 200041;		//アバター強化失敗:合成素材がありません
			public const int _ERR04 = 200042;		//アバター強化失敗:お金が足りません
		}
	}
}
