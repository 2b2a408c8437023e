/*
 * Loads the costumes that API_GetCostumeData returns for the argument 2 with the IN_COSTUME flag;
 * the summary comments call these the guide's costumes. The success callback attaches MstAvatar
 * parameters, skips entries that have none, and files the rest by avatar part and in a flat list
 * in response order. It follows the same pattern as UDCostume but does not keep hustle or CP.
 * Clear and the error callback empty both collections.
 */
using System.Collections.Generic;
using Zenlavan;
using App.WebAPI;

using CoroutineManager = Zenlavan.CoroutineManager;
using App.Scene;

namespace App
{
	public class UDNavCostume : IUserDataBase
	{
		/// <summary>
		/// Lists per part, created on the first costume for that part; parts with no costumes have
		/// no key.
		/// </summary>
		Dictionary<ChrDefine.ePart,List<CostumeData>> m_NavCostumeData = new Dictionary<ChrDefine.ePart, List<CostumeData>>();
		List<CostumeData> m_NavCostumeList = new List<CostumeData>();
		
		public UDNavCostume()
		{
		}



		//! データのクリア
		public void Clear()
		{
		    m_NavCostumeData.Clear();
		    m_NavCostumeList.Clear();
		}



		/// <summary>
		/// 非同期処理
		/// </summary>
		/// <param name="serializer"></param>
		public void AccessSerializer(CoroutineManager.Serializer serializer)
		{
		    var apiCostumeList	= new API_GetCostumeData(
		        2,
		        (int)API_GetCostumeData.E_FLAG.IN_COSTUME,
		        ApiNavCostumeListCBComplete,
		        ApiNavCostumeListCBError);

		    serializer.Add(NowLoading.AddProgressTotal(1));
		    serializer.Add(CoroutineManager.Coroutine(() => apiCostumeList.CallCoroutine(false)));
		    serializer.Add(NowLoading.EndProgressDelay(1));
		}



		private void ApiNavCostumeListCBComplete(
		    string					result_info,
		    int						result_code,
		    API_GetCostumeData.ResultList	result)
		{
		    m_NavCostumeData.Clear();
		    m_NavCostumeList.Clear();

		    MstAvatar mstAvatar = Singleton<MasterDataManager>.Instance.GetAccessObject<MstAvatar>();
			for (int i=0;i < result.dataList.Length;++i)
			{
				CostumeData costumeData = result.dataList[i];
				// With the MstAvatar master object unavailable, the entry keeps any m_MstAvatar it
				// already had.
				if (mstAvatar != null)
				{
                    costumeData.m_MstAvatar = mstAvatar.GetAvatarParam( costumeData.masterId );
				}

			    // Costumes with no avatar parameters are dropped, because their part is needed as
			    // the key.
			    if (costumeData.m_MstAvatar == null)
			    {
					continue;
		        }

				if (!m_NavCostumeData.ContainsKey(costumeData.m_MstAvatar.EPart))
				{
				    m_NavCostumeData[costumeData.m_MstAvatar.EPart] = new List<CostumeData>();
				}

				m_NavCostumeData[costumeData.m_MstAvatar.EPart].Add(costumeData);
				m_NavCostumeList.Add(costumeData);
			}

			SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF((uint)E_UD_UPDATE.FLG_NAV_COSTUME);
		}



		private EnhancedEnumerator ApiNavCostumeListCBError(
		    string	result_info,
		    int		result_code)
		{
			m_NavCostumeData.Clear();
			m_NavCostumeList.Clear();
		
			return null;
		}



		/// <summary>
		/// 案内人の衣装情報を取得
		/// </summary>
		public List<CostumeData> GetNavCostumeData(ChrDefine.ePart part)
		{
			// Returns null rather than an empty list when the part has no costumes.
			if (!m_NavCostumeData.ContainsKey(part))
			{
				return null;
			}

			return m_NavCostumeData[part];
		}

		/// <summary>
		/// 案内人の衣装リストを取得
		/// </summary>
		public CostumeData[] GetNavCostumeList()
		{
			// Returns a new array, so changes by callers do not reach the internal list.
			return m_NavCostumeList.ToArray();
		}





	}	// public class UDNavCostume
}	// namespace App
