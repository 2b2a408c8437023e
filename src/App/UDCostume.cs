/*
 * Loads the costumes that API_GetCostumeData returns for the argument 1 with the IN_COSTUME flag,
 * together with the hustle and CP totals. The success callback attaches each entry's MstAvatar
 * parameters, drops entries that have none, and files the rest both by avatar part and in one flat
 * list in response order. Clear and the error callback empty both collections but leave hustle and
 * CP at their last values.
 */
using System.Collections.Generic;
using Zenlavan;
using App.WebAPI;

using CoroutineManager = Zenlavan.CoroutineManager;
using App.Scene;

namespace App
{
	public class UDCostume : IUserDataBase
	{
		int m_Hustle = 0;
		int m_CP = 0;

		/// <summary>
		/// Lists per part, created the first time a costume for that part appears; a part with no
		/// costumes has no key.
		/// </summary>
		Dictionary<ChrDefine.ePart,List<CostumeData>> m_CostumeData = new Dictionary<ChrDefine.ePart, List<CostumeData>>();
		List<CostumeData> m_CostumeList = new List<CostumeData>();
		
		public UDCostume()
		{
		}



		//! データのクリア
		public void Clear()
		{
		    m_CostumeData.Clear();
		    m_CostumeList.Clear();
		}



		/// <summary>
		/// 非同期処理
		/// </summary>
		/// <param name="serializer"></param>
		public void AccessSerializer(CoroutineManager.Serializer serializer)
		{
		    var apiCostumeList	= new API_GetCostumeData(
		        1,
		        (int)API_GetCostumeData.E_FLAG.IN_COSTUME,
		        ApiCostumeListCBComplete,
		        ApiCostumeListCBError);

		    serializer.Add(NowLoading.AddProgressTotal(1));
		    serializer.Add(CoroutineManager.Coroutine(() => apiCostumeList.CallCoroutine(false)));
		    serializer.Add(NowLoading.EndProgressDelay(1));
		}



		private void ApiCostumeListCBComplete(
		    string					result_info,
		    int						result_code,
		    API_GetCostumeData.ResultList	result)
		{
		    m_CostumeData.Clear();
		    m_CostumeList.Clear();

		    MstAvatar mstAvatar = Singleton<MasterDataManager>.Instance.GetAccessObject<MstAvatar>();
			for (int i=0;i < result.dataList.Length;++i)
			{
				CostumeData costumeData = result.dataList[i];
				if (mstAvatar != null)
				{
                    // When the MstAvatar master object is unavailable, this lookup is skipped and
                    // m_MstAvatar keeps whatever value the entry already had.
                    costumeData.m_MstAvatar = mstAvatar.GetAvatarParam( costumeData.masterId );
				}

			    // Entries without avatar parameters are skipped, because their part is needed as
			    // the key.
			    if (costumeData.m_MstAvatar == null)
			    {
					continue;
		        }

				if (!m_CostumeData.ContainsKey(costumeData.m_MstAvatar.EPart))
				{
				    m_CostumeData[costumeData.m_MstAvatar.EPart] = new List<CostumeData>();
				}

				m_CostumeData[costumeData.m_MstAvatar.EPart].Add(costumeData);
				m_CostumeList.Add(costumeData);
			}

			// These are updated only on success; an error leaves the previous values in place.
			m_Hustle = result.hustle;
			m_CP = result.totalShowyPoint;

			SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF((uint)E_UD_UPDATE.FLG_COSTUME);
		}



		private EnhancedEnumerator ApiCostumeListCBError(
		    string	result_info,
		    int		result_code)
		{
			m_CostumeData.Clear();
			m_CostumeList.Clear();
		
			return null;
		}



		public List<CostumeData> GetCostumeData(ChrDefine.ePart part)
		{
			// Returns null rather than an empty list for a part with no costumes.
			if (!m_CostumeData.ContainsKey(part))
			{
				return null;
			}

			return m_CostumeData[part];
		}



		public CostumeData[] GetCostumeList()
		{
			// Returns a new array each call, so callers cannot change the internal list through
			// it.
			return m_CostumeList.ToArray();
		}



		public CostumeData GetCostumeFromCostumeId(int id)
		{
			// Linear search that returns the first costume with this costumeId, or null.
			for (int i=0;i < m_CostumeList.Count;++i)
			{
				if (m_CostumeList[i].costumeId == id)
				{
					return m_CostumeList[i];
				}
			}
			return null;
		}



		/// <summary>
		/// 会長のハスリ度を取得
		/// </summary>
		public int GetHustle() { return m_Hustle; }

		/// <summary>
		/// 会長のCPを取得
		/// </summary>
		public int GetCP() { return m_CP; }



	}	// public class UDCostume
}	// namespace App
