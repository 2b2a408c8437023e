/*
 * Asks the server with "GetUnachievedTutorial", sending only the base parameters, for the
 * tutorials the player has not yet completed, returned as a bare int array.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// 未達成チュートリアルリスト取得API
	/// </summary>
	public class API_GetUnachievedTutorial : API_Base<API_GetUnachievedTutorial.ResultList>
	{
		public API_GetUnachievedTutorial() : base() {}
		public API_GetUnachievedTutorial( Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "GetUnachievedTutorial"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
		}

		[Serializable]
		public class ResultList
		{
			/// <summary>
			/// May be null or empty when the server sends nothing.
			/// </summary>
			public int[] dataList;
		}
	}
}
