/*
 * Implements the platform plugin contract for Android by forwarding calls through Unity's Java
 * bridge to three kinds of native target: the current Unity activity, an in-app purchase manager
 * obtained from that activity, and a table of helper classes indexed by the PluginName enum. The
 * constructor must run before anything else, because every method dereferences the objects it
 * fetches. It also fixes the payment request code and keeps the public key that
 * SetupInAppPurchaseManager hands over later. Most methods are single pass-through calls whose
 * results come straight from Java. The local work is the SSL key registration sequence, the
 * receipt string built from an order pair and its MD5, and a one-second cache around the memory
 * query.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;
using Settings;
using System.Security.Cryptography;
using SLua;

namespace Zenlavan
{
	[SLua.DoNotToLua()]
	public class PluginAndroid : PluginInterfaceBase
	{
		/// <summary>
		/// Unity's current activity, read once from the UnityPlayer class's static field; version,
		/// package name, screen, clipboard, directory, network, storage, memory and battery calls
		/// all go to it.
		/// </summary>
		AndroidJavaObject _currentActivity;
		/// <summary>
		/// Purchase manager returned by the activity during construction; most purchase calls,
		/// including ReleaseInAppPurchaseManager's dispose, go through this one stored reference.
		/// </summary>
		AndroidJavaObject _inAppPurchaseManager;

		/// <summary>
		/// Slots of the _plugins table; _MAX is not a plugin but the count (6) that sizes the
		/// array, so any new entry has to be added above it.
		/// </summary>
		enum PluginName : int
		{
			WEB_ACCESS,
			BUILD,
			LOG_MNG,
			DEBUG,
			NOTIFICATION_MNG,
			NETLIB,
			_MAX,
		}
		AndroidJavaObject[] _plugins; // iOSのstatic変数代替

		public AndroidJavaObject CurrentActivity{get{ return _currentActivity;}}
		MD5	_md5;
		string _base64EncodedPublicKey;
		/// <summary>
		/// Request code sent with each RequestProductData call, derived as gameId*100+1; the 1000
		/// passed by PluginInterface.Initialize gives 100001.
		/// </summary>
		int _paymentRequestCode;

		public PluginAndroid(int gameId,string base64EncodedPublicKey)
		{
			_paymentRequestCode = gameId*100+1;
			_base64EncodedPublicKey = base64EncodedPublicKey;

			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			_currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			_inAppPurchaseManager = _currentActivity.Call<AndroidJavaObject>("getInAppPurchaseManager");

			// Every slot except NOTIFICATION_MNG holds an AndroidJavaClass and is used with
			// CallStatic or GetStatic; NOTIFICATION_MNG is created as an instance with its default
			// constructor, which is why the notification methods use Call.
			_plugins = new AndroidJavaObject[(int)PluginName._MAX];
			_plugins[(int)PluginName.WEB_ACCESS] = new AndroidJavaClass("jp.co.evnodor.plugin.WebAccess");
			_plugins[(int)PluginName.BUILD] = new AndroidJavaClass("android.os.Build");
			_plugins[(int)PluginName.LOG_MNG] = new AndroidJavaClass("jp.co.evnodor.plugin.util.LogMng");
			// Switches the native logger's debug mode on only in development builds, right after
			// its class handle is stored.
			_plugins[(int)PluginName.LOG_MNG].CallStatic("debug",Debug.isDebugBuild);
			_plugins[(int)PluginName.DEBUG] = new AndroidJavaClass("jp.co.evnodor.plugin.Debug");
			_plugins[(int)PluginName.NOTIFICATION_MNG] = new AndroidJavaObject("jp.co.evnodor.plugin.NotificationManager");
			_plugins[(int)PluginName.NETLIB] = new AndroidJavaClass("jp.co.evnodor.plugin.NetLib");
		}

		public override string GetAppVersion()
		{
			return _currentActivity.Call<string>("getVersionName");
		}

		public override void LaunchAppStore(string id)
		{
			// The store details URL is built from this app's own package name, obtained through
			// GetBundleId.
			string	bundleId = GetBundleId();
			string	url = "https://play.google.com/store/apps/details?id=" + bundleId;
			Application.OpenURL(url);
		}

		public override string GetBundleId()
		{
			return _currentActivity.Call<string>("getPackageName");
		}

		public override void GotoHome()
		{
			_currentActivity.Call("gotoHome");
		}

		public override void ClearShowWhenLockedFlags()
		{
			_currentActivity.Call("clearShowWhenLockedFlags");
		}

		public override void SetImmersiveSticky()
		{
			_currentActivity.Call("setImmersiveSticky");
		}

		public override string GetFilesDirPath()
		{
			return _currentActivity.Call<string>("getFilesDirPath");
		}

		public override string GetCacheDirPath()
		{
			// The cache and temp paths come from Unity rather than the activity; GetFilesDirPath
			// is the only directory asked of the native side.
			return Application.persistentDataPath;
		}
		public override string GetTmpDirPath()
		{
			return Application.temporaryCachePath;
		}

		public override void IdleTimerDisabled(bool disabled)
		{
			_currentActivity.Call("setKeepScreen", disabled);
		}

		public override void CancelLocalNotification(string tag, int id)
		{
			_plugins[(int)PluginName.NOTIFICATION_MNG].Call("notificationAlarmCancel", tag, id);
		}

		public override void SetupRemoteNotification()
		{
			_plugins[(int)PluginName.NOTIFICATION_MNG].Call("GCMRegister");
		}

		public override void ClearRegistrationId()
		{
			_plugins[(int)PluginName.NOTIFICATION_MNG].Call("clearRegistrationId");
		}

		public override byte[] GetDeviceToken()
		{
			return _plugins[(int)PluginName.NOTIFICATION_MNG].Call<byte[]>("getRegistrationIdByte");
		}

		public override void ReleaseRemoteNotification()
		{
			_plugins[(int)PluginName.NOTIFICATION_MNG].Call("GCMUnregister");
		}

		/// <summary>
		/// The arguments reach the native alarm in the field order of AndroidNotification; Unity's
		/// bridge builds the Java signature from the C# argument types, so alarmEpochTime goes over
		/// as a long and badge and repeatInterval as ints.
		/// </summary>
		public override void ScheduleLocalNotification(AndroidNotification notification)
		{
			// ローカルノーティフィケーションの予約
			_plugins[(int)PluginName.NOTIFICATION_MNG].Call(
				"setNotificationAlarmRepeating",
				notification.tag,
				notification.id,
				notification.alarmEpochTime,
				notification.title,
				notification.message,
				notification.data,
				notification.sound,
				notification.badge,
				notification.repeatInterval
			);
		}

		public override void ClearLocalNotifications()
		{
			_plugins[(int)PluginName.NOTIFICATION_MNG].Call("notificationCancelAll");
		}

		/// <summary>
		/// The whole id array goes to the native side in one call, with no tag, unlike
		/// CancelLocalNotification, which takes a tag and a single id.
		/// </summary>
		public override void CancelAllLocalNotifications(int[] ids)
		{
			// ローカルノーティフィケーションの一括削除
			_plugins[(int)PluginName.NOTIFICATION_MNG].Call("notificationAlarmCancelIds", ids);
		}

		public override bool CheckScheduledNotification(string tag, int id)
		{
			// 引数のIDのノーティフィケーションが登録済みか
			return _plugins[(int)PluginName.NOTIFICATION_MNG].Call<bool>("checkNotificationAlarm", tag, id);
		}

		public override bool CheckReceivedNotification(string tag, int id)
		{
			// 引数のIDのノーティフィケーションが受信済みか
			return _plugins[(int)PluginName.NOTIFICATION_MNG].Call<bool>("checkNotification", tag, id);
		}

		public override string GetScheduledNotificationData(string tag, int id)
		{
			return _plugins[(int)PluginName.NOTIFICATION_MNG].Call<string>("getNotificationAlarmData", tag, id);
		}

		public override void VerifySSL_Android(string serverURLOrHost, bool skipSSLRootCheck, byte[][] publicKeys)
		{
			// Key pinning is set up by a fixed sequence on the native web access class:
			// initialize, start a key list, add each key, fix the list to one host with the
			// root-check flag, then apply it with setupFix. A null publicKeys skips only the add
			// step, so the host is still fixed and applied.
			AndroidJavaObject	webAccess = _plugins[(int)PluginName.WEB_ACCESS];
			webAccess.CallStatic("initialize");
			webAccess.CallStatic("addVerifySSLKey_start");
			if (publicKeys != null) {
				foreach (var key in publicKeys) {
					webAccess.CallStatic("addVerifySSLKey_add", key);
				}
			}
			// An absolute URI sends only its Host to the native side; otherwise serverURLOrHost
			// is taken as the host itself.
			Uri uri;
			string host = (Uri.TryCreate(serverURLOrHost, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(uri.Host)) ? uri.Host : serverURLOrHost;
			webAccess.CallStatic("addVerifySSLKey_fix", host, skipSSLRootCheck);
			webAccess.CallStatic("setupFix");
		}

		public override void SetClipboardString(string name, string str)
		{
			_currentActivity.Call("setClipboardString", name, str);
		}

		public override string GetDeviceModelName()
		{
			// MODEL and DEVICE are read as static fields of android.os.Build, not through the
			// activity.
			return _plugins[(int)PluginName.BUILD].GetStatic<string>("MODEL");
		}

		public override string GetDeviceName()
		{
			return _plugins[(int)PluginName.BUILD].GetStatic<string>("DEVICE");
		}

		public override void SetupInAppPurchaseManager()
		{
			// Passes the public key stored by the constructor to the activity's setup method.
			_currentActivity.Call<bool>("setup_InAppPurchaseManager",_base64EncodedPublicKey);
		}
		public override void ReleaseInAppPurchaseManager()
		{
			_inAppPurchaseManager.Call("dispose");
		}
		public override bool CanMakePurchases()
		{
			return _inAppPurchaseManager.Call<bool>("canMakePurchases");
		}
		public override bool ClearPurchaseLastError()
		{
			// Returns true once the native clear call has been made; that call gives back no value
			// to check.
			_inAppPurchaseManager.Call("clearLastError");
			return true;
		}
		public override bool ClearPurchaseLastCancel()
		{
			_inAppPurchaseManager.Call("clearLastCancel");
			return true;
		}
		public override bool ClearPurchaseLastDeferred()
		{
			// Deferred purchases are not tracked on this platform, so clearing or querying them
			// always yields false.
			return false;
		}
		public override bool RequestProductData(string productId)
		{
			// Each request carries a fresh GUID in "N" format (32 hex digits, no hyphens)
			// alongside the constructor's request code.
			Guid methodNameOnlyForAndroidGuid = Guid.NewGuid();
			return _inAppPurchaseManager.Call<bool>("requestProductData",productId,_paymentRequestCode,methodNameOnlyForAndroidGuid.ToString("N"));
		}
		public override int GetTransactionCount()
		{
			// GetTransactionCount and GetReceiptListSize read the same native list size.
			return _inAppPurchaseManager.Call<int>("getTransactionListSize");
		}
		public override int GetReceiptListSize()
		{
			return _inAppPurchaseManager.Call<int>("getTransactionListSize");
		}
		public override string GetReceiptListAtIndex_TransactionId(int index)
		{
			return _inAppPurchaseManager.Call<string>("getTransactionListAtIndex_TransactionId",index);
		}
		public override string GetReceiptListAtIndex_ReceiptStr(int index)
		{
			// The receipt is returned as "<md5hex>:<order0>:<order1>", where the hash covers
			// "order0:order1" in UTF-8. For orders "A" and "B", the result is the hash of "A:B"
			// followed by ":A:B". A null order array gives an empty string, and the array is
			// expected to hold at least two entries.
			string[] order = _inAppPurchaseManager.Call<string[]>("getTransactionListAtIndex_Orders",index);
			if(order == null)
			{
				return string.Empty;
			}
			// The MD5 instance is created on first use and reused by later calls.
			if(_md5 == null)
			{
				_md5 = MD5.Create();
			}
			string src = order[0] + ":" + order[1];
			byte[] md5Bytes = _md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(src));
			StringBuilder sb = new StringBuilder(32+1+32+1+src.Length);
			foreach(byte b in md5Bytes)
			{
				// "x2" writes each byte as two lowercase hex digits, so the 16 hash bytes become
				// 32 characters.
				sb.Append(b.ToString("x2"));
			}
			sb.Append(":");
			sb.Append(src);

			return sb.ToString();
		}

		public override string GetTransactionIds()
		{
			return string.Empty; // 何もしない
		}
		public override bool FinishTransaction(string transactionId)
		{
			return _inAppPurchaseManager.Call<bool>("finishTransaction",transactionId);
		}
		public override bool IsPurchaseProcessing()
		{
			return _inAppPurchaseManager.Call<bool>("isProcessing");
		}
		public override bool IsPaymenting()
		{
			return _inAppPurchaseManager.Call<bool>("isPaymenting");
		}
		public override bool IsPurchaseLastError()
		{
			return _inAppPurchaseManager.Call<bool>("isLastError");
		}
		public override bool IsPurchaseLastCancel()
		{
			return _inAppPurchaseManager.Call<bool>("isLastCancel");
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
			return _inAppPurchaseManager.Call<bool>("isTestMode");
		}
		public override void SetPurchaseTestMode(bool val)
		{
			_inAppPurchaseManager.Call("setTestMode",val);
		}

		public override int GetLastInvalidProductListSize()
		{
			return _inAppPurchaseManager.Call<int>("getLastInvalidProductListSize");
		}
		public override string GetLastInvalidProductListAtIndex(int index)
		{
			return _inAppPurchaseManager.Call<string>("getLastInvalidProductListAtIndex",index);
		}

		public override int GetLastErrorTransactionListSize()
		{
			return _inAppPurchaseManager.Call<int>("getLastErrorTransactionListSize");
		}
		public override string GetLastErrorTransactionListAtIndex(int index)
		{
			return _inAppPurchaseManager.Call<string>("getLastErrorTransactionListAtIndex",index);
		}
		public override int GetTestProductPrice(string productId)
		{
			return _inAppPurchaseManager.Call<int>("getLastProductPrice", productId);
		}
		public override bool RequestProductDetails(string[] productIds)
		{
			// The detail request is built in three steps: start, add each ID, then fix, whose bool
			// is returned. An empty array still starts and fixes, while a null array throws after
			// the start call.
			_inAppPurchaseManager.Call("startRequestProductDetails");
			for (int i = 0; i < productIds.Length; ++i)
			{
				_inAppPurchaseManager.Call("addRequestProductDetails",productIds[i]);
			}
			return _inAppPurchaseManager.Call<bool>("fixRequestProductDetails");
		}
		public override void QueryInventory()
		{
			_inAppPurchaseManager.Call("queryInventory");
		}

		public override bool IsNetworkReachable()
		{
			return _currentActivity.Call<bool>("isNetworkReachable");
		}
		public override bool IsNetworkReachableMobile()
		{
			return _currentActivity.Call<bool>("isNetworkReachableMobile");
		}
		public override bool IsNetworkReachableWiFi()
		{
			return _currentActivity.Call<bool>("isNetworkReachableWiFi");
		}

		//!< 空きストレージ容量を返す(byteで返す)
		public override long GetStorageFreeSpace(string path)
		{
			return _currentActivity.Call<long>("getStorageFreeSpace", path);
		}

		//!< アプリのメモリ使用量を取得する(byteで返す)
		long	_cacheMemoryUsage;
		/// <summary>
		/// A value of -1 means no native reading has been cached yet; after the first read it holds
		/// the Time.time of the last native query.
		/// </summary>
		float	_cacheMemoryUsageTime = -1f;
		public override long GetMemoryUsage(bool realtime)
		{
			float	time = Time.time;
			if(realtime == false)
			{
				// A non-realtime call within one second of the last read returns the cached bytes.
				// For a read at 10.0, a call at 10.6 gets the cache, while one at 11.0 (difference
				// 1.0, not below 1) queries the native side again.
				if(0f <= _cacheMemoryUsageTime && (time - _cacheMemoryUsageTime) < 1f)
				{// 1秒以内に呼び出された場合はキャッシュを返す
					return _cacheMemoryUsage;
				}
			}
			// Realtime calls always reach this line, and they also refresh the cache for later
			// non-realtime calls.
			_cacheMemoryUsage = _currentActivity.Call<long>("getMemoryUsage");
			_cacheMemoryUsageTime = time;
			return _cacheMemoryUsage;
		}

		//!< Wifi接続の強度取得
		public override int GetWifiSignalStrength(int levels)
		{
			// levels is passed through unchanged; PluginInterface supplies 100 when the caller
			// gives none.
			return _currentActivity.Call<int>("getWifiSignalStrength", levels);
		}

		//!< バッテリー残量取得(0.0f-1.0f)
		public override float GetBatteryLevel()
		{
			return _currentActivity.Call<float>("getBatteryLevel");
		}
	} // class PluginAndroid
} // namespace Zenlavan
