/*
 * Locks costumes for an owner with "LockCostume", sending the costume ids string and the owner id
 * as given. The reply is an array of result entries.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// アバター服ロックAPI
	/// </summary>
	public class API_LockCostume : API_Base<API_LockCostume.ResultList>
	{
		public API_LockCostume() : base() {}
		/// <summary>
		/// costume_ids is one string and is forwarded without joining or checking.
		/// </summary>
		public API_LockCostume(string costume_ids, int owner_id, Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
			m_CostumeIds = costume_ids;
			m_OwnerId = owner_id;
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "LockCostume"; } }

		private string m_CostumeIds;
		private int m_OwnerId;

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );

			request.SetParam("costume_ids", m_CostumeIds);
			request.SetParam("owner_id", m_OwnerId);
		}

		[Serializable]
		public class ResultData
		{
			public string result;	// TRUE
		}

		[Serializable]
		public class ResultList
		{
			/// <summary>
			/// An array, unlike the single dataList of most calls in this set.
			/// </summary>
			public ResultData[] dataList;
		}

		public struct ERR
		{
			public const int _ERR00 = 200003; // Deckが存在しない
		}
		
	}
}
