/*
 * Sends a deck id and its panels to the server as a SetDeckData request, packing the whole panel
 * array into one string parameter. The constructor stores the deck, panels and callbacks, and
 * setRequestParam writes the base parameters, then "deck_id", then "panel_list". ResultList has no
 * fields, so success returns no data.
 */
using AppDebug;
using System.Text;

namespace App.WebAPI
{
	public class API_SetDeckData : API_Base<API_SetDeckData.ResultList>
	{
		public API_SetDeckData() {}
		public API_SetDeckData(int deckId, API_GetDeckList.PanelData[] deckData, System.Action<string, int, ResultList> cbComplete, System.Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
			if (deckData == null) Debug.LogError("deckData is null");
			m_DeckId = deckId;
			m_DeckData = deckData;
			OnComplete = cbComplete;
			OnError = cbError;
		}

		public override string APIName { get { return "SetDeckData"; } }

		private int m_DeckId;
		private API_GetDeckList.PanelData[] m_DeckData;
		protected override void setRequestParam(Zenlavan.WebAPI.APIRequest request)
		{
			base.setRequestParam(request);
			request.SetParam("deck_id", m_DeckId);
			// When the panel array is null, "panel_list" is left out entirely, while an empty
			// array sends an empty string.
			if (m_DeckData != null)
			{
				StringBuilder param = new StringBuilder();
				for (int i = 0; i < m_DeckData.Length; ++i)
				{
					// Panels are joined with "*" and their four fields with "-". For example,
					// panels (type 1, inventory 5, dir 2, no 0) and null give "1-5-2-0*null".
					if (i != 0) param.Append("*");
					API_GetDeckList.PanelData panel = m_DeckData[i];
					if (panel == null)
					{
						// A null slot is kept as the word "null" so later panels keep their
						// positions.
						param.Append("null");
						continue;
					}
					param.Append(panel.type);
					param.Append("-");
					param.Append(panel.inventoryId);
					param.Append("-");
					param.Append(panel.socketDir);
					param.Append("-");
					param.Append(panel.socketNo);
				}
				request.SetParam("panel_list", param.ToString(), false);
			}
		}


		[System.Serializable]
		public class ResultList
		{
		}

		public struct ERR
		{
			public const int _ERR00 = 181000;
			public const int _ERR01 = 181001;
			public const int _ERR02 = 181002;
			public const int _ERR03 = 181003;
		}
	}
}
