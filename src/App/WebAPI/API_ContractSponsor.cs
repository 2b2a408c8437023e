/*
 * Sends the "ContractSponsor" request with only the common parameters. The reply is read as a
 * single ResultData holding a result value, a sponsor id and an end time. DEndTime exposes that
 * end time as a DateTime through a cached conversion.
 */
using System;
using UnityEngine;
using Zenlavan;
using Zenlavan.WebAPI;

namespace App.WebAPI {
	public class API_ContractSponsor : API_Base<API_ContractSponsor.ResultList> {
		#region プロパティ

		public override string APIName {
			get {
				return "ContractSponsor";
			}
		}

		#endregion

		#region コンストラクタ

		public API_ContractSponsor() : base() { }
		
		public API_ContractSponsor(
			Action<string, int, ResultList> cbComplete, Func<string, int, EnhancedEnumerator> cbError
		) : this() {
			OnComplete = cbComplete;					//リクエスト完了時
			OnError = cbError;					        //リクエスト失敗時
		}

		#endregion

		protected override void setRequestParam(APIRequest request)
		{
			// Only the common parameters are sent.
			base.setRequestParam(request);
		}

		/// <summary>Values of ResultData.result (1 = contracted, as in GetSponsorData's result).</summary>
		public static class Result {
			public const int OK = 1;
		}

		//=================================================================================================//
		//Response受け取り用定義
		[Serializable]
		public class ResultData {
			public int result;
			public int sponsorId;

			public DateTimePHP endTime;
			private DateTime m_DEndTime;
			private bool m_DEndTimeInit = false;
			/// <summary>
			/// endTime is passed to Utility.GetEnumParse together with the private cache field and
			/// its init flag by ref, so the conversion state lives on this instance.
			/// </summary>
			public DateTime DEndTime { get {return Utility.GetEnumParse( this.endTime, ref this.m_DEndTime, ref this.m_DEndTimeInit);} }
		}

		[Serializable]
		public class ResultList {
			/// <summary>
			/// This is a single object, not an array, despite its name.
			/// </summary>
			public ResultData dataList;
		}

		public struct ERR {
			/// <summary>
			/// 210000 and 210001 mean the same here as in ContactSponsor.
			/// </summary>
			public const int _ERR00 = 210000;	//プロダクトID指定エラー
			public const int _ERR01 = 210001;	//事前登録されたプロダクトIDが違います
		}
	}
}
