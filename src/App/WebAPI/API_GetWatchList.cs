/*
 * Fetches the player's watch list with "GetWatchList", sending only base parameters. The reply
 * holds one ResultData per watched user plus counts of watchers and mutual watches.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	///  ウォッチリストAPI
	/// </summary>
	public class API_GetWatchList : API_Base<API_GetWatchList.ResultList>
	{
		public API_GetWatchList() : base() {}
		public API_GetWatchList( Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "GetWatchList"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
		}

		[Serializable]
		public class ResultData
		{
			public string gameuserId;	// ユーザID
			public string nickname;		// ユーザ名
			public int stage;			// 給料レベル
			public int btooomPoint;		// ビートポイント
			/// <summary>
			/// 1 marks a mutual watch; the mutual total is in ResultList.bothNum.
			/// </summary>
			public int relation;		// 相互か 0.通常 1.相互
		}

		[Serializable]
		public class ResultList
		{
			public ResultData[] watchList;		// ウォッチリスト

			/// <summary>
			/// Counts users watching this player, separate from the watchList entries.
			/// </summary>
			public int watchedCount;			// ウォッチされている数
			public int bothNum;					// 相互数
		}

		public struct ERR
		{
			public const int _ERR00 = 200013;
		}
		
	}
}
