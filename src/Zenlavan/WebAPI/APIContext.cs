/*
 * Runs one Web API call as a coroutine and tracks it through the Status values. Setting the
 * request moves the context to Accept. Execute then picks a shared static connection by proxy type
 * and pumps it one step per frame. It passes the response to a notification handler, runs the
 * completion callback and closes. Retry and the PriorityJson fallback both reuse the same do-while
 * loop by setting Retry. A static list holds the contexts that are inside response handling or the
 * callback, so other code can ask whether any response is being processed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using AppDebug;

namespace Zenlavan.WebAPI
{
	// API通信一つ分のコンテキスト
	public class APIContext
	{
		public enum Status
		{
			Idle = 0,	// 初期状態 or 無効
			Accept,		// APIリクエスト確定
			Started,	// 開始
			Connect,	// 通信中
			Response,	// レスポンス受理
			Retry,		// リトライ
			Finished,	// 終了
			Cancel,		// 中断（Received前のみキャンセル可能）
		};

		public Status	NowStatus	{ get; private set; }
		public int	TryCount	{ get; private set; }
		public ProxyType Proxy	{ get; private set; }
		/// <summary>
		/// IsStarted and IsFinished compare enum values, so the order of Status members matters:
		/// Cancel counts as both started and finished.
		/// </summary>
		public bool	IsStarted	{ get { return ( Status.Started <= NowStatus ); } }
		public bool	IsFinished	{ get { return ( Status.Finished <= NowStatus ); } }

		/// <summary>
		/// These fall back to null or 0 when no response exists, including right after Retry clears
		/// it.
		/// </summary>
		public string ResultInfo { get { return ( ( _response != null ) ? _response.result_info : null ); } }
		public int ResultCode { get { return ( ( _response != null ) ? _response.result_code : 0 ); } }
		public string ResultData { get { return ( ( _response != null ) ? _response.result_data : null ); } }
		
		public Func<APIResponse, object> CompleteCallback { get; protected set; }
		
		// Member variables
		protected APIRequest _request;
		protected APIResponse _response;
		// API通信インターフェイス
		protected static IAPIConnection _apiConnection;
		protected static IAPIConnection _apiProxy_JsonFile;
		protected static IAPIConnection _apiProxy_Script;
		// レスポンス処理中一覧
		protected static List<APIContext> _responseSection;
		// Set once the retry loop has ended; Retry() is refused from then on
		private bool _retryLoopEnded;

		// constructor
		public APIContext( APIRequest request, Func<APIResponse, object> callback, ProxyType proxy = ProxyType.None )
		{
			// Request goes through its setter, which forces Status.Accept. TryCount starts at 1,
			// so the first Retry makes it 2.
			this.Request = request;
			this.Proxy = proxy;
			this.CompleteCallback = callback;
			this.TryCount = 1;
		}
		
		// デフォルトクラス
		static APIContext()
		{
			// 標準WebAPI通信クラス作成
			_apiConnection = new APIConnection();
			// No script proxy is made here, so a Script context gets a null connection and Execute
			// ends with a null result until SetProxyScriptType supplies one.
			_apiProxy_JsonFile = new APIProxy_JsonFile();

			_responseSection = new List<APIContext>();
		}

		// Properties

		public static bool IsResponseProcessingSection { get { return ( 0 < _responseSection.Count ); } }

		public APIRequest Request
		{
			get { return this._request; }
			// Any new request puts the context back to Accept, which is the only status Execute
			// will start from.
			protected set
			{
				this._request = value;
				this.NowStatus = Status.Accept;
			}
		}

		// Response
		public APIResponse Response
		{
			get { return this._response; }
			protected set
			{
				this._response = value;
			}
		}
		
		// 完了時結果
		public object CompleteResult { get; protected set; }



		// Statics
		/**
		 * APIインターフェイスの変更
		 */
		public static void SetProxyJsonLoaderType<T>() where T : IAPIConnection
		{
			SetProxyJsonLoaderType( typeof(T) );
		}
		
		/// <summary>
		/// The old instance is disposed first. If the type is rejected, the field becomes null.
		/// </summary>
		public static void SetProxyJsonLoaderType( Type type )
		{
			if( _apiProxy_JsonFile != null )
			{
				_apiProxy_JsonFile.Dispose();
			}
			
			_apiProxy_JsonFile = createAPIProxyInterfaceFrom( type );
		}
		
		public static void SetProxyScriptType<T>() where T : IAPIConnection
		{
			SetProxyScriptType( typeof(T) );
		}
		
		public static void SetProxyScriptType( Type type )
		{
			if( _apiProxy_Script != null )
			{
				_apiProxy_Script.Dispose();
			}
			
			_apiProxy_Script = createAPIProxyInterfaceFrom( type );
		}
		
		/**
		 * API代理クラスを生成
		 */
		protected static IAPIConnection createAPIProxyInterfaceFrom( Type type )
		{
			// A null type or one that does not implement IAPIConnection is logged and yields null
			// instead of an instance.
			if( ( type == null ) || ( ! typeof(IAPIConnection).IsAssignableFrom( type ) ) )
			{
				DebugLog.PrintErrorZenlavan( "`{0}` is not assignable type `IAPIConnection`", ( ( type != null )? type.FullName : "(null)" ) );
				return null;
			}
			
			return ( Activator.CreateInstance( type ) as IAPIConnection );
		}



		// Methods
		
		// Enumerator

		public EnhancedEnumerator	WaitForFinish()
		{
			return	_WaitForFinish().AsEnhanced();
		}

		/// <summary>
		/// An Idle context ends at once with a null result. Otherwise this waits through Accept
		/// until Execute has started, then until Finished or Cancel, and yields CompleteResult.
		/// </summary>
		protected IEnumerator	_WaitForFinish()
		{
			// 少なくともリクエスト確定前は抜ける
			if( NowStatus == Status.Idle )
			{
				yield return new EndEnumerator( null );
				yield break;
			}

			while( NowStatus == Status.Accept )
			{
				yield return null;
			}

			while( ! IsFinished )
			{
				yield return null;
			}

			yield return new EndEnumerator( CompleteResult );
		}

		public EnhancedEnumerator	Execute()
		{
			return	_Execute().AsEnhanced();
		}

		/**
		 * 指定通信の実行
		 */
		protected IEnumerator _Execute()
		{
			string apiName = ( _request != null ) ? _request.APIName : null;

			// request = null
			if( _request == null )
			{
				DebugLog.PrintErrorZenlavan("APIContext : Request is null");
				NowStatus = Status.Cancel;
				yield return new EndEnumerator( null );
				yield break;
			}

			// リクエストが確定されていない
			if( NowStatus != Status.Accept )
			{
				// Only a context in Accept can run, so calling Execute a second time after it
				// started logs an error and leaves the status unchanged.
				DebugLog.PrintErrorZenlavan( "API:{0} not status `Accept` [ NowStatus : {1} ]", apiName, NowStatus.ToString() );
				yield return new EndEnumerator( null );
				yield break;
			}

			// 通信開始
			NowStatus = Status.Started;
			yield return null;

			// 通信インターフェイス取得
			IAPIConnection apiConnection = getConnection();

			do
			{
				// 通信未設定
				if( apiConnection == null )
				{
					DebugLog.PrintErrorZenlavan( "IAPIConnection is null [ Proxy : {0}, apiName : {1} ]", Proxy, apiName );
					Close();
					yield return new EndEnumerator( null );
					yield break;
				}
				
				// connect
				EnhancedEnumerator coroutine = apiConnection.StartConnect( this );
				// Cancel during this phase sets Cancel, and once the connection coroutine finishes
				// the context ends with a null result.
				NowStatus = Status.Connect;
				yield return null;
				
				while( coroutine.MoveNext() ) { yield return null; }

				if( NowStatus == Status.Cancel )
				{
					yield return new EndEnumerator( null );
					yield break;
				}

				APIResponse res = ( coroutine.Current as APIResponse );
				// With PriorityJson, a JSON-not-found response switches the proxy to None and
				// loops again with the standard connection. TryCount is not increased for this
				// switch.
				if( ( res != null ) && ( res.jsonNotFound ) && ( Proxy == ProxyType.PriorityJson ) )
				{
					// detect 404 error
					DebugLog.PrintWarningZenlavan( "API `{0}` : Change proxy type {1} -> {2}", apiName, Proxy, ProxyType.None );
					// change proxy type -> normal connection
					Proxy = ProxyType.None;
					NowStatus = Status.Retry;
					apiConnection = getConnection();
				}
				else
				{
					// APIの完了
					Response = res;
					// The response is the default result, and the completion callback may replace
					// it later.
					CompleteResult = Response;
					NowStatus = Status.Response;
					coroutine = null;

					if( _request.IsEndDump ) { dump(); }
					
					yield return null;

					// 応答コールバック終了待機

					// hold　*:holds responce processing
					enterResponseSection( this );
					// The request's own notification coroutine is preferred. If it returns null,
					// the default handler from APICallInterface is used when one is set.
					coroutine = _request.CallResponseNotification( this );

					if( coroutine == null )
					{
						// default ResponseNotificationCall
						IAPIResponseNotification responseNotifications = APICallInterface.GetDefaultResponseNotification();
						if( ! ( responseNotifications.IsNullObject() ) )
						{
							coroutine = responseNotifications.ResponseNotifyHandler( apiName, this );
						}
					}

					if( coroutine != null )
					{
						while( coroutine.MoveNext() )
						{
							// Breaking on Cancel stops the handler but does not end Execute: the
							// loop then exits and the completion callback still runs unless Cancel
							// cleared it.
							if( NowStatus == Status.Cancel )
							{
								/*
								 * キャンセルに対応していないので、キャンセル処理には進んでいない
								 * エラー処理後、このAPIも離脱するべき
								 * (冪等性は有るので、次のリクエストでもそのまま進めれる構造)
								 */
								break;
							}

							yield return null;
						}
					}

					coroutine = null;
					exitResponseSection( this );
					
					// call response notification end
				}
				
				// retry
			}
			while( NowStatus == Status.Retry );
			
			apiConnection = null;
			// From here on Retry is refused, even though the status may still be Response while
			// the callback runs.
			_retryLoopEnded = true;
			
			// Callback
			if( CompleteCallback != null )
			{
				// APIコールバック中

				enterResponseSection( this );
				
				// An enumerator result is pumped one step per frame and its final Current becomes
				// CompleteResult. Any other non-null value is used directly, and null keeps the
				// response.
				object ret = CompleteCallback( this.Response );
				
				// Call return enumerator
				if( ret != null )
				{
					if( ret is EnhancedEnumerator )
					{
						EnhancedEnumerator ee = ret as EnhancedEnumerator;
						while( ee.MoveNext() ) { yield return null; }
						
						CompleteResult = ee.Current;
					}
					else if( ret is IEnumerator )
					{
						IEnumerator ie = ret as IEnumerator;
						while( ie.MoveNext() ) { yield return null; }

						CompleteResult = ie.Current;
					}
					else
					{
						CompleteResult = ret;
					}
				}

				exitResponseSection( this );
			}

			// END
			Close();
			// Close turns Response into Finished, which releases WaitForFinish.
			yield return new EndEnumerator( CompleteResult );
		}

		/**
		 * APIリトライ
		 */
		public bool Retry()
		{
			// Retry is accepted only while a response is being handled inside the loop. It
			// switches the status to Retry so the do-while condition reconnects.
			if( ( NowStatus != Status.Response ) || _retryLoopEnded )
			{
				return false;
			}
			
			TryCount++;
			NowStatus = Status.Retry;

			// 不要なレスポンス削除
			_response = null;

			DebugLog.PrintZenlavan( "{0} : Retry --- try {1} times", _request.APIName, TryCount );
			
			return true;
		}
		
		/**
		 * 通信終了
		 */
		public void Close()
		{
			// Started and Connect become Cancel, and the other listed states become Finished.
			// Cancel and Retry are left as they are.
			switch( NowStatus )
			{
			case Status.Started:
			case Status.Connect:
				NowStatus = Status.Cancel;
				break;
				
			case Status.Idle:
			case Status.Accept:
			case Status.Response:
			case Status.Finished:
				NowStatus = Status.Finished;
				break;
			}

			// Removal is a no-op when the context is not listed, so Close may always call it.
			exitResponseSection( this );
		}

		/**
		 * 通信キャンセル
		 */
		public void Cancel( bool clearCallback = false )
		{
			// Only Started keeps its status. Every other status, Finished included, is overwritten
			// with Cancel.
			if( NowStatus != Status.Started )
			{
				DebugLog.PrintZenlavan( "{0} : Cancel [ NowStatus = {1} ]", ( _request != null ) ? _request.APIName : "null", NowStatus );
				NowStatus = Status.Cancel;
			}
			
			if( clearCallback )
			{
				CompleteCallback = null;
			}
		}

		public string GetString()
		{
			string request = string.Empty;
			string response = string.Empty;
			
			if( _request != null )
			{
				request = _request.GetString();
			}
			
			if( _response != null )
			{
				// Whether response data is included depends on the request's IsDataDump flag.
				response = _response.GetString( _request.IsDataDump );
			}

			return string.Format( "{0}\n{1}", request, response );
		}

		public void dump()
		{
			string dumpText = "---------------- API context information ----------------\n";
			
			dumpText += GetString();
			
			// A null or unsuccessful response is logged as a warning.
			if( ( _response != null ) && ( _response.IsSuccess ) )
			{
				DebugLog.PrintZenlavan( dumpText );
			}
			else
			{
				DebugLog.PrintWarningZenlavan( dumpText );
			}
		}
		
		// Manage statics

		/**
		 * APIインターフェイスの取得
		 */
		protected IAPIConnection getConnection()
		{
			IAPIConnection apiConnection = null;
			// JsonFile and PriorityJson share the JSON proxy. Any other value yields null.
			switch( Proxy )
			{
			case ProxyType.None:
				apiConnection = _apiConnection;
				break;
				
			case ProxyType.JsonFile:
				apiConnection = _apiProxy_JsonFile;
				break;
				
			case ProxyType.PriorityJson:
				apiConnection = _apiProxy_JsonFile;
				break;
				
			case ProxyType.Script:
				apiConnection = _apiProxy_Script;
				break;
			}
			
			return apiConnection;
		}

		/// <summary>
		/// Enters the response processing section.
		/// </summary>
		/// <param name="context">Context.</param>
		protected static void enterResponseSection( APIContext context )
		{
			// Contexts are compared by reference, so a context re-entering during the callback is
			// listed only once.
			int size = _responseSection.Count;
			for( int i=0; i < size; i++ )
			{
				if( context == _responseSection[i] )
				{
					return;
				}
			}

			_responseSection.Add( context );
		}

		/// <summary>
		/// Exits the response section.
		/// </summary>
		/// <param name="context">Context.</param>
		protected static void exitResponseSection( APIContext context )
		{
			_responseSection.Remove( context );
		}

	}

}
