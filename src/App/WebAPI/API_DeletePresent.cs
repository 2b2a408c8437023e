using Zenlavan.WebAPI;
using System;
#if !BATTLE_SERVER
using System.Linq;
#endif
using System.Text;
using UnityEngine;

namespace App.WebAPI
{
	public class API_DeletePresent : API_Base<API_DeletePresent.ResultList>
	{
		private int m_PresentId;
		private int[] m_PresentIds;

		public override string APIName { get { return "DeletePresent"; } }

		public API_DeletePresent() : base(){}

		public API_DeletePresent(int presentId,
			Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError
		) : this() {
			m_PresentId = presentId;												//消去するプレゼントID
			m_PresentIds = null;
			OnComplete = cbComplete;			//削除完了時
			OnError = cbError;					//削除失敗時
		}

		public API_DeletePresent(int[] presentIds,
			Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError
		) : this() {
			m_PresentId = 0;											//消去するプレゼントID
			m_PresentIds = presentIds;				//消去するプレゼントIDLIST
			OnComplete = cbComplete;					//削除完了時
			OnError = cbError;							//削除失敗時
		}

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);
			if(null == m_PresentIds)
			{
				request.SetParam("present_id",m_PresentId);
			}
			else
			{
				var ids = new StringBuilder();
				for(var ii = 0; ii < m_PresentIds.Length; ++ii)
				{
					if(0 != ii) { ids.Append("*"); }	// 固まり単位の分離
					ids.Append(m_PresentIds[ii]);
				}
				request.SetParam("present_ids",ids.ToString(), false);
			}
		}

		//=================================================================================================//
		//Response受け取り用定義

		[System.Serializable]
		public class UserData {
			public int paidTiranosuCache;	//◆< ティラノスキャッシュ数
			public int btooomPoint;			//◆< Bリコ数
		}

		// 受信データの定義
		[System.Serializable]
		public class ResultList
		{
			public int[] deleteIdList;
			public UserData userData;
		}

		public struct ERR {
			public const int _ERR00 = 141000;	//プレゼントが存在しない
			public const int _ERR01 = 142001;	//Bリッチが足りない
		}
	}
}
