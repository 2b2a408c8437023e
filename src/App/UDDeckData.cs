/*
 * Caches the deck list from API_GetDeckList in response order and turns the panels of each deck
 * into skill strings. AccessSerializer queues a progress step around the request coroutine, and
 * the callbacks either refill or empty the list. GetSkillList calls GetSkillListFromDeck once per
 * deck, and that method resolves each panel's inventoryId through the UDInventory data held by
 * UserDataManager. Inventory therefore has to be loaded first, or panel slots come back as empty
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenlavan;
using App.WebAPI;
using AppDebug;

using CoroutineManager = Zenlavan.CoroutineManager;
using App.Scene;

namespace App
{
	public class UDDeckData : IUserDataBase
	{
		/// <summary>
		/// The index used by GetDeckData is the deck's position in the response.
		/// </summary>
		List<API_GetDeckList.ResultData>	m_DeckData	= new List<API_GetDeckList.ResultData>();

		public UDDeckData()
		{
		}



		//! データのクリア
		public void Clear()
		{
			m_DeckData.Clear();
		}



		/// <summary>
		/// 非同期処理
		/// </summary>
		/// <param name="serializer"></param>
		public void AccessSerializer(CoroutineManager.Serializer serializer)
		{
			var apiDeckList	= new API_GetDeckList(
				ApiDeckListCBComplete,
				ApiDeckListCBError);

			serializer.Add(NowLoading.AddProgressTotal(1));
			serializer.Add(CoroutineManager.Coroutine(() => apiDeckList.CallCoroutine(false)));
			serializer.Add(NowLoading.EndProgressDelay(1));
		}



		private void ApiDeckListCBComplete(
			string					result_info,
			int						result_code,
			API_GetDeckList.ResultList	result)
		{
			m_DeckData.Clear();

			for (int i=0;i < result.dataList.Length;++i)
			{
				var data = result.dataList[i];

				m_DeckData.Add(data);
			}

			SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF((uint)E_UD_UPDATE.FLG_DECK);
		}



		private EnhancedEnumerator ApiDeckListCBError(
			string	result_info,
			int		result_code)
		{
			m_DeckData.Clear();

			return null;
		}



		public API_GetDeckList.ResultData GetDeckData(int index)
		{
			// Out-of-range indexes, negative ones included, return null instead of throwing.
			if ((index < 0) || (m_DeckData.Count <= index))
			{
				return null;
			}

			return m_DeckData[index];
		}


		// デッキに配置されている、スキルリストを、分割めんどうなので有り得ない文字で連結して返す。
		public string[][] GetSkillList()
		{
			if ( m_DeckData.Count == 0 )
			{
				return new string[0][];
			}
			// One inner array per deck, in the same order as m_DeckData.
			string[][] skillList = new string[m_DeckData.Count][];

			for( int deckLoopCount = 0 ; deckLoopCount < m_DeckData.Count; deckLoopCount++ )
			{

				skillList[deckLoopCount] = GetSkillListFromDeck(deckLoopCount);

			}

			return skillList;
		}

		public string[] GetSkillListFromDeck( int index )
		{
			// An unknown deck index or a deck with no panels yields an empty array rather than
			// null.
			API_GetDeckList.ResultData deckInfo = GetDeckData( index );

			if ( deckInfo == null )
			{
				return new string[0];
			}
			else if ( deckInfo.panelList.Length == 0 )
			{
				return new string[0];
			}

			//持ってるカードが分かるから、持ってるスキルが分かると信じたい。
			UDInventory inventoryUD = SingletonGO<UserDataManager>.Instance.GetData<UDInventory>();
			// One string per panel slot, so the positions in the result match the panel order.
			string[] skillList = new string[deckInfo.panelList.Length];
			for( int skillLoopCount = 0; skillLoopCount < deckInfo.panelList.Length; skillLoopCount++ )
			{
				// A null panel, an unknown inventory entry, or an entry without a skill unit each
				// leave an empty string in that slot.
				if ( deckInfo.panelList[skillLoopCount] == null )
				{
					skillList[skillLoopCount] = string.Empty;
					continue;
				}

				API_GetInventoryList.ResultData data = inventoryUD.GetData( deckInfo.panelList[skillLoopCount].inventoryId );
				if ( data == null )
				{
					skillList[skillLoopCount] = string.Empty;
					continue;
				}else{
					if ( data.m_MstSklUnit == null )
					{
						skillList[skillLoopCount] = string.Empty;
						continue;
					}
				}

				string skillId = string.Empty;
				string subId = string.Empty;

				skillId = data.m_SkillIdxFull;

				if ( data.m_MstSklUnit != null )
				{
					subId = data.m_MstSklUnit.index;
				}

				// Joins the full skill index and the unit index with "|"; for example, "s10" and
				// "2" give "s10|2".
				StringBuilder build = new StringBuilder ();

				build.Append(skillId);
				build.Append("|");
				build.Append(subId);

				skillList[skillLoopCount] = build.ToString ();
			}

			return skillList;
		}







	}	// public class UDDeckData
}	// namespace App
