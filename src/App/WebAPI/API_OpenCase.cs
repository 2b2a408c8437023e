/*
 * Opens a treasure case with "OpenCase", sending the case id and a price mode. The reply carries a
 * count of valid entries and one ResultData with the case progress, cost, units received and
 * currency updates.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// 宝箱を開けるAPI
	/// </summary>
	public class API_OpenCase : API_Base<API_OpenCase.ResultList>
	{
		public API_OpenCase() : base() {}
		public API_OpenCase( int caseId, int priceMode, Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			m_CaseId = caseId;
			m_PriceMode = priceMode;
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "OpenCase"; } }

		private int m_CaseId;
		private int m_PriceMode;

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
			request.SetParam( "case_id", m_CaseId );
			// The server key is "price", but the value is the mode number given to the
			// constructor, not an amount.
			request.SetParam( "price", m_PriceMode );
		}

		[Serializable]
		public class ResultData
		{
			public int caseId;		// ケースID
			public int openTerm;	// ケースの進捗
			public int openCost;	// 消費コスト
			public SkillUIDefine.GetSkillUnit[] units;	// スキルユニットリスト
			public int getGem;		// 所持GEM
			public int getMoney;	// 獲得トラベルコイン	
			public DateTimePHP openTime;	// 開封日時
			public int status;		// ケースステータス
			public int presentGem;		// ボーナスでもらったGEMの量
			public int presentMoney;	// ボーナスでもらったTCの量
			public string error;	// エラー
		}

		[Serializable]
		public class ResultList
		{
			/// <summary>
			/// Count of valid entries reported by the server, while dataList holds a single result.
			/// </summary>
			public uint dataNum;		// 正常データ取得数
			public ResultData dataList;		// 結果
		}

		public struct ERR
		{
			public const int _ERR00 = 200030; // 宝箱開封バリデーションエラー　不正なID宝箱ID
			public const int _ERR01 = 200031; // 宝箱開封バリデーションエラー　進捗の不整合
			public const int _ERR02 = 200009; // 宝箱開封バリデーションエラー　開冠GEM不足
			public const int _ERR03 = 200014; // ケースの限界値に達している
			public const int _ERR04 = 200032; // ケースが解放されていない
		}
		
	}
}
