/*
 * Starts a sponsor investigation with "ResearchSponsor", sending only the base parameters. The
 * reply gives the wait before the next contact, the contact cost and the current hustle points.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// スポンサー調査API
	/// </summary>
	public class API_ResearchSponsor : API_Base<API_ResearchSponsor.ResultList>
	{
		public API_ResearchSponsor() : base() {}
		public API_ResearchSponsor( Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "ResearchSponsor"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
		}

		[Serializable]
		public class ResultData
		{
			public int contactTime;		// スポンサー再接触までの時間(秒数)
			public int cost;			// 接触コスト
			/// <summary>
			/// Current value after the call; the maximum is reported by GetSponsorData.
			/// </summary>
			public int hustle;			// ハッスルポイント現在値
		}

		[Serializable]
		public class ResultList
		{
			public ResultData dataList;
		}

		public struct ERR
		{
			public const int _ERR00 = 210000;	// ハッスルポイントが足りません
			public const int _ERR01 = 210001;	// この商談にはスタッフを接触出来ません
		}
		
	}
}
