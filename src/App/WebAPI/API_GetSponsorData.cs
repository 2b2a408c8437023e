/*
 * Reads the current sponsor state with "GetSponsorData", sending only the base parameters.
 * ResultData holds status, timing and points, and gives typed views of status and endTime that are
 * converted on first read and then cached.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	///  スポンサーデータ取得API
	/// </summary>
	public class API_GetSponsorData : API_Base<API_GetSponsorData.ResultList>
	{
		public API_GetSponsorData() : base() {}
		public API_GetSponsorData( Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "GetSponsorData"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
		}

		[Serializable]
		public class ResultData
		{
			public int sponsorId;	// ID
			public int status;		// ステータス 0.接触可能 1.接触中 2.成果発生 (セールス終了)
			/// <summary>
			/// Backing cache for EStatus; the flag tells whether it holds a converted value.
			/// </summary>
			private eSalesStatus m_EStatus;
			private bool         m_EStatusInit;
			/// <summary>
			/// The getter converts status into eSalesStatus once and reuses the cache.
			/// </summary>
			public eSalesStatus EStatus
			{
				get
				{
					return Utility.GetEnumParse( status, ref m_EStatus, ref m_EStatusInit );
				}
				set
				{
					// Writes the raw int and clears the init flag, so the next get converts the
					// new status instead of returning the stale cached value.
					this.status = (int)value;
					this.m_EStatusInit = false;
				}
			}
			public int contactTime;		// スポンサー再接触までの時間(秒数)
			public int cost;			// 接触コスト
			public int result;			// スポンサー成果結果 -2.マナー違反　-1.失敗 0.指定なし　1.ノーマル結果(通過報酬)　2.クリティカル結果(クリア報酬)
			public DateTimePHP endTime;	// 成果発生後のスポンサー消滅タイミング
			private System.DateTime m_DEndTime;
			private bool            m_DEndTimeInit;

			/// <summary>
			/// Converted from endTime on first read only; later changes to endTime are not seen
			/// because no setter clears the flag.
			/// </summary>
			public System.DateTime DEndTime
			{
				get { return Utility.GetEnumParse( endTime, ref m_DEndTime, ref m_DEndTimeInit ); }
			}

			public int[] sponsorIds;	// スポンサーのリスト（ここに登録されていないスポンサーはASLEEPになる）
			public int hustle;			// ハッスルポイント最大値
			public int nowHstle;		// ハッスルポイント現在値
			public int caseId;			// ケースID
		}

		[Serializable]
		public class ResultList
		{
			public ResultData dataList;
		}

		public struct ERR
		{
			public const int _ERR00 = 140000;
		}
		
	}
}
