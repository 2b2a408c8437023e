/*
 * Puts costumes on an owner with "SetCostume", sending the costume ids string and owner id as
 * given; the reply is an array of result entries.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	/// アバター服装着API
	/// </summary>
	public class API_SetCostume : API_Base<API_SetCostume.ResultList>
	{
		public API_SetCostume() : base() {}
		public API_SetCostume(string costume_ids, int owner_id, Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
			m_CostumeIds = costume_ids;
			m_OwnerId = owner_id;
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "SetCostume"; } }

		private string m_CostumeIds;
		private int m_OwnerId;

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );

			// Forwarded unchanged; any joining of several ids is up to the caller.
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
			public ResultData[] dataList;
		}

		public struct ERR
		{
			public const int _ERR00 = 200003; // Deckが存在しない
		}
		
	}
}
