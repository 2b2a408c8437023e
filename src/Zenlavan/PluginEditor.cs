/*
 * Stands in for the native plugin inside the Unity editor, where most overrides return a fixed
 * neutral value instead of reaching a device. Strings come back empty, purchase flags false,
 * counts zero and the test price -1, so callers see no purchases, receipts or errors. The only
 * live values are free storage, taken from a debug setting, and memory use, taken from the Unity
 * profiler. The network is reported reachable over Wi-Fi and not over mobile.
 */
using UnityEngine;
using UnityEngine.UI;
using Settings;
using SLua;

namespace Zenlavan
{
	//============================================================================
	/*!
	 *	@brief	プラグインインターフェース(Editor用)
	 */
	//============================================================================
	[DoNotToLua()]
	public class PluginEditor : PluginInterfaceBase
	{
		/// <summary>
		/// Holds no state, so the constructor has nothing to set up.
		/// </summary>
		public PluginEditor()
		{
		}
		public override string GetAppVersion()
		{
			return string.Empty; // 何もしない
		}
		public override void LaunchAppStore(string id)
		{
			// 何もしない
		}
		public override string GetFilesDirPath()
		{
			return string.Empty; // 何もしない
		}
		public override string GetCacheDirPath()
		{
			return string.Empty; // 何もしない
		}
		public override string GetTmpDirPath()
		{
			return string.Empty; // 何もしない
		}
		public override void IdleTimerDisabled(bool disabled)
		{
			// 何もしない
		}
		public override void CancelLocalNotification(string tag, int id)
		{
			// 何もしない
		}
		public override void SetupRemoteNotification()
		{
			// 何もしない
		}
		/// <summary>
		/// Returns an empty array rather than null, so callers can read Length without a null
		/// check.
		/// </summary>
		public override byte[] GetDeviceToken()
		{
			// 何もしない
			return (new byte[0]);
		}
		public override void SetClipboardString(string name, string str)
		{
			// 何もしない
		}
		public override string GetDeviceModelName()
		{
			return string.Empty;
		}
		public override string GetDeviceName()
		{
			return string.Empty;
		}
		public override void SetupInAppPurchaseManager ()
		{
			// 何もしない
		}
		public override void ReleaseInAppPurchaseManager()
		{
			// 何もしない
		}
		public override bool CanMakePurchases()
		{
			// 何もしない
			return false;
		}
		public override bool ClearPurchaseLastError()
		{
			// 何もしない
			return false;
		}
		public override bool ClearPurchaseLastCancel()
		{
			// 何もしない
			return false;
		}
		public override bool ClearPurchaseLastDeferred()
		{
			// 何もしない
			return false;
		}
		public override bool RequestProductData(string productId)
		{
			// 何もしない
			return false;
		}
		public override int GetTransactionCount()
		{
			return 0;
		}
		public override int GetReceiptListSize()
		{
			// 何もしない
			return 0;
		}
		public override string GetReceiptListAtIndex_TransactionId(int index)
		{
			// 何もしない
			return string.Empty;
		}
		public override string GetReceiptListAtIndex_ReceiptStr(int index)
		{
			// 何もしない
			return string.Empty;
		}
		public override string GetTransactionIds()
		{
			return string.Empty; // 何もしない
		}
		public override bool FinishTransaction(string transactionId)
		{
			return false; // 何もしない
		}
		public override bool IsPurchaseProcessing()
		{
			return false;
		}
		public override bool IsPaymenting()
		{
			return false;
		}

		public override bool IsPurchaseLastError()
		{
			return false;
		}
		public override bool IsPurchaseLastCancel()
		{
			return false;
		}
		public override bool IsPurchaseLastDeferred()
		{
			return false;
		}
		public override bool IsPurchaseForceDeferred()
		{
			return false;
		}
		public override void SetPurchaseForceDeferred(bool val)
		{
			// 何もしない
		}

		public override bool IsPurchaseTestMode()
		{
			// 何もしない
			return false;
		}
		public override void SetPurchaseTestMode(bool val)
		{
			// 何もしない
		}

		public override int GetLastInvalidProductListSize()
		{
			// 何もしない
			return 0;
		}
		public override string GetLastInvalidProductListAtIndex(int index)
		{
			// 何もしない
			return string.Empty;
		}

		public override int GetLastErrorTransactionListSize()
		{
			// 何もしない
			return 0;
		}
		public override string GetLastErrorTransactionListAtIndex(int index)
		{
			// 何もしない
			return string.Empty;
		}

		/// <summary>
		/// A negative price marks that no test price exists; the Android version returns the native
		/// value instead.
		/// </summary>
		public override int GetTestProductPrice(string productId)
		{
			// 何もしない
			return (-1);
		}

		public override bool RequestProductDetails(string[] productIds)
		{
			// 何もしない
			return false;
		}

		public override void QueryInventory()
		{
			return;
		}

		/// <summary>
		/// Reports a Wi-Fi connection: reachable and Wi-Fi give true, mobile gives false.
		/// </summary>
		public override bool IsNetworkReachable()
		{
			return true;
		}
		public override bool IsNetworkReachableMobile()
		{
			return false;
		}
		public override bool IsNetworkReachableWiFi()
		{
			return true;
		}

		//!< 空きストレージ容量を返す(byteで返す)
		public override long GetStorageFreeSpace(string path)
		{
			// Free space comes from the editor debug setting in megabytes and is multiplied by
			// 1024*1024, so 512 MB gives 536870912 bytes; the cast to long drops any fraction of a
			// byte.
			var setting = SettingObject.GetInstance();
			double freeMB = setting.DebugSetting.EditorStorageFreeSpaceMB;
			long size = (long)(freeMB * 1024.0 * 1024.0);
			return size;
		}

		//!< アプリのメモリ使用量を取得する(byteで返す)
		public override long GetMemoryUsage(bool realtime)
		{
			// Unlike the Android version, no one-second cache is kept, so every call reads the
			// Mono heap size from the profiler, whatever realtime says.
			return UnityEngine.Profiler.GetMonoUsedSize();
		}

		//!< バッテリー残量取得(0.0f-1.0f)
		public override float GetBatteryLevel()
		{
			// -1 lies outside the 0.0-1.0 range, which marks the battery level as unavailable.
			return -1f;
		}
	} // class PluginEditor
} // namespace Zenlavan
