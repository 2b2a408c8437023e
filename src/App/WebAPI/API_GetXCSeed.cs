/*
 * Requests an encryption seed string from the server, sending only the base parameters; the API
 * name sent is "Seed", not the class name.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// シード取得API
	/// </summary>
	public class API_GetXCSeed : API_Base<API_GetXCSeed.ResultList>
	{
		public API_GetXCSeed() : base() {}
		public API_GetXCSeed( Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "Seed"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
		}

		[Serializable]
		public class ResultList
		{
			/// <summary>
			/// Returned as a string exactly as the server sends it.
			/// </summary>
			public string seed;		// 暗号化シード
		}

		public struct ERR
		{
			public const int _ERR00 = 161000; // セッションなし
		}
		
	}
}
