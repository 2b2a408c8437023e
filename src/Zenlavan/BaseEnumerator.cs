using System.Collections;
using UnityEngine;

namespace Zenlavan
{
    /// <summary>
    /// コルーチン制御用拡張用Enumeratorクラスの基底クラス.
    /// 楔としてのyield return部定義情報に使用.
    /// </summary>
    public abstract class BaseEnumerator
    {

        /// <summary>
        /// Marker values yielded by a wrapped coroutine; EnhancedEnumerator acts on them instead of
        /// passing them out.
        /// </summary>
        public enum EnumeratorType
        {
            None,            ///< 指定なし
            End,             ///< ループ中断
            AddEndAction,    ///< 終了時の処理追加
            Critical,        ///< 重要処理
        }


        /// <summary>
        /// EnumeratorのType取得.
        /// </summary>
        /// <returns>EnumeratorTypeによるEnumeratorの種類.</returns>
        public abstract EnumeratorType GetEnumeratorType();
    }

    /// <summary>
    /// ループ中断用Enumeratorクラス.
    /// 楔としてのyield return部定義情報に使用.
    /// </summary>
    public class EndEnumerator : BaseEnumerator
    {

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="current">中断時に返す情報.</param>
        public EndEnumerator(object current)
        {
            Current = current;
        }

        /// <summary>
        /// EnumeratorTypeのEnd返却.
        /// </summary>
        /// <returns>EnumeratorTypeによるEnumeratorの種類.</returns>
        public override EnumeratorType GetEnumeratorType()
        {
            return EnumeratorType.End;
        }

        /// <summary>
        /// 中断時に返却する情報取得.
        /// </summary>
        /// <value>The current.</value>
        public object Current
        {
            get;
            protected set;
        }
    }

    /// <summary>
    /// ループ終了時の処理追加用Enumeratorクラス.
    /// 楔としてのyield return部定義情報に使用.
    /// </summary>
    public class AddEndActionEnumerator : BaseEnumerator
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="action">Callback Action.</param>
        public AddEndActionEnumerator(System.Action action)
        {
            Action = action;
        }

        /// <summary>
        /// EnumeratorTypeのAddEndAction返却.
        /// </summary>
        /// <returns>EnumeratorTypeによるEnumeratorの種類.</returns>
        public override EnumeratorType GetEnumeratorType()
        {
            return EnumeratorType.AddEndAction;
        }

        /// <summary>
        /// Callback Action.
        /// </summary>
        /// <value>The action.</value>
        public System.Action Action
        {
            get;
            protected set;
        }
    }

    /// <summary>
    /// 重要処理用Enumeratorクラス.
    /// 楔としてのyield return部定義情報に使用.
    /// 複数回進行が放棄されてもこのyield returnのみは処理が行われる.
    /// </summary>
    public class CriticalEnumerator : BaseEnumerator
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public CriticalEnumerator()
        {
        }

        /// <summary>
        /// EnumeratorTypeのCritical返却.
        /// </summary>
        /// <returns>EnumeratorTypeによるEnumeratorの種類.</returns>
        public override EnumeratorType GetEnumeratorType()
        {
            return EnumeratorType.Critical;
        }
    }

    /// <summary>
    /// 各種コルーチン制御用拡張Enumeratorクラス.
    /// </summary>
    public class EnhancedEnumerator
    {
        /// <summary>
        /// 拡張Enumeratorクラスの実体.
        /// </summary>
        System.Collections.IEnumerator _enumerator;
        
        /// <summary>
        /// End取得有効フラグ.
        /// </summary>
        bool _enableEndCurrent = false;
        
        /// <summary>
        /// EndEnumeratorクラスから取得した中断後キャッシュObject.
        /// </summary>
        object _endCurrent = null;

        /// <summary>
        /// コルーチンの継続を示すフラグ.
        /// </summary>
        bool _active = true;

        /// <summary>
        /// コルーチンの完了を示すフラグ.
        /// </summary>
        bool _completed = false;


        /// <summary>
        /// 処理終了時に行うAction集.
        /// </summary>
        System.Collections.Generic.List<System.Action> _endActionList = null;

        /// <summary>
        /// 現在EnumeratorのType.
        /// </summary>
        BaseEnumerator.EnumeratorType _currentEnumeratorType = BaseEnumerator.EnumeratorType.None;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="enumerator">依存Enumerator.</param>
        protected EnhancedEnumerator(System.Collections.IEnumerator enumerator)
        {
            // The type is cached from the current position, which is None until the first
            // MoveNext.
            _enumerator = enumerator;
            /// 内部コルーチン進行状況からTypeキャッシュ.
            updateCurrentEnumeratorType();
        }

        /// <summary>
        /// 取得項目.
        /// </summary>
        /// <value>The current.</value>
        public object Current
        {
            get
            {
                // Once an End marker or End(object) has set a value, it replaces the wrapped
                // enumerator's Current.
                return _enableEndCurrent ? _endCurrent : _enumerator != null ? _enumerator.Current : null;
            }
        }

        /// <summary>
        /// 重要処理フラグ取得
        /// </summary>
        /// <value><c>true</c> if this instance is critical; otherwise, <c>false</c>.</value>
        public bool IsCritical
        {
            get
            {
                return BaseEnumerator.EnumeratorType.Critical == _currentEnumeratorType;
            }
        }

        /// <summary>
        /// 活性フラグ変更.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public bool IsActive
        {
            set
            {
                _active = value;
            }
            get
            {
                return _active;
            }
        }

        /// <summary>
        /// コルーチンが完了しているかの確認フラグ取得.
        /// </summary>
        /// <value><c>true</c> if this instance is completed; otherwise, <c>false</c>.</value>
        public bool IsCompleted
        {
            get
            {
                return _completed;
            }
        }

        /// <summary>
        /// コルーチン完了時に処理するActionの登録行う.
        /// </summary>
        /// <param name="action">Action.</param>
        public void AddEndAction( System.Action action )
        {
			if(null == action)
			{
				return ;
			}
            if(null == _endActionList)
            {
                _endActionList = new System.Collections.Generic.List<System.Action>();
            }
            _endActionList.Add(action);
        }

        /// <summary>
        /// 拡張処理群まとめ進行処理.
        /// </summary>
        public bool MoveNext()
        {
            // コルーチン完了してたら処理を行わない.
            if (_completed)
            {
                return false;
            }

            // 停止中は次のコルーチン処理を要求することを示す.
            if (!_active)
            {
                // While inactive the wrapped enumerator is not advanced, but true is returned so
                // the running coroutine keeps waiting.
                return true;
            }

            // End and AddEndAction markers are consumed without yielding to the caller. An End
            // marker stops the loop and Current stays at the End value.
            while (_active && moveNext())
            {
                switch (_currentEnumeratorType)
                {
                case BaseEnumerator.EnumeratorType.End:
                        // End処理をキャッシュして強制終了処理移譲.
                        EndEnumerator end = (EndEnumerator)_enumerator.Current;
                        _enableEndCurrent = true;
                        _endCurrent = end.Current;
                        // Disposing the stopped coroutine runs its pending using and finally blocks.
                        (_enumerator as System.IDisposable)?.Dispose();
                        End();
                        return false;
                case BaseEnumerator.EnumeratorType.AddEndAction:
                        // Actionから終了登録処理.
                        AddEndActionEnumerator addEnd = (AddEndActionEnumerator)_enumerator.Current;
                        AddEndAction( addEnd.Action );
                        continue;
                }
                // Any other value, Critical included, is handed out as one yield.
                return true;
            }
        
            // ここまでたどり着いたら終了してることになるので.
            // End処理関数コール.
            End();

            // コルーチン終了要求変数返却.
            return false;
        }

        /// <summary>
        /// 強制終了行うコール.
        /// </summary>
        public void End()
        {
            // End actions run once in registration order; the list is then dropped, so later
            // AddEndAction calls are kept until End runs again.
            _completed = true;
            _active = false;
            
            // 終了時にコールするアクションIterator.
            if( null != _endActionList )
            {
                foreach( System.Action action in _endActionList)
                {
                    action();
                }
            }
            _endActionList = null;
        }

        /// <summary>
        /// 終了処理コール with 返却情報指定版.
        /// </summary>
        /// <param name="endCurrent">End current.</param>
        public void End( object endCurrent )
        {
            // The value is set after the end actions have run, so they still see the earlier
            // Current.
            End();
            
            _enableEndCurrent = true;
            _endCurrent = endCurrent;
        }

        /// <summary>
        /// EnhancedEnumeratorによるIEnumeratorのラップ.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public System.Collections.IEnumerator AsEnumerator()
        {
            while (MoveNext())
            {
                yield return Current;
            }
            // The final Current is yielded once more after completion so the caller receives the
            // End value.
            yield return Current;
        }

        /// <summary>
        /// 拡張Enumeratorの作成.
        /// </summary>
        /// <returns>作成したEnhancedEnumeratorのインスタンス.</returns>
        /// <param name="enumerator">依存Enumerator.</param>
        public static EnhancedEnumerator Create(System.Collections.IEnumerator enumerator)
        {
            if (enumerator == null)
            {
                // A null enumerator gives a null result rather than a wrapper.
                return null;
            }
            return new EnhancedEnumerator(enumerator);
        }

        /// <summary>
        /// 活動を伴わない拡張Enumerator.
        /// </summary>
        /// <returns>The op.</returns>
        public static EnhancedEnumerator NOP()
        {
            // Ends straight away with a null Current.
            return _NOP().AsEnhanced();
        }
        
        /// <summary>
        /// 指定なしの空処理関数.
        /// </summary>
        /// <returns>IEnumerator.</returns>
        static System.Collections.IEnumerator _NOP()
        {
            yield return new EndEnumerator(null);
        }

        /// <summary>
        /// 内部コルーチン進行状況からTypeキャッシュ.
        /// </summary>
        protected void updateCurrentEnumeratorType()
        {
            
            if (_enumerator == null || _enumerator.Current == null)
            {
                _currentEnumeratorType = BaseEnumerator.EnumeratorType.None;
                return;
            }
            BaseEnumerator baseEnumerator = _enumerator.Current as BaseEnumerator;
            if( null == baseEnumerator )
            {
                _currentEnumeratorType = BaseEnumerator.EnumeratorType.None;
                return;
            }
            _currentEnumeratorType = baseEnumerator.GetEnumeratorType();
        }

        /// <summary>
        /// 依存Enumeratorの進行状況取得関数.
        /// </summary>
        /// <returns><c>true</c>, if next was moved, <c>false</c> otherwise.</returns>
        protected bool moveNext()
        {
            if (_enumerator == null)
            {
                return false;
            }
            bool b = _enumerator.MoveNext();
            updateCurrentEnumeratorType();
            return b;
        }
    }

    /// <summary>
    /// 各種コルーチン用拡張Enumjeratorクラス.
    /// </summary>
    public static class EnhancedEnumeratorExtensions
    {
        /// <summary>
        /// Wait用実処理.
        /// </summary>
        /// <returns>The wait.</returns>
        /// <param name="obj">対象Object.</param>
        /// <param name="checkObj">処理完了したかの確認を行うObject.</param>
        /// <param name="func">判定bool返却するfunc.</param>
        [SLua.DoNotToLua]
        public static EnhancedEnumerator Wait(object obj, object checkObj, System.Func<bool> func)
        {
            return EnhancedEnumerator.Create(_Wait(obj, checkObj, func));
        }

        /// <summary>
        /// Wait用IEnumerator処理関数.
        /// </summary>
        /// <returns>The wait.</returns>
        /// <param name="obj">対象Object.</param>
        /// <param name="func">判定bool返却するfunc.</param>
        [SLua.DoNotToLua]
        public static EnhancedEnumerator Wait(object obj, System.Func<bool> func)
        {
            return EnhancedEnumerator.Create(_Wait(obj, obj, func));
        }

        /// <summary>
        /// Wait用Object処理関数.
        /// </summary>
        /// <returns>IEnumerator.</returns>
        /// <param name="obj">Object.</param>
        /// <param name="checkObj">Check object.</param>
        /// <param name="func">Func.</param>
        static System.Collections.IEnumerator _Wait(object obj, object checkObj, System.Func<bool> func)
        {
            // Unityでnullはfakenullなので気にせずnullチェック.
            if (checkObj != null)
            {
                // func is polled once per frame; a null checkObj skips the wait and ends at once.
                while (!func())
                {
                    yield return null;
                }
            }
            // 最終yield return.
            yield return new EndEnumerator(obj);
        }

        /// <summary>
        /// 拡張Enumeratorの作成処理呼び出し.
        /// </summary>
        /// <returns>EnhancedEnumerator.</returns>
        /// <param name="enumerator">Enumerator.</param>
        public static EnhancedEnumerator AsEnhanced(this System.Collections.IEnumerator enumerator)
        {
            return EnhancedEnumerator.Create(enumerator);
        }
        /// <summary>Wraps a value as the final result of a coroutine.</summary>
        public static EndEnumerator AsEndEnumerator(this object current)
        {
            return new EndEnumerator(current);
        }
        /// <summary>
        /// Wait丸投げ用拡張関数の呼び出し群.
        /// </summary>
        /// <returns>EnhancedEnumerator.</returns>
        /// <param name="asyncOperation">Async operation.</param>
        public static EnhancedEnumerator AsEnhanced(this AsyncOperation asyncOperation)
        {
            // Nothing is passed as obj, so the completed Current is null instead of the operation.
            return Wait(null, asyncOperation, () => { return asyncOperation.isDone; });
        }

        public static EnhancedEnumerator AsEnhanced(this WWW www)
        {
            return Wait(www, () => { return www.isDone; });
        }

        public static EnhancedEnumerator AsEnhanced(this WWWResources www)
        {
            return Wait(www, () => { return www.isDone; });
        }

        public static EnhancedEnumerator AsEnhanced(this FileHandle fileHandle)
        {
            return Wait(fileHandle, () => { return fileHandle.IsCompleted; });
        }

        public static EnhancedEnumerator AsEnhanced(this WebDownload webDownload)
        {
            return Wait(webDownload, () => { return webDownload.IsCompleted; });
        }

        public static EnhancedEnumerator AsEnhanced(this AssetBundleHandleBase assetBundleHandle)
        {
            return Wait(assetBundleHandle, () => { return assetBundleHandle.IsCompleted; });
        }

        public static EnhancedEnumerator AsEnhanced(this AssetBundleResource assetBundleResource)
        {
            return Wait(assetBundleResource, () => { return assetBundleResource.IsCompleted; });
        }

        public static EnhancedEnumerator AsEnhanced(this TaskManager.Task task)
        {
            return Wait(task, () => { return task.IsCompleted; });
        }

        public static EnhancedEnumerator AsEnhanced(
            this System.Collections.IEnumerable enumerable,
            System.Func<object, object> continueCallback = null,
            System.Func<object, object> completeCallback = null)
        {
            return CoroutineManager.Enumerator(enumerable.GetEnumerator(), continueCallback, completeCallback);
        }

        public static EnhancedEnumerator AsEnhanced(
            this Semaphore semaphore,
            System.Func<Semaphore.AutoEntry, object> completeCallback,
            int size = 1)
        {
            return CoroutineManager.Semaphore(semaphore, completeCallback, size);
        }
    }
}
