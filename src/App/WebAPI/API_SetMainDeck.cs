/*
 * Sends a SetMainDeck request carrying only a deck id. setRequestParam adds the base parameters,
 * then "deck_id". ResultList is empty, so a successful call returns no data.
 */
using AppDebug;

namespace App.WebAPI
{
	public class API_SetMainDeck : API_Base<API_SetMainDeck.ResultList>
	{
		/// <summary>
		/// This constructor leaves m_deckId at 0.
		/// </summary>
		public API_SetMainDeck() {}
		public API_SetMainDeck(int deckId, System.Action<string, int, ResultList> cbComplete, System.Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
			m_deckId = deckId;
			OnComplete = cbComplete;
			OnError = cbError;
		}

		public override string APIName { get { return "SetMainDeck"; } }

		private int m_deckId;
		protected override void setRequestParam(Zenlavan.WebAPI.APIRequest request)
		{
			base.setRequestParam(request);
			request.SetParam("deck_id", m_deckId);
		}

		[System.Serializable]
		public class ResultList
		{
		}

		public struct ERR
		{
			public const int _ERR00 = 120001;
		}
	}
}
