/*
 * Runs Unity coroutines built from EnhancedEnumerator values and composes them into larger flows.
 * StartCO gives each coroutine its own host GameObject, which is destroyed once the coroutine and
 * its complete callback finish. StartBG instead queues work that Update later starts on the
 * manager itself. Both paths go through execute and moveNext, which may advance a coroutine
 * flagged IsCritical several steps in one frame, within a time budget that Update recomputes each
 * frame. The static builders (Serializer, Parallelizer, If, While, For, Coroutine, Semaphore,
 * Catch) pass a result forward: a coroutine's final Current feeds its complete callback, a
 * callback may return a DelayResult that is polled each step, and the final value is yielded
 * wrapped in an EndEnumerator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Semaphore = Zenlavan.Semaphore;

namespace Zenlavan
{
    /// <summary>
    /// StartBG work and the frame budget computed in Update belong to this one instance; StartCO
    /// hosts run on separate GameObjects but still read this instance's budget fields through
    /// moveNext.
    /// </summary>
    public class CoroutineManager : SingletonGO<CoroutineManager>
    {
        /// <summary>
        /// Holds the arguments of one StartBG call until the next active Update dequeues it;
        /// CoroutineGameObject is null on that path, so execute has no host to destroy afterwards.
        /// </summary>
        protected class CoroutineParam
        {
            public CoroutineParam(string name, EnhancedEnumerator coroutine, System.Func<object, object> completeCallback, System.Action<System.Exception> exceptionCallback, GameObject coroutineGameObject)
            {
                Name = name;
                Coroutine = coroutine;
                CompleteCallback = completeCallback;
                ExceptionCallback = exceptionCallback;
                CoroutineGameObject = coroutineGameObject;
            }

            public string Name { get; protected set; }
            public EnhancedEnumerator Coroutine { get; protected set; }
            public System.Func<object, object> CompleteCallback { get; protected set; }
            public System.Action<System.Exception> ExceptionCallback { get; protected set; }
            public GameObject CoroutineGameObject { get; set; }
        }

        /// <summary>
        /// Lets a builder such as Serializer or Parallelizer be passed wherever a coroutine is
        /// accepted; the IGetEnumerator overloads call GetEnumerator as soon as they are called,
        /// not when the coroutine first runs.
        /// </summary>
        public interface IGetEnumerator
        {
            EnhancedEnumerator GetEnumerator();
        }

        [SLua.DoNotToLua]
        public class CoroutineData
        {
            /// <summary>
            /// Coroutine may be null for a callback-only entry; Serializer then passes the previous
            /// result to the callback, and Parallelizer passes null.
            /// </summary>
            public CoroutineData(EnhancedEnumerator coroutine, System.Func<object, object> completeCallback = null)
            {
                Coroutine = coroutine;
                CompleteCallback = completeCallback;
            }

            public EnhancedEnumerator Coroutine { get; protected set; }
            public System.Func<object, object> CompleteCallback { get; protected set; }
        }

        /// <summary>
        /// Runs queued entries strictly one after another inside a single enumerator. The queue is
        /// drained as it runs, so entries added mid-run are picked up, and enumerating again
        /// afterwards yields only EndEnumerator(null).
        /// </summary>
        public class Serializer : IGetEnumerator
        {
            /// <summary>
            /// Value produced by the last finished step, or a Break's Result if the run stopped
            /// early; reset to null when a run starts.
            /// </summary>
            public object LastResult { get { return _lastResult; } }

            protected object _lastResult = null;
            protected Queue<CoroutineData> _queue = new Queue<CoroutineData>();

            /// <summary>
            /// Returns this so calls can be chained, e.g. BeginSerializer().Add(a).Add(b).
            /// </summary>
            public Serializer Add(EnhancedEnumerator coroutine, System.Func<object, object> completeCallback = null)
            {
                _queue.Enqueue(new CoroutineData(coroutine, completeCallback));
                return this;
            }
            public Serializer Add(System.Collections.IEnumerator coroutine, System.Func<object, object> completeCallback = null)
            {
                _queue.Enqueue(new CoroutineData(coroutine.AsEnhanced(), completeCallback));
                return this;
            }
            public Serializer Add(IGetEnumerator getCoroutine, System.Func<object, object> completeCallback = null)
            {
                return Add(getCoroutine?.GetEnumerator(), completeCallback);
            }

            /// <summary>
            /// Queues a callback-only step: the previous result is ignored and completeCallback
            /// receives the fixed argument instead.
            /// </summary>
            public Serializer Add(System.Func<object, object> completeCallback, object argument)
            {
                _queue.Enqueue(new CoroutineData(null, _ => completeCallback(argument)));
                return this;
            }
            /// <summary>
            /// Queues a callback-only step for a parameterless function; the previous result is
            /// discarded.
            /// </summary>
            public Serializer Add(System.Func<object> completeCallback = null)
            {
                _queue.Enqueue(new CoroutineData(null, _ => completeCallback()));
                return this;
            }

            public EnhancedEnumerator GetEnumerator()
            {
                return _GetEnumerator().AsEnhanced();
            }

            /// <summary>
            /// Each entry runs in two phases: its coroutine is stepped to the end with every value
            /// passed outward, then its callback receives _lastResult through delayResultFunction,
            /// so a returned DelayResult is polled one step at a time. A Break seen in either phase
            /// ends the whole run at once, skipping the rest of the queue and the stopped entry's
            /// callback. E.g. with entries A and B, where A yields Break(5), B never runs and the
            /// final EndEnumerator carries 5.
            /// </summary>
            protected IEnumerator _GetEnumerator()
            {
                _lastResult = null;

                while (0 < _queue.Count)
                {
                    var coroutineData = _queue.Dequeue();

                    var coroutine = coroutineData.Coroutine;
                    if (null != coroutine)
                    {
                        bool breakWhile = false;
                        while (coroutine.MoveNext())
                        {
                            // The Break object itself is never yielded outward; getBreak has
                            // already copied its Result into _lastResult.
                            if (getBreak(coroutine.Current, ref _lastResult))
                            {
                                breakWhile = true;
                                break;
                            }
                            yield return coroutine.Current;
                        }
                        if (breakWhile) break;
                        // The final Current is checked again after MoveNext returns false, so a
                        // Break reported as the last value also stops the run.
                        if (getBreak(coroutine.Current, ref _lastResult)) break;
                        // Otherwise the final Current becomes the input for this entry's callback;
                        // an entry with a null coroutine keeps the previous entry's result
                        // instead.
                        _lastResult = coroutine.Current;
                    }

                    var completeCallback = coroutineData.CompleteCallback;
                    if (null != completeCallback)
                    {
                        var delayResultCoroutine = delayResultFunction(completeCallback, _lastResult, true);
                        bool breakWhile = false;
                        while (delayResultCoroutine.MoveNext())
                        {
                            object breakResult = null;
                            if (getBreak(delayResultCoroutine.Current, ref breakResult))
                            {
                                breakWhile = true;
                                _lastResult = breakResult;
                                break;
                            }
                            // Each value from the callback phase, including the nulls yielded
                            // while a DelayResult is pending, replaces _lastResult before it is
                            // yielded.
                            _lastResult = delayResultCoroutine.Current;
                            yield return _lastResult;
                        }
                        if (breakWhile) break;
                        {
                            object breakResult = null;
                            if (getBreak(delayResultCoroutine.Current, ref breakResult))
                            {
                                _lastResult = breakResult;
                                break;
                            }
                        }
                        _lastResult = delayResultCoroutine.Current;
                    }
                }

                // The end marker is yielded even when the queue was empty or a Break stopped the
                // run, so callers always see a final EndEnumerator.
                yield return new EndEnumerator(_lastResult);
            }
        }

        /// <summary>
        /// Steps every added coroutine once per pass inside the same enumerator, then runs the
        /// callbacks of items that finished, and after everything is done awaits the constructor's
        /// callback.
        /// </summary>
        public class Parallelizer : IGetEnumerator
        {
            protected System.Func<object> _completeCallback = null;
            /// <summary>
            /// When true, values other than Break are not yielded outward, so each pass advances
            /// all items and then yields a single null. When false, each item's value is yielded
            /// separately, so one pass takes as many outer steps as there are items with a value.
            /// </summary>
            protected bool _fastMode = false;

            protected LinkedList<CoroutineData> _linkList = new LinkedList<CoroutineData>();

            public Parallelizer(System.Func<object> completeCallback = null, bool fastMode = true)
            {
                _completeCallback = completeCallback;
                _fastMode = fastMode;
            }

            public Parallelizer Add(EnhancedEnumerator coroutine, System.Func<object, object> completeCallback = null)
            {
                _linkList.AddLast(new CoroutineData(coroutine, completeCallback));
                return this;
            }
            public Parallelizer Add(System.Collections.IEnumerator coroutine, System.Func<object, object> completeCallback = null)
            {
                _linkList.AddLast(new CoroutineData(coroutine.AsEnhanced(), completeCallback));
                return this;
            }
            public Parallelizer Add(IGetEnumerator getCoroutine, System.Func<object, object> completeCallback = null)
            {
                return Add(getCoroutine?.GetEnumerator(), completeCallback);
            }

            public Parallelizer Add(System.Func<object, object> completeCallback, object argument)
            {
                _linkList.AddLast(new CoroutineData(null, _ => completeCallback(argument)));
                return this;
            }
            public Parallelizer Add(System.Func<object> completeCallback = null)
            {
                _linkList.AddLast(new CoroutineData(null, _ => completeCallback()));
                return this;
            }

            public EnhancedEnumerator GetEnumerator()
            {
                return _GetEnumerator().AsEnhanced();
            }

            /// <summary>
            /// completeList holds items whose coroutine has ended but whose callback is still
            /// pending. newCompleteList collects items to move or drop after each foreach, because
            /// a LinkedList cannot be changed while it is being enumerated. delayResults keeps each
            /// item's callback enumerator, so a pending DelayResult is resumed on later passes
            /// instead of the callback being called again.
            /// </summary>
            protected IEnumerator _GetEnumerator()
            {
                var completeList = new LinkedList<CoroutineData>();
                var newCompleteList = new LinkedList<CoroutineData>();
                var delayResults = new Dictionary<CoroutineData, EnhancedEnumerator>();

                // Loops while any coroutine is still running or any callback is still pending.
                // Example in fast mode, where A yields twice and B once and the callbacks return
                // plain values: pass 1 steps both and yields null; pass 2 steps A, ends B and runs
                // B's callback; pass 3 ends A. That makes three outer steps.
                while (0 < _linkList.Count || 0 < completeList.Count)
                {
                    bool yieldReturn = false;
                    newCompleteList.Clear();
                    foreach (var coroutineData in _linkList)
                    {
                        var coroutine = coroutineData.Coroutine;
                        // A null coroutine counts as finished on the first pass, so a
                        // callback-only entry's callback runs in that pass.
                        if (null == coroutine || !coroutine.MoveNext())
                        {
                            newCompleteList.AddLast(coroutineData);
                            continue;
                        }
                        // A Break is still yielded in fast mode, but unlike in Serializer it does
                        // not stop the other items.
                        if (_fastMode && !(coroutine.Current is Break)) continue;
                        yieldReturn = true;
                        yield return coroutine.Current;
                    }
                    foreach (var coroutineData in newCompleteList)
                    {
                        completeList.AddLast(coroutineData);
                        _linkList.Remove(coroutineData);
                    }
                    newCompleteList.Clear();
                    foreach (var coroutineData in completeList)
                    {
                        if (null == coroutineData.CompleteCallback)
                        {
                            newCompleteList.AddLast(coroutineData);
                            continue;
                        }
                        EnhancedEnumerator delayResultCoroutine;
                        if (!delayResults.TryGetValue(coroutineData, out delayResultCoroutine))
                        {
                            // The callback receives the item's final Current, or null for a
                            // callback-only entry. getResult is false, so the return value is
                            // discarded and only a DelayResult makes this take more than one step.
                            delayResultCoroutine = delayResultFunction(coroutineData.CompleteCallback, null == coroutineData.Coroutine ? null : coroutineData.Coroutine.Current, false);
                            delayResults.Add(coroutineData, delayResultCoroutine);
                        }
                        if (!delayResultCoroutine.MoveNext())
                        {
                            newCompleteList.AddLast(coroutineData);
                            continue;
                        }
                        if (_fastMode && !(delayResultCoroutine.Current is Break)) continue;
                        yieldReturn = true;
                        yield return delayResultCoroutine.Current;
                    }
                    foreach (var coroutineData in newCompleteList)
                    {
                        completeList.Remove(coroutineData);
                    }
                    // If nothing was yielded this pass, one null is yielded, so the next pass
                    // happens on a later step instead of every pass running at once.
                    if (!yieldReturn) yield return null;
                }

                // Without a constructor callback no EndEnumerator is yielded at the end, unlike in
                // Serializer.
                if (null != _completeCallback)
                {
                    var delayResultCoroutine = delayResultFunction(_completeCallback, true);
                    while (delayResultCoroutine.MoveNext())
                    {
                        yield return delayResultCoroutine.Current;
                    }
                    yield return new EndEnumerator(delayResultCoroutine.Current);
                }
            }
        }

        /// <summary>
        /// Empty host component: StartCO adds one to each coroutine's GameObject and starts the
        /// coroutine on it, so destroying that object, or the Coroutines root above it, also stops
        /// the coroutine.
        /// </summary>
        public class ExecuteCoroutine : MonoBehaviour
        {
        }

        /// <summary>
        /// Wraps one callback call as an enumerator. The callback runs at the first MoveNext, not
        /// here. A DelayResult return is polled once per step until Complete, and with getResult
        /// the last value is EndEnumerator of its Result or of the plain return. With getResult
        /// false and a plain return, the enumerator ends without yielding anything.
        /// </summary>
        protected static EnhancedEnumerator delayResultFunction<T>(System.Func<T, object> func, T argument, bool getResult)
        {
            return _delayResultFunction(func, argument, getResult).AsEnhanced();
        }
        protected static IEnumerator _delayResultFunction<T>(System.Func<T, object> func, T argument, bool getResult)
        {
            var resultObj = func(argument);
            var delayResult = resultObj as DelayResult;
            if (null != delayResult)
            {
                while (!delayResult.Complete) yield return null;
                if (getResult) yield return new EndEnumerator(delayResult.Result);
            }
            else if (getResult)
            {
                yield return new EndEnumerator(resultObj);
            }
        }
        /// <summary>
        /// Same polling and getResult rules, for a parameterless callback.
        /// </summary>
        protected static EnhancedEnumerator delayResultFunction(System.Func<object> func, bool getResult)
        {
            return _delayResultFunction(func, getResult).AsEnhanced();
        }
        protected static IEnumerator _delayResultFunction(System.Func<object> func, bool getResult)
        {
            var resultObj = func();
            var delayResult = resultObj as DelayResult;
            if (null != delayResult)
            {
                while (!delayResult.Complete) yield return null;
                if (getResult) yield return new EndEnumerator(delayResult.Result);
            }
            else if (getResult)
            {
                yield return new EndEnumerator(resultObj);
            }
        }
        /// <summary>
        /// Same polling and getResult rules, for a two-argument callback such as the ones If and
        /// Catch take.
        /// </summary>
        protected static EnhancedEnumerator delayResultFunction<T1, T2>(System.Func<T1, T2, object> func, T1 argumen1, T2 argument2, bool getResult)
        {
            return _delayResultFunction(func, argumen1, argument2, getResult).AsEnhanced();
        }
        protected static IEnumerator _delayResultFunction<T1, T2>(System.Func<T1, T2, object> func, T1 argument1, T2 argument2, bool getResult)
        {
            var resultObj = func(argument1, argument2);
            var delayResult = resultObj as DelayResult;
            if (null != delayResult)
            {
                while (!delayResult.Complete) yield return null;
                if (getResult) yield return new EndEnumerator(delayResult.Result);
            }
            else if (getResult)
            {
                yield return new EndEnumerator(resultObj);
            }
        }

        /// <summary>
        /// Leaves result unchanged for anything that is not a Break, so callers can pass their
        /// running result by ref and only a Break overwrites it.
        /// </summary>
        protected static bool getBreak(object current, ref object result)
        {
            var breakObj = current as Break;
            if (null == breakObj) return false;
            result = breakObj.Result;
            return true;
        }

        /// <summary>
        /// A callback returns one of these to make its caller keep polling Complete each step;
        /// Result is read only after Complete becomes true.
        /// </summary>
        public class DelayResult
        {
            public virtual bool Complete { get; set; }
            public virtual object Result { get; set; }

            /// <summary>
            /// Result is assigned before Complete, so a poller never sees Complete paired with an
            /// old Result.
            /// </summary>
            public virtual void SetComplete(object result = null)
            {
                Result = result;
                Complete = true;
            }
        }

        /// <summary>
        /// Completes when the function returns non-null. Result calls the function again, so the
        /// function has to return the same value on repeated calls, or Result may differ from what
        /// made Complete true.
        /// </summary>
        public class DelayCBResult : DelayResult
        {
            private System.Func<object> _completeCB = null;
            public DelayCBResult(System.Func<object> func) { _completeCB = func; }

            public override bool Complete
            {
                get { return null != _completeCB(); }
                // The setters only log an error, so SetComplete on this type logs twice and leaves
                // the state to the function.
                set { AppDebug.DebugLog.PrintErrorZenlavan("Can't call setter DelayCBResult.Complete."); }
            }
            public override object Result
            {
                get { return _completeCB(); }
                set { AppDebug.DebugLog.PrintErrorZenlavan("Can't call setter DelayCBResult.Result."); }
            }
        }

        /// <summary>
        /// Completes when the bool function returns true; Result is the inherited stored value and
        /// stays null unless it is set.
        /// </summary>
        public class DelayCBResultBool : DelayResult
        {
            private System.Func<bool> _completeCB = null;
            public DelayCBResultBool(System.Func<bool> func) { _completeCB = func; }

            public override bool Complete
            {
                get { return _completeCB(); }
                set { AppDebug.DebugLog.PrintErrorZenlavan("Can't call setter DelayCBResultBool.Complete."); }
            }
        }

        /// <summary>
        /// Created by the first StartCO without dontDestroyOnLoad, and cleared by DestroyRoot.
        /// </summary>
        protected GameObject _coroutinesRoot = null;

        /// <summary>
        /// While false, Update neither refreshes the frame budget nor starts queued StartBG work;
        /// coroutines already running keep going.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        //コルーチン内のnullなどの参照で例外が出た場合、ここを通知。
        private static ExceptionDelegateType _exceptionDelegate = null;
        /// <summary>
        /// moveNext calls this only when the coroutine was started without its own
        /// exceptionCallback, after the error has been logged.
        /// </summary>
        public static ExceptionDelegateType ExceptionDelegate
        {
            get { return _exceptionDelegate; }
            set { _exceptionDelegate = value; }
        }

        protected long _criticalTime = 0;
        /// <summary>
        /// Milliseconds of extra stepping allowed in the current frame; 0 means one step per
        /// coroutine. moveNext sets it to 0 once the budget is spent, which also ends extra
        /// stepping for every other coroutine until the next Update.
        /// </summary>
        protected int _criticalLimit = 0;
        protected System.Diagnostics.Stopwatch _stopwatch = null;
        /// <summary>
        /// Stopwatch reading taken in Update, the point from which moveNext measures the budget.
        /// </summary>
        protected long _criticalStartTime = 0;
        protected float _criticalRate = 0.3f;
        /// <summary>
        /// Share of the target frame time that critical coroutines may use; 0 or less turns extra
        /// stepping off.
        /// </summary>
        public float CriticalRate
        {
            get { return _criticalRate; }
            set { _criticalRate = value; }
        }

        /// <summary>
        /// Counter used only to name unnamed coroutines.
        /// </summary>
        protected int _coroutineNameCount = 0;
        protected bool _active = true;
        protected Queue<CoroutineParam> _coroutineParams = new Queue<CoroutineParam>();

        private void Update()
        {
            if (!_active) return;

            // Recomputes the budget once per frame. Example: targetFrameRate 60 and CriticalRate
            // 0.5 give (int)(16.67 * 0.5) + 1 = 9 ms. If the last frame ran more than 1 ms past
            // the target time, the budget is 0, so a slow frame gets no extra stepping.
            if (0 < _criticalRate)
            {
                int targetFrameRate = Application.targetFrameRate;
                // Unity reports 0 or less when no target frame rate is set, so 60 fps is assumed.
                if (0 >= targetFrameRate) targetFrameRate = 60;
                float targetDeltaTime = 1.0f / targetFrameRate;
                float limitOver = targetDeltaTime - Time.deltaTime;
                if (-0.001f <= limitOver)
                {
                    _criticalLimit = (int)(targetDeltaTime * 1000 * _criticalRate) + 1;
                    if (null == _stopwatch) _stopwatch = System.Diagnostics.Stopwatch.StartNew();
                    _criticalStartTime = _stopwatch.ElapsedMilliseconds;
                }
                else
                {
                    _criticalLimit = 0;
                }
            }
            else
            {
                _criticalLimit = 0;
            }

            // Queued work is started on this manager rather than on a host object, so it begins in
            // the first active Update after StartBG.
            while (0 < _coroutineParams.Count)
            {
                StartCoroutine(execute(_coroutineParams.Dequeue()));
            }
        }

        /// <summary>
        /// Creates a host GameObject named by makeCoroutineName, starts execute on its
        /// ExecuteCoroutine and returns that component; the host is destroyed after the coroutine
        /// and its callback finish.
        /// </summary>
        [SLua.DoNotToLua]
        public ExecuteCoroutine StartCO(string name, EnhancedEnumerator coroutine, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            var coroutineParent = new GameObject(makeCoroutineName(name));
            if (dontDestroyOnLoad)
            {
                // With dontDestroyOnLoad the host is parented under this manager's own object
                // instead of the Coroutines root, so DestroyRoot does not stop it.
                coroutineParent.transform.SetParent(transform);
            }
            else
            {
                if (null == _coroutinesRoot) _coroutinesRoot = new GameObject("Coroutines");
                coroutineParent.transform.SetParent(_coroutinesRoot.transform);
            }

            var executeCoroutine = coroutineParent.AddComponent<ExecuteCoroutine>() as ExecuteCoroutine;
            executeCoroutine.StartCoroutine(execute(coroutine, completeCallback, exceptionCallback, coroutineParent));
            return executeCoroutine;
        }
        [SLua.DoNotToLua]
        public ExecuteCoroutine StartCO(string name, System.Collections.IEnumerator coroutine, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            return StartCO(name, coroutine.AsEnhanced(), completeCallback, exceptionCallback, dontDestroyOnLoad);
        }
        [SLua.DoNotToLua]
        public ExecuteCoroutine StartCO(string name, IGetEnumerator getCoroutine, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            return StartCO(name, getCoroutine?.GetEnumerator(), completeCallback, exceptionCallback, dontDestroyOnLoad);
        }
        /// <summary>
        /// Starts the coroutine like the overload without scriptModule, then hands the host
        /// GameObject to scriptModule.AssociateObject.
        /// </summary>
        public ExecuteCoroutine StartCO(string name, ScriptModule scriptModule, EnhancedEnumerator coroutine, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            var executeCoroutine = StartCO(name, coroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
            scriptModule.AssociateObject(executeCoroutine.gameObject);
            return executeCoroutine;
        }
        public ExecuteCoroutine StartCO(string name, ScriptModule scriptModule, System.Collections.IEnumerator coroutine, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            var executeCoroutine = StartCO(name, coroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
            scriptModule.AssociateObject(executeCoroutine.gameObject);
            return executeCoroutine;
        }
        public ExecuteCoroutine StartCO(string name, ScriptModule scriptModule, IGetEnumerator getCoroutine, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null, bool dontDestroyOnLoad = false)
        {
            var executeCoroutine = StartCO(name, getCoroutine, completeCallback, exceptionCallback, dontDestroyOnLoad);
            scriptModule.AssociateObject(executeCoroutine.gameObject);
            return executeCoroutine;
        }

        /// <summary>
        /// Queues the coroutine without a host GameObject. Nothing runs until the next active
        /// Update starts it on the manager, and no handle is returned to stop it by.
        /// </summary>
        [SLua.DoNotToLua]
        public void StartBG(string name, EnhancedEnumerator coroutine, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null)
        {
            GameObject coroutineParent = null;
            _coroutineParams.Enqueue(new CoroutineParam(name, coroutine, completeCallback, exceptionCallback, coroutineParent));
        }
        [SLua.DoNotToLua]
        public void StartBG(string name, System.Collections.IEnumerator coroutine, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null)
        {
            StartBG(name, coroutine.AsEnhanced(), completeCallback, exceptionCallback);
        }
        [SLua.DoNotToLua]
        public void StartBG(string name, IGetEnumerator getCoroutine, System.Func<object, object> completeCallback = null, System.Action<System.Exception> exceptionCallback = null)
        {
            StartBG(name, getCoroutine?.GetEnumerator(), completeCallback, exceptionCallback);
        }

        /// <summary>
        /// A non-empty name is used as is, even if another coroutine already has it; otherwise
        /// names run Coroutine_1, Coroutine_2 and so on, counting only unnamed calls.
        /// </summary>
        protected string makeCoroutineName(string name)
        {
            if (!string.IsNullOrEmpty(name)) return name;

            return string.Format("Coroutine_{0}", ++_coroutineNameCount);
        }

        /// <summary>
        /// Destroys the Coroutines root and every host under it, stopping any coroutine still
        /// running there, its callback included; the next StartCO creates a new root. Returns false
        /// when there is no root.
        /// </summary>
        public bool DestroyRoot()
        {
            if (null == _coroutinesRoot) return false;
            Destroy(_coroutinesRoot);
            _coroutinesRoot = null;
            return true;
        }

        /// <summary>
        /// Advances a coroutine by one step, or by several within the frame budget when it is
        /// flagged IsCritical, and returns true while there is a value to yield. Values produced
        /// during the extra steps are dropped rather than passed to Unity, so a critical
        /// coroutine's yields do not wait inside the budget.
        /// </summary>
        protected bool moveNext(EnhancedEnumerator coroutine, System.Action<System.Exception> exceptionCallback)
        {
            try
            {
                while (coroutine.MoveNext())
                {
                    if (0 >= _criticalLimit || !coroutine.IsCritical) return true;
                    // Once the time since Update exceeds the budget, the limit drops to 0 for all
                    // coroutines until the next Update. E.g. with a 9 ms budget, a critical
                    // coroutine checked 10 ms after Update returns after its current step.
                    if (_criticalLimit < _stopwatch.ElapsedMilliseconds - _criticalStartTime)
                    {
                        _criticalLimit = 0;
                        return true;
                    }
                    // ビジーウェイトして重くするのを防ぐ
                    Thread.Sleep(0);
                }
            }
            catch (System.Exception e)
            {
                // Any exception ends the coroutine: false is returned, so execute still goes on to
                // the complete callback with the last Current.
                if (null != exceptionCallback) exceptionCallback(e);
                else
                {
                    AppDebug.DebugLog.PrintErrorZenlavan(e.ToString());
                    if (null != _exceptionDelegate) _exceptionDelegate(e);
                }
            }

            return false;
        }

        /// <summary>
        /// Drives the coroutine, then its complete callback with the coroutine's final Current (or
        /// null when there is no coroutine), then destroys the host. The callback phase uses the
        /// same moveNext, so an exception there is reported the same way.
        /// </summary>
        protected IEnumerator execute(EnhancedEnumerator coroutine, System.Func<object, object> completeCallback, System.Action<System.Exception> exceptionCallback, GameObject coroutineGameObject)
        {
            if (null != coroutine)
            {
                while (moveNext(coroutine, exceptionCallback)) { yield return coroutine.Current; }
            }
            if (null != completeCallback)
            {
                var delayResultCoroutine = delayResultFunction(completeCallback, null == coroutine ? null : coroutine.Current, true);
                while (moveNext(delayResultCoroutine, exceptionCallback)) { yield return delayResultCoroutine.Current; }
                // The callback phase's final Current is yielded once more before the host is
                // destroyed.
                yield return delayResultCoroutine.Current;
            }
            if (null != coroutineGameObject)
            {
                Destroy(coroutineGameObject);
            }
            coroutineGameObject = null;
        }
        protected IEnumerator execute(CoroutineParam param)
        {
            return execute(param.Coroutine, param.CompleteCallback, param.ExceptionCallback, param.CoroutineGameObject);
        }

        /// <summary>
        /// Yield one from a Serializer step or a While body, or return one from a While condition,
        /// to stop it early with Result as the outcome; Parallelizer passes it along without
        /// stopping.
        /// </summary>
        public class Break
        {
            public Break(object result = null)
            {
                Result = result;
            }

            public object Result { get; protected set; }
        }

        /// <summary>
        /// Adapts a void delegate to the callback shapes the builders take. The wrapper always
        /// returns null, which is not a DelayResult, so the step completes at once; used as a While
        /// condition, that null would end the loop immediately.
        /// </summary>
        public static System.Func<object, object> Null(System.Action<object> function)
        {
            return new System.Func<object, object>(_ =>
            {
                function(_);
                return null;
            });
        }
        public static System.Func<object> Null(System.Action function)
        {
            return new System.Func<object>(() =>
            {
                function();
                return null;
            });
        }
        public static System.Func<bool, object, object> Null(System.Action<bool, object> function)
        {
            return new System.Func<bool, object, object>((arg1, arg2) =>
            {
                function(arg1, arg2);
                return null;
            });
        }
        public static System.Func<System.Exception, object, object> Null(System.Action<System.Exception, object> function)
        {
            return new System.Func<System.Exception, object, object>((arg1, arg2) =>
            {
                function(arg1, arg2);
                return null;
            });
        }
        /// <summary>
        /// Same adapter for a Semaphore callback, which then receives the acquired AutoEntry.
        /// </summary>
        public static System.Func<Semaphore.AutoEntry, object> NullS(System.Action<Semaphore.AutoEntry> function)
        {
            return new System.Func<Semaphore.AutoEntry, object>(_ =>
            {
                function(_);
                return null;
            });
        }

        public static Serializer BeginSerializer()
        {
            return new Serializer();
        }
        public static Parallelizer BeginParallelizer(System.Func<object> completeCallback = null, bool fastMode = true)
        {
            return new Parallelizer(completeCallback, fastMode);
        }

        /// <summary>
        /// Uses unscaled real time, so Time.timeScale has no effect; yields null each step until
        /// the time has passed, and a zero or negative duration yields nothing.
        /// </summary>
        public static IEnumerator WaitForSeconds(float seconds)
        {
            var endTime = Time.realtimeSinceStartup + seconds;
            while (endTime > Time.realtimeSinceStartup)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Yields null the given number of times; 0 or less yields nothing.
        /// </summary>
        public static IEnumerator WaitForFrames(int frame)
        {
            for (int i = 0; i < frame; ++i)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Does nothing except yield the end marker with a null result.
        /// </summary>
        public static IEnumerator NOP()
        {
            yield return new EndEnumerator(null);
        }

        /// <summary>
        /// Builds a branch whose condition is evaluated at its first step, not when If is called.
        /// </summary>
        public static EnhancedEnumerator If(System.Func<object> condition, EnhancedEnumerator thenCoroutine, EnhancedEnumerator elseCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return _If(condition, thenCoroutine, elseCoroutine, completeCallback).AsEnhanced();
        }
        /// <summary>
        /// The condition must produce a boxed bool, either directly or as a DelayResult's Result;
        /// anything else, including null, throws when unboxed. result is the chosen branch's final
        /// Current, or null when that branch is missing, and the callback receives (cond, result).
        /// </summary>
        protected static IEnumerator _If(System.Func<object> condition, EnhancedEnumerator thenCoroutine, EnhancedEnumerator elseCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            var condObj = condition();
            var delayResult = condObj as DelayResult;
            bool cond;
            if (null != delayResult)
            {
                while (!delayResult.Complete) yield return null;
                cond = (bool)delayResult.Result;
            }
            else
            {
                cond = (bool)condObj;
            }
            object result = null;
            if (cond)
            {
                if (null != thenCoroutine)
                {
                    var coroutine = thenCoroutine;
                    while (coroutine.MoveNext())
                    {
                        yield return coroutine.Current;
                    }
                    result = coroutine.Current;
                }
            }
            else if (null != elseCoroutine)
            {
                var coroutine = elseCoroutine;
                while (coroutine.MoveNext())
                {
                    yield return coroutine.Current;
                }
                result = coroutine.Current;
            }
            if (null != completeCallback)
            {
                var coroutine = delayResultFunction(completeCallback, cond, result, true);
                while (coroutine.MoveNext())
                {
                    yield return coroutine.Current;
                }
                // The callback's outcome replaces the branch result in the end marker.
                yield return new EndEnumerator(coroutine.Current);
            }
            else
            {
                yield return new EndEnumerator(result);
            }
        }

        public static EnhancedEnumerator If(System.Func<object> condition, EnhancedEnumerator thenCoroutine, System.Collections.IEnumerator elseCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return If(condition, thenCoroutine, elseCoroutine.AsEnhanced(), completeCallback);
        }
        public static EnhancedEnumerator If(System.Func<object> condition, EnhancedEnumerator thenCoroutine, IGetEnumerator elseCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return If(condition, thenCoroutine, elseCoroutine?.GetEnumerator(), completeCallback);
        }
        /// <summary>
        /// No else branch: a false condition produces only EndEnumerator(null), or the callback's
        /// result.
        /// </summary>
        public static EnhancedEnumerator If(System.Func<object> condition, EnhancedEnumerator thenCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return If(condition, thenCoroutine, (EnhancedEnumerator)null, completeCallback);
        }

        public static EnhancedEnumerator If(System.Func<object> condition, System.Collections.IEnumerator thenCoroutine, EnhancedEnumerator elseCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return If(condition, thenCoroutine.AsEnhanced(), elseCoroutine, completeCallback);
        }
        public static EnhancedEnumerator If(System.Func<object> condition, System.Collections.IEnumerator thenCoroutine, System.Collections.IEnumerator elseCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return If(condition, thenCoroutine.AsEnhanced(), elseCoroutine.AsEnhanced(), completeCallback);
        }
        public static EnhancedEnumerator If(System.Func<object> condition, System.Collections.IEnumerator thenCoroutine, IGetEnumerator elseCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return If(condition, thenCoroutine.AsEnhanced(), elseCoroutine?.GetEnumerator(), completeCallback);
        }
        public static EnhancedEnumerator If(System.Func<object> condition, System.Collections.IEnumerator thenCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return If(condition, thenCoroutine.AsEnhanced(), (EnhancedEnumerator)null, completeCallback);
        }

        public static EnhancedEnumerator If(System.Func<object> condition, IGetEnumerator thenCoroutine, EnhancedEnumerator elseCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return If(condition, thenCoroutine?.GetEnumerator(), elseCoroutine, completeCallback);
        }
        public static EnhancedEnumerator If(System.Func<object> condition, IGetEnumerator thenCoroutine, System.Collections.IEnumerator elseCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return If(condition, thenCoroutine?.GetEnumerator(), elseCoroutine.AsEnhanced(), completeCallback);
        }
        public static EnhancedEnumerator If(System.Func<object> condition, IGetEnumerator thenCoroutine, IGetEnumerator elseCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return If(condition, thenCoroutine?.GetEnumerator(), elseCoroutine?.GetEnumerator(), completeCallback);
        }
        public static EnhancedEnumerator If(System.Func<object> condition, IGetEnumerator thenCoroutine, System.Func<bool, object, object> completeCallback = null)
        {
            return If(condition, thenCoroutine?.GetEnumerator(), (EnhancedEnumerator)null, completeCallback);
        }

        /// <summary>
        /// Repeats the condition until it returns null or a Break, then applies completeCallback to
        /// the last result.
        /// </summary>
        public static EnhancedEnumerator While(System.Func<object> condition, System.Func<object, object> completeCallback = null)
        {
            return _While(condition, completeCallback).AsEnhanced();
        }
        /// <summary>
        /// Each round calls condition and acts on its value: null ends the loop, a Break ends it
        /// with its Result, an EnhancedEnumerator, IEnumerator or IGetEnumerator is run to its end,
        /// and any other value only passes the round. A Break yielded by the body also ends the
        /// loop; otherwise result is the last body's final Current.
        /// </summary>
        protected static IEnumerator _While(System.Func<object> condition, System.Func<object, object> completeCallback = null)
        {
            object result = null;
            for (; ; )
            {
                bool yieldReturn = false;

                var condObj = condition();
                var delayResult = condObj as DelayResult;
                if (null != delayResult)
                {
                    while (!delayResult.Complete)
                    {
                        yieldReturn = true;
                        yield return null;
                    }
                    // A DelayResult is waited on, and its Result is then treated exactly like a
                    // direct return value.
                    condObj = delayResult.Result;
                }
                if (null == condObj) break;

                var condCoroutine = condObj as EnhancedEnumerator;
                if (null == condCoroutine)
                {
                    var enumerator = condObj as System.Collections.IEnumerator;
                    if (null != enumerator)
                    {
                        condCoroutine = enumerator.AsEnhanced();
                    }
                    else
                    {
                        var getCoroutine = condObj as IGetEnumerator;
                        if (null != getCoroutine)
                        {
                            condCoroutine = getCoroutine.GetEnumerator();
                        }
                        else if (getBreak(condObj, ref result))
                        {
                            break;
                        }
                    }
                }
                if (null != condCoroutine)
                {
                    var coroutine = condCoroutine;
                    bool breakWhile = false;
                    while (coroutine.MoveNext())
                    {
                        if (getBreak(coroutine.Current, ref result))
                        {
                            breakWhile = true;
                            break;
                        }
                        yieldReturn = true;
                        yield return coroutine.Current;
                    }
                    if (breakWhile) break;
                    // A Break reported as the body's final Current also ends the loop.
                    if (getBreak(coroutine.Current, ref result)) break;
                    result = coroutine.Current;
                }
                // Guarantees at least one yield per round, so a condition that keeps returning a
                // plain value loops one step at a time instead of spinning within the frame.
                if (!yieldReturn) yield return null;
            }

            if (null != completeCallback)
            {
                var coroutine = delayResultFunction(completeCallback, result, true);
                while (coroutine.MoveNext())
                {
                    yield return coroutine.Current;
                }
                yield return new EndEnumerator(coroutine.Current);
            }
            else
            {
                yield return new EndEnumerator(result);
            }
        }

        /// <summary>
        /// Walks a plain enumerator through While. Each element is handed to Coroutine, so an
        /// element that is itself a coroutine runs to its end and a DelayResult is awaited, and
        /// continueCallback receives each element's outcome. The condition returns null only once
        /// the enumerator is exhausted, so null elements do not stop the walk.
        /// </summary>
        public static EnhancedEnumerator Enumerator(System.Collections.IEnumerator enumerator, System.Func<object, object> continueCallback = null, System.Func<object, object> completeCallback = null)
        {
            return While(() =>
            {
                if (!enumerator.MoveNext()) return null;
                return Coroutine(() =>
                {
                    return enumerator.Current;
                }, continueCallback);
            }, completeCallback);
        }

        /// <summary>
        /// Counts counter.Current from start to end inclusive, moving by step after the first
        /// round. A positive step stops once the counter passes end; a zero or negative step stops
        /// once it goes below end. E.g. For(5, 1, -2, …) runs at 5, 3 and 1, then stops at -1.
        /// Returning null or a Break from coroutineFunction ends the loop early, and returning a
        /// coroutine runs it before the next count.
        /// </summary>
        public static EnhancedEnumerator For(int start, int end, int step, ForCounter counter, System.Func<object> coroutineFunction, System.Func<object, object> completeCallback = null)
        {
            // A caller-supplied counter lets the caller read the current index; it is reset to
            // start here, when For is called, not when the loop first runs.
            if (null == counter) counter = new ForCounter();
            counter.Current = start;
            bool first = true;
            return While(() =>
            {
                if (first) first = false;
                else counter.Current += step;
                if (0 < step)
                {
                    if (counter.Current > end) return null;
                }
                else if (counter.Current < end) return null;
                return coroutineFunction();
            }, completeCallback);
        }
        public static EnhancedEnumerator For(int start, int end, int step, System.Func<object> coroutineFunction, System.Func<object, object> completeCallback = null)
        {
            return For(start, end, step, null, coroutineFunction, completeCallback);
        }
        public static EnhancedEnumerator For(int start, int end, ForCounter counter, System.Func<object> coroutineFunction, System.Func<object, object> completeCallback = null)
        {
            return For(start, end, 1, counter, coroutineFunction, completeCallback);
        }
        public static EnhancedEnumerator For(int start, int end, System.Func<object> coroutineFunction, System.Func<object, object> completeCallback = null)
        {
            return For(start, end, 1, null, coroutineFunction, completeCallback);
        }
        /// <summary>
        /// Counts from 1 up to end inclusive; an end below 1 runs no round.
        /// </summary>
        public static EnhancedEnumerator For(int end, ForCounter counter, System.Func<object> coroutineFunction, System.Func<object, object> completeCallback = null)
        {
            return For(1, end, 1, counter, coroutineFunction, completeCallback);
        }
        public static EnhancedEnumerator For(int end, System.Func<object> coroutineFunction, System.Func<object, object> completeCallback = null)
        {
            return For(1, end, 1, null, coroutineFunction, completeCallback);
        }

        /// <summary>
        /// Calls function at the first step, awaits a DelayResult return, and ends with an
        /// EndEnumerator of the value.
        /// </summary>
        public static EnhancedEnumerator Function(System.Func<object, object> function, object argument)
        {
            return delayResultFunction(function, argument, true);
        }
        public static EnhancedEnumerator Function(System.Func<object> function)
        {
            return delayResultFunction((object _) => function(), null, true);
        }

        /// <summary>
        /// Calls coroutineFunction and awaits a DelayResult. If the outcome is an
        /// EnhancedEnumerator, IGetEnumerator or plain IEnumerator, it is run to the end and its
        /// final Current is taken; any other outcome is the result itself. completeCallback then
        /// maps that result to the one in the end marker.
        /// </summary>
        public static EnhancedEnumerator Coroutine(System.Func<object> coroutineFunction, System.Func<object, object> completeCallback = null)
        {
            return _Coroutine(coroutineFunction, completeCallback).AsEnhanced();
        }
        protected static IEnumerator _Coroutine(System.Func<object> coroutineFunction, System.Func<object, object> completeCallback = null)
        {
            object result = null;
            if (null != coroutineFunction)
            {
                var delayResultCoroutine = delayResultFunction(coroutineFunction, true);
                while (delayResultCoroutine.MoveNext())
                {
                    yield return delayResultCoroutine.Current;
                }
                var result1 = delayResultCoroutine.Current;

                var ecoroutine = result1 as EnhancedEnumerator;
                if (null == ecoroutine)
                {
                    // IGetEnumerator is checked before IEnumerator, so an object that is both is
                    // run through its GetEnumerator.
                    var getEnumerator = result1 as IGetEnumerator;
                    if (null != getEnumerator)
                    {
                        ecoroutine = getEnumerator.GetEnumerator();
                    }
                    else
                    {
                        var coroutine = result1 as System.Collections.IEnumerator;
                        if (null != coroutine)
                        {
                            while (coroutine.MoveNext())
                            {
                                yield return coroutine.Current;
                            }
                            result = coroutine.Current;
                        }
                        else
                        {
                            result = result1; // 普通に戻り値
                        }
                    }
                }
                if (null != ecoroutine)
                {
                    while (ecoroutine.MoveNext())
                    {
                        yield return ecoroutine.Current;
                    }
                    result = ecoroutine.Current;
                }
            }
            if (null != completeCallback)
            {
                var coroutine = delayResultFunction(completeCallback, result, true);
                while (coroutine.MoveNext())
                {
                    yield return coroutine.Current;
                }
                yield return new EndEnumerator(coroutine.Current);
            }
            else
            {
                yield return new EndEnumerator(result);
            }
        }

        /// <summary>
        /// Waits until size slots can be taken, then hands the AutoEntry to completeCallback.
        /// </summary>
        public static EnhancedEnumerator Semaphore(Semaphore semaphore, System.Func<Semaphore.AutoEntry, object> completeCallback, int size = 1)
        {
            return _Semaphore(semaphore, completeCallback, size).AsEnhanced();
        }
        /// <summary>
        /// While GetSemaphore returns null, one null is yielded and the call is retried the next
        /// step. With a null semaphore an Entry is made directly and nothing is waited for. Without
        /// a callback, the AutoEntry itself becomes the result.
        /// </summary>
        protected static IEnumerator _Semaphore(Semaphore semaphore, System.Func<Semaphore.AutoEntry, object> completeCallback, int size)
        {
            Semaphore.AutoEntry autoEntry = null;
            while (null == autoEntry)
            {
                var entry = null != semaphore ? semaphore.GetSemaphore(size) : new Semaphore.Entry(size);
                if (null == entry) yield return null;
                else autoEntry = new Semaphore.AutoEntry(semaphore, ref entry);
            }

            if (null != completeCallback)
            {
                var delayResultCoroutine = delayResultFunction(completeCallback, autoEntry, true);
                while (delayResultCoroutine.MoveNext())
                {
                    yield return delayResultCoroutine.Current;
                }
                yield return new EndEnumerator(delayResultCoroutine.Current);
            }
            else
            {
                yield return new EndEnumerator(autoEntry);
            }
        }

        /// <summary>
        /// Runs a coroutine and stops it at the first exception; catchCallback receives the
        /// exception and the last Current, and its outcome replaces the result.
        /// </summary>
        public static EnhancedEnumerator Catch(EnhancedEnumerator coroutine, System.Func<System.Exception, object, object> catchCallback = null, System.Func<object, object> completeCallback = null)
        {
            return _Catch(coroutine, catchCallback, completeCallback).AsEnhanced();
        }
        /// <summary>
        /// Only MoveNext sits inside the try, because C# does not allow yield return in a try block
        /// that has a catch clause. With no catchCallback the exception is dropped and the last
        /// Current stands as the result; completeCallback runs either way.
        /// </summary>
        protected static IEnumerator _Catch(EnhancedEnumerator coroutine, System.Func<System.Exception, object, object> catchCallback, System.Func<object, object> completeCallback)
        {
            object result = null;
            if (null != coroutine)
            {
                System.Exception exception = null;
                for (; ; )
                {
                    try
                    {
                        if (!coroutine.MoveNext()) break;
                    }
                    catch (System.Exception e)
                    {
                        exception = e;
                        break;
                    }
                    yield return coroutine.Current;
                }
                result = coroutine.Current;
                if (null != exception && null != catchCallback)
                {
                    var catchCoroutine = delayResultFunction(catchCallback, exception, result, true);
                    while (catchCoroutine.MoveNext())
                    {
                        yield return catchCoroutine.Current;
                    }
                    result = catchCoroutine.Current;
                }
            }

            if (null != completeCallback)
            {
                var completeCoroutine = delayResultFunction(completeCallback, result, true);
                while (completeCoroutine.MoveNext())
                {
                    yield return completeCoroutine.Current;
                }
                yield return new EndEnumerator(completeCoroutine.Current);
            }
            else
            {
                yield return new EndEnumerator(result);
            }
        }

        public static EnhancedEnumerator Catch(System.Collections.IEnumerator coroutine, System.Func<System.Exception, object, object> catchCallback = null, System.Func<object, object> completeCallback = null)
        {
            return _Catch(coroutine.AsEnhanced(), catchCallback, completeCallback).AsEnhanced();
        }

        public static EnhancedEnumerator Catch(IGetEnumerator getCoroutine, System.Func<System.Exception, object, object> catchCallback = null, System.Func<object, object> completeCallback = null)
        {
            return _Catch(getCoroutine.GetEnumerator(), catchCallback, completeCallback).AsEnhanced();
        }

        /// <summary>
        /// Mutable holder so a For loop's index can be shared with the caller's closures.
        /// </summary>
        public class ForCounter
        {
            public int Current { get; set; }
        }
    }
}
