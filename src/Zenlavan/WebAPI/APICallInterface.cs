/*
 * Routes WebAPI calls through static state: a FIFO queue of pending APIContext objects and a list
 * of running execution enumerators. Update is meant to be called every frame. It advances the
 * queue head, steps each running enumerator and drops ended ones, then keeps the device idle timer
 * disabled while any execution runs. EntryRequest adds to the queue, Request starts execution at
 * once, and the coroutine variants wrap either one in the context's WaitForFinish. Initialize
 * resets the timer, cancels and clears queued requests, and clears both default notifications.
 */
using System.Collections.Generic;

namespace Zenlavan.WebAPI {
	/// <summary>
	/// サーバのWebAPIを叩くためのI/F系クラスの様なもの.
	/// 基底UnityEngine.MonoBehaviour にIAPIResponseNotification を持たせて特殊な動作にするのは避けたい
	/// </summary>
	public static class APICallInterface {
		/// <summary>
		/// 通信時のアイドルタイマー待機時間.
		/// 通信不能状態での遷移を防止する。
		/// </summary>
		private const float IDLE_TIMER_DISABLE_OFF_TIME = 10.0f;

		/// <summary>
		/// 初期化メソッド.
		/// </summary>
		public static void Initialize()
		{
			_execTimer = 0.0f;

			ClearRequest();
			SetDefaultRequestNotification(null);
			SetDefaultResponseNotification(null);
		}

		/// <summary>
		/// アップデートメソッド.
		/// </summary>
		public static void Update()
		{
			// リクエストキュー処理
			requestQueueProc();

			// コネクション実行リスト更新
			updateConnectionList();

			// アイドルタイマー時間更新
			updateIdleTimer();
		}

		/// <summary>
		/// デストラクト処理.
		/// </summary>
		public static void Destruct()
		{
			_execTimer = 0.0f;
		}

		/// <summary>
		/// API実行コンテキストをリクエスト情報と合わせて生成し、キュー登録する.
		/// </summary>
		public static APIContext EntryRequest(APIRequest request, System.Func<APIResponse, object> completeCallback = null, ProxyType proxy = ProxyType.None) {
			// While a response is being processed, a queued entry is replaced by immediate
			// execution, so the returned context comes from Request and never enters the queue.
			if (true == APIContext.IsResponseProcessingSection) {
				AppDebug.DebugLog.PrintWarningZenlavan("WebAPI : Current response being processed. Change to the `Request` method [ api : {0} ]", (null != request ? request.APIName : "null request"));
				return APICallInterface.Request(request, completeCallback, proxy);
			}

			APIContext context = new APIContext(request, completeCallback, proxy);
			_requestQueue.Enqueue(context);
			return context;
		}

		/// <summary>
		/// API実行コンテキストをリクエスト情報と合わせて生成し、即時実行する.
		/// </summary>
		public static APIContext Request(APIRequest request, System.Func<APIResponse, object> completeCallback = null, ProxyType proxy = ProxyType.None) {
			APIContext context = new APIContext(request, completeCallback, proxy);
			// The enumerator from Execute goes straight into the running list and is stepped by
			// each later Update until it ends.
			_execContext.Add(context.Execute());
			return context;
		}

		/// <summary>
		/// API実行コンテキストをリクエスト情報と合わせて生成し、
		/// 終了待機を行うコルーチンをキュー登録する.
		/// </summary>
		public static EnhancedEnumerator EntryRequestCoroutine(APIRequest request, System.Func<APIResponse, object> completeCallback = null, ProxyType proxy = ProxyType.None) {
			APIContext context = APICallInterface.EntryRequest(request, completeCallback, proxy);
			return context.WaitForFinish();
		}

		/// <summary>
		/// API実行コンテキストをリクエスト情報と合わせて生成し、
		/// 終了待機を行うコルーチンを即時実行する.
		/// </summary>
		public static EnhancedEnumerator RequestCoroutine(APIRequest request, System.Func<APIResponse, object> completeCallback = null, ProxyType proxy = ProxyType.None) {
			APIContext context = APICallInterface.Request(request, completeCallback, proxy);
			return context.WaitForFinish();
		}

		/// <summary>
		/// リクエスト情報キュー初期化.
		/// (中途のコンテキストはキャンセル状態にする)
		/// </summary>
		public static void ClearRequest() {
			// Queued contexts are cancelled with Cancel(true) before the queue is emptied;
			// contexts started through Request and never queued are not touched.
			if (0 < _requestQueue.Count) {
				foreach (APIContext context in _requestQueue) {
					context.Cancel(true);
				}
				_requestQueue.Clear();
			}
		}

		/// <summary>
		/// リクエストキューに詰まっているリクエスト数の取得.
		/// </summary>
		public static int GetRequestQueueCount() {
			return _requestQueue.Count;
		}

		/// <summary>
		/// 実行しているコンテキスト数の取得.
		/// </summary>
		public static int GetExecuteContextCount() {
			return _execContext.Count;
		}

		/// <summary>
		/// 共通情報リクエスト通知メソッド群を登録する.
		/// </summary>
		public static IAPIRequestNotification SetDefaultRequestNotification(IAPIRequestNotification notification) {
			// The request default is stored by APIConnection, while the response default is kept
			// in this class.
			return APIConnection.SetDefaultRequestNotification(notification);
		}

		/// <summary>
		/// 共通情報レスポンス通知メソッド群を登録する.
		/// </summary>
		public static IAPIResponseNotification SetDefaultResponseNotification(IAPIResponseNotification notification) {
			return _responseNotification = notification;
		}

		/// <summary>
		/// 共通情報レスポンス通知クラスを取得する.
		/// </summary>
		public static IAPIResponseNotification GetDefaultResponseNotification() {
			return _responseNotification;
		}

		/// <summary>
		/// リクエスト情報キューを処理する.
		/// </summary>
		private static void requestQueueProc() {
			// 先頭以外の要素が処理中か待機中にあった場合にリクエストが限界に達して詰まってしまうので、
			// 先頭から処理対象の要素を探し出す
			APIContext context;
			// Null entries at the head are discarded until a real context is found or the queue is
			// empty.
			do {
				if (0 >= _requestQueue.Count) { return; }
				context = _requestQueue.Peek();
				if (null == context) { _requestQueue.Dequeue(); }
			} while (null == context);

			// チェックして先頭の要素から処理をためていく
			switch (context.NowStatus) {
			case APIContext.Status.Idle:
				_requestQueue.Dequeue();					// 状態が初期化されているので取り除く

				break;
			case APIContext.Status.Accept:
				// An accepted head is started here but stays in the queue, so its later status
				// decides when it is dequeued.
				_execContext.Add(context.Execute());		// 実行をリストアップ
				
				break;
			case APIContext.Status.Started:
			case APIContext.Status.Connect:
			case APIContext.Status.Response:
				// 実行中は何もせず見守る
				break;
			case APIContext.Status.Finished:
				_requestQueue.Dequeue();					// 終了しているので取り除く
				
				break;
			case APIContext.Status.Cancel:
				_requestQueue.Dequeue();					// キャンセルしているので取り除く
				
				break;
			}
		}

		/// <summary>
		/// コネクション処理を更新し、終了した処理の削除を行う.
		/// </summary>
		private static void updateConnectionList() {
			int count = _execContext.Count;
			// Iterating backwards keeps removals from shifting entries that have not yet been
			// visited in this pass.
			for (int index = count - 1; 0 <= index; --index) {
				EnhancedEnumerator proc = _execContext[index];
				if (null == proc) { _execContext.RemoveAt(index); continue; }

				// A false MoveNext means the execution enumerator has ended, so it is dropped from
				// the list.
				if (false == proc.MoveNext()) {
					_execContext.Remove(proc);
				}
			}
		}

		/// <summary>
		/// APIのコネクション処理中は端末がiOS・Androidの場合、
		/// OSの進行が止まってしまう可能性があるので、アイドルタイマー経過待機を無効にする.
		/// </summary>
		private static void updateIdleTimer()
		{
			if (0 < _execContext.Count) {
				// The disable call is made only on the transition from the idle state rather than
				// every frame; the timer is refilled to 10 seconds on every frame that has a
				// running execution.
				if (0.0f >= _execTimer) { CommonUtility.IdleTimerDisabledWithId("ServerAccess", true); }
				_execTimer = IDLE_TIMER_DISABLE_OFF_TIME;
			}
			else if (0.0f < _execTimer) {
				// After the last execution ends, the timer counts down by frame time. For example,
				// at 0.016 s per frame it reaches zero after about 625 frames, and the idle timer
				// is re-enabled once.
				_execTimer -= UnityEngine.Time.deltaTime;
				if (0.0f >= _execTimer) { CommonUtility.IdleTimerDisabledWithId("ServerAccess", false); }
			}
		}

		private static IAPIResponseNotification _responseNotification = null;

		private static Queue<APIContext> _requestQueue = new Queue<APIContext>();
		private static List<EnhancedEnumerator> _execContext = new List<EnhancedEnumerator>();
		private static float _execTimer = 0.0f;
	}
}
