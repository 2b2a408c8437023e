using System.Collections;
using UnityEngine;
using Zenlavan;
using Zenlavan.WebAPI;

namespace App.Scene
{
	/// <summary>
	/// The default response notification (set by EndPoint on the root scene): a lost session logs in again and
	/// retries, a network error or time-out asks to retry; maintenance, an old app version, a refused address and a
	/// server exception say so and go back to the title. Other answers are the request's own.
	/// </summary>
	[SLua.DoNotToLua]
	public class DefaultNetworkErrorHandler : MonoBehaviour, IAPIResponseNotification
	{
		private DefaultNetworkHandler m_SessionHandler = new DefaultNetworkHandler();

		public EnhancedEnumerator ResponseNotifyHandler(string apiName, APIContext context)
		{
			var response = null != context ? context.Response : null;
			if (null == response) { return null; }

			switch (response.result_info)
			{
			case "":
				return null;
			case "invalid_session":
			case "invalid_session_key":
				return m_SessionHandler.ResponseNotifyHandler(apiName, context);
			case "invalid_state":
				return retryDialog("Network_InvalidState", context).AsEnhanced();
			case "time_out":
				return retryDialog("Network_Timeout", context).AsEnhanced();
			case "network_error":
				return retryDialog("Network_NetworkError", context).AsEnhanced();
			case "maintenance":
				return titleDialog("Network_Maintenance").AsEnhanced();
			case "invalid_supported_version":
				return titleDialog("Network_InvalidSupportedVersion").AsEnhanced();
			case "invalid_ip":
				return titleDialog("Network_InvalidIp").AsEnhanced();
			case "api_exception":
				return titleDialog("Network_UnknownException").AsEnhanced();
			default:
				// Answers of the request itself (same_version, error codes) are left to its caller.
				AppDebug.DebugLog.PrintWarning("Network", "{0}: {1} ({2})", apiName, response.result_info, response.result_code);
				return null;
			}
		}

		/// <summary>Waits for the Retry button, then sends the request again.</summary>
		private IEnumerator retryDialog(string textId, APIContext context)
		{
			AppDebug.DebugLog.PrintNC("Network error dialog: {0} ({1})", textId, context.Response.result_info);
			var wait = waitButton(textId, "Network_Retry");
			while (wait.MoveNext()) { yield return null; }
			context.Retry();
		}

		/// <summary>Waits for the Title button, then reboots.</summary>
		private IEnumerator titleDialog(string textId)
		{
			AppDebug.DebugLog.PrintNC("Network error dialog: {0}", textId);
			var wait = waitButton(textId, "Network_Title");
			while (wait.MoveNext()) { yield return null; }
			AppInterface.Reboot();
		}

		/// <summary>Opens a one-button dialog and waits until its button is pressed.</summary>
		private static IEnumerator waitButton(string textId, string btnTextId)
		{
			bool isEnd = false;
			CmnDialogUtil.CreateOneButtonWithTextId(0, textId, 0, btnTextId, (dlg, cbType, cbParams) =>
			{
				if (DialogBase.CallbackType.Action != cbType) { return null; }
				SoundPlayer.OK();
				isEnd = true;
				return null;
			});
			while (!isEnd) { yield return null; }
		}
	}
}
