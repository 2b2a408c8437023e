/*
 * Fetches sponsor data from the server with the same three queued steps: add progress, call the
 * API, end progress. On success it stores the result's data list and clears update flag 1024. On
 * failure the stored data becomes null, so GetData returns null until a later call succeeds.
 */
using UnityEngine;
using Zenlavan;
using App;
using App.WebAPI;
using App.Scene;

namespace App
{
    public class UDSponsorData : IUserDataBase
    {
        private API_GetSponsorData.ResultData m_SponsorData;

        public UDSponsorData()
        { }

        public void Clear()
        {
            m_SponsorData = null;
        }

        public void AccessSerializer(CoroutineManager.Serializer serializer)
        {
            API_GetSponsorData api = new API_GetSponsorData(
                ApiSponsorDataCBComplete,
                ApiSponsorDataCBError
            );

            serializer.Add(NowLoading.AddProgressTotal(1), null);
            serializer.Add(CoroutineManager.Coroutine(() => api.CallCoroutine(false), null), null);
            serializer.Add(NowLoading.EndProgressDelay(1), null);
        }

        private void ApiSponsorDataCBComplete(string result_info, int result_code, API_GetSponsorData.ResultList result)
        {
            m_SponsorData = result.dataList;
            SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF(1024u);
        }

        /// <summary>
        /// Unlike the player data, earlier sponsor data is discarded on failure rather than kept.
        /// </summary>
        private EnhancedEnumerator ApiSponsorDataCBError(string result_info, int result_code)
        {
            m_SponsorData = null;
            return null;
        }

        public API_GetSponsorData.ResultData GetData()
        {
            return m_SponsorData;
        }
    }
}
