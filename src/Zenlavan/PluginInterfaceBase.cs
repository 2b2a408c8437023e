/*
 * Defines the platform plugin surface. Abstract members cover app and device info, directories,
 * notifications, in-app purchases, network reachability, storage, memory and battery, and each
 * concrete platform class must implement them. Virtual members have default bodies: zlib-stream
 * inflate and deflate, plus MD5 hex hashing, built on pooled buffers, streams and providers from
 * CacheUtility. An in-memory boolean preference table is also provided, and the rest do nothing or
 * return false, an empty string or -1. The SLua DoNotToLua attribute keeps the class out of SLua's
 * Lua bindings.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Zenlavan {
//-------------------------------------------------------------------------------
//!	@brief	Plugin Interface
//-------------------------------------------------------------------------------
	[SLua.DoNotToLua]
	public abstract class PluginInterfaceBase {

	//-------------------------------------------------------------------------------
	// Execute native function.

		public abstract String GetAppVersion();
		public abstract void LaunchAppStore(String id);
		public abstract String GetFilesDirPath();
		public abstract String GetCacheDirPath();
		public abstract String GetTmpDirPath();
		public abstract void IdleTimerDisabled(bool disabled);
		public abstract void SetupRemoteNotification();
		public abstract byte[] GetDeviceToken();
		public abstract void CancelLocalNotification(String tag, Int32 id);
		public abstract void SetClipboardString(String name, String str);
		public abstract String GetDeviceModelName();
		public abstract String GetDeviceName();
		public abstract void SetupInAppPurchaseManager();
		public abstract void ReleaseInAppPurchaseManager();
		public abstract bool CanMakePurchases();
		public abstract bool ClearPurchaseLastError();
		public abstract bool ClearPurchaseLastCancel();
		public abstract bool ClearPurchaseLastDeferred();
		public abstract bool RequestProductData(String productId);
		public abstract Int32 GetTransactionCount();
		/// <summary>
		/// List results are exposed as a size getter paired with index getters, so callers read
		/// entries for indices 0 to size-1.
		/// </summary>
		public abstract Int32 GetReceiptListSize();
		public abstract String GetReceiptListAtIndex_TransactionId(Int32 index);
		public abstract String GetReceiptListAtIndex_ReceiptStr(Int32 index);
		public abstract String GetTransactionIds();
		public abstract bool FinishTransaction(String transactionId);
		public abstract bool IsPurchaseProcessing();
		public abstract bool IsPaymenting();
		public abstract bool IsPurchaseLastError();
		public abstract bool IsPurchaseLastCancel();
		public abstract bool IsPurchaseLastDeferred();
		public abstract bool IsPurchaseForceDeferred();
		public abstract void SetPurchaseForceDeferred(bool val);
		public abstract bool IsPurchaseTestMode();
		public abstract void SetPurchaseTestMode(bool val);
		public abstract Int32 GetLastInvalidProductListSize();
		public abstract String GetLastInvalidProductListAtIndex(Int32 index);
		public abstract Int32 GetLastErrorTransactionListSize();
		public abstract String GetLastErrorTransactionListAtIndex(Int32 index);
		public abstract Int32 GetTestProductPrice(String productId);
		public abstract bool RequestProductDetails(String[] productIds);
		public abstract void QueryInventory();
		public abstract bool IsNetworkReachable();
		public abstract bool IsNetworkReachableMobile();
		public abstract bool IsNetworkReachableWiFi();
		public abstract Int64 GetStorageFreeSpace(String path);
		public abstract Int64 GetMemoryUsage(bool realtime);
		public abstract float GetBatteryLevel();

	//-------------------------------------------------------------------------------
	// Execute java function.

		// gzip decompress.
		public virtual byte[] GZInflate(int outDataSize, byte[] inData, int inDataSize, bool nowrap) {
			// Writes the first inDataSize bytes of inData through a ZOutputStream into a pooled
			// MemoryStream, with nowrap passed through to the stream. Returns null when the output
			// is larger than outDataSize, or when the write throws, since the exception is only
			// logged. Example: with outDataSize 1024, 1500 output bytes give null and 900 give a
			// new 900-byte array.
			byte[] outData = null;
			// The zlib buffers and memory stream are borrowed from caches and handed back when the
			// using blocks end. That is why the result is copied into a fresh array instead of
			// returning the stream.
			using (CacheManager<ComponentAce.Compression.Libs.zlib.ZBuffers>.AutoRelease cacheAutoRelease = CacheUtility.GetCache_ZBuffer()) {
				using (CacheManager<System.IO.MemoryStream>.AutoRelease cacheMS = CacheUtility.GetCache_MemoryStream()) {
					System.IO.MemoryStream ms = cacheMS.Value;
					using (ComponentAce.Compression.Libs.zlib.ZOutputStream z = new ComponentAce.Compression.Libs.zlib.ZOutputStream(cacheAutoRelease.Value, ms, nowrap)) {
						try {
							// 解凍し、メモリストリームに格納します。
							z.Write(inData, 0, inDataSize);
							if (ms.Length <= outDataSize) {
								// メモリストリームからバイト配列に格納しなおし、返り値にします。
								outData = new byte[ms.Length];
								// Writing left the position at the end; without rewinding, Read
								// would copy nothing.
								ms.Position = 0;
								ms.Read(outData, 0, outData.Length);
							}
						}
						catch(System.Exception e) {
							AppDebug.DebugLog.PrintErrorZenlavan(e.ToString());
						}
					}
				}
			}
			return outData;
		}
		
		// gzip compress.
		public virtual byte[] GZDeflate(int outDataSize, byte[] inData, int inDataSize, int level) {
			// Compresses at the given zlib level, using the same pooled objects, size limit and
			// null-on-failure rule as GZInflate.
			byte[] outData = null;

			using (CacheManager<ComponentAce.Compression.Libs.zlib.ZBuffers>.AutoRelease cacheAutoRelease = CacheUtility.GetCache_ZBuffer()) {
				using (CacheManager<System.IO.MemoryStream>.AutoRelease cacheMS = CacheUtility.GetCache_MemoryStream()) {
					System.IO.MemoryStream ms = cacheMS.Value;
					using (ComponentAce.Compression.Libs.zlib.ZOutputStream z = new ComponentAce.Compression.Libs.zlib.ZOutputStream(cacheAutoRelease.Value, ms, level)) {
						try {
							// 圧縮し、メモリストリームに格納します。
							z.Write(inData, 0, inDataSize);
							// finish flushes the remaining compressed data into ms; measuring the
							// length before it would see an incomplete stream.
							z.finish();
							if (ms.Length <= outDataSize) {
								// メモリストリームからバイト配列に格納しなおし、返り値にします。
								outData = new byte[ms.Length];
								ms.Position = 0;
								ms.Read(outData, 0, outData.Length);
							}
						}
						catch(System.Exception e) {
							AppDebug.DebugLog.PrintErrorZenlavan(e.ToString());
						}
					}
				}
			}
			return outData;
		}
		
		public virtual String GetBundleId() {
			return String.Empty;
		}
		
		
		public virtual void GotoHome() {}
		public virtual void ClearShowWhenLockedFlags() {}
		public virtual void SetImmersiveSticky() {}
		
		/// <summary>
		/// Hashes the first size bytes of data with a pooled MD5 provider. The 16-byte digest comes
		/// back as 32 lowercase hex characters, two per byte; for example, a byte of 10 appends
		/// "0a".
		/// </summary>
		public virtual String CalcMD5(byte[] data, int size) {
			byte[] hash;
			using (CacheManager<MD5CryptoServiceProvider>.AutoRelease cacheProvider = CacheUtility.GetCache_MD5Provider()) {
				hash = cacheProvider.Value.ComputeHash(data, 0, size);
			}
			// 70 exceeds the 32 characters produced, so the builder never has to grow.
			StringBuilder sb = new StringBuilder(70);
			foreach(byte b in hash){
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
		public virtual void ClearRegistrationId() {}

		public virtual void ReleaseRemoteNotification() {}
		public virtual void ScheduleLocalNotification(AndroidNotification notification) {}
		public virtual void ClearLocalNotifications() {}
		public virtual void CancelAllLocalNotifications(Int32[] ids) {}
		/// <summary>
		/// The base notification checks always report false; real results need a subclass override.
		/// </summary>
		public virtual bool CheckScheduledNotification(String tag, Int32 id) { return false; }
		public virtual bool CheckReceivedNotification(String tag, Int32 id) { return false; }
		public virtual String GetScheduledNotificationData(String tag, Int32 id) { return String.Empty; }
		public virtual void SetAuthFilename(String filename) {}

		public virtual void SetPublicKeyMode(bool mode) {}
		public virtual void SetEnableSkipSSL_iOS(String serverURLOrHost) {}
		public virtual void VerifySSL_Android(String serverURLOrHost, bool skipSSLRootCheck, byte[][] publicKeys) {}

		// Preference values.
		private static Dictionary<String, bool> _preference_Bool = null;
		/// <summary>
		/// The table is static, so values are shared by every PluginInterfaceBase instance and kept
		/// only in memory. A key never set, or any key before the first set, reads as false.
		/// </summary>
		public virtual bool GetPreference_Bool(String key) {
			if (_preference_Bool == null)
				return false;
			if (!_preference_Bool.ContainsKey(key))
				return false;
			return _preference_Bool[key];
		}
		public virtual void SetPreference_Bool(String key, bool val) {
			// The table is created on the first set, and setting an existing key overwrites its
			// value.
			if (_preference_Bool == null)
				_preference_Bool = new Dictionary<string, bool>();
			_preference_Bool[key] = val;
		}

		// Exception operation.
		public virtual void UncaughtException() {}
		
		// iPod Music operation.
		public virtual void InitializeiPodMusic(String gameObjectName, String methodName) {}
		public virtual void ReleaseiPodMusic() {}
		public virtual bool IsiPodMusicPlaying() { return false; }
		/// <summary>
		/// The base returns -1 here and from GetWifiSignalStrength rather than any reading.
		/// </summary>
		public virtual double GetiPodMusicPlaybackTime() { return -1; }
		public virtual void iPodMusicPause() {}

		// WiFi signal level.
		public virtual int GetWifiSignalStrength(int levels) { return -1; }

	}

}
