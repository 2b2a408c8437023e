/*
 * Attempts to unlock a treasure case with "ReleaseCase", sending its id; the reply returns the
 * case status and an error string.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// 宝箱の解放チャレンジ
	/// </summary>
	public class API_ReleaseCase : API_Base<API_ReleaseCase.ResultList>
	{
		public API_ReleaseCase() : base() {}
		public API_ReleaseCase( int caseId, Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			m_CaseId = caseId;
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "ReleaseCase"; } }

		private int m_CaseId;

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
			request.SetParam( "case_id", m_CaseId );
		}

		[Serializable]
		public class ResultData
		{
			/// <summary>
			/// The existing comment names one error value the server can send.
			/// </summary>
			public string error;	// OPEN_COUNT_OVER この宝箱の開封回数が限界値
			public int status;		// ケースステータス
		}

		[Serializable]
		public class ResultList
		{
			public ResultData dataList;		// 結果
		}

		public struct ERR
		{
			public const int _ERR00 = 200030;
			public const int _ERR01 = 200018;
			public const int _ERR02 = 200003;
		}
		
	}
}
