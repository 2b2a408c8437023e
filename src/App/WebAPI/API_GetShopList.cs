/*
 * Fetches the shop catalogue with "GetShopList", which sends only the base request parameters, and
 * describes the reply as one ResultList of item arrays by shop section. The nested info classes
 * are serializable field sets, one per kind of shop entry. ResultList also splits paymentList into
 * two filtered views, and each view is built once on first read and cached. ERR collects the
 * numeric error codes for this call.
 */
using System;
using System.Collections.Generic;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	///  ショップリストAPI
	/// </summary>
	public class API_GetShopList : API_Base<API_GetShopList.ResultList>
	{
		public API_GetShopList() : base() {}
		public API_GetShopList( Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "GetShopList"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
		}

		/// <summary>
		/// One skill unit offered in the shop; stockNum only matters for the stock type set in
		/// stockType.
		/// </summary>
		[Serializable]
		public class UnitInfo
		{
			public int  shopType;	// ショップタイプ
			public int  shopId;		// ショップID
			public int  costType;	// 1.GEM 2.TravelCoin
			public string  itemId;	// テーブルItemのID
			public int  itemNum;	// 数量
			public int  stockType;	// 在庫タイプ 1：回数制限　2：無制限 3.期間制限
			public int  stockNum;	// 在庫数
			public int  buyCount;	// 所持数
			public int level;		// スキルLV
			public int exp;			// スキルEXP
		}

		/// <summary>
		/// A treasure case entry; also used for pickUpList in ResultList.
		/// </summary>
		[Serializable]
		public class CaseInfo
		{
			public int  shopType;	// ショップタイプ
			public int  shopId;		// ショップID
			public string  description;	// 説明文
			public int  costType;	// 1.GEM 2.TravelCoin
			public int  needCost;	// 開封の必要価格
			public string  itemId;	// アイテムID
			public int  stockType;	// 在庫タイプ 1：回数制限　2：無制限 3.期間制限
			public int  stockNum;	// 在庫数
			public int  buyCount;	// 所持数
			public DateTimePHP discountEndDate;	// ディスカウント終了日時
			private System.DateTime m_DDiscountDate;
			private bool            m_DDiscountDateInit;

			/// <summary>
			/// The ref fields let the helper convert discountEndDate on the first read and return
			/// the cached result afterwards.
			/// </summary>
			public System.DateTime DDiscountDate
			{
				get
				{
					return Utility.GetEnumParse( discountEndDate, ref m_DDiscountDate, ref m_DDiscountDateInit );
				}
			}
		}

		[Serializable]
		public class GachaInfo
		{
			public int  shopType;	// ショップタイプ
			public int  shopId;		// ShopId
			public string  name;	// 名称
			public string  imageName;	// 画像名
			public string  url;		// URL
			public string  description;	// 説明文
			public int  costType;	// 1.GEM 2.TravelCoin
			public int  needCost;	// 必要価格
			public int  itemNum;	// 個数
			public int  stockType;	// 在庫タイプ 1：回数制限　2：無制限 3.期間制限
			public int  stockNum;	// 在庫数
			public int  groupId;	// 1.有料 2.無料
			public int  buyCount;	// 所持数
		}

		[Serializable]
		public class TCInfo
		{
			public int  shopType;	// ショップタイプ
			public int  shopId;		// Shop ID
			public string  name;	// 名称
			public string  imageName;	// 画像名
			public string  description;	// 説明文
			public int  costType;	// 1.GEM 2.TravelCoin
			public int  needCost;	// 必要価格
			public int  itemNum;	// 個数
			public int  stockType;	// 在庫タイプ 1：回数制限　2：無制限 3.期間制限
			public int  stockNum;	// 在庫数
			public int  buyCount;	// 所持数
		}

		[Serializable]
		public class TicketInfo
		{
			public int  shopType;	// ショップタイプ
			public int  shopId;		// Shop ID
			public string  name;	// 名称
			public string  imageName;	// 画像名
			public string  description;	// 説明文
			public int  costType;	// 1.GEM 2.TravelCoin
			public int  needCost;	// 必要価格
			public string  itemId;	// アイテムID
			public int  itemNum;	// 個数
			public int  stockType;	// 在庫タイプ 1：回数制限　2：無制限 3.期間制限
			public int  stockNum;	// 在庫数
			public int  buyCount;	// 所持数
		}

		/// <summary>
		/// Root of the reply; each array can be null when the reply leaves it out.
		/// </summary>
		[Serializable]
		public class ResultList
		{
			public DateTimePHP changePlacesDate;	// place更新日時
			private System.DateTime m_DChangePlacesDate;
			private bool            m_DChangePlacesDateInit;

			/// <summary>
			/// Converted once from changePlacesDate and then served from the cache fields.
			/// </summary>
			public System.DateTime DChangePlacesDate
			{
				get { return Utility.GetEnumParse( changePlacesDate, ref m_DChangePlacesDate, ref m_DChangePlacesDateInit ); }
			}

			public UnitInfo[]  skillUnitList;	// スキルユニットリスト

			public CaseInfo[]  caseList;		// 宝箱リスト

			public GachaInfo[]  gachaList;		// ガチャリスト

			public AppProductDetail[]  paymentList;		// 課金商品リスト
			private AppProductDetail[] m_PaymentGemList;
			private bool m_PaymentGemListInit;
			private AppProductDetail[] m_PaymentOtherList;
			private bool m_PaymentOtherListInit;

			/// <summary>
			/// Built on first access from paymentList and never rebuilt, so replacing paymentList
			/// after the first read leaves this view unchanged.
			/// </summary>
			public AppProductDetail[] PaymentGemList
			{
				get
				{
					if( m_PaymentGemListInit == false )
					{
						m_PaymentGemList      = GetPaymentList(AppProductDetail.eIdType.GEM);
						m_PaymentGemListInit = true;
					}

					return m_PaymentGemList;
				}
			}
			/// <summary>
			/// Same lazy pattern as PaymentGemList but keeps the OTHER group.
			/// </summary>
			public AppProductDetail[] PaymentOtherList
			{
				get
				{
					if( m_PaymentOtherListInit == false )
					{
						m_PaymentOtherList = GetPaymentList(AppProductDetail.eIdType.OTHER);
						m_PaymentOtherListInit = true;
					}

					return m_PaymentOtherList;
				}
			}

			/// <summary>
			/// Keeps the products whose groupId equals the enum's integer value, in their original
			/// order. A null paymentList yields an empty array, and because the callers then set
			/// their flags, that empty result stays cached.
			/// </summary>
			private AppProductDetail[] GetPaymentList(AppProductDetail.eIdType id)
			{
				if( paymentList == null )
				{
					return new AppProductDetail[0];
				}
				List<AppProductDetail> outList = new List<AppProductDetail>();
				for( int i = 0; i < paymentList.Length; ++i )
				{
					AppProductDetail product = paymentList[i];
					if( product.groupId == (int)id )
					{
						outList.Add( product );
					}
				}
				return outList.ToArray();
			}

			public TCInfo[]  moneyList;		// トラベルコインリスト

			public TicketInfo[]  itemList;	// アイテムリスト

			public CaseInfo[]  pickUpList;		     // ピックアップ図鑑

			/// <summary>
			/// Integer flag, not bool, copied as sent by the server.
			/// </summary>
			public int  adultFlag;	// 18才以上か
		}

		/// <summary>
		/// Error codes this call can return.
		/// </summary>
		public struct ERR
		{
			public const int _ERR00 = 241101;
			public const int _ERR01 = 241102;
			public const int _ERR02 = 241103;
			public const int _ERR03 = 241104;
			public const int _ERR04 = 241105;
			public const int _ERR05 = 241301;
			public const int _ERR06 = 241201;
		}
		
	}
}
