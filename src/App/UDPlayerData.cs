/*
 * Fetches the player's data from the server and keeps the latest copy. AccessSerializer queues
 * three steps onto a serializer: add a progress unit, run the API call, then end that progress
 * unit. On success the completion handler stores the result, sets the server date, schedules or
 * cancels the issuance notification, clears update flag 1 and runs any registered update callback.
 */
using UnityEngine;
using System;
using Zenlavan;
using App;
using App.WebAPI;
using App.Scene;

namespace App
{
    public class UDPlayerData : IUserDataBase
    {
        private MonoBehaviour m_UpdateCBBehav;
        private System.Action m_UpdateCB;
        private PlayerData m_PlayerData = new PlayerData();

        public UDPlayerData() { }

        public void Clear()
        {
            m_PlayerData = new PlayerData();
        }

        public void AccessSerializer(CoroutineManager.Serializer serializer)
        {
            API_GetUserData api = new API_GetUserData(
                ApiGetUserDataCBComplete,
                ApiGetUserDataCBError
            );

            serializer.Add(NowLoading.AddProgressTotal(1), null);
            serializer.Add(CoroutineManager.Coroutine(() => api.CallCoroutine(false), null), null);
            serializer.Add(NowLoading.EndProgressDelay(1), null);
        }

        private void ApiGetUserDataCBComplete(string result_info, int result_code, PlayerData result)
        {
            m_PlayerData = result;
            Zenlavan.WebAPI.DateTimePHP.ServerDate = m_PlayerData.nowDate;

            // The notification is scheduled only when the enable time is strictly later than now.
            // For example, 10:30 against 10:00 gives +30 minutes and schedules it, while an equal
            // or earlier time cancels any pending one.
            if (TimeSpan.Compare(m_PlayerData.DGetEnableTime - Zenlavan.WebAPI.DateTimePHP.AdjustUtcNow, TimeSpan.Zero) > 0)
            {
                SingletonGO<AppNotificationManager>.Instance.ReqNotification(NotificationType.SP_ISSUANCE_OK, m_PlayerData.DGetEnableTime);
            }
            else
            {
                SingletonGO<AppNotificationManager>.Instance.CancelNotification(NotificationType.SP_ISSUANCE_OK);
            }

            SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF(1u);
            // Both a callback and a behaviour must be registered. Unity's overloaded null
            // comparison also treats a destroyed behaviour as null, so the callback is skipped
            // once its owner is gone.
            if (null != m_UpdateCBBehav && null != m_UpdateCB)
            {
                m_UpdateCB();
            }
            AppDebug.Debug.Log("totalPayment = {0}", m_PlayerData.totalPayment);
        }

        /// <summary>
        /// A failure keeps the previously stored player data and returns no follow-up enumerator.
        /// </summary>
        private EnhancedEnumerator ApiGetUserDataCBError(string result_info, int result_code)
        {
            return null;
        }

        public PlayerData PlayerData
        {
            set { m_PlayerData = value; }
            get { return m_PlayerData; }
        }

        public void SetUpdateCB(System.Action callback, MonoBehaviour behav)
        {
            m_UpdateCB = callback;
            m_UpdateCBBehav = behav;
        }
    }
}
