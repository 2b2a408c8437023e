using System;
using Zenlavan;
using Zenlavan.WebAPI;

namespace App
{
	/// <summary>Local notifications the game schedules.</summary>
	public enum NotificationType
	{
		SP_ISSUANCE_OK = 1,			// special issuance can be received again
		OPEN_CASE,					// a reward case has finished unlocking
		NOTHING_RELEASE_CASE,		// cases wait and none is unlocking
	}

	/// <summary>
	/// Schedules and cancels the game's local notifications through NotificationManager, one key per
	/// NotificationType; the message is the localized text "Notification_&lt;type&gt;".
	/// </summary>
	public class AppNotificationManager : SingletonGO<AppNotificationManager>
	{
		public void Initialize()
		{
			var nm = NotificationManager.GetInstance(true);
			foreach (NotificationType type in Enum.GetValues(typeof(NotificationType)))
			{
				nm.AddNotification(type.ToString(), (int)type);
			}
		}

		/// <summary>Fires at fireDate (UTC); replaces one already scheduled.</summary>
		public void ReqNotification(NotificationType type, DateTime fireDate)
		{
			CancelNotification(type);
			string key = type.ToString();
			NotificationManager.GetInstance(true).EntryLocalNotification(key, key, Utility.GetText("Notification_" + key), DateTime.SpecifyKind(fireDate, DateTimeKind.Utc));
		}

		/// <summary>Fires the given hours from now (server time).</summary>
		public void ReqNotification(NotificationType type, int hours)
		{
			ReqNotification(type, DateTimePHP.AdjustUtcNow.AddHours(hours));
		}

		public void CancelNotification(NotificationType type)
		{
			NotificationManager.GetInstance(true).CancelLocalNotification(type.ToString());
		}
	}
}
