/*
 * Provides a generic base for one WebAPI call whose response body is parsed into TResultData. Call
 * or CallCoroutine runs callPreprocess, builds an APIRequest from APIName and the notification
 * properties, lets setRequestParam fill it, and hands it to APICallInterface either queued or for
 * immediate execution. The dispatcher later invokes requestCompleteCallback. That callback sends
 * failures to requestErrorProcess and sends successes through a coroutine that parses result_data,
 * sets IsCompleted and calls apiCompleteProcess. Subclasses change behaviour by overriding the
 * protected hooks.
 */
namespace Zenlavan.WebAPI {
	/// <summary>
	/// WebAPIアクセスの基底部分.
	/// </summary>
	public abstract class APIAccessBase<TResultData>
	where TResultData : class, new()
	{
		/// <summary>
		/// アクセス先と対応付けられたAPI名を返すプロパティ.
		/// </summary>
		public abstract string APIName { get; }

		/// <summary>
		/// 初期化.
		/// </summary>
		protected APIAccessBase() {}

		/// <summary>
		/// リクエスト発火.
		/// </summary>
		public virtual void Call(bool withQueue = false) {
			// Runs before the request object is built, so per-call state reset here is in place
			// before the request is dispatched.
			this.callPreprocess();

			APIRequest request = new APIRequest(this.APIName, null, this.RequestNotification, this.ResponseNotification, 0);
			this.setRequestParam(request);

			if(withQueue) {
				// A queued request waits in APICallInterface until it reaches the head of its
				// queue, while the other path starts execution right away.
				APICallInterface.EntryRequest(request, this.requestCompleteCallback, this.ProxyType);
			}
			else {
				APICallInterface.Request(request, this.requestCompleteCallback, this.ProxyType);
			}
		}

		/// <summary>
		/// リクエスト発火(コルーチン版).
		/// </summary>
		public virtual EnhancedEnumerator CallCoroutine(bool withQueue = false) {
			this.callPreprocess();

			APIRequest request = new APIRequest(this.APIName, null, this.RequestNotification, this.ResponseNotification, 0);
			this.setRequestParam(request);

			EnhancedEnumerator routine = null;
			if (withQueue) {
				// Same dispatch choice as Call, but the returned enumerator waits for the context
				// to finish, so a caller can yield on it.
				routine = APICallInterface.EntryRequestCoroutine(request, this.requestCompleteCallback, this.ProxyType);
			}
			else {
				routine = APICallInterface.RequestCoroutine(request, this.requestCompleteCallback, this.ProxyType);
			}
			return routine;
		}

		/// <summary>
		/// 通信完了したかどうか取得.
		/// (Call実行前にリクエストキューを初期化すると正しく判定できない可能性あるので注意)
		/// </summary>
		public bool IsCompleted { get; protected set; }

		/// <summary>
		/// プロキシ設定の指定.
		/// </summary>
		protected virtual ProxyType ProxyType {
			get { return ProxyType.None; }
		}

		/// <summary>
		/// リクエスト状態変化通知メソッド群の取得プロパティ.
		/// </summary>
		protected virtual IAPIRequestNotification RequestNotification {
			get { return null; }
		}

		/// <summary>
		/// レスポンス状態変化通知メソッド群の取得プロパティ.
		/// </summary>
		protected virtual IAPIResponseNotification ResponseNotification {
			get { return null; }
		}

		/// <summary>
		/// リクエスト情報を設定するメソッド.
		/// </summary>
		/// <param name="request">APIリクエスト情報インスタンス</param>
		protected virtual void setRequestParam(APIRequest request) {}

		/// <summary>
		/// レスポンスの内容からAPIの実行に成功しているかどうかを判断.
		/// ※内容を無視して常に成功扱いとしたい場合には、Virtual メソッドに対するOverride 宣言で、
		/// APIResponse クラスの結果リザルトコードをそのまま返すようにするとよい. 
		/// </summary>
		/// <param name="res">レスポンス情報</param>
		protected virtual bool isSucceeded(APIResponse res) {
			if (null == res) {
				return false;
			}
			// Success means result_info equals string.Empty; a null response or any message text
			// counts as failure.
			return string.Empty == res.result_info;
		}

		/// <summary>
		/// Call メソッドからリクエストを発射するまでの間に行う処理を記述するメソッド.
		/// (発射前の初期化メソッドなど)
		/// </summary>
		protected virtual void callPreprocess() {}

		/// <summary>
		/// API通信後のコールバック処理.
		/// </summary>
		protected virtual object requestCompleteCallback(APIResponse res) {
			// A failure is reported to requestErrorProcess and null is returned; on success the
			// caller receives an enumerator over requestCompleteCallbackProcess.
			if (false == this.isSucceeded(res)) {
				this.requestErrorProcess(res);
				return null;
			}

			return this.requestCompleteCallbackProcess(res).AsEnhanced(); //ここで見ようとしているのはデータではないので、EndEnumeratorによる終了処理はなにもしない
		}

		/// <summary>
		/// APIの実行に成功していない場合に呼び出されるメソッド.
		/// </summary>
		protected virtual void requestErrorProcess(APIResponse res) {}

		/// <summary>
		/// APIの取得が終わった最後に呼び出されるメソッド.
		/// </summary>
		protected virtual void apiCompleteProcess(string result_info, int result_code, TResultData resultData) {}

		/// <summary>
		/// レスポンスデータ成功後の処理.
		/// </summary>
		protected virtual System.Collections.IEnumerator requestCompleteCallbackProcess(APIResponse res) {
			if (null == res) {
				AppDebug.DebugLog.PrintErrorZenlavan("Response is null [ api : {0} ]", this.APIName);
				this.requestErrorProcess(null);
				yield return new EndEnumerator(null);
				yield break;
			}

			TResultData data = null;
			// A null or empty result_data skips parsing, so completion is still reported with data
			// left null.
			if (false == string.IsNullOrEmpty(res.result_data)) {
				//レスポンスデータ部のパースを実行
				EnhancedEnumerator parser = this.parseResultData(res);
				while (parser.MoveNext()) {
					yield return parser.Current;
				}
				// Once the parser is exhausted, its last Current is cast; a null, or a value of
				// another type, leaves data null and is treated as a parse error below.
				data = parser.Current as TResultData;

				//レスポンスデータ部のパース・コルーチンから完了レスポンスが帰ってこなかったら実行時エラー(nullが返っていたりした場合など)
				if (null == data) {
					AppDebug.DebugLog.PrintErrorZenlavan("Parse error [ api : {0} ]", this.APIName);
					this.requestErrorProcess(res);
					yield return new EndEnumerator(null);
					yield break;
				}
			}

			// IsCompleted is set only on this path, so failed or unparseable responses leave it
			// unchanged.
			this.IsCompleted = true;
			this.apiCompleteProcess(res.result_info, res.result_code, data);

			// The final EndEnumerator carries the parsed data, or null when there was no body, as
			// the coroutine's result.
			yield return new EndEnumerator(data);
		}

		/// <summary>
		/// レスポンスデータのパースを実行するコルーチンのラップメソッド.
		/// </summary>
		protected EnhancedEnumerator parseResultData(APIResponse res) {
			return this._parseResultData(res).AsEnhanced();
		}
		/// <summary>
		/// レスポンスデータのパースを実行するコルーチン.
		/// </summary>
		protected virtual System.Collections.IEnumerator _parseResultData(APIResponse res) {
			// Intermediate values from the async deserialisation are passed through so the
			// caller's loop keeps stepping it; its final Current becomes the parse result.
			var coroutine = res.GetObjectAsync<TResultData>();
			while(coroutine.MoveNext()) {
				yield return coroutine.Current;
			}

			yield return new EndEnumerator(coroutine.Current);
		}
	}
}
