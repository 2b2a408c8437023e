/*
 * Maps string keys to nonzero integer ids and forwards local notification calls to PluginInterface
 * with both values. A key must be added with AddNotification before it can be scheduled, cancelled
 * or queried. An unknown key resolves to id 0, and each method that resolves keys treats that as
 * failure.
 */
using System;
using System.Collections.Generic;
using AppDebug;

namespace Zenlavan
{
    public class NotificationManager : Singleton<NotificationManager>
    {
        /// <summary>
        /// Zero is reserved as the "not found" id, so AddNotification never stores it.
        /// </summary>
        protected Dictionary<string, int> _notificationKeys = new Dictionary<string, int>();

        DateTime UNIX_EPOCH = new DateTime (1970, 1, 1, 0, 0, 0, 0);

        public void Setup()
        {
            if (PluginInterface.EnableRemoteNotification() == false)
            {
                PluginInterface.SetupRemoteNotification();
            }
        }

        public byte[] GetDeviceToken()
        {
            return PluginInterface.GetDeviceToken();
        }

        /// <summary>
        /// Rejects id 0 and duplicate keys without replacing the stored id.
        /// </summary>
        public bool AddNotification(string key, int id)
        {
            if (id == 0) { return false; }
            if (_notificationKeys.ContainsKey(key) == true) { return false; }
            _notificationKeys.Add(key, id);
            return true;
        }

        public bool DeleteNotification(string key)
        {
            return _notificationKeys.Remove(key);
        }

        private int getIdFromKey(string key)
        {
            int id;
            if (_notificationKeys.TryGetValue(key, out id) == true)
            {
                return id;
            }
            DebugLog.PrintErrorZenlavan("Error NotificationManager Not found key: {0}", key);
            return 0;
        }

        /// <summary>
        /// Cancels every registered id and then clears notifications; the keys themselves stay
        /// registered.
        /// </summary>
        public void ClearLocalNotifications()
        {
            int length = _notificationKeys.Count;
            if (0 < length) {
                int[] arr = new int[length];
                _notificationKeys.Values.CopyTo(arr, 0);
                PluginInterface.CancelAllLocalNotifications(arr);
            }
            PluginInterface.ClearLocalNotifications();
        }
        
        public bool CancelLocalNotification(string key)
        {
            int id = getIdFromKey(key);
            if (id == 0) { return false; }

            PluginInterface.CancelLocalNotification(key, id);
            return true;
        }

        public string GetScheduledNotificationData(string key)
        {
            int id = getIdFromKey(key);
            if (id == 0) { return string.Empty; }

            return PluginInterface.GetScheduledNotificationData(key, id);
        }

        /// <summary>
        /// Static, and does not read or change the key table.
        /// </summary>
        public static void ClearReceivedNotifications()
        {
            PluginInterface.ClearLocalNotifications();
        }

        public void ClearAppBadgeIcon()
        {

        }

        /// <summary>
        /// Exceptions from the key lookup or the plugin are logged and reported as false.
        /// </summary>
        public bool CheckScheduledNotification(string key)
        {
            try 
            {
                int id = getIdFromKey(key);
                if (id == 0) { return false; }

                return PluginInterface.CheckScheduledNotification(key, id);
            }
            catch (Exception e)
            {
                DebugLog.PrintErrorZenlavan(e.ToString());
                return false;
            }

        }

        public bool CheckReceivedNotification(string key)
        {
            int id = getIdFromKey(key);
            if (id == 0) { return false; }

            return PluginInterface.CheckReceivedNotification(key, id);
        }

        /// <summary>
        /// Local times are converted to UTC; Unspecified times are used as given. For example,
        /// 1970-01-01 00:00:10 UTC gives alarmEpochTime 10000. repeat is passed as its integer
        /// value, 0 by default.
        /// </summary>
        public bool EntryLocalNotification(string key, string data, string message, DateTime fireDate, LocalNotificationUnit.CalendarUnit repeat = 0)
        {
            int id = getIdFromKey(key);
            if (id == 0) { return false; }

            if (fireDate.Kind == DateTimeKind.Local) {
                fireDate = fireDate.ToUniversalTime ();
            }
            TimeSpan ts = fireDate - UNIX_EPOCH;						// UTC - 1970/1/1 00:00:00 でエポックからのミリ秒が取れる

            PluginInterface.ScheduleLocalNotification(new AndroidNotification(){
                id = id,
                tag = key,
                alarmEpochTime = (long)ts.TotalMilliseconds,
                title = string.Empty,
                message = message,
                sound = true,
                data = data,
                repeatInterval = (int)repeat
            });
            return true;
        }

    }
}
