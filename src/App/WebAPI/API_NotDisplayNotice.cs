/*
 * Tells the server with "NotDisplayNotice" not to show a notice again, sending only the base
 * parameters; the reply is a single bool.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// 広告再表示しないAPI
	/// </summary>
	public class API_NotDisplayNotice : API_Base<API_NotDisplayNotice.ResultList>
	{
		public API_NotDisplayNotice() : base() {}
		public API_NotDisplayNotice(Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "NotDisplayNotice"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
		}

		[Serializable]
		public class ResultData
		{
		}

		[Serializable]
		public class ResultList
		{
			/// <summary>
			/// The whole reply is this bool; the empty ResultData class is not referenced by
			/// ResultList.
			/// </summary>
			public bool dataList;
		}

		public struct ERR
		{
			public const int _ERR00 = 160001;
		}
		
	}
}
