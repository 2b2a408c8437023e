/**
@file
@brief Paymentの商品購入結果のデータクラス
*/
using UnityEngine;
using System;
using CommonResponse = Zenlavan.WebAPI.Response.CommonResponse;

namespace Zenlavan.WebAPI.Response
{
		/// <summary>
		/// レスポンスの各データのデータクラス
		/// </summary>
		[System.Serializable]
		public class PaymentResultInfo
		{
				/// <summary>
				/// 結果のステータス
				/// 1.成功　0.未処理(処理中)　-1.失敗　-2.500エラー
				/// </summary>
				[SerializeField]
				public int result = 0;
				/// <summary>
				/// 結果情報
				/// </summary>
				[SerializeField]
				public string info = null;
				/// <summary>
				/// プロダクトID
				/// </summary>
				[SerializeField]
				public string product_id = null;
				/// <summary>
				/// 一連の処理のマッチングID
				/// </summary>
				[SerializeField]
				public string order_id = null;
				/// <summary>
				/// 追加された有料Point
				/// </summary>
				[SerializeField]
				public int addPaidPoint = 0;
				/// <summary>
				/// 追加された有料Pointのボーナス分
				/// </summary>
				[SerializeField]
				public int bonusPaidPoint = 0;
		}

		/// <summary>
		/// リクエストのレスポンスクラス
		/// </summary>
		[System.Serializable]
		public class PaymentResult
		{
				/// <summary>
				/// 全体のステータス
				/// 0=全てのステータスが0の状態、1=二つ以上のステータスが0、2=0がなく２と１があるなど
				/// </summary>
				[SerializeField]
				public int status;
				/// <summary>
				/// 現在の有料ポイント数
				/// </summary>
				[SerializeField]
				public uint paidPoint = 0;
				/// <summary>
				/// プロダクトID
				/// </summary>
				[SerializeField]
				public string product_id = null;
				/// <summary>
				/// 一連の処理のマッチングID
				/// </summary>
				[SerializeField]
				public string order_id = null;
				/// <summary>
				/// 追加された有料Point
				/// </summary>
				[SerializeField]
				public int addPaidPoint = 0;
				/// <summary>
				/// 追加された有料Pointのボーナス分
				/// </summary>
				[SerializeField]
				public int bonusPaidPoint = 0;
				/// <summary>
				/// 未処理のpaymentレコード数
				/// </summary>
				public int paymentNum = 0;
				/// <summary>
				/// レスポンスの各データ
				/// </summary>
				[SerializeField]
				public PaymentResultInfo[] paymentList;
		}
}
