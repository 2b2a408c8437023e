/*
 * Records the age confirmation with "SetAdultStatus", always sending adult_flag as the string "1";
 * the reply is a single bool.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// 18歳情報APIリクエスト用
	/// </summary>
	public class API_SetAdultStatus : API_Base<API_SetAdultStatus.ResultList>
	{
		public API_SetAdultStatus() : base() {}
		public API_SetAdultStatus( Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "SetAdultStatus"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
			// The flag is hard-coded, so this request can only set the status and never clear it.
			request.SetParam(  "adult_flag","1");							// 1固定
		}

		[Serializable]
		public class ResultData
		{
		}

		[Serializable]
		public class ResultList
		{
			public bool dataList;
		}

		public struct ERR
		{
			public const int _ERR00 = 320000; // バリデーションエラー
		}
		
	}
}
