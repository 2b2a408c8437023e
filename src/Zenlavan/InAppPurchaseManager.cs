using Zenlavan;

namespace Zenlavan
{
#region PaymentStructs

	/// <summary>
	/// 決済結果保存用構造体
	/// </summary>
	public struct PaymentReceiptData
	{
		public string _transactionId;	//アプリ内決済ID
		public string _receiptStr;		//領収書データ

		// <summary>
		// 領収書情報の登録
		// </summary>
		public PaymentReceiptData(string transactionId, string receiptStr)
		{
			_transactionId = transactionId;
			_receiptStr = receiptStr;
		}
	}
#endregion

	/// <summary>
	/// 
	/// アプリ内購入関連の管理クラス
	/// 用語）
	/// 	payment：支払い・送金
	/// 	Receipt：領収書/受領証
	/// 
	/// Depend on:
	/// 	Apple In App Purchase [StoreKit Framework]
	/// How to use:
	/// 	重複起動はできません
	/// 
	/// </summary>
	public class InAppPurchaseManager : Singleton<InAppPurchaseManager>, ISingleton
	{
		IPaymentNotification _paymentInterface;	//決済通知を受けるインターフェイスのインスタンス

		public InAppPurchaseManager() {
		}

#region ISingleton_METHODS

		/// <summary>
		/// 初期化
		/// </summary>
		public override void Awake()
		{
			Setup();
		}

		/// <summary>
		/// セットアップ
		/// </summary>
		protected void Setup()
		{
			PluginInterface.SetupInAppPurchaseManager();
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override void Update()
		{
			// 通知関数対象のインターフェイスがなければ何もしない
			if (_paymentInterface == null) {
				return;
			}

			//
			// 決済中かチェック
			// 
			if (PluginInterface.IsPurchaseProcessing()) {
				// 決済中コールバック
				_paymentInterface.Processing (this, PluginInterface.IsPaymenting());	// 説明：現在支払い中かどうか

			// ◆決済完了した通知があるか
			} else {
				//
				// 決済情報
				//
				int size = PluginInterface.GetTransactionCount();
				if (0 < size) {
					// 
					// 決済結果のあるアプリ内購入ID（トランザクションID）のリスト作成
					//
					int receipt_num = PluginInterface.GetReceiptListSize();
					// Stays null when there are no receipts, so PaymentInfo has to accept a null
					// list.
					PaymentReceiptData[] receiptList = null;
					if(0 < receipt_num){
						receiptList = new PaymentReceiptData[receipt_num];
						for(int n = 0; n < receipt_num; n++) {
							receiptList[n]._transactionId = PluginInterface.GetReceiptListAtIndex_TransactionId(n);
							receiptList[n]._receiptStr = PluginInterface.GetReceiptListAtIndex_ReceiptStr(n);
						}
					}

					//
					// アプリ内購入の決済成功コールバック呼び出し
					// 引数：決済成功した配送処理のIDリスト
					//
					_paymentInterface.PaymentInfo(this, receiptList, PluginInterface.GetTransactionIds());
				}
				//
				// Deferred
				//
				if (IsLastDeferred)
				{
					// 遅延処理コールバック呼び出し
					if (_paymentInterface.LastDeferredInfo(this)) {
						ClearLastDeferred();
					}
				}
				//
				// ユーザーからのキャンセルチェック
				//
				if (IsLastCancel)
				{
					// キャンセルコールバック呼び出し
					if (_paymentInterface.LastCancelInfo(this)) {
						ClearLastCancel();
					}
				}
				//
				// ◆実行中にエラーがあったかチェック
				//
				if (IsLastError) {
					// エラー情報
					int size_transaction = PluginInterface.GetLastErrorTransactionListSize();

					// エラーのあったトランザクションIDのリスト作成
					string[] productDataList = null;
					if(0 < size_transaction){
						productDataList = new string[size_transaction];
						for(int n = 0; n < size_transaction; n++) {
							productDataList[n] = PluginInterface.GetLastErrorTransactionListAtIndex(n);
						}
					}

					//
					// 無効な商品情報
					//
					int size_invalid_product = PluginInterface.GetLastInvalidProductListSize();

					// 無効な商品IDのリスト作成
					string[] invalidProductList = null;
					if(0 < size_invalid_product){
						invalidProductList = new string[size_invalid_product];
						for(int n = 0; n < size_invalid_product; n++) {
							invalidProductList[n] = PluginInterface.GetLastInvalidProductListAtIndex(n);
						}
					}
					//
					// エラーコールバック呼び出し
					//
					if (_paymentInterface.LastErrorInfo(this, productDataList, invalidProductList)) {
						ClearLastError();
					}
				}
			}
		}

		/// <summary>
		/// 終了時
		/// </summary>
		public override void Destruct()
		{
			PluginInterface.ReleaseInAppPurchaseManager();
		}
#endregion

	/// <summary>
	/// <para>決済処理の状態フラグ取得</para>
	/// </summary>
	/// <value><c>true</c> if is payment processing; otherwise, <c>false</c>.</value>
		public bool IsPaymentProcessing {
			get {
				return PluginInterface.IsPurchaseProcessing();
			}
		}

	/// <summary>
	/// <para>決済結果の受け皿が残っているかの状態フラグ取得</para>
	/// </summary>
	/// <value><c>true</c> if is payment receipt; otherwise, <c>false</c>.</value>
		public bool IsPaymentReceipt {
			get {
				return (0 < PluginInterface.GetReceiptListSize());
			}
		}

	/// <summary>
	/// 決済機能が有効かどうかの状態フラグ
	/// </summary>
	/// <value><c>true</c> if is enable payment; otherwise, <c>false</c>.</value>
		public bool IsEnablePayment
		{
			get
			{
				return PluginInterface.CanMakePurchases();
			}
		}

		public bool ClearLastError()
		{
			return PluginInterface.ClearPurchaseLastError();
		}

		public bool ClearLastCancel()
		{
			return PluginInterface.ClearPurchaseLastCancel();
		}

		public bool ClearLastDeferred()
		{
			return PluginInterface.ClearPurchaseLastDeferred();
		}

	/// <summary>
	/// <para>決済エラーの状態があるかどうかの状態フラグ取得</para>
	/// 
	/// <para>返ってくる状態：falseの時は、エラーがない</para>
	/// </summary>
	/// <value><c>true</c> if is last error; otherwise, <c>false</c>.</value>
		public bool IsLastError {
			get {
				return PluginInterface.IsPurchaseLastError();
			}
		}

	/// <summary>
	/// 決済キャンセルの状態があるかどうかの状態フラグ取得
	///
	/// <para>返ってくる状態：falseの時は、キャンセルがない</para>
	/// </summary>
	/// <value><c>true</c> if is last cancel; otherwise, <c>false</c>.</value>
		public bool IsLastCancel {
			get {
				return PluginInterface.IsPurchaseLastCancel();
			}
		}

	/// <summary>
	/// 決済遅延の状態があるかどうかの状態フラグ取得
	/// 
	/// <para>返ってくる状態：falseの時は、遅延がない</para>
	/// </summary>
	/// <value><c>true</c> if is last deferred; otherwise, <c>false</c>.</value>
		public bool IsLastDeferred {
			get {
				return PluginInterface.IsPurchaseLastDeferred();
			}
		}

		/// <summary>
		/// テストモードがONかOFFかの状態取得
		/// </summary>
		/// <value><c>true</c> if is test mode; otherwise, <c>false</c>.</value>
		public bool IsTestMode {
			get {
				return PluginInterface.IsPurchaseTestMode();
			}
		}

	/// <summary>
	/// テストモードの切り替え
	/// </summary>
	/// <param name="val">If set to <c>true</c> value.</param>
		public void SetTestMode(bool val)
		{
			PluginInterface.SetPurchaseTestMode(val);
		}

		/// <summary>
		/// テスト用の決済金額の取得
		/// </summary>
		/// <returns>テスト用の決済金額</returns>
		/// <param name="productId">商品ID</param>
		public int GetTestProductPrice(string productId)
		{
			return PluginInterface.GetTestProductPrice(productId);
		}

		// <summary>
		// 通知を受け取るインターフェイスの登録
		// </summary>
		public void SetInterface(IPaymentNotification paymentInterface)
		{
			_paymentInterface = paymentInterface;
		}

		/// <summary>
		/// <para>決済開始</para>
		/// 
		/// <para>アプリKey:productIdは、決済済みかどうかの判断に利用される</para>
		/// 
		/// <para>返ってくる状態：
		/// falseは、通信中などで開始できなかった
		/// </para>
		/// </summary>
		/// <returns><c>true</c>, if payment was started, <c>false</c> otherwise.</returns>
		/// <param name="productId">Product identifier.アプリKey</param>
		public bool StartPayment(string productId)
		{
			// A purchase is not started during another one or when the store disallows purchases;
			// false is returned without touching the plugin.
			if (IsPaymentProcessing) {
				return false;
			}

			if (!IsEnablePayment) {
				return false;
			}

			return PluginInterface.RequestProductData(productId);
		}
		
		/// <summary>
		/// リストで指定した複数商品のプロダクトの詳細情報を取得する.
		///
		/// <para>返ってくる状態：
		/// falseは、通信中などで開始できなかった
		/// </para>
		/// </summary>
		/// <returns><c>true</c>, if payment was started, <c>false</c> otherwise.</returns>
		/// <param name="productIds">Product identifier.アプリKey</param>
		public bool RequestProductDetails (string[] productIds)
		{
			if (IsPaymentProcessing) {
				return false;
			}
			
			if (!IsEnablePayment) {
				return false;
			}
			
			return PluginInterface.RequestProductDetails(productIds);
		}

		/// <summary>
		/// <para>決済完了した状態でないと、再度決済が開始できないので、</para>
		/// <para>決済完了状態終了通知</para>
		/// 
		/// <para>返ってくる状態：falseはエラーがある可能性が高い</para>
		/// </summary>
		/// <returns><c>true</c>, if payment was finished, <c>false</c> otherwise.</returns>
		/// <param name="transactionId">Transaction identifier.決済完了ID</param>
		public bool FinishPayment(string transactionId)
		{
			// Finishing is refused while a purchase is in progress, so call this only after
			// PaymentInfo has delivered the transaction.
			if (IsPaymentProcessing) {
				return false;
			}

			return PluginInterface.FinishTransaction(transactionId);
		}
	}
}
