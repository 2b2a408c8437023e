/*
 * Extension methods that hand a coroutine to a shared CoroutineManager. Every method fetches the
 * manager through SingletonGO<CoroutineManager>.GetInstance(true) and forwards its arguments
 * unchanged. The AsStart overloads call StartCO and return its ExecuteCoroutine handle, while the
 * AsStartBG overloads call StartBG and return nothing. Each group covers three kinds of source:
 * EnhancedEnumerator, a plain IEnumerator, or an IGetEnumerator.
 */
namespace Zenlavan
{
    #region << 使用扩展方法，应用到Coroutine >>

    /// <summary>
    /// Nothing here holds state, so the manager instance decides how coroutines are tracked.
    /// StartCO takes the name first and the coroutine after any ScriptModule, which differs from
    /// the parameter order of these methods.
    /// </summary>
    public static class CoroutineExtensions
    {
        #region << 启动协程 -- 成功失败都有回调>>

        /// <summary>
        /// Overloads carrying the SLua.DoNotToLua attribute are kept out of SLua's Lua export, so
        /// Lua callers can only reach the ScriptModule overloads further down. When the name is
        /// left out, null is forwarded, and dontDestroyOnLoad defaults to false.
        /// </summary>
        [SLua.DoNotToLua]
        public static CoroutineManager.ExecuteCoroutine AsStart(this EnhancedEnumerator coroutine, string name = null, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            return SingletonGO<CoroutineManager>.GetInstance(true).StartCO(name, coroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
        }

        [SLua.DoNotToLua]
        public static CoroutineManager.ExecuteCoroutine AsStart(this System.Collections.IEnumerator coroutine, string name = null, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            return SingletonGO<CoroutineManager>.GetInstance(true).StartCO(name, coroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
        }

        /// <summary>
        /// The getter object itself is forwarded rather than an enumerator, so obtaining the
        /// enumerator is left to StartCO.
        /// </summary>
        [SLua.DoNotToLua]
        public static CoroutineManager.ExecuteCoroutine AsStart(this CoroutineManager.IGetEnumerator getCoroutine, string name = null, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            return SingletonGO<CoroutineManager>.GetInstance(true).StartCO(name, getCoroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
        }

        /// <summary>
        /// Here the name is a required positional argument placed before the ScriptModule, and no
        /// attribute is set, so the overload stays visible to Lua. The module is forwarded as
        /// StartCO's second argument.
        /// </summary>
        public static CoroutineManager.ExecuteCoroutine AsStart(this EnhancedEnumerator coroutine, string name, ScriptModule scriptModule, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            return SingletonGO<CoroutineManager>.GetInstance(true).StartCO(name, scriptModule, coroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
        }

        public static CoroutineManager.ExecuteCoroutine AsStart(this System.Collections.IEnumerator coroutine, string name, ScriptModule scriptModule, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            return SingletonGO<CoroutineManager>.GetInstance(true).StartCO(name, scriptModule, coroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
        }

        public static CoroutineManager.ExecuteCoroutine AsStart(this CoroutineManager.IGetEnumerator getCoroutine, string name, ScriptModule scriptModule, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            return SingletonGO<CoroutineManager>.GetInstance(true).StartCO(name, scriptModule, getCoroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
        }

        /// <summary>
        /// This has no name parameter, so a call such as coroutine.AsStart(module) binds here, and
        /// null is passed explicitly as StartCO's name.
        /// </summary>
        public static CoroutineManager.ExecuteCoroutine AsStart(this EnhancedEnumerator coroutine, ScriptModule scriptModule, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            return SingletonGO<CoroutineManager>.GetInstance(true).StartCO(null, scriptModule, coroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
        }

        public static CoroutineManager.ExecuteCoroutine AsStart(this System.Collections.IEnumerator coroutine, ScriptModule scriptModule, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            return SingletonGO<CoroutineManager>.GetInstance(true).StartCO(null, scriptModule, coroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
        }

        public static CoroutineManager.ExecuteCoroutine AsStart(this CoroutineManager.IGetEnumerator getCoroutine, ScriptModule scriptModule, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            return SingletonGO<CoroutineManager>.GetInstance(true).StartCO(null, scriptModule, getCoroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
        }

        #endregion

        #region << 后台启动协程 -- 失败后台会回调异常事件>>
        /// <summary>
        /// Background starts give back no handle and take no dontDestroyOnLoad flag, so failures
        /// surface only through exceptionCallback or whatever StartBG does with them. There are no
        /// ScriptModule variants, and all three overloads are hidden from Lua.
        /// </summary>
        [SLua.DoNotToLua]
        public static void AsStartBG(this EnhancedEnumerator coroutine, string name = null, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null)
        {
            SingletonGO<CoroutineManager>.GetInstance(true).StartBG(name, coroutine, completeCallback, exceptionCallback);
        }
        [SLua.DoNotToLua]
        public static void AsStartBG(this System.Collections.IEnumerator coroutine, string name = null, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null)
        {
            SingletonGO<CoroutineManager>.GetInstance(true).StartBG(name, coroutine, completeCallback, exceptionCallback);
        }
        /// <summary>
        /// As with AsStart, the getter rather than an enumerator is forwarded to StartBG.
        /// </summary>
        [SLua.DoNotToLua]
        public static void AsStartBG(this CoroutineManager.IGetEnumerator getCoroutine, string name = null, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null)
        {
            SingletonGO<CoroutineManager>.GetInstance(true).StartBG(name, getCoroutine, completeCallback, exceptionCallback);
        }
        #endregion
    }
    #endregion
}
