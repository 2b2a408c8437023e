/**
@file
@brief Paymentの商品取得結果のデータクラス
*/
using UnityEngine;
using System;
using CommonResponse = Zenlavan.WebAPI.Response.CommonResponse;

namespace Zenlavan.WebAPI.Response
{
	/// <summary>
	/// 詳細情報
	/// </summary>
	[System.Serializable]
	public class ProductDetail
	{
		public int id;
		public int game_id;
		public int sale_type;
		public int provider_id;
		/// <summary>
		/// product_id is a string and is separate from the integer id above.
		/// </summary>
		public string product_id;
		public int price;
		public int item_type;
		public int item_id;
		public int item_quantity;
		public string name;
		public DateTimePHP start_date;
		public DateTimePHP end_date;
		public int development_data;
		public DateTimePHP create_date;
	}

	/// <summary>
	/// 商品データ
	/// </summary>
	[System.Serializable]
	public class ProductData{
		/// <summary>
		/// Each ProductData wraps its own ProductDetail array, so a product is reached as
		/// data[i].detail[j].
		/// </summary>
		public ProductDetail[] detail;
	}

	/// <summary>
	/// リクエストのレスポンスクラス
	/// </summary>
	[System.Serializable]
	public class PaymentProductList
	{
		/// <summary>
		/// Top-level response; data has no initializer, so it stays null unless deserialization
		/// fills it.
		/// </summary>
		public ProductData[] data;
	}
}
