/*
 * Sends web API requests as Unity coroutines and turns server replies into APIResponse objects,
 * keeping session, version and privilege data in static fields shared by all instances.
 * StartConnect runs _execConnect, which waits for a static flag so only one request is in flight
 * at a time. It then builds the URL and form in startConnect, polls the transfer each frame
 * against an adaptive timeout, and nests _makeResult to classify or parse the reply. A parsed
 * reply updates the stored session values, which the next request's form copies, so the order of
 * requests matters. On a completed exchange the end callback fires after the flag is released.
 */
using System.Collections;

using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Zenlavan.WebAPI
{
    /// <summary>
    /// API接続用クラス
    /// </summary>
    public class APIConnection : IDisposable, IAPIConnection
    {
        /// <summary>
        /// States a connection can be in, numbered upward from Idle at zero.
        /// </summary>
        public enum Status
        {
            Idle = 0,           ///< 待機中
            StartWait,          ///< 遅延実行待ち
            WaitResponse,       ///< レスポンス待ち
            Completed,          ///< 完了
            Error,              ///< エラー発生
        }

        // 成功時レスポンスの始め文字列
        protected const string SUCCESS_START_STRING = @"{""result";

        /// @name 動作設定フラグ
        //@{
        /// 時間が掛かる設定
        public static bool forceTimeout         = false;
        /// エラーが出る設定
        public static bool forceNetError        = false;
        /// バージョンを高くする設定
        public static bool forceInvalidVersion  = false;
        /// 接続不可能設定
        public static bool forceNotReachability = false;
        /// invalidの際にデバッグ用バージョンの情報を出す設定
        public static bool forceInvalidVersionDebug = false;
        //@}

        //リクエストの多重発行禁止用mutex
        private static bool _mutex = false;

        // タイムアウト最小値
        private static float _timeoutMinSec = 60.0f;

        // タイムアウト最大値
        private static float _timeoutMaxSec = 60.0f;

        // タイムアウト判定
        private        bool     _isExec        = false;
        /// <summary>
        /// Last transfer progress read while polling.
        /// </summary>
        private        float    _progress      = 0.0f;
        /// <summary>
        /// Current timeout limit in seconds, shared by all instances; it starts at the minimum,
        /// grows after each timeout and drops back to the minimum after a fast request.
        /// </summary>
        private static float    _timeoutTime   = _timeoutMinSec;
        /// <summary>
        /// Seconds added to the limit after each timeout; it is zero until SetTimeoutSetting is
        /// called, so by default the limit stays at 60.
        /// </summary>
        private static float    _timeoutDeltaSec = 0.0f;


        /// <summary>
        /// Optional converter for the reply's version_info JSON; when null,
        /// defaultVersionInfoHandler is used instead.
        /// </summary>
        private static Func< LitJson.JsonData, VersionInfo >  _versionInfoHandler = null;

        /// デフォルトのリクエスト送信時イベント
        private static IAPIRequestNotification _requestNotification = null;

        // 終了時に呼び出されるコールバック
        private static EndConnectCallback _endConnectCallback = null;

        // セッション情報
        private static SessionData  _session        = new SessionData();

        // バージョン情報
        private static VersionInfo  _version        = new VersionInfo( null );

        // 特権情報
        private static string       _privilege      = string.Empty;

        // セッションID
        public  static string   SessionKey
        {
            get
            {
                // Locks the shared session object so reads here do not interleave with the writes
                // made when a reply is parsed.
                lock( _session )    return  _session.session_key;
            }

            private set
            {
                // Null is stored as an empty string, so this setter never leaves null in the
                // session.
                lock( _session )    _session.session_key = value ?? string.Empty;
            }
        }

        // セッションID
        public  static string   SessionId
        {
            get
            {
                lock( _session )    return  _session.session_id;
            }

            private set
            {
                lock( _session )    _session.session_id = value ?? string.Empty;
            }
        }

        // 秘匿セッションID
        public  static string   SessionId2
        {
            get
            {
                lock( _session )    return  _session.session_id2;
            }

            private set
            {
                lock( _session )    _session.session_id2 = value ?? string.Empty;
            }
        }

        // セッション情報
        public  static SessionData  Session
        {
            get
            {
                // Returns a copy, so callers cannot change the stored session through the result.
                lock( _session )    return  _session.Clone() as SessionData ;
            }
        }

        // バージョン情報
        public  static VersionInfo  VersionInfo
        {
            // Returns a copy of the version info held at the time of the call.
            get { lock( _version ) return _version.Clone() as  VersionInfo; }
        }

        // 特権情報
        public  static string   PrivilegeInfo
        {
            get { lock( _privilege ) return _privilege; }

            private set { lock( _privilege ) _privilege = value; }
        }

        // バージョン情報ハンドラ
        public  static Func< LitJson.JsonData, VersionInfo >    VersionInfoHandler
        { 
            get     { return _versionInfoHandler; }
            set     { _versionInfoHandler = value; }
        }

        // 終了コールバック
        public  static EndConnectCallback    EndConnectCallback
        { 
            get     { return _endConnectCallback; }
            set     { _endConnectCallback = value; }
        }
        
        // 接続の進行率
        public  float           Progress     { get { return _progress; } }

        // 実行中か？
        public  bool            IsExec       { get { return _isExec; } }

        //------------------------------------------------------------------------------
        /*!
          @brief    デフォルトのリクエスト送信時イベントを設定する

          @note
            未設定の場合は DefaultRequestNotifyHandler が使われるが、デフォルト
            より優秀な処理を行いたい場合にこの処理で設定する

          @date 2016-05-31

          \param notification
          \return   設定前に設定されていたイベント
        */
        //------------------------------------------------------------------------------
        public static IAPIRequestNotification    SetDefaultRequestNotification( IAPIRequestNotification notification )
        {
            // Swaps in the new handler and returns the previous one so a caller can restore it
            // later.
            IAPIRequestNotification oldNotify   = _requestNotification;
            _requestNotification = notification;
            return oldNotify;
        }


        /// <summary>
        /// Configures the adaptive timeout: each timeout raises the limit by delta up to maxSec,
        /// and a request finishing within minSec resets it. The current limit restarts at minSec,
        /// so with min 10, max 30 and delta 15 successive timeouts give limits of 10, 25, then 30.
        /// </summary>
        public static void    SetTimeoutSetting( float    minSec, float maxSec, float delta )
        {
            _timeoutMinSec          = minSec;
            _timeoutMaxSec          = maxSec;
            _timeoutDeltaSec        = delta;
            _timeoutTime            = minSec;
        }

        /// <summary>
        /// Returns the connection as a coroutine the caller must drive; on every path its last
        /// yielded item is an EndEnumerator carrying the APIResponse.
        /// </summary>
        public EnhancedEnumerator    StartConnect( APIContext context )  { return  execConnect( context ); }

        protected EnhancedEnumerator    execConnect( APIContext  context )    { return  _execConnect( context ).AsEnhanced(); }

        /*!
          @brief  デフォルトのリクエスト送信イベントメソッド

          @date 2016-05-31

          \param request    送信するリクエスト
          \param sessionData    送信時のセッション情報を保管する変数
          \param outDebugLog    ログ出力用のStringBuilder
          \return   送信するWWWForm
        */
        public  static   WWWForm DefaultRequestNotifyHandler( APIRequest request, SessionData sessionData, StringBuilder outDebugLog  )
        {
            // Builds the POST fields from the request's key/value pairs, using the session
            // snapshot passed in rather than the live session.
            WWWForm form            = new WWWForm();
            string  apiName         = request.APIName;
            foreach( KeyValuePair<string, string> param in request )
            {
                string  paramKey    = param.Key;
                string  paramValue  = param.Value;
                bool    isSecret    = false;
                // Entries with a null or empty key are logged and skipped instead of being added
                // to the form.
                if( string.IsNullOrEmpty( paramKey ) )
                {
                    AppDebug.DebugLog.PrintErrorZenlavan( "WebAPI : key parameter is null or empty [ api : {0} ]", apiName );
                    continue;
                }

                // For session_id and session_id2 the value in the request is replaced by the
                // snapshot's value and masked as *** in the log; every other key keeps its own
                // value.
                switch( paramKey )
                {
                case "session_id" :
                    paramValue  = sessionData.session_id;       isSecret = true;    break;

                case "session_id2" :
                    paramValue  = sessionData.session_id2;      isSecret = true;    break;

                default :
                    paramValue  = param.Value;                  break;
                }

                // Fields whose value ends up null are left out of both the form and the log.
                if( paramValue != null )
                {
                    form.AddField( paramKey, paramValue );
                    outDebugLog.AppendFormat( "{0} = {1}\n", paramKey, isSecret ? "***" : paramValue );
                }
            }

            return  form;
        }

        protected virtual IEnumerator      _execConnect( APIContext    context )
        {
            // A missing context or request ends the coroutine at once with request_error, before
            // the shared flag is taken, so nothing needs releasing.
            APIRequest  request     = context?.Request;
            if( request == null )
            {
                AppDebug.DebugLog.PrintWarningZenlavan( "request is null" );
                yield return  new EndEnumerator( new APIResponse( "0", "request_error" ) );
                yield break;
            }

            // Waits one frame at a time until no other connection holds the static flag, which
            // serializes requests across all instances.
            while( !getMutex() )
            {
                yield return null;
            }

            // If no request could be built, the flag is released before finishing with
            // connect_error; otherwise every later request would keep waiting for it.
            WWWResources    wwwRes  = startConnect( request );
            if( wwwRes == null )
            {
                releaseMutex();
                yield return  new EndEnumerator( new APIResponse( "0", "connect_error" ) );
                yield break;
            }

            // Progress is reset only after the flag is taken and the resource exists, so a waiting
            // instance still reports its previous value.
            _progress           = 0.0f;

            bool            isTimeout  = false;
            // The realtime clock keeps counting when the game's time scale is changed or zero, so
            // the timeout measures wall time.
            float           startTime   = UnityEngine.Time.realtimeSinceStartup;

            yield return null;
            // Polls each frame; while forceTimeout is set, polling continues even after the
            // transfer finishes, so the request ends only through the timeout check.
            while( !wwwRes.isDone || forceTimeout )
            {
                _progress      = wwwRes.progress;

                // タイムアウトチェック
                if( request.IsUseTimeout && timeoutCheck( startTime ) )
                {
                    // On timeout the transfer is disposed and nulled, and isTimeout makes
                    // _makeResult report time_out.
                    wwwRes.Dispose();
                    wwwRes      = null;
                    isTimeout   = true;
                    break;
                }

                yield return null;
            }

            // Runs after every wait, timed out or not; a request that finished within the minimum
            // resets the timeout limit.
            resetTimeout( startTime );

            // makeResultのコルーチンをネストする
            EnhancedEnumerator  coroutine   = makeResult( wwwRes, isTimeout );
            // Forwards each item of the nested result coroutine, including the CriticalEnumerator
            // waits while JSON is parsed, to this coroutine's caller.
            while( coroutine.MoveNext() )
            {
                yield return coroutine.Current;
            }

            // The nested coroutine's final Current holds the response; the transfer is disposed
            // and the flag released before endConnect runs, so the next waiting request can take
            // the flag.
            APIResponse response    = coroutine.Current as APIResponse;
            wwwRes?.Dispose();
            wwwRes      = null;
            releaseMutex();

            endConnect( context, response );
            yield return  new EndEnumerator( response );
        }


        protected static WWWResources    startConnect( APIRequest request )
        {
            // A null or empty URL returns null before any session data is copied, and _execConnect
            // turns that into connect_error.
            string  url         = makeURL( request );
            StringBuilder    outDebugLog = new StringBuilder();
            WWWForm     form        = null;
            WWWResources    wwwRes      = null;

            if( string.IsNullOrEmpty( url ) )
            {
                return null;
            }

            if( request == null )
            {
                AppDebug.DebugLog.PrintErrorZenlavan( "WebAPI : APIRequest is null" );
            }
            else
            {
                // ここでデータの複製を行う
                // api的にリクエスト時のセッションIDを使わなければならない時があるため(非同期処理時の受け取り等)
                SessionData sessionData = _session.Clone() as SessionData;

                // APIごとのコールバック処理 優先してAPIごとに独自の処理を行いたい場合
                form    = request.CallRequestNotification( sessionData, outDebugLog );

                // DefaultのAPIコールバックがnullでなかった場合はそれを使用する
                if( form == null )
                {
                    // When the request's own notification returns no form, a registered default
                    // handler builds it; otherwise the built-in DefaultRequestNotifyHandler does.
                    if( !CommonUtility.IsNullObject( _requestNotification ) )
                    {
                        form    = _requestNotification.RequestNotifyHandler( request, sessionData, outDebugLog );
                    }
                    else
                    {
                        // IAPIRequestManagerなどを使っていない場合はここで標準のメソッドを呼び出す
                        form    = DefaultRequestNotifyHandler( request, sessionData, outDebugLog );
                    }
                }
            }

            if( form != null )
            {
                // The current session key is added after the handlers run and masked in the log;
                // requests that end up without a form carry no session key.
                form.AddField( "session_key", SessionKey );
                outDebugLog.Append( "session_key:***" );
            }

            // Without a form the resource is created from the URL alone.
            if( form == null )
            {
                wwwRes      = new WWWResources( url );
            }
            else
            {
                wwwRes      = new WWWResources( url, form );
            }

            if( outDebugLog.Length > 0 )
            {
                AppDebug.DebugLog.PrintZenlavan( "WebAPI : Request `{0}`\nurl={1}\nparams:\n{2}", request.APIName, url, outDebugLog.ToString() );
            }

            return  wwwRes;
        }


        //------------------------------------------------------------------------------
        /*!
          @brief    APIリクエスト終了時イベントの呼び出し

          @date 2016-06-08
          \param   context     リクエスト内容
          \param   response    リクエスト結果
        */
        //------------------------------------------------------------------------------
        protected static void endConnect( APIContext context, APIResponse response )
        {
            // The callback runs only when one is set and the request has a non-empty API name; the
            // early request_error and connect_error paths never reach here.
            APIRequest  request     = context?.Request;
            string      apiName     = request?.APIName;

            // コールバックが設定されていたら呼び出す
            if( _endConnectCallback != null && !string.IsNullOrEmpty( apiName ) )
            {
                _endConnectCallback( apiName, response );
            }
        }


        /// <summary>
        /// Builds the request URL from the server address for the request's protocol, the API name
        /// and an optional extra query parameter. With server address S, API login and an enabled
        /// append value v=2, the result is S/?api=login&amp;v=2; a null or empty server address
        /// yields null.
        /// </summary>
        protected static string  makeURL( APIRequest request )
        {
            // トップページアドレス
            string  topUrl      = APIEnvironment.GetServerURL( request.Protocol );
            string  resultUrl   = string.Empty;
            if( string.IsNullOrEmpty( topUrl ) )
            {
                AppDebug.DebugLog.PrintErrorZenlavan( "WebAPI : Access URL is null or empty" );
                return null;
            }

            var setting         = APIEnvironment.CurrentSetting;

            string  apiParam    = string.Empty;
            // The extra parameter is appended only when a setting exists, it is enabled and its
            // text is not empty.
            if( setting != null && setting.EnableAppendAPIParam && !string.IsNullOrEmpty( setting.AppendAPIParam ) )
            {
                apiParam    = "&" + setting.AppendAPIParam;
            }

            resultUrl           = $"{topUrl}/?api={request.APIName}{apiParam}";

            return  resultUrl;
        }


        /// <summary>
        /// Wraps _makeResult so _execConnect can step it manually and forward its items.
        /// </summary>
        protected static EnhancedEnumerator    makeResult( WWWResources wwwRes, bool isTimeout )
        {
            return  _makeResult(wwwRes, isTimeout).AsEnhanced();
        }

        //---------------------------------------------------------------------
        /*!
        \brief	APIResponseを作成する
        \date	2016/06/28

        \param wwwRes	リダイレクト，トップページ両方共通の，WWWの結果
        \param isTimeout	タイムアウトしたかどうか
        */
        //---------------------------------------------------------------------
        private static IEnumerator    _makeResult( WWWResources wwwRes, bool isTimeout )
        {
            // Checks run in a fixed order and the first match decides the error code: timeout,
            // missing resource, network error, unfinished transfer, empty body, then a body
            // lacking the success prefix.
            APIResponse response = null;
            if( isTimeout )
            {
                response    = new APIResponse( "0", "time_out" );
            }
            else if( wwwRes == null )
            {
                response    = new APIResponse( "0", "unknown" );
            }
            else if( !string.IsNullOrEmpty( wwwRes.error ) )
            {
                // The network error text from the resource is kept as the response message.
                response    = new APIResponse( "0", "network_error", wwwRes.error );
            }
            else if( !wwwRes.isDone )
            {
                response    = new APIResponse( "0", "not_complete" );
            }
            else if( string.IsNullOrEmpty( wwwRes.text ) )
            {
                response    = new APIResponse( "0", "server_error", "Text empty" );
            }
            else if( !wwwRes.text.StartsWith( SUCCESS_START_STRING ) )
            {
                // Any body that does not begin with the success prefix is reported as
                // api_exception, with the raw text passed along.
                response    = new APIResponse( "0", "api_exception", wwwRes.text );
            }
            else
            {
                Type    responseType = typeof(APIResponse);

                // Parsing is handed to the JobManager singleton, and CriticalEnumerator is yielded
                // each frame until the task completes; a null task or a null parse result falls
                // through to json_error.
                var jsonTask    = Singleton<JobManager>.GetInstance( true ).AddCreateTaskJsonToObject( responseType, wwwRes.text );
                if( jsonTask != null )
                {
                    while( !jsonTask.IsCompleted )
                    {
                        yield return  new CriticalEnumerator();
                    }

                    response    = jsonTask.Object as APIResponse;
                }
                
                if( response == null )
                {
                    response    = new APIResponse( "0", "json_error", wwwRes.text );
                }
                else
                {
                    // Session values are overwritten only by non-empty fields, so a reply that
                    // omits them keeps the previous ones for the next request.
                    if( !string.IsNullOrEmpty( response.session_key ) )     SessionKey      = response.session_key;
                    if( !string.IsNullOrEmpty( response.session_id ) )      SessionId       = response.session_id;
                    if( !string.IsNullOrEmpty( response.session_id2) )      SessionId2      = response.session_id2;

                    if( response.version_info != null )
                    {
                        // Uses the assigned handler or else defaultVersionInfoHandler; a null
                        // result is replaced by an empty VersionInfo, so _version is never set to
                        // null here.
                        var versionInfoHandler  = _versionInfoHandler ?? defaultVersionInfoHandler;
                        _version = versionInfoHandler( response.version_info ) ?? new VersionInfo( null );
                    }

                    // Privilege info follows the same rule: an empty value leaves the stored one
                    // unchanged.
                    if( !string.IsNullOrEmpty( response.privilege_info ) )  PrivilegeInfo   = response.privilege_info;
                }
            }

            yield return  new EndEnumerator( response );
        }

        //----------------------------------------------------------------------------
        /*!
          @brief    Jsonからバージョン情報を取る

          @date 2016-04-22

         \param  jd JsonData
        */
        //----------------------------------------------------------------------------
        private static VersionInfo defaultVersionInfoHandler( LitJson.JsonData jd )
        {
            // A JSON array is read as OrthodoxVersionInfo and any other node as VersionInfo; null
            // input returns null, which the caller replaces.
            if( jd == null ) return null;
            return jd.IsArray ? new OrthodoxVersionInfo( jd ) : new VersionInfo( jd );
        }

        //------------------------------------------------------------------------------
        /*!
          @brief    リクエスト排他用mutexを取得する
        */
        //------------------------------------------------------------------------------
        private bool    getMutex()
        {
            // Only the instance that sets the flag marks itself as executing, and releaseMutex
            // checks that mark before clearing the flag.
            if( _mutex )    return  false;
              
            _isExec     = true;
            _mutex      = true;

            return  true;
        }

        //------------------------------------------------------------------------------
        /*!
          @brief    リクエスト排他用mutexを解放する
        */
        //------------------------------------------------------------------------------
        private void    releaseMutex()
        {
            // An instance that never took the flag returns without clearing it, so it cannot free
            // another instance's request.
            if( !_isExec )  return;

            _isExec     = false;
            _mutex      = false;
        }

        //------------------------------------------------------------------------------
        /*!
          @brief    タイムアウトかどうかをチェックする
          @date 2016-08-31
          \param    start
          \return   タイムアウトした場合はtrue
        */
        //------------------------------------------------------------------------------
        private static bool timeoutCheck( float start )
        {
            // Returns true once the elapsed time reaches the current limit, and raises the limit
            // by delta, capped at the maximum, for later requests; with min 60, max 90 and delta
            // 20 the limits go 60, 80, 90.
            if( (Time.realtimeSinceStartup - start) >= _timeoutTime )
            {
                if( _timeoutTime < _timeoutMaxSec )
                {
                    _timeoutTime    = Mathf.Min( _timeoutTime + _timeoutDeltaSec, _timeoutMaxSec );
                }

                return  true;
            }

            return  false;
        }

        /*!
          @brief    タイムアウト時間をリセットする
          @date 2016-08-31
          \param    start
        */
        //------------------------------------------------------------------------------
        private static void resetTimeout( float start )
        {
            // Only a request that ends within the minimum resets the limit; a slow but completed
            // request keeps the raised limit.
            var elapseSec   = Time.realtimeSinceStartup - start;

            if( elapseSec <= _timeoutMinSec )   _timeoutTime    = _timeoutMinSec;// 指定された時間よりも早く終了した場合はリセットする
        }

        //------------------------------------------------------------------------------
        /*!
          @brief    インスタンスを破棄する

          @date 2016-08-31

        */
        //------------------------------------------------------------------------------
        ~APIConnection()    { Dispose( false ); }
        /// <summary>
        /// Dispose() passes true and the finalizer passes false; the base Dispose(bool) does
        /// nothing, and subclasses may override it to free their own resources.
        /// </summary>
        public void Dispose()                               { Dispose(true); }
        public virtual void Dispose( bool disposing )       { return; }

        //------------------------------------------------------------------------------
        /*!
            @brief  保管しているセッションIDの値を上書きする
        */
        //------------------------------------------------------------------------------
        public  static void SetSessionId( string replaceId = "" )    { SessionId = replaceId; }




        //------------------------------------------------------------------------------
        /*!
            @brief  保管しているセッションID2の値を上書きする
        */
        //------------------------------------------------------------------------------
        public  static void SetSessionId2( string replaceId = "" )
        { SessionId2 = replaceId; }



        //------------------------------------------------------------------------------
        /*!
            @brief  保管しているセッションキーの値を上書きする
        */
        //------------------------------------------------------------------------------
        public  static void SetSessionKey( string replaceKey = "" )
        { SessionKey = replaceKey; }



        private static Dictionary<string, int> _codeIndexTable;
    }
}
