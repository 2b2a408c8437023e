#define CALL_ONLY_NONSCENE_FUNCTION

using UnityEngine;
using System;
using System.Collections.Generic;

using SLua;
using AppDebug;


namespace Zenlavan
{
//-------------------------------------------------------------------------
// 場景の基底クラス
//-------------------------------------------------------------------------

// GameObject{SceneComponent}[SceneData] でシーンクラスを構成する
public abstract class SceneBase : MonoBehaviour
{
    protected SceneBase()
    {
        Status = SceneStatus.Run;
        ResultEndStatus = EndStatus.Destroy;
    }

    [LuaPublic]
    public EndStatus ResultEndStatus { get; protected set; }

    private object _resultParam;
    public object ResultParam {
        get { return _resultParam; }
        [LuaPublic]
        protected set {
            _resultParam = querySetObject(value, "ResultParam");
        }
    }

    private object _argument;
    public object Argument {
        get { return _argument; }
        [LuaPublic]
        protected set {
            _argument = querySetObject(value, "Argument");
        }
    }

    public virtual object EntryParam { get; protected set; }

    [LuaPublic]
    public SceneStatus Status { get; protected set; }

    public bool IsPause { get { return Status == SceneStatus.Pause || Status == SceneStatus.PauseAll; } }
    public bool IsPauseAll { get { return Status == SceneStatus.PauseAll; } }
    public bool IsActive { get { return Status < SceneStatus.End; } }

    private static ExceptionDelegateType _exceptionDelegate = null;
    public static ExceptionDelegateType ExceptionDelegate {
        get { return _exceptionDelegate; }
        set { _exceptionDelegate = value; }
    }

    protected SceneBase _parentScene;
    protected SubSceneList _subSceneList = new SubSceneList();

    //-------------------------------------------------------------------------
    // オーバーライド・ユーザー用
    //-------------------------------------------------------------------------
    [LuaPublic]
    protected virtual void StartScene() { }
    [LuaPublic]
    protected virtual void UpdateScene() { }
    [LuaPublic]
    protected virtual void DestroyScene() { }
    [LuaPublic]
    protected virtual void PauseScene() { }
    [LuaPublic]
    protected virtual void ResumeScene() { }
    protected virtual void ExceptionScene(Exception e) {
        if (_exceptionDelegate != null) {
            _exceptionDelegate(e);
        }
    }
    [LuaPublic]
    protected virtual void EndSubSceneNotify(SceneBase endScene, EndStatus endStatus, object resultParam) { }

    //-------------------------------------------------------------------------
    // オーバーライド・派生クラス用
    //-------------------------------------------------------------------------
    protected virtual void wrappedStartScene() { StartScene(); }
    protected virtual void wrappedUpdateScene() { UpdateScene(); }
    protected virtual void wrappedDestroyScene() { DestroyScene(); }
    protected virtual void wrappedPauseScene() { PauseScene(); }
    protected virtual void wrappedResumeScene() { ResumeScene(); }
    protected virtual void wrappedExceptionScene(Exception e) { ExceptionScene(e); }
    protected virtual void wrappedEndSubSceneNotify(SceneBase endScene, SceneBase.EndStatus endStatus, object resultParam) { EndSubSceneNotify(endScene, endStatus, resultParam); }

    //-------------------------------------------------------------------------
    // オーバーライド・管理クラス用
    //-------------------------------------------------------------------------
    virtual protected void cleanup() { }

    //-------------------------------------------------------------------------
    // Unityイベント
    //-------------------------------------------------------------------------
    private void OnDestroy()
    {
        if (IsActive) { // 終了通知を出していない場合の例外
            exitWithEndStatus(EndStatus.Destroy);
        }
        #if CALL_ONLY_NONSCENE_FUNCTION
        callSceneWithTrapException(destroyRemove);
        #endif
        cleanup();
    }
    private void destroyRemove()
    {
        wrappedDestroyScene();
        remove();
    }

    //-------------------------------------------------------------------------
    // 直接呼ばない
    //-------------------------------------------------------------------------
    [LuaPublic]
    protected virtual void ExecuteStartScene()
    {
        callSceneWithTrapException(wrappedStartScene);
    }

    [LuaPublic]
    protected virtual void ExecuteUpdateScene()
    {
        if (Status == SceneStatus.Run) {
            if (_sceneCache_Update == null) {
                _sceneCache_Update = wrappedUpdateScene;
            }
            callSceneWithTrapException(_sceneCache_Update);
            updateAllSubScene();
        }
        else if (Status == SceneStatus.Pause) {
            updateAllSubScene();
        }
    }

    protected virtual void updateAllSubScene()
    {
        foreach (SceneBase scene in _subSceneList.Array) {
            scene.ExecuteUpdateScene();
        }
    }

    //-------------------------------------------------------------------------
    // プロトタイプ宣言
    //-------------------------------------------------------------------------
    // シーン内の例外を捕捉
    protected virtual bool enableSceneTrapException()
    {
        return true;
    }
    // シーンクラス毎の名前を定義して返す
    protected virtual string querySceneName(Type type, object entryParam)
    {
        return type.FullName;
    }

    protected virtual object querySetObject(object obj, string key)
    {
        return obj;
    }

    //-------------------------------------------------------------------------
    // サブシーンを追加します
    //-------------------------------------------------------------------------
    [LuaPublic]
    protected SceneBase EntrySubScene(Type type, object entryParam = null, object argument = null)
    {
        entryParam = querySetObject(entryParam, "entrySubScene.entryParam");

        SceneBase newScene = entrySubSceneIn(type, entryParam);
        if (newScene == null) {
            return null;
        }
        newScene.EntryParam = entryParam;
        newScene.Argument = querySetObject(argument, "entrySubScene.argument");
        newScene.callSceneWithTrapException(newScene.wrappedStartScene);
        return newScene;
    }
    protected T EntrySubScene<T>(object entryParam = null, object argument = null) where T : SceneBase
    {
        entryParam = querySetObject(entryParam, "entrySubScene.entryParam");

        T newScene = entrySubSceneIn<T>(entryParam);
        newScene.EntryParam = entryParam;
        newScene.Argument = querySetObject(argument, "entrySubScene.argument");
        newScene.callSceneWithTrapException(newScene.wrappedStartScene);
        return newScene;
    }
    // ジェネリック版もどき
    protected T entrySubSceneIn<T>(object entryParam) where T : SceneBase
    {
        GameObject go = new GameObject(querySceneName(typeof(T), entryParam));
        T newScene = go.AddComponent<T>();
        go.transform.SetParent(transform);
        //--
        newScene._parentScene = this;
        _subSceneList.Add(newScene);
        return newScene;
    }
    protected SceneBase entrySubSceneIn(Type type, object entryParam)
    {
        if (! typeof(SceneBase).IsAssignableFrom(type)) { // 普通エラーにするが、少し処理を続けてみる
            DebugLog.PrintWarningZenlavan("Can't assign {0} to SceneBase", type.ToString());
            return null;
        }

        GameObject go = new GameObject(querySceneName(type, entryParam));
        SceneBase newScene = go.AddComponent(type) as SceneBase;
        go.transform.SetParent(transform);
        //--
        newScene._parentScene = this;
        _subSceneList.Add(newScene);
        return newScene;
    }

    //-------------------------------------------------------------------------
    // 一番浅いところでシーンのスタックを例外監視して関数を呼ぶ
    // シーンロード時だけ方法を変えたいときもある
    //-------------------------------------------------------------------------
    protected delegate void CallSceneDelegate();

    protected void callSceneWithTrapException(CallSceneDelegate function)
    {
        if (enableSceneTrapException()) {
            try {
                function();
            } catch (Exception e) {
                DebugLog.PrintErrorZenlavan(e.ToString());
                wrappedExceptionScene(e);
            }
        }
        else {
            function();
        }
    }

    //-------------------------------------------------------------------------
    public T GetSubScene<T>(bool inheritance = false) where T : SceneBase
    {
        Predicate<SceneBase> match;
        if (inheritance) {
            match = delegate(SceneBase obj) { return obj is T; };
        }
        // 完全一致にすることで継承時でも違うものにアクセスできるが自由度を奪っているか?
        else {
            match = delegate(SceneBase obj) { return obj.GetType() == typeof(T); };
        }
        SceneBase scene = _subSceneList.Find(match);
        return scene as T;
    }
    public List<SceneBase> GetSubSceneAll<T>(bool inheritance = false) where T : SceneBase
    {
        Predicate<SceneBase> match;
        if (inheritance) {
            match = delegate(SceneBase obj) { return obj is T; };
        }
        else {
            match = delegate(SceneBase obj) { return obj.GetType() == typeof(T); };
        }
        return _subSceneList.FindAll(match);
    }

    public SceneBase GetSubScene(Type type, bool inheritance = false)
    {
        Predicate<SceneBase> match;
        if (inheritance) {
            match = delegate(SceneBase obj) { return type.IsAssignableFrom(obj.GetType()); };
        }
        else {
            match = delegate(SceneBase obj) { return obj.GetType() == type; };
        }
        return _subSceneList.Find(match);
    }
    public List<SceneBase> GetSubSceneAll(Type type, bool inheritance = false)
    {
        Predicate<SceneBase> match;
        if (inheritance) {
            match = delegate(SceneBase obj) { return type.IsAssignableFrom(obj.GetType()); };
        }
        else {
            match = delegate(SceneBase obj) { return obj.GetType() == type; };
        }
        return _subSceneList.FindAll(match);
    }

    //-------------------------------------------------------------------------
    // シーンを終了します
    //-------------------------------------------------------------------------
    public enum EndStatus
    {
        Exit,
        RemoveParent,
        Destroy,
    }

    [LuaPublic]
    protected void Exit(object resultParam = null)
    {
        exitWithEndStatus(EndStatus.Exit, querySetObject(resultParam, "exit.resultParam"));
    }
    protected void exitWithEndStatus(EndStatus endStatus, object resultParam = null)
    {
        if (! IsActive) {
            return;
        }
        ResultEndStatus = endStatus;
        ResultParam = querySetObject(resultParam, "exitWithEndStatus.resultParam");
        Status = SceneStatus.End;

        removeSubScene();
        Destroy(gameObject);
    }
    private void remove()
    {
        if (_parentScene == null) {
            return;
        }
        _parentScene.wrappedEndSubSceneNotify(this, ResultEndStatus, ResultParam);
        _parentScene._subSceneList.Remove(this);
    }
    private void removeSubScene()
    {
        foreach (SceneBase scene in _subSceneList.Array) {
            if (scene == null) {
                continue;
            }
            scene.exitWithEndStatus(EndStatus.RemoveParent);
        }
        _subSceneList.Clear();
    }

    protected class SubSceneList
    {
        private SceneBase[] _array;
        private List<SceneBase> _list = new List<SceneBase>();

        public SubSceneList()
        {
        }

        public SceneBase[] Array {
            get {
                if (_array != null)  {
                    return _array;
                }
                return _array = _list.ToArray();
            }
        }

        public void Add(SceneBase scene)
        {
            _list.Add(scene);
            _array = null;
        }
        public void Remove(SceneBase scene)
        {
            _list.Remove(scene);
            _array = null;
        }
        public SceneBase Find(Predicate<SceneBase> match)
        {
            return _list.Find(match);
        }
        public List<SceneBase> FindAll(Predicate<SceneBase> match)
        {
            return _list.FindAll(match);
        }
        public void Clear()
        {
            _list.Clear();
            _array = null;
        }
    }

    //-------------------------------------------------------------------------
    // 実行状態
    //-------------------------------------------------------------------------
    // 状態      前進箇所    後進箇所
    // Run       pause       exit    : フレーム更新する状態
    // Pause     resume      exit    : ポーズが掛けられ、フレーム更新しない状態
    // PauseAll  resume      exit    : さらに上位シーンからもポーズが掛けられ、フレーム更新しない状態
    // End       -           -       : 終了済み
    public enum SceneStatus
    {
        Run,
        Pause,
        PauseAll,
        End,
    }

    //-------------------------------------------------------------------------
    // ポーズ
    //-------------------------------------------------------------------------
    [LuaPublic]
    protected void Pause()
    {
        if (Status != SceneStatus.Run && Status != SceneStatus.PauseAll) {
            return; // releaseビルドでアサートしない実装
        }
        Status = SceneStatus.Pause;
        if (_sceneCache_Pause == null) {
            _sceneCache_Pause = wrappedPauseScene;
        }
        callSceneWithTrapException(_sceneCache_Pause);
    }

    [LuaPublic]
    protected void PauseAll()
    {
        if (Status != SceneStatus.Run && Status != SceneStatus.Pause) {
            return;
        }
        Status = SceneStatus.PauseAll;
        if (_sceneCache_Pause == null) {
            _sceneCache_Pause = wrappedPauseScene;
        }
        callSceneWithTrapException(_sceneCache_Pause);
    }

    //-------------------------------------------------------------------------
    // 再開
    //-------------------------------------------------------------------------
    [LuaPublic]
    protected void Resume()
    {
        if (! IsPause) {
            return;
        }
        Status = SceneStatus.Run;
        if (_sceneCache_Resume == null) {
            _sceneCache_Resume = wrappedResumeScene;
        }
        callSceneWithTrapException(wrappedResumeScene);
    }

    // 最適化のためのキャッシュ
    private CallSceneDelegate _sceneCache_Update = null;
    private CallSceneDelegate _sceneCache_Pause  = null;
    private CallSceneDelegate _sceneCache_Resume = null;
}

//-------------------------------------------------------------------------
// EntryScene{T}の強化版
//-------------------------------------------------------------------------
public abstract class ScriptSceneBase : SceneBase, IQueryScriptModuleContext
{
    protected ScriptModuleContext _scriptModuleContext;

    [DoNotToLua]
    public ScriptSceneBase()
    {
        _scriptModuleContext = new ScriptModuleContext(this);
    }

    public bool ScriptLoaded { get { return _scriptModuleContext.ScriptLoaded; } }

    protected virtual Dictionary<string, object> getScriptExpansion()
    {
        Dictionary<string, object> expansion = new Dictionary<string, object>();
        expansion[Query_GetScriptExpansionName("context")] = Query_GetScriptContext();
        return expansion;
    }

    [DoNotToLua]
    public virtual object AwakeScript(ScriptModule scriptModule = null, string scriptName = null, bool fileNotFoundError = true)
    {
        string chunkName;
        byte[] buffer;
        if (! _scriptModuleContext.CreateScript(out chunkName, out buffer, scriptModule, scriptName, fileNotFoundError)) {
            return new ScriptModule.SPResult_FileNotFound();
        }
        return _scriptModuleContext.ScriptModule.DoAddBuffer(buffer, chunkName, getScriptExpansion());
    }

    #region スクリプトの更新とコールバック:インターフェース

    protected override void cleanup()
    {
        _scriptModuleContext.ClearScriptModule();
    }

    public virtual bool SetupScript()
    {
        return ! (AwakeScript(null, null, true) is ScriptModule.SPResultBase);
    }

    protected override void wrappedStartScene()
    {
        if (SetupScript()) {
            _scriptModuleContext.CallFunctionWithScript(StartScene, "StartScene", -1);
        }
        // wrappedStartSceneを実装してスクリプトをロードして失敗したときは、ポーズ状態にも復帰出来ず放置されます
    }
    protected override void wrappedUpdateScene()
    {
        if (_sceneCache_Update == null) {
            _sceneCache_Update = UpdateScene;
        }
        _scriptModuleContext.CallFunctionWithScript(_sceneCache_Update, "UpdateScene", (int)ValidFunctionName.UpdateScene);
    }
    protected override void wrappedDestroyScene()
    {
        _scriptModuleContext.CallFunctionWithScript(DestroyScene, "DestroyScene", -1);
    }
    protected override void wrappedPauseScene()
    {
        if (_sceneCache_Pause == null) {
            _sceneCache_Pause = PauseScene;
        }
        _scriptModuleContext.CallFunctionWithScript(_sceneCache_Pause, "PauseScene", (int)ValidFunctionName.PauseScene);
    }
    protected override void wrappedResumeScene()
    {
        if (_sceneCache_Resume == null) {
            _sceneCache_Resume = ResumeScene;
        }
        _scriptModuleContext.CallFunctionWithScript(_sceneCache_Resume, "ResumeScene", (int)ValidFunctionName.ResumeScene);
    }
    protected override void wrappedExceptionScene(Exception e)
    {
        if (! _scriptModuleContext.CallScript("ExceptionScene", (int)ValidFunctionName.ExceptionScene, e.ToString())) {
            ExceptionScene(e);
        }
    }
    protected override void wrappedEndSubSceneNotify(SceneBase endScene, SceneBase.EndStatus endStatus, object resultParam)
    {
        if (! _scriptModuleContext.CallScript("EndSubSceneNotify", (int)ValidFunctionName.EndSubSceneNotify, endScene, endStatus, resultParam)) {
            EndSubSceneNotify(endScene, endStatus, resultParam);
        }
    }

    protected override object querySetObject(object obj, string key)
    {
        return LuaTools.NormalizeObject(obj, key);
    }

    #endregion スクリプトの更新とコールバック:インターフェース

    #region スクリプトにアクセスする関数:インターフェース

    public object getParam(String name)
    {
        return _scriptModuleContext.GetParam(name);
    }
    public bool paramExists(String name)
    {
        return _scriptModuleContext.ParamExists(name);
    }

    public void setParam(String name, object obj)
    {
        _scriptModuleContext.SetParam(name, obj);
    }

    #endregion スクリプトにアクセスする関数:インターフェース

    #region IQueryScriptModuleContext派生

    protected enum ValidFunctionName
    {
        UpdateScene=0,
        PauseScene,
        ResumeScene,
        ExceptionScene,
        EndSubSceneNotify,
        UpdateContext,
        _Max,
    }

    [DoNotToLua]
    public virtual bool?[] Query_CreateValidFunctionCache()
    {
        return new bool?[(int)ValidFunctionName._Max];
    }

    [DoNotToLua]
    public virtual int Query_GetUpdateContextIndex()
    {
        return (int)ValidFunctionName.UpdateContext;
    }

    [DoNotToLua]
    public virtual string Query_GetScriptFilename(string scriptName)
    {
        if(scriptName != null) {
            return scriptName;
        }
        return GetType().FullName;
    }

    [DoNotToLua]
    public virtual string Query_GetScriptFunctionName(string functionName)
    {
        return functionName;
    }

    [DoNotToLua]
    public virtual string Query_GetScriptExpansionName(string expansionName)
    {
        return expansionName;
    }

    [DoNotToLua]
    public virtual Dictionary<string, object> Query_GetScriptContext()
    {
        Dictionary<string, object> context = new Dictionary<string, object>();
        context["component"] = this;
        context["gameObject"] = gameObject;
        context["parentScene"] = _parentScene;
        return context;
    }

    #endregion IQueryScriptModuleContext派生

    // 最適化のためのキャッシュ
    private ScriptModuleContext.CallFunctionDelegate _sceneCache_Update = null;
    private ScriptModuleContext.CallFunctionDelegate _sceneCache_Pause  = null;
    private ScriptModuleContext.CallFunctionDelegate _sceneCache_Resume = null;
}

//-------------------------------------------------------------------------
// ScriptSceneBaseの強化版その2
// 毎行検査してキャッシュ作るのが辛いのでスクリプトが(ほぼ)強制実装する仕組みにした
//-------------------------------------------------------------------------
public abstract class ScriptOverrideSceneBase : ScriptSceneBase
{
    protected ScriptOverrideSceneBase()
    {
    }

    public override bool SetupScript()
    {
        return ! (AwakeScript(null, null, false) is ScriptModule.SPResultBase);
    }
}

} // namespace Zenlavan
