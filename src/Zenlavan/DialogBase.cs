/*
 * Base for UI dialogs that show and hide through step-by-step coroutines and report each phase to
 * one registered callback. StartDisplay, EndDisplay and Finish only set NowStatus and
 * animationState and store a new enumerator in coroutine; updateComponent then advances it one
 * step per call. The show path activates the object, runs startDisplayAnimation, enters Display
 * and fires Opened. The hide path runs endDisplayAnimation, fires Closed, then destroys or
 * deactivates the object. Starting a new phase replaces coroutine and abandons the old one midway,
 * so its trailing callback never fires.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Zenlavan
{
    //=====================================================
    /// <summary>
    /// UIのアニメーション機能を持ったクラスのベース化します.
    /// コールバックがたくさん必要になるのでUIPartsRootの配下になります.
    /// </summary>
    public abstract class DialogBase : UIPartsRoot
    {
        /// <summary>
        /// Process-wide fallback for callback exceptions; it is used only when the dialog has no
        /// ExceptionCallback, and only after the error has been logged.
        /// </summary>
        private static ExceptionDelegateType _exceptionDelegate;
        /// <summary>
        /// Current show or hide sequence, or null when nothing is running; only updateComponent
        /// advances it.
        /// </summary>
        protected EnhancedEnumerator coroutine;
        /// <summary>
        /// Bit mask of CallbackTypeFlag values; InvokeCallback drops any type whose bit is clear.
        /// initializeObject sets it to Action alone, so Opened, Canceled and Closed are silent by
        /// default.
        /// </summary>
        protected int callbackFilterFlag;
        /// <summary>
        /// At most one of this and callbackMethod is set, because each SetCallback overload clears
        /// the other.
        /// </summary>
        protected BindFunction luaCallbackInfo;
        protected Callback callbackMethod;
        protected bool isCanceled;

        /// <summary>
        /// ステータス
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// StartDisplay, EndDisplay and Finish accept only values up to Display, so member
            /// order is part of the logic: Finished and Destroyed must stay after Display.
            /// </summary>
            Idle = 0,
            Initialized = Idle,    // a created or hidden dialog that the front slot shows again
            Animation,
            Display,
            Finished,
            Destroyed,
        }

        /// <summary>
        /// アニメーションステータス
        /// </summary>
        protected enum AnimationState
        {
            Stop = 0,       // 停止中
            Open,           // オープン中
            Close,          // クローズ中
        }

        /// <summary>
        /// Direction of the running animation. StartDisplay can reverse a closing dialog and
        /// EndDisplay an opening one, but a repeat request in the same direction is ignored.
        /// </summary>
        protected AnimationState animationState;
        /// <summary>
        /// Read by initializeObject, so changing it affects only dialogs initialized afterward.
        /// </summary>
        protected static float defaultAnimationDuration = 0.15f;

        /// <summary>
        /// ステータスを変更した時のコールバック
        /// </summary>
        public enum CallbackType
        {
            Opened = 0,     // 開いた後
            Action,         // アクションの時に返る
            Canceled,       // キャンセルされた時に返る
            Closed,         // クローズした後
        }

        [Flags]
        public enum CallbackTypeFlag
        {
            Opened   = 1 << (int)CallbackType.Opened,
            Action   = 1 << (int)CallbackType.Action,
            Canceled = 1 << (int)CallbackType.Canceled,
            Closed   = 1 << (int)CallbackType.Closed,
        }

        public static ExceptionDelegateType ExceptionDelegate
        {
            get { return _exceptionDelegate; }
            set { _exceptionDelegate = value; }
        }

        public static float DefaultAnimationDuration
        {
            get { return defaultAnimationDuration; }
            set { defaultAnimationDuration = value; }
        }

        /// <summary>
        /// 現在のステータス
        /// </summary>
        public Status NowStatus { get; set; }

        public bool IsCancelable { get; set; }
        public float AnimationDuration { get; set; }
        public bool IsInactiveEndDisplayAnimation { get; set; }

        /// <summary>
        /// True while fully shown or while opening; a dialog that is closing or finishing reports
        /// false even though it is still visible.
        /// </summary>
        public bool IsDisplay
        {
            get
            {
                switch (NowStatus)
                {
                    case Status.Display:
                        return true;
                    case Status.Animation:
                        {
                            switch (animationState)
                            {
                                case AnimationState.Open:
                                    return true;
                            }
                        }
                        break;
                }   // switch (NowStatus)

                return false;
            }   // get { }
        }   // public bool IsDisplay { get }

        /// <summary>
        /// コールバックで起きたエラー処理用コールバック
        /// </summary>
        public Action<Exception> ExceptionCallback { get; set; }

        /// <summary>
        /// コールバックフィルターのセット
        /// </summary>
        public void SetCallbackFilter(int flag)
        {
            callbackFilterFlag = flag;
        }
        

        /// <summary>
        /// コールバック関数のセット
        /// </summary>
        public void SetCallback(Callback callback, Action<Exception> exceptionCallback = null)
        {
            callbackMethod = callback;
            luaCallbackInfo = null;
            ExceptionCallback = exceptionCallback;
        }   // SetCallback()

        /// <summary>
        /// bind出来たコールバック関数のセット
        /// </summary>
        public void SetCallback(BindFunction callback, Action<Exception> exceptionCallback = null)
        {
            callbackMethod = null;
            luaCallbackInfo = callback;
            ExceptionCallback = exceptionCallback;
        }   // SetCallback()

        /// <summary>
        /// コールバック呼び出し
        /// </summary>
        public object InvokeCallback(CallbackType cbType, params object[] param)
        {
            object result = null;
            // Example: with the filter Opened|Closed (1|8 = 9), an Action call tests 1<<1 = 2; 9 &
            // 2 = 0, so it returns null without calling anything.
            if (0 == (callbackFilterFlag & (1 << (int)cbType)))
                return null;

            try
            {
                if (callbackMethod != null)
                {
                    // A delegate whose target is a UnityEngine.Object is called only when
                    // IsNullObject reports false for that target; static methods (null target) and
                    // plain C# targets are called directly.
                    object target = callbackMethod.Target;
                    if (!(target is UnityEngine.Object))
                        result = callbackMethod(this, cbType, param);
                    else if (!target.IsNullObject())
                        result = callbackMethod(this, cbType, param);
                }
                else if (luaCallbackInfo != null)
                {
                    // The bound call's return value is not captured, so this path always makes
                    // InvokeCallback return null.
                    luaCallbackInfo.Call(new object[] { this, cbType, param });
                }
            }
            catch (System.Exception exception)
            {
                // A per-dialog handler takes over completely: the error is then neither logged nor
                // passed to the static ExceptionDelegate. In either case the exception does not
                // leave InvokeCallback.
                if (ExceptionCallback != null)
                {
                    ExceptionCallback(exception);
                }
                else
                {
                    AppDebug.DebugLog.PrintErrorZenlavan(exception.ToString());
                    if (_exceptionDelegate != null)
                        _exceptionDelegate(exception);
                }
            }

            return result;
        }   // InvokeCallback()


        /// <summary>
        /// 表示 (起動)
        /// 
        /// </summary>
        public void StartDisplay()
        {
            // Allowed from Idle, Display or mid-animation, but not once Finished or Destroyed.
            // Calling it while a close runs starts a fresh open sequence with AnimationDuration.
            if (NowStatus <= Status.Display && animationState != AnimationState.Open)
            {
                NowStatus = Status.Animation;
                animationState = AnimationState.Open;
                coroutine = startDisplayProc(AnimationDuration).AsEnhanced();
            }
        }   // StartDisplay()


        /// <summary>
        /// Start表示時の処理を行う（Animation系など）
        /// </summary>
        protected virtual IEnumerator startDisplayProc(float duration)
        {
            // Activated first, since a dialog hidden by initializeObject or by EndDisplay(false)
            // is inactive.
            gameObject.SetActive(true);

            var proc = startDisplayAnimation(duration).AsEnhanced();
            // Each step of the animation costs one step of this outer coroutine; the animation's
            // own yielded values are not passed up.
            while (proc.MoveNext())
            {
                yield return null;
            }

            NowStatus = Status.Display;
            animationState = AnimationState.Stop;
            // Passing null to the params array hands the callback a null cbParam, not an empty
            // array; Cancel's call without arguments gives an empty one.
            InvokeCallback(CallbackType.Opened, null);

            // Ends by yielding an EndEnumerator that holds the animation's last yielded value as
            // the result of the sequence.
            yield return new EndEnumerator(proc.Current);
        }   // startDisplayProc()


        /// <summary>
        /// Start表示アニメーション.
        /// </summary>
        protected virtual IEnumerator startDisplayAnimation(float duration)
        {
            // Default: no animation, finishing on the first step; overrides supply the transition
            // and may use duration.
            yield return new EndEnumerator(null);
        }   // startDisplayAnimation()


        /// <summary>
        /// 切る.
        /// </summary>
        /// <param name="endWithDestroy">終わるときに破棄するかどうか</param>
        public void EndDisplay(bool endWithDestroy = true)
        {
            // Allowed up to Display unless a close is already running. With endWithDestroy false,
            // the dialog returns to Idle and can be shown again.
            if (NowStatus <= Status.Display && animationState != AnimationState.Close)
            {
                NowStatus = Status.Animation;
                animationState = AnimationState.Close;
                coroutine = endDisplayProc(AnimationDuration, endWithDestroy).AsEnhanced();
            }
        }   // EndDisplay()


        /// <summary>
        /// 終了時の処理を行う（Animation系など）
        /// </summary>
        protected virtual IEnumerator endDisplayProc(float duration, bool endWithDestroy)
        {
            object result = null;
            // An inactive dialog skips the close animation unless IsInactiveEndDisplayAnimation is
            // set; in that case result stays null.
            if (gameObject.activeSelf || IsInactiveEndDisplayAnimation)
            {
                // 閉じるアニメーション.
                var proc = endDisplayAnimation(duration).AsEnhanced();
                while (proc.MoveNext())
                {
                    yield return null;
                }
                result = proc.Current;
            }

            animationState = AnimationState.Stop;
            // Closed fires before the object is destroyed or deactivated.
            InvokeCallback(CallbackType.Closed, null);

            // 完全に閉じる
            if (endWithDestroy)
            {
                NowStatus = Status.Destroyed;
                // Execution continues to the final yield in this same step, so the sequence ends
                // normally even on the destroy path.
                UnityEngine.Object.Destroy(gameObject);
            }
            else
            {
                // Idle is the same value as Initialized, so StartDisplay accepts this dialog
                // again.
                NowStatus = Status.Idle;
                gameObject.SetActive(false);
            }

            yield return new EndEnumerator(result);
        }   // endDisplayProc()


        /// <summary>
        /// 終了表示アニメーション
        /// </summary>
        protected virtual IEnumerator endDisplayAnimation(float duration)
        {
            yield return new EndEnumerator(null);
        }   // endDisplayAnimation()

        /// <summary>
        /// 取り消し処理
        /// </summary>
        public virtual void Cancel()
        {
            // When not cancelable, the call is ignored entirely: no flag is set, no callback fires
            // and nothing closes.
            if (!IsCancelable)
                return;

            isCanceled = true;

            // キャンセルを返す.
            InvokeCallback(CallbackType.Canceled);

            // Finish always destroys, so a canceled dialog cannot be kept for reuse the way
            // EndDisplay(false) allows.
            this.Finish();
        }   // Cancel()


        /// <summary>
        /// 終了時の処理を出す
        /// </summary>
        public virtual void Finish()
        {
            // Unlike EndDisplay, this does not skip when a close is already running. It replaces
            // that coroutine and forces destruction, and NowStatus stays Finished until
            // endDisplayProc sets Destroyed.
            if (NowStatus <= Status.Display)
            {
                NowStatus = Status.Finished;
                animationState = AnimationState.Close;
                coroutine = endDisplayProc(AnimationDuration, true).AsEnhanced();
            }
        }   // Finish()


        /// <summary>
        /// 初期化時
        /// </summary>
        protected override void initializeObject()
        {
            // Dialogs start hidden; StartDisplay activates them.
            gameObject.SetActive(false);
            IsCancelable = true;
            AnimationDuration = defaultAnimationDuration;
            callbackFilterFlag = (int)CallbackTypeFlag.Action;
        }   // initializeObject()

        /// <summary>
        /// Update内で毎フレーム毎に呼び出される処理です
        /// </summary>
        protected override void updateComponent(float dt) {
            // Drops the sequence once it reports no further step; if a newer one replaced it
            // earlier, only the newest runs.
            if(coroutine != null && !coroutine.MoveNext())
            {
                coroutine = null;
            }
        }

        /// <summary>
        /// コールバック用の処理
        /// </summary>
        public delegate object Callback(DialogBase instance, CallbackType status, object[] cbParam);
    }   // public abstract class DialogBase
}
