/*
 * Sends the "ContactSponsor" request with only the common parameters. It reports completion with
 * an empty result type, so callers learn only the result info and code.
 */
using Zenlavan.WebAPI;
using System;
using UnityEngine;
using Zenlavan;

namespace App.WebAPI {
	public class API_ContactSponsor : API_Base<API_ContactSponsor.ResultList> {
		#region プロパティ

		public override string APIName {
			get {
				return "ContactSponsor";
			}
		}

		#endregion

		#region コンストラクタ

		public API_ContactSponsor() : base() { }
		
		public API_ContactSponsor(
			Action<string, int, ResultList> cbComplete, Func<string, int, EnhancedEnumerator> cbError
		) : this() {
			// The callbacks are the only state this request carries.
			OnComplete = cbComplete;					//リクエスト完了時
			OnError = cbError;					        //リクエスト失敗時
		}

		#endregion

		protected override void setRequestParam(APIRequest request)
		{
			// No request-specific parameters are added.
			base.setRequestParam(request);
		}

		//=================================================================================================//
		//Response受け取り用定義


		[Serializable]
		public class ResultList
		{
		}

		public struct ERR {
			/// <summary>
			/// The field names do not follow numeric order. _ERR01 here is 210002, while
			/// ContractSponsor's _ERR01 is 210001, so compare by value rather than by name across
			/// the two classes.
			/// </summary>
			public const int _ERR00 = 210000;	//プロダクトID指定エラー
			public const int _ERR01 = 210002;	//APIが利用できない端末の決済履歴です
			public const int _ERR02 = 210001;	//事前登録されたプロダクトIDが違います
		}
	}
}
