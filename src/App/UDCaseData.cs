/*
 * Caches the case (treasure box) entries from API_GetCaseData by their position and keeps two app
 * notifications in line with their statuses. AccessSerializer queues a progress step around the
 * request coroutine. The success callback rebuilds the cache, schedules an OPEN_CASE notification
 * for each released case that has master info, and then requests or cancels notifications
 * according to what the response held. The error callback empties the cache and handles one result
 * code itself.
 */
using System.Collections.Generic;
using Zenlavan;
using App.WebAPI;
using App.Scene;

namespace App
{
    public class UDCaseData : IUserDataBase
    {
        /// <summary>
        /// Keyed by each entry's position. Dictionary.Add throws if one response lists the same
        /// position twice.
        /// </summary>
        Dictionary<int, API_GetCaseData.ResultData> m_CaseData = new Dictionary<int, API_GetCaseData.ResultData>();

        public UDCaseData()
        {
        }

        //!	データのクリア
        public void Clear()
        {
            m_CaseData.Clear();
        }

        /// <summary>
        /// 非同期処理
        /// </summary>
        /// <param name="serializer"></param>
        public void AccessSerializer(CoroutineManager.Serializer serializer)
        {
            var apiCaseList = new API_GetCaseData(
                ApiCaseListCBComplete,
                ApiCaseListCBError);

            serializer.Add(NowLoading.AddProgressTotal(1));
            serializer.Add(CoroutineManager.Coroutine(() => apiCaseList.CallCoroutine(false)));
            serializer.Add(NowLoading.EndProgressDelay(1));
        }

        void ApiCaseListCBComplete(string result_info, int result_code, API_GetCaseData.ResultList result)
        {
            // Entries from the previous response are dropped first, so the cache holds only the
            // latest list.
            m_CaseData.Clear();

            bool isAnyRelease = false;
            bool isAnyLock = false;

            var caseParam = Singleton<MasterDataManager>.Instance.GetAccessObject<MstCase>();

            for (int i = 0; i < result.dataList.Length; ++i)
            {
                var data = result.dataList[i];

                m_CaseData.Add(data.position, data);

                if (data.EStatus == CaseState.Lock)
                {
                    isAnyLock = true;
                }
                else if (data.EStatus == CaseState.Release)
                {
                    var caseInfo = caseParam.GetCaseInfo(data.masterId);
                    if (caseInfo != null)
                    {
                        // The notification time is the case's open time plus the master openTerm
                        // in seconds; for example, an open time T with openTerm 3600 gives T plus
                        // one hour. A released case with no master info schedules nothing and does
                        // not count as a release.
                        SingletonGO<AppNotificationManager>.Instance.ReqNotification(NotificationType.OPEN_CASE, data.DOpenTime.AddSeconds(caseInfo.openTerm));
                        isAnyRelease = true;
                    }
                }

            }

            SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF((uint)E_UD_UPDATE.FLG_CASE);

            // Three outcomes: with no cases, both notifications are cancelled. With no counted
            // release, OPEN_CASE is cancelled and NOTHING_RELEASE_CASE is requested with 5 only if
            // some case is locked. With at least one release, only NOTHING_RELEASE_CASE is
            // cancelled, and the OPEN_CASE requests made above are kept.
            if (result.dataList.Length == 0)
            {
                // 宝箱の残数が0の場合。
                SingletonGO<AppNotificationManager>.Instance.CancelNotification(NotificationType.NOTHING_RELEASE_CASE);
                SingletonGO<AppNotificationManager>.Instance.CancelNotification(NotificationType.OPEN_CASE);
            }
            else if (!isAnyRelease)
            {
                if (isAnyLock)
                {
                    SingletonGO<AppNotificationManager>.Instance.ReqNotification(NotificationType.NOTHING_RELEASE_CASE, 5);
                }

                SingletonGO<AppNotificationManager>.Instance.CancelNotification(NotificationType.OPEN_CASE);
            }
            else
            {
                // 条件にあうもの以外は、キャンセル。
                SingletonGO<AppNotificationManager>.Instance.CancelNotification(NotificationType.NOTHING_RELEASE_CASE);
            }

        }

        EnhancedEnumerator ApiCaseListCBError(string result_info, int result_code)
        {
            m_CaseData.Clear();

            switch (result_code)
            {
                // Only this result code is handled here: it clears the update flag as the success
                // path does and returns a NOP enumerator rather than null. Every other code
                // returns null and leaves the flag as it was.
                case 200030:

                    // 宝箱情報の取得で、エラーの場合は、通知をクリア
                    SingletonGO<AppNotificationManager>.Instance.CancelNotification(NotificationType.NOTHING_RELEASE_CASE);
                    SingletonGO<AppNotificationManager>.Instance.CancelNotification(NotificationType.OPEN_CASE);

                    SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF((uint)E_UD_UPDATE.FLG_CASE);

                    return EnhancedEnumerator.NOP();

                default:
                    break;
            }

            return null;
        }

        public API_GetCaseData.ResultData GetCaseData(int index)
        {
            // Returns null for any position that is not in the last successful response, and for
            // every position after an error or Clear.
            if (!m_CaseData.ContainsKey(index))
            {
                return null;
            }

            return m_CaseData[index];
        }




    }   // public class UDCaseData
}   // namespace App
