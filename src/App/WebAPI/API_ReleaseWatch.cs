/*
 * Removes users from the watch list with "ReleaseWatch", joining the given ids into one star
 * separated parameter; the reply is a single bool.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// ウォッチ解除API
	/// </summary>
	public class API_ReleaseWatch : API_Base<API_ReleaseWatch.ResultList>
	{
		public API_ReleaseWatch() : base() {}
		public API_ReleaseWatch( string[] watch_ids, Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			m_WatchIds = watch_ids;
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "ReleaseWatch"; } }

		/// <summary>
		/// Must be non-null before the request is built; the parameterless constructor leaves it
		/// null and the loop would then throw.
		/// </summary>
		private string[] m_WatchIds;

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );

			// Joins with "*" between entries, e.g. {"a","b","c"} gives "a*b*c"; an empty array
			// sends an empty string.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for( int i=0; i < m_WatchIds.Length; i++ )
			{
				if( i != 0 )
				{
					sb.Append("*");
				}
				sb.Append( m_WatchIds[i] );
			}
			request.SetParam( "watch_ids", sb.ToString() );	// ウォッチ外すユーザのgameuser_idを*区切りで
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
			public const int _ERR00 = 200021; // すでに解除済み
		}
		
	}
}
