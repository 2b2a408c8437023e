/*
 * Sends a SetWatch request with a watch id and reports back through the callbacks stored by the
 * constructor. setRequestParam adds the base parameters before "watch_id". ResultList holds one
 * flag, dataList, which its comment says tells whether viewing was completed.
 */
using AppDebug;


namespace App.WebAPI
{
	public class API_SetWatch : API_Base<API_SetWatch.ResultList>
	{
		public API_SetWatch() {}
		public API_SetWatch(string watchId, System.Action<string, int, ResultList> cbComplete, System.Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
			m_WatchId = watchId;
			OnComplete = cbComplete;
			OnError = cbError;
		}

		public override string APIName { get { return "SetWatch"; } }

		private string m_WatchId;

		protected override void setRequestParam(Zenlavan.WebAPI.APIRequest request)
		{
			base.setRequestParam(request);

			request.SetParam("watch_id", m_WatchId, false);
		}

		[System.Serializable]
		public class ResultData
		{
		}

		[System.Serializable]
		public class ResultList
		{
			/// <summary>視聴完了したかどうか</summary>
			public bool dataList;
		}


		/// <summary>
		/// Error codes from 200010 to 200012 concern the flow state, and 200020 reports a bad watch
		/// id or timestamp.
		/// </summary>
		public struct ERR
		{
			/// <summary>TOPの対戦情報へ (引数のtypeでtop画面へ飛ぶやつ)</summary>
			public const int _ERR00 = 200010;
			/// <summary>他フローの途中です</summary>
			public const int _ERR01 = 200011;
			/// <summary>フローの途中ではありません</summary>
			public const int _ERR02 = 200012;
			/// <summary>watch_idやtimestampが不正</summary>
			public const int _ERR03 = 200020;
		}
	}
}
