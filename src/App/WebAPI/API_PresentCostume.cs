/*
 * Gives away costumes with "PresentCostume", sending one costume ids string. The reply returns an
 * error marker plus the points and recycle tickets received in return.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// アバター服プレゼントAPI
	/// </summary>
	public class API_PresentCostume : API_Base<API_PresentCostume.ResultList>
	{
		public API_PresentCostume() : base() {}
		public API_PresentCostume(string costume_ids, Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
			m_CostumeIds = costume_ids;
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "PresentCostume"; } }

		private string m_CostumeIds;


		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );

			request.SetParam("costume_ids", m_CostumeIds);
		}

		[Serializable]
		public class ResultData
		{
			/// <summary>
			/// Null on success; otherwise an error string from the server.
			/// </summary>
			public string error; // NULL or ERROR
			public int hustle;	// 統率ポイント
			public int recycleTicket;	// リサイクルでもらえたリサイクルチケット
		}

		[Serializable]
		public class ResultList
		{
			public ResultData dataList;
		}

		public struct ERR
		{
			public const int _ERR00 = 200043; // Costumeがない
			public const int _ERR01 = 200044; // プレゼントできないCostumeが含まれている
		}
		
	}
}
