/*
 * Caches inventory entries from API_GetInventoryList three ways: by userInventoryId, in response
 * order, and by master id. The success callback attaches the skill unit master info and a full
 * skill index to each entry, then fills all three collections. The error callback and Clear empty
 * all three. UDDeckData reads these entries by inventory id to build its skill strings.
 */
using System.Collections.Generic;
using Zenlavan;
using App.WebAPI;
using AppDebug;

using CoroutineManager = Zenlavan.CoroutineManager;
using App.Scene;

namespace App
{
	public class UDInventory : IUserDataBase
	{
		/// <summary>
		/// Keyed by userInventoryId, and the response order is kept in m_InventoryList.
		/// </summary>
		Dictionary<int, API_GetInventoryList.ResultData>	m_InventoryDict				= new Dictionary< int , API_GetInventoryList.ResultData >();
		List<API_GetInventoryList.ResultData>				m_InventoryList				= new List<API_GetInventoryList.ResultData>();

		/// <summary>
		/// Keyed by mstId. Several entries can share one mstId, and the last one in the response
		/// wins.
		/// </summary>
		Dictionary<string, API_GetInventoryList.ResultData>	m_InventoryDictFromMst		= new Dictionary< string , API_GetInventoryList.ResultData >();

		public UDInventory()
		{
		}



		//! データのクリア
		public void Clear()
		{
			m_InventoryDict.Clear();
			m_InventoryList.Clear();
			m_InventoryDictFromMst.Clear();
		}



		/// <summary>
		/// 非同期処理
		/// </summary>
		/// <param name="serializer"></param>
		public void AccessSerializer(CoroutineManager.Serializer serializer)
		{
			var apiInventryList	= new API_GetInventoryList(
				ApiInventryListCBComplete,
				ApiInventryListCBError);

			serializer.Add(NowLoading.AddProgressTotal(1));
			serializer.Add(CoroutineManager.Coroutine(() => apiInventryList.CallCoroutine(false)));
			serializer.Add(NowLoading.EndProgressDelay(1));
		}



		private void ApiInventryListCBComplete(
			string					result_info,
			int						result_code,
			API_GetInventoryList.ResultList	result)
		{
			m_InventoryList.Clear();
			m_InventoryDict.Clear();
			m_InventoryDictFromMst.Clear();

			MstSkillUnit mstSkillUnit = Singleton<MasterDataManager>.Instance.GetAccessObject<MstSkillUnit>();
			for (int i=0;i < result.dataList.Length;++i)
			{
				API_GetInventoryList.ResultData data	= result.dataList[i];
				int										id		= data.userInventoryId;

				// A repeated userInventoryId is logged and skipped, so the first occurrence is the
				// one kept in all three collections.
				if (m_InventoryDict.ContainsKey(id))
				{
					Debug.LogError("containskey :{0}", id);
					continue;
				}

				// Without the MstSkillUnit master object, m_MstSklUnit and m_SkillIdxFull keep the
				// values the entry already had.
				if (mstSkillUnit != null)
				{
					data.m_MstSklUnit = mstSkillUnit.GetSkillUnitInfo( data.mstId );

					if ( data.m_MstSklUnit != null )
					{
						// Derived from the unit's skillIdx combined with the entry's level by
						// SkillDefine.GetSkillFullIdx.
						data.m_SkillIdxFull = SkillDefine.GetSkillFullIdx(data.m_MstSklUnit.skillIdx, data.level);
					}

				}

				m_InventoryDict[id] = data;
				m_InventoryList.Add(data);
				m_InventoryDictFromMst[data.mstId] = data;
			}
			
			SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF((uint)E_UD_UPDATE.FLG_INVENTORY);
		}



		private EnhancedEnumerator ApiInventryListCBError(
			string	result_info,
			int		result_code)
		{
			m_InventoryList.Clear();
			m_InventoryDict.Clear();
			m_InventoryDictFromMst.Clear();
		
			return null;
		}



		/// <summary>
		/// The argument is a userInventoryId, and null is returned when it is not present.
		/// </summary>
		public API_GetInventoryList.ResultData GetData(int index)
		{
			if (!m_InventoryDict.ContainsKey(index))
			{
				return null;
			}

			return m_InventoryDict[index];
		}

		public API_GetInventoryList.ResultData[] GetList()
		{
			// Returns a copy in response order.
			return m_InventoryList.ToArray();
		}

		/// <summary>
		/// カードから探す
		/// </summary>
		public API_GetInventoryList.ResultData GetData(string mstId)
		{
			// Returns null when no entry has this master id; if several do, it returns the last
			// one loaded.
			if ( !m_InventoryDictFromMst.ContainsKey (mstId) ) 
			{
				return null;
			}

			return m_InventoryDictFromMst[mstId];
		}


	}	// public class UDInventory
}	// namespace App
