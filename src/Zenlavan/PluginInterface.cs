/*
 * Gives the rest of the game one static entry point to native platform features, along with a
 * plain class that carries the arguments of an Android local notification. Nearly every method
 * forwards to one shared PluginInterfaceBase instance reached through the Plugin property, which
 * creates it on first use, so whichever call comes first builds the native bridge. Initialize
 * builds a PluginAndroid with the fixed game ID 1000 and the Android payment public key read from
 * the settings singleton. A few wrappers do work before forwarding: the compression calls reject
 * non-positive output sizes, CalcMD5 defaults its size, the clipboard call replaces nulls, and
 * remote notification setup records that it ran.
 */
using UnityEngine;
using SLua;

namespace Zenlavan
{
	//============================================================================
	/*!
	 *	@brief	Android専用ノーティフィケーション引数格納用クラス
	 */
	//============================================================================
	public class AndroidNotification
	{
		/// <summary>
		/// PluginAndroid.ScheduleLocalNotification passes these fields to the native alarm in this
		/// declaration order, so the field types decide the Java signature that is looked up.
		/// </summary>
		public string tag;						// ノーティフィケーションのタグ
		public int	id;							// ノーティフィケーションのID
		public long alarmEpochTime;				// ノーティフィケーションの実行時刻(UnixEpoch)
		public string title;					// ノーティフィケーションのタイトル
		public string message;					// ノーティフィケーションのメッセージ
		public string data;						// 付加データ
		public bool sound;						// 音
		public int badge;						// バッジ
		public int repeatInterval;				// ノーティフィケーションのリピート間隔
	}

	//============================================================================
	/*!
	 *	@brief	プラグインインターフェース
	 */
	//============================================================================
	public static class PluginInterface
	{
		/// <summary>
		/// Set to true by SetupRemoteNotification; nothing in this class sets it back to false, so
		/// ReleaseRemoteNotification and ClearRegistrationId leave it true.
		/// </summary>
		private static bool	_enableRemoteNotification = false;

		//------------------------------------------------------------------------
		/*!
		 *	@brief	プラグインの初期化処理
		 */
		//------------------------------------------------------------------------
		[DoNotToLua()]
		public static void Initialize()
		{
			// Repeat calls return here, so the first plugin instance stays for the life of the
			// process.
			if(_plugin != null)
			{
				return;
			}
			Settings.SettingObject settingObject = Settings.SettingObject.GetInstance();
			// Inside PluginAndroid, 1000 becomes the payment request code 100001 (1000*100+1).
			_plugin = new PluginAndroid(1000,settingObject.GetAndroidPaymentPublicKey());
		}

		private static PluginInterfaceBase	_plugin = null;
		private static PluginInterfaceBase	Plugin
		{
			get
			{
				// Locking on the PluginInterface type lets only one thread at a time check and
				// create the instance, so two first callers arriving together build just one;
				// later calls take the same lock only to read the field.
				lock (typeof(PluginInterface))
				{
					if(_plugin == null)
					{
						Initialize();
					}
					return _plugin;
				}
			}
		}


		//========================================================================
		// プラグイン利用機能
		//========================================================================
		/// zlib圧縮解除
		public static byte[] GZInflate(int outDataSize, byte[] inData, int inDataSize,bool nowrap)
		{
			// A non-positive output size returns null before Plugin is touched, so such a call
			// neither decompresses nor triggers plugin creation.
			if(0 >= outDataSize) return null;
			return Plugin.GZInflate(outDataSize,inData,inDataSize,nowrap);
		}
		/// zlib圧縮
		public static byte[] GZDeflate(int outDataSize, byte[] inData, int inDataSize,int level)
		{
			// Same guard as GZInflate: an outDataSize of 0 or less yields null without any plugin
			// call.
			if(0 >= outDataSize) return null;
			return Plugin.GZDeflate(outDataSize,inData,inDataSize,level);
		}
		/// アプリのバージョン取得
		public static string GetAppVersion(){
			return Plugin.GetAppVersion();
		}
		/// アプリストアの表示
		public static void LaunchAppStore(string id){
			Plugin.LaunchAppStore(id);
		}
		/// バンドルIDの取得
		public static string GetBundleId(){
			return Plugin.GetBundleId();
		}
		/// ホームの表示(Androidのみ)
		public static void GotoHome(){
			Plugin.GotoHome();
		}
		/// ロック画面での動画再生フラグをクリアする(Androidのみ)
		public static void ClearShowWhenLockedFlags(){
			Plugin.ClearShowWhenLockedFlags();
		}
		/// ナビゲーションバーを隠したまま固定(Androidのみ)
		public static void SetImmersiveSticky(){
			Plugin.SetImmersiveSticky();
		}

		//! MD5計算
		public static string CalcMD5(byte[] data,int size=0){
			// A size of 0 or less means the whole array, so for a 64-byte buffer CalcMD5(data)
			// hashes all 64 bytes; data must then be non-null, because its Length is read.
			if(0 >= size){
				size = data.Length;
			}
			return Plugin.CalcMD5(data,size);
		}
		//! ファイルディレクトリ取得
		public static string GetFilesDirPath(){
			return Plugin.GetFilesDirPath();
		}
		//! キャッシュディレクトリ取得
		public static string GetCacheDirPath(){
			return Plugin.GetCacheDirPath();
		}
		//! テンポラリディレクトリ取得(端末側でクリアされる)
		public static string GetTmpDirPath(){
			return Plugin.GetTmpDirPath();
		}

		//!< 端末のスリープモードの無効化
		public static void IdleTimerDisabled(bool disabled)
		{
			Plugin.IdleTimerDisabled(disabled);
		}

		//!< リモートノーティフィケーションの初期化
		public static void SetupRemoteNotification()
		{
			Plugin.SetupRemoteNotification();
			// The flag is set only after the plugin call returns, so an exception from the native
			// setup leaves it false.
			_enableRemoteNotification = true;
		}

		//!< リモートノーティフィケーションのレジストレーションIDを削除
		public static void ClearRegistrationId()
		{
			Plugin.ClearRegistrationId();
		}

		//!< リモートノーティフィケーションが利用可能かどうか
		public static bool EnableRemoteNotification()
		{
			// Reports only whether SetupRemoteNotification has run in this process, not whether
			// the native registration succeeded.
			return _enableRemoteNotification;
		}

		//!< リモートノーティフィケーションのデバイストークンを取得
		public static byte[] GetDeviceToken()
		{
			return Plugin.GetDeviceToken();
		}

		//!< リモートノーティフィケーションの解放
		public static void ReleaseRemoteNotification()
		{
			Plugin.ReleaseRemoteNotification();
		}

		//!< ローカルノーティフィケーションの定期実行設定
		public static void ScheduleLocalNotification(AndroidNotification	notification)
		{
			// ローカルノーティフィケーションの予約
			Plugin.ScheduleLocalNotification(notification);
		}

		//!< ローカルノーティフィケーションのキャンセル
		public static void CancelLocalNotification(string tag, int id)
		{
			Plugin.CancelLocalNotification(tag, id);
		}

		//!< ローカルノーティフィケーションの全削除
		public static void ClearLocalNotifications()
		{
			// ローカルノーティフィケーションの一括削除
			Plugin.ClearLocalNotifications();
		}

		//!< 引数のIDのローカルノーティフィケーションを削除
		public static void CancelAllLocalNotifications(int[] ids)
		{
			// ローカルノーティフィケーションの一括削除
			Plugin.CancelAllLocalNotifications(ids);
		}

		//!< 引数のIDのローカルノーティフィケーションが登録済みか
		public static bool CheckScheduledNotification(string tag, int id)
		{
			return Plugin.CheckScheduledNotification(tag, id);
		}

		//!< 引数のIDのローカルノーティフィケーションが受信済みか
		public static bool CheckReceivedNotification(string tag, int id)
		{
			// 引数のIDのノーティフィケーションが受信済みか
			return Plugin.CheckReceivedNotification(tag, id);
		}

		//!< 引数のIDのローカルノーティフィケーションの付加データを取得
		public static string GetScheduledNotificationData(string tag, int id)
		{
			return Plugin.GetScheduledNotificationData(tag, id);
		}

		public static void SetAuthFilename(string filename)
		{
			Plugin.SetAuthFilename(filename);
		}
		public static void SetPublicKeyMode(bool mode)
		{
			Plugin.SetPublicKeyMode(mode);
		}

		/// <summary>
		/// EnableSSL runs verification with the caller's root-check choice and keys, and passes an
		/// empty string to the iOS skip setting. DisableSSL instead forces the root-check skip with
		/// no keys and passes the host itself to that setting.
		/// </summary>
		public static void EnableSSL(string serverURLOrHost, bool skipSSLRootCheck,byte[][] publicKeys = null)
		{
			Plugin.VerifySSL_Android(serverURLOrHost,skipSSLRootCheck,publicKeys);
			Plugin.SetEnableSkipSSL_iOS(string.Empty);
		}

		public static void DisableSSL(string serverURLOrHost)
		{
			// skipSSLRootCheck set to true with a null key list still registers the host on
			// Android, but with no pinned keys.
			Plugin.VerifySSL_Android(serverURLOrHost,true,null);
			Plugin.SetEnableSkipSSL_iOS(serverURLOrHost);
		}

		//!< 指定したバッファに文字列を設定
		public static void SetClipboardString(string name ,string str)
		{
			// Nulls become empty strings before crossing to native code, so the clipboard name and
			// text are never null there.
			if(name == null)
			{
				name = "";
			}
			if(str == null)
			{
				str = "";
			}
			Plugin.SetClipboardString(name, str);
		}

		//!< モデルの取得
		public static string GetDeviceModelName()
		{
			return Plugin.GetDeviceModelName();
		}

		//!< デバイス番号取得
		public static string GetDeviceName()
		{
			return Plugin.GetDeviceName();
		}

		//========================================================================
		// 課金
		//========================================================================

		// Android
		// 課金に必要なパブリックキーの登録を行う
		public static void SetupInAppPurchaseManager()
		{
			Plugin.SetupInAppPurchaseManager();
		}
		// 課金に必要なパブリックキーの登録の解除を行う
		public static void ReleaseInAppPurchaseManager()
		{
			Plugin.ReleaseInAppPurchaseManager();
		}
		// 課金が可能かどうか
		public static bool CanMakePurchases()
		{
			return Plugin.CanMakePurchases();
		}
		// 課金のシステムエラーを示すフラグをクリアする
		public static bool ClearPurchaseLastError()
		{
			return Plugin.ClearPurchaseLastError();
		}
		// 課金のキャンセルエラーを示すフラグをクリアする
		public static bool ClearPurchaseLastCancel()
		{
			return Plugin.ClearPurchaseLastCancel();
		}
		// 課金の保留を示すフラグをクリアする
		public static bool ClearPurchaseLastDeferred()
		{
			return Plugin.ClearPurchaseLastDeferred();
		}
		// 購入リクエスト
		public static bool RequestProductData(string productId)
		{
			return Plugin.RequestProductData(productId);
		}
		// 未完了の購入リクエスト数
		public static int GetTransactionCount()
		{
			return Plugin.GetTransactionCount();
		}
		// 未完了のレシート情報の数
		public static int GetReceiptListSize()
		{
			return Plugin.GetReceiptListSize();
		}
		// トランザクション情報の取得
		public static string GetReceiptListAtIndex_TransactionId(int index)
		{
			return Plugin.GetReceiptListAtIndex_TransactionId(index);
		}
		// レシート情報の取得
		public static string GetReceiptListAtIndex_ReceiptStr(int index)
		{
			// On Android the receipt string has the form "<md5hex>:<order0>:<order1>", built by
			// PluginAndroid from the native order pair; the editor returns an empty string.
			return Plugin.GetReceiptListAtIndex_ReceiptStr(index);
		}

		// トランザクションIDの取得
		public static string GetTransactionIds()
		{
			return Plugin.GetTransactionIds();
		}
		// 課金を完了
		public static bool FinishTransaction(string transactionId)
		{
			return Plugin.FinishTransaction(transactionId);
		}
		// 課金処理中かどうか(購入直後から完了までを指す)
		public static bool IsPurchaseProcessing()
		{
			return Plugin.IsPurchaseProcessing();
		}
		// 課金処理を行っているかどうか
		public static bool IsPaymenting()
		{
			return Plugin.IsPaymenting();
		}
		// 課金のシステムエラーが発生しているかどうか
		public static bool IsPurchaseLastError()
		{
			return Plugin.IsPurchaseLastError();
		}
		// 課金をキャンセルで落としたかどうか
		public static bool IsPurchaseLastCancel()
		{
			return Plugin.IsPurchaseLastCancel();
		}
		// 課金が保留かどうか
		public static bool IsPurchaseLastDeferred()
		{
			return Plugin.IsPurchaseLastDeferred();
		}
		// 課金の保留モード
		public static bool IsPurchaseForceDeferred()
		{
			// Neither the Android nor the editor plugin keeps deferred state: the query returns
			// false, and the setter below does nothing on either.
			return Plugin.IsPurchaseForceDeferred();
		}
		// 課金の保留モード(true..保留モードにする, false..有効化にする)
		public static void SetPurchaseForceDeferred(bool val)
		{
			Plugin.SetPurchaseForceDeferred(val);
		}
		public static bool IsPurchaseTestMode()
		{
			return Plugin.IsPurchaseTestMode();
		}
		public static void SetPurchaseTestMode(bool val)
		{
			Plugin.SetPurchaseTestMode(val);
		}

		public static int GetLastInvalidProductListSize()
		{
			return Plugin.GetLastInvalidProductListSize();
		}
		public static string GetLastInvalidProductListAtIndex(int index)
		{
			return Plugin.GetLastInvalidProductListAtIndex(index);
		}

		public static int GetLastErrorTransactionListSize()
		{
			return Plugin.GetLastErrorTransactionListSize();
		}
		public static string GetLastErrorTransactionListAtIndex(int index)
		{
			return Plugin.GetLastErrorTransactionListAtIndex(index);
		}

		public static int GetTestProductPrice(string productId)
		{
			// Android reads the price from the native purchase manager; the editor returns -1.
			return Plugin.GetTestProductPrice(productId);
		}

		public static bool RequestProductDetails(string[] productIds)
		{
			// On Android productIds must not be null; the IDs are sent one by one between a start
			// call and a fix call, and the fix result is returned.
			return Plugin.RequestProductDetails(productIds);
		}

		public static void QueryInventory()
		{
			Plugin.QueryInventory();
		}

		//========================================================================
		// ネットワーク
		//========================================================================
		public static bool IsNetworkReachable()
		{
			// The editor always reports a Wi-Fi connection, so these three return true, false and
			// true there.
			return Plugin.IsNetworkReachable();
		}
		public static bool IsNetworkReachableMobile()
		{
			return Plugin.IsNetworkReachableMobile();
		}
		public static bool IsNetworkReachableWiFi()
		{
			return Plugin.IsNetworkReachableWiFi();
		}

		//========================================================================
		// 環境設定
		//========================================================================

		//!< 環境設定値の取得(bool値)
		public static bool GetPreference_Bool(string key)
		{
			return Plugin.GetPreference_Bool(key);
		}
		//!< 環境設定値の設定(bool値)
		public static void SetPreference_Bool(string key, bool val)
		{
			Plugin.SetPreference_Bool(key, val);
		}

		#region For iOS
		/// <summary>
		/// Neither PluginAndroid nor PluginEditor overrides these iOS entries, so they run whatever
		/// PluginInterfaceBase provides.
		/// </summary>
		public static void UncaughtException()
		{
			// iOSのみ
			Plugin.UncaughtException();
		}
		public static void InitializeiPodMusic(string gameObjectName, string methodName)
		{
			// iOSのみ
			Plugin.InitializeiPodMusic(gameObjectName, methodName);
		}
		public static void ReleaseiPodMusic()
		{
			// iOSのみ
			Plugin.ReleaseiPodMusic();
		}
		public static bool IsiPodMusicPlaying()
		{
			// iOSのみ
			return Plugin.IsiPodMusicPlaying();
		}
		public static double GetiPodMusicPlaybackTime()
		{
			// iOSのみ
			return Plugin.GetiPodMusicPlaybackTime();
		}
		public static void iPodMusicPause()
		{
			// iOSのみ
			Plugin.iPodMusicPause();
		}
		#endregion // For iOS

		//!< 空きストレージ容量を返す(byteで返す)
		public static long GetStorageFreeSpace(string path)
		{
			return Plugin.GetStorageFreeSpace(path);
		}

		//!< アプリのメモリ使用量を取得する(byteで返す)
		public static long GetMemoryUsage(bool realtime=false)
		{
			// realtime defaults to false, so on Android repeat calls within one second of game
			// time share a cached reading; pass true to force a fresh native query.
			return Plugin.GetMemoryUsage(realtime);
		}

		//!< Wifi接続の強度取得
		public static int GetWifiSignalStrength(int levels=100)
		{
			// Defaults to 100 levels, which PluginAndroid passes unchanged to the native
			// signal-strength query.
			return Plugin.GetWifiSignalStrength(levels);
		}

		//!< バッテリー残量取得(0.0f-1.0f)
		public static float GetBatteryLevel()
		{
			return Plugin.GetBatteryLevel();
		}
	} // class PluginInterface
} // namespace Zenlavan
