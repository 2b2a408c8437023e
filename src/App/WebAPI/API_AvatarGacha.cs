/*
 * Sends a shop purchase request with a shop type and shop id, then passes the returned list of
 * avatar entries to OnComplete, or the failure info and code to OnError. Parameter building,
 * success checks and callback dispatch all come from API_Base.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
	public class API_AvatarGacha : API_Base<API_AvatarGacha.ResultList> {

		private int m_ShopType;
		private int m_ShopId;

		#region プロパティ

		/// <summary>
		/// The name "Gacha" is also used by API_Gacha, so requests from both classes go out under
		/// the same API name, and their request ids hash the same prefix.
		/// </summary>
		public override string APIName {
			get {
				return "Gacha";
			}
		}

		#endregion

		#region コンストラクタ

		public API_AvatarGacha(): base(){}

		/// <summary>
		/// Chains to this() so the base request id exists before the shop values and callbacks are
		/// stored.
		/// </summary>
		public API_AvatarGacha(int shopType, int shopId, Action<string, int, ResultList> cbComplete, Func<string, int, EnhancedEnumerator> cbError
		) : this() {
			m_ShopType = shopType;
			m_ShopId = shopId;
			OnComplete = cbComplete;				//報酬受取成功時
			OnError = cbError;					    //報酬受取失敗時
		}

		#endregion

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);
			// Both values are sent through the integer overload of SetParam, after the common
			// parameters.
			request.SetParam("shop_type",m_ShopType);
			request.SetParam("shop_id",m_ShopId);
		}

		//=================================================================================================//
		//Response受け取り用定義

		[System.Serializable]
		public class ResultData {
			public int userCostumeId;			//◆< ユーザ持ちアバターID
			public string mstId;			    //◆< マスターID
			/// <summary>
			/// This is an integer flag, not a bool, so it must be compared against numbers.
			/// </summary>
			public int isNew;					//◆< 新規フラグ
			public int level;
		}

		[System.Serializable]
		public class ResultList {
			/// <summary>
			/// This is a separate count field from the server. Code iterating the list should use
			/// dataList.Length rather than assume the two agree.
			/// </summary>
			public uint dataNum;				//◆< アバター出力件数

			public ResultData[] dataList;		/*◆< アバター出力文字列
													連想配列からクライアント上で構造体変換
													配列に格納される順番はもとの連想配列に準じます。
													配列名:dataList; 
													dataList[0]は変数名=変数 という構造になります		*/
		}

		public struct ERR {
			/// <summary>
			/// These codes can be compared with the integer code passed to OnError for purchase
			/// failures.
			/// </summary>
			public const int _ERR00 = 151000;	//アバター操作失敗: DB上の所持ダイヤモンド情報が不整合
			public const int _ERR01 = 151001;	//アバター操作失敗: 所持ダイヤが足りない
			public const int _ERR02 = 151002;	//アバター操作失敗: 一日当たり有償ダイヤの購入上限超え
		}
	}
}
