/*
 * Loads the costumes that API_GetCostumeData returns for the argument 1 with the EQUIP flag,
 * giving the items that are equipped. The success callback attaches MstAvatar parameters, skips
 * entries that have none, and keeps the rest both in a list and in a dictionary keyed by
 * costumeId. Clear and the error callback empty both. The getters return the whole list, one item
 * by costumeId, or a new list filtered by avatar part.
 */
using System.Collections.Generic;
using Zenlavan;
using App.WebAPI;
using AppDebug;

using CoroutineManager = Zenlavan.CoroutineManager;
using App.Scene;

namespace App
{
	public class UDEquip : IUserDataBase
	{
		//! 装備情報
		//<costumeId:Data>
		Dictionary<int,CostumeData> m_EquipDic = new Dictionary<int, CostumeData>(); 

		/// <summary>
		/// Holds the same entries as m_EquipDic, in response order.
		/// </summary>
		List<CostumeData> m_EquipData = new List<CostumeData>();

		public UDEquip()
		{

		}


		//! データのクリア
		public void Clear()
		{
			m_EquipDic.Clear();
			m_EquipData.Clear();
		}
			

		/// <summary>
		/// 非同期処理
		/// </summary>
		/// <param name="serializer"></param>
		public void AccessSerializer(CoroutineManager.Serializer serializer)
		{
			var apiEquipList	= new API_GetCostumeData(1,
				(int)API_GetCostumeData.E_FLAG.EQUIP,
				ApiEquipCBComplete,
				ApiEquipCBError);

			serializer.Add(NowLoading.AddProgressTotal(1));
			serializer.Add(CoroutineManager.Coroutine( () => apiEquipList.CallCoroutine(false)));
			serializer.Add(NowLoading.EndProgressDelay(1));
		}



		private void ApiEquipCBComplete(
			string					result_info,
			int						result_code,
			API_GetCostumeData.ResultList	result)
		{
			m_EquipDic.Clear();
			m_EquipData.Clear();

			MstAvatar mstAvatar = Singleton<MasterDataManager>.Instance.GetAccessObject<MstAvatar>();
			for (int i=0;i < result.dataList.Length;++i)
			{
				CostumeData costumeData = result.dataList[i];
			
				if ( mstAvatar != null )
					costumeData.m_MstAvatar = mstAvatar.GetAvatarParam (costumeData.masterId);

				if ( costumeData.m_MstAvatar == null )
					continue;

				m_EquipData.Add (costumeData);
				// The indexer overwrites, so with a repeated costumeId the dictionary keeps the
				// last entry while the list keeps every entry.
				m_EquipDic [costumeData.costumeId] = costumeData;
			}
				
			SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF((uint)E_UD_UPDATE.FLG_EQUIP);
		}



		private EnhancedEnumerator ApiEquipCBError(
			string	result_info,
			int		result_code)
		{
			m_EquipDic.Clear();
			m_EquipData.Clear();
		
			return null;
		}


		/// <summary>
		/// 装備リストを返す
		/// </summary>
		public List<CostumeData> GetEquipData()
		{
			// Returns the internal list itself, so a caller that changes it also changes this
			// cache.
			return m_EquipData;
		}

		/// <summary>
		/// 自分が装備している1つの装備情報を返す
		/// </summary>
		public CostumeData GetEquipData(int costumeListId)
		{
			// Returns null for a costumeId that is not equipped or not loaded.
			if (!m_EquipDic.ContainsKey(costumeListId))
			{
				return null;
			}

			return m_EquipDic[costumeListId];
		}

		/// <summary>
		/// 自分が装備しているパートのリストを返す
		/// </summary>
		public List<CostumeData> GetEquipDataList(ChrDefine.ePart part)
		{
			// Builds a new list each call, which is empty when nothing is equipped in that part.
			List<CostumeData> retVal = new List<CostumeData> ();
			for (int i = 0; i < m_EquipData.Count; ++i) {
				// m_MstAvatar is non-null here, because the callback skips entries without it.
				if (m_EquipData [i].m_MstAvatar.EPart == part) {
					retVal.Add (m_EquipData[i]);
				}
			}
			return retVal;
		}




	}	// public class UDEquip
}	// namespace App
