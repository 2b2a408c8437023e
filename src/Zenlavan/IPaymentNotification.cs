namespace Zenlavan
{
	/// <summary>
	/// Receives the store's purchase events from InAppPurchaseManager.Update. The Last*Info
	/// calls return true when the event was handled, which clears it.
	/// </summary>
	public interface IPaymentNotification
	{
		void Processing(InAppPurchaseManager manager, bool isPaymenting);
		void PaymentInfo(InAppPurchaseManager manager, PaymentReceiptData[] receiptList, string transactionIds);
		bool LastDeferredInfo(InAppPurchaseManager manager);
		bool LastCancelInfo(InAppPurchaseManager manager);
		bool LastErrorInfo(InAppPurchaseManager manager, string[] errorTransactionList, string[] invalidProductList);
	}
}
