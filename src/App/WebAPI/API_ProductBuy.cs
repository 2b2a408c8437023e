/*
 * Buys a shop product with "ProductBuy", sending shop type, shop id, quantity and a discount value
 * as four integer parameters. The reply holds a CaseResult with the same fields as the OpenCase
 * result, for purchases that open a case. ERR lists this call's error codes.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// 購入処理
	/// </summary>
	public class API_ProductBuy : API_Base<API_ProductBuy.ResultList>
	{
		public API_ProductBuy() : base() {}
		/// <summary>
		/// All four integers are stored unchecked and sent as given.
		/// </summary>
		public API_ProductBuy( int shop_type, int shop_id, int buy_num, int discount, Action<string, int, ResultList> cbComplete, 
								Func<string, int, Zenlavan.EnhancedEnumerator> cbError 
							)
		{
			m_ShopType = shop_type;
			m_ShopId   = shop_id;
			m_BuyNum = buy_num;
			m_Discount = discount;
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "ProductBuy"; } }

		private int m_ShopType;
		private int m_ShopId;
		private int m_BuyNum;
		private int m_Discount;

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
			// The four parameters are added after the base parameters; their keys match the
			// constructor arguments.
			request.SetParam("shop_type", m_ShopType);
			request.SetParam("shop_id", m_ShopId);
			request.SetParam("buy_num", m_BuyNum);
			request.SetParam("discount", m_Discount);
		}

		[Serializable]
		public class CaseResult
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
			/// Case opening data for the purchase; may be absent when no case is opened.
			/// </summary>
			public CaseResult caseResult;
		}

		public struct ERR
		{
			public const int _ERR00 = 242000;
			public const int _ERR01 = 242001;
			public const int _ERR02 = 242002;
			public const int _ERR03 = 242003;
			public const int _ERR04 = 242004;
			public const int _ERR05 = 242005;
			public const int _ERR06 = 242006;
			public const int _ERR07 = 242007;
			public const int _ERR09 = 242009;
			public const int _ERR10 = 242100;
			public const int _ERR11 = 242101;
		}
		
	}
}
