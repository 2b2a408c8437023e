/*
 * Builds the TutorialUnitClear web API request, which adds only the constructor's tutorial id to
 * the base parameters. The reply is read into ResultList's integer array, and ERR holds the
 * success code.
 */
using System;
using Zenlavan;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	// チュートリアルステージのクリアを報告し報酬を受け取る
	public class API_TutorialUnitClear : API_Base<API_TutorialUnitClear.ResultList>
	{
		private int m_TutorialId;

		public API_TutorialUnitClear()
		{
			// WebStorage用
		}

		public API_TutorialUnitClear(int tutorialId, Action<string, int, ResultList> cbComplete, Func<string, int, EnhancedEnumerator> cbError)
		{
			m_TutorialId = tutorialId;

			OnComplete = cbComplete;
			OnError = cbError;
		}

		public override string APIName { get { return "TutorialUnitClear"; } }

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);
			request.SetParam("tutorial_id", m_TutorialId);
		}

		[Serializable]
		public class ResultList
		{
			public int[] dataList;
		}

		// API内で使用するエラーコード
		public struct ERR
		{
			// 正常
			public const int _ERR00 = 280000;
		}
	}
}
