/*
 * Loads the user's own equipped costumes from the server and keeps them both as an ordered list
 * and as a lookup keyed by costume id. AccessSerializer queues a progress increment, the API call
 * and a delayed progress end onto the serializer. The success callback rebuilds both collections
 * and clears the 256 update flag. The error callback leaves both empty, and the getters read these
 * shared collections.
 */
using System.Collections.Generic;
using Zenlavan;
using App.WebAPI;
using App.Scene;

namespace App
{
    public class UDNavEquip : IUserDataBase
    {

        private Dictionary<int, CostumeData> m_NavEquipDic = new Dictionary<int, CostumeData>();
        private List<CostumeData> m_NavEquipData = new List<CostumeData>();

        public UDNavEquip()
        {
        }

        public void Clear()
        {
            m_NavEquipDic.Clear();
            m_NavEquipData.Clear();
        }

        public void AccessSerializer(CoroutineManager.Serializer serializer)
        {
            // The request is built here but only sent when the serializer runs the queued
            // coroutine.
            API_GetCostumeData c = new API_GetCostumeData(2, 2, ApiNavEquipCBComplete, ApiNavEquipCBError);
            serializer.Add(NowLoading.AddProgressTotal(1));
            serializer.Add(CoroutineManager.Coroutine(() => c.CallCoroutine(), null));
            serializer.Add(NowLoading.EndProgressDelay(1));
        }

        private void ApiNavEquipCBComplete(string result_info, int result_code, API_GetCostumeData.ResultList result)
        {
            // Clearing first stops entries from an earlier load from surviving a reload.
            m_NavEquipDic.Clear();
            m_NavEquipData.Clear();

            MstAvatar mstAvatar = Singleton<MasterDataManager>.Instance.GetAccessObject<MstAvatar>();

            for (int idx = 0; idx < result.dataList.Length; ++idx)
            {
                CostumeData data = result.dataList[idx];
                if (mstAvatar != null)
                {
                    data.m_MstAvatar = mstAvatar.GetAvatarParam(data.masterId);
                }
                // Entries with no avatar master data are dropped, which lets GetNavEquipDataList
                // read EPart without a null check.
                if (data.m_MstAvatar == null) continue;

                m_NavEquipData.Add(data);
                // A repeated costumeId overwrites the dictionary entry, while both copies stay in
                // the list.
                m_NavEquipDic[data.costumeId] = data;
            }

            // 256 is UDNavEquip's bit in DATA_TYPE.UserDataDic.
            SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF(256u);
        }
        private EnhancedEnumerator ApiNavEquipCBError(string result_info, int result_code)
        {
            m_NavEquipDic.Clear();
            m_NavEquipData.Clear();

            return null;
        }

        /** 全自身装備リストを取得 */
        public List<CostumeData> GetNavEquipData()
        {
            // The stored list itself is returned, so changes by callers alter this data.
            return m_NavEquipData;
        }
        /** コスチュームIDで、対応するCostumeDataを取得 */
        public CostumeData GetNavEquipData(int costumeListId)
        {
            // An unknown id gives null rather than throwing.
            if (m_NavEquipDic.ContainsKey(costumeListId) == false) return null;
            return m_NavEquipDic[costumeListId];
        }
        /** 自身装備リストで、指定したEPartのCostumeDataだけを取得 */
        public List<CostumeData> GetNavEquipDataList(ChrDefine.ePart part)
        {
            List<CostumeData> List = new List<CostumeData>();

            for (int i = 0; i < m_NavEquipData.Count; ++i)
            {
                if (m_NavEquipData[i].m_MstAvatar.EPart != part) continue;
                List.Add(m_NavEquipData[i]);
            }
            return List;
        }

    }
}
