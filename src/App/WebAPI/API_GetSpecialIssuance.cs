/*
 * Requests a special scout result with "GetSpecialIssuance", sending only the base parameters. The
 * reply wraps one ResultData holding the reward type, result status, updated currency values and
 * the skill units received. ERR lists the error codes for the call.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// スペシャルスカウトAPI
	/// </summary>
	public class API_GetSpecialIssuance : API_Base<API_GetSpecialIssuance.ResultList>
	{
		public API_GetSpecialIssuance() : base() {}
		public API_GetSpecialIssuance( Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "GetSpecialIssuance"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
		}

		[Serializable]
		public class ResultData
		{
			public string error;	// ERROR
			public int masterId;	// 受け取る結果レコードのMasterId
			public int type;		// 報酬タイプ 1.ゲーム進行	2.ガチャ	3.宝箱 	4.スポンサー 5.パック課金 6.トラベルコイン課金
			public int status;		// 結果ステータス 1.クリティカル	2.ノーマル	3.失敗
			public int stage;		// 給料@一発
			public int getGem;		// 所持GEM更新値
			public SkillUIDefine.GetSkillUnit[] units;		// 所持スキルリスト
			public int getMoney;	// 獲得トラベルコイン
			public int route;		// ルートNO
			public int presentGem;		// 報酬GEM
			public int presentMoney;	// 報酬 トラベルコイン
		}


		[Serializable]
		public class ResultList
		{
			/// <summary>
			/// A single object, not an array, despite the name.
			/// </summary>
			public ResultData dataList;
		}

		/// <summary>
		/// Error codes for this call; _ERR04 uses a value from a different range than the others.
		/// </summary>
		public struct ERR
		{
			public const int _ERR00 = 210004;
			public const int _ERR01 = 210005;
			public const int _ERR02 = 210006;
			public const int _ERR03 = 210007;
			public const int _ERR04 = 200003;
		}
		
	}
}
