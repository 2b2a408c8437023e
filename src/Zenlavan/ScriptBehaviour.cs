/*
 * Binds a Unity component to a script module through a ScriptModuleContext, which calls back into
 * this object's Query_ methods for file names, function names, cache size and the context table
 * handed to the script. AwakeScript loads the script bytes, registers them with an expansion table
 * and calls the script's Awake. Start, Update and OnDestroy each pass the context a C# method, a
 * script function name and a cache slot. Subclasses customise behaviour by overriding the
 * underscore methods or the Query_ hooks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenlavan {
	/// <summary>
	/// ゲーム用の基本的なビヘイビア
	/// </summary>
	public class ScriptBehaviour : ScriptBehaviourBase {
		public ScriptBehaviour() {
		}
	}

	/// <summary>
	/// スクリプトと対になるビヘイビア
	/// </summary>
	public abstract class ScriptBehaviourBase : MonoBehaviour, IQueryScriptModuleContext {
		/// <summary>
		/// スクリプトの識別関数タイプ
		/// </summary>
		protected enum ValidFunctionName {
			Update				= 0,
			// メインループ化する際のコンテクストテーブルインデックス指定
			UpdateContext		= 1,
			_Max,
		};

		/// <summary>
		/// スクリプトコンテクスト
		/// </summary>
		protected ScriptModuleContext _scriptModuleContext;

		public ScriptBehaviourBase() {
			// The context keeps a reference to this component and queries it through
			// IQueryScriptModuleContext.
			_scriptModuleContext	= new ScriptModuleContext(this);
		}

		/// <summary>
		/// オプション引数
		/// </summary>
		public object Argument {
			get { return _argument; }
			// Stored after SLua normalisation, not as passed.
			set { _argument = SLua.LuaTools.NormalizeObject(value,"Argument"); }
		}

		/// <summary>
		/// スクリプトがロード済みか
		/// </summary>
		public bool ScriptLoaded {
			get { return _scriptModuleContext.ScriptLoaded; }
		}

		/// <summary>
		/// スクリプト拡張関数名
		/// </summary>
		/// <param name="expansionName">拡張名</param>
		protected virtual string getScriptExpansionName(string expansionName) {
			return expansionName;
		}
		/// <summary>
		/// スクリプトの拡張情報取得
		/// </summary>
		protected virtual Dictionary<string, object> getScriptExpansion() {
			Dictionary<string, object>	ret	= new Dictionary<string, object>();
			// The single entry is keyed by getScriptExpansionName("context"), so a subclass can
			// rename it; its value is the table from Query_GetScriptContext.
			ret[getScriptExpansionName("context")]	= Query_GetScriptContext();
			return ret;
		}

		#region override
		/// <summary>
		/// スクリプト実行設定
		/// </summary>
		[SLua.DoNotToLua]
		public virtual object AwakeScript(ScriptModule scriptModule=null,string scriptName=null,object argument=null,bool fileNotFoundError=true) {
			string		srcScriptName;
			byte[]		data;
			// If the script cannot be created, a file-not-found result is returned instead of
			// throwing, and the argument is not stored.
			if(!_scriptModuleContext.CreateScript(out srcScriptName,out data,scriptModule,scriptName,fileNotFoundError)) {
				return new ScriptModule.SPResult_FileNotFound();
			}

			// オプション引数取得
			Argument	= argument;
			// スクリプトをセットアップ
			object	sr	= _scriptModuleContext.ScriptModule.DoAddBuffer(data,srcScriptName,getScriptExpansion());
			// DoAddBuffer reports problems with an SPResultBase instance, which is passed straight
			// back, and the script's Awake is then not called.
			if(sr is ScriptModule.SPResultBase) {
				return sr;
			}
			// スクリプト側の調整
			return _scriptModuleContext.ScriptModule.Call(Query_GetScriptFunctionName("Awake"),false);
		}

		// Use this for initialization
		public virtual void Start () {
			// -1 means no slot in the valid-function cache; of these three callbacks only Update
			// uses one.
			_scriptModuleContext.CallFunctionWithScript(_Start,"Start",-1);
		}

		private ScriptModuleContext.CallFunctionDelegate	_sceneCache_Update;
		// Update is called once per frame
		public virtual void Update () {
			// The delegate is created once and reused, instead of being built from the method
			// group every frame.
			if(null==_sceneCache_Update) {
				_sceneCache_Update	= _Update;
			}
			_scriptModuleContext.CallFunctionWithScript(_sceneCache_Update,"Update",(int)ValidFunctionName.Update);
		}

		/// <summary>
		/// スクリプト付きのデストラクタ
		/// </summary>
		public virtual void OnDestroy() {
			// The script's OnDestroy is called while the module still exists; the module is
			// cleared only afterwards.
			_scriptModuleContext.CallFunctionWithScript(_OnDestroy,"OnDestroy",-1);
			_scriptModuleContext.ClearScriptModule();
		}
		#endregion

		/// <summary>
		/// 開始処理
		/// </summary>
		[SLua.LuaPublic]
		protected virtual void _Start() {
		}

		/// <summary>
		/// 毎フレーム実行される処理
		/// </summary>
		[SLua.LuaPublic]
		protected virtual void _Update() {
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		[SLua.LuaPublic]
		protected virtual void _OnDestroy() {
		}

		/// <summary>
		/// スクリプティング用のパラメータのやりとり。
		/// </summary>
		public object GetParam(string name) {
			return _scriptModuleContext.GetParam(name);
		}

		/// <summary>
		/// スクリプティング用のパラメータのやりとり。
		/// </summary>
		public bool ParamExists(string name) {
			return _scriptModuleContext.ParamExists(name);
		}

		/// <summary>
		/// スクリプティング用のパラメータのやりとり。
		/// </summary>
		public void SetParam(string name,object obj) {
			_scriptModuleContext.SetParam(name,obj);
		}

		/// <summary>
		/// 各スクリプト関数が存在するかをキャッシュしていく作業
		/// </summary>
		[SLua.DoNotToLua]
		public virtual bool?[] Query_CreateValidFunctionCache() {
			// One nullable flag per ValidFunctionName below _Max (2 here); a null entry has not
			// been filled in yet.
			return (new bool?[(int)ValidFunctionName._Max]);
		}

		/// <summary>
		/// メインループ作成する際のテーブルインデックスを要求
		/// </summary>
		[SLua.DoNotToLua]
		public virtual int Query_GetUpdateContextIndex() {
			return (int)ValidFunctionName.UpdateContext;
		}

		/// <summary>
		/// スクリプトファイル名を返す
		/// </summary>
		[SLua.DoNotToLua]
		public virtual string Query_GetScriptFilename(string scriptName) {
			if(null!=scriptName) {
				return scriptName;
			}
			// With no explicit name, the runtime type's full name is used, so each subclass gets
			// its own script by default.
			return GetType().FullName;
		}
		/// <summary>
		/// スクリプト内の関数名を返す
		/// </summary>
		[SLua.DoNotToLua]
		public virtual string Query_GetScriptFunctionName(string functionName) {
			return functionName;
		}
		/// <summary>
		/// スクリプト側に渡されるコンテクストを返す
		/// </summary>
		[SLua.DoNotToLua]
		public virtual Dictionary<string,object> Query_GetScriptContext() {
			Dictionary<string,object>	ret	= new Dictionary<string,object>();
			ret["component"]	= this;
			ret["gameObject"]	= gameObject;
			return ret;
		}

		/// <summary>
		/// オプション引数
		/// </summary>
		private object _argument;
	}

}
