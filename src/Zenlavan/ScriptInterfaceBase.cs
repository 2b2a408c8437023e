/*
 * Runs named Lua entry points through a per-instance cache of ScriptModule objects, and attaches
 * script components to GameObjects. Call asks the derived-class hooks getScriptInfo and
 * createScriptModule for the file and function behind a name, creates and caches the module on
 * first use, then invokes the function. A static per-name counter, shared by every instance,
 * tracks nesting and refuses calls that go too deep. Only an explicit Dispose or ClearAllScripts
 * disposes the cached modules; finalization leaves them alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AppDebug;

namespace Zenlavan
{
	/// <summary>
	/// スクリプトインターフェースの基本クラス。
	/// </summary>
	public abstract class ScriptInterfaceBase
	{
		// ================================================
		// 定数
		// ================================================
		private const int NEST_COUNT_MAX = 100;
		/// <summary>
		/// While a module is being created, its name's counter is raised by this amount, so nesting
		/// during creation costs 10 per level instead of 1. Entry sets 1, creation lifts it to 10,
		/// and a nested entry makes it 11 and then 20, so the limit of 100 is reached after about
		/// ten creation levels.
		/// </summary>
		private const int NEST_ADD_COUNT_CREATE = 9;


		// ================================================
		// メンバー
		// ================================================

	//	===== 公開 =====
		// （なし）

	//	===== 非公開 =====
		protected Dictionary<string, ScriptModule> _scripts = new Dictionary<string, ScriptModule>();

		//. 再帰と読み込みの記録
		private static Dictionary<string, int> _nestCounts = new Dictionary<string, int>();


		// ================================================
		// 処理系
		// ================================================

		// =====================================
		//	後始末を行う。
		// =====================================
		~ScriptInterfaceBase()
		{
			// ゴミ回収されるときに、Disposeが行われる。
			this.Dispose (/*dispose*/false);
		}
		public void Dispose()
		{
			// プログラムから明示的にDisposeされる。
			this.Dispose (/*dispose*/true);
		}

		protected virtual void Dispose(bool dispose)
		{
			// Only an explicit Dispose disposes the cached modules.
			if (dispose)
			{
				this.ClearAllScripts();
			}
		}

		// ============================================================
		// 機能メソッド
		// ============================================================
		public object Call(string name)
		{
			return this.Call (name, null);
		}
		public object Call(string name, params object[] args)
		{
			// 再帰と読み込みの記録
			if(_nestCounts.ContainsKey(name))
			{
				// A refused call returns before touching the counter, so the counter stays
				// balanced.
				if(_nestCounts[name] > NEST_COUNT_MAX)
				{
					DebugLog.PrintErrorZenlavan("The number of nest has reached the upper limit " + NEST_COUNT_MAX + ".[" + name + "]");
					return null;
				}

				_nestCounts[name]++;
			}
			else
			{
				// The counter is decremented back to 0 at the end of the call but never removed,
				// so the key stays in the dictionary.
				_nestCounts[name] = 1;
			}
		
			object resultValue = null;
		
			// スクリプト情報取得
			ScriptInfo scriptInfo = this.getScriptInfo (name);
			// The base getScriptInfo returns null, so without an override every Call logs this
			// error and returns null.
			if (null == scriptInfo)
			{
				DebugLog.PrintErrorZenlavan("It was not possible to get the ScriptInfo.[" + name + "]");
			}
			else
			{
				// 指定スクリプトが、指定関数処理を実行する。
				ScriptModule script;
				// Whatever createScriptModule returned is cached, including null or a module whose
				// constructor failed, so later calls reuse it and do not try creation again.
				if (_scripts.ContainsKey(name))
				{
					script = _scripts[name];
				}
				else
				{
					// 再帰と読み込みの記録
					_nestCounts[name] += NEST_ADD_COUNT_CREATE;
					script = this.createScriptModule(scriptInfo);
					// 再帰と読み込みの記録
					_nestCounts[name] -= NEST_ADD_COUNT_CREATE;

					_scripts[name] = script;
				}

				// A module counts as failed when its ConstructorResult is any SPResultBase marker.
				if (null == script || script.ConstructorResult is ScriptModule.SPResultBase)
				{
					DebugLog.PrintErrorZenlavan("I failed to ScriptModule creation.[" + name + "]");
				}
				else
				{
					// 関数の実行
					resultValue = ScriptModule.SPResultToNull(script.Call(scriptInfo.FunctionName, /*functionNotFoundError*/true, args));
				}
			}

			// 再帰と読み込みの記録
			_nestCounts[name]--;
			
			// Every failure path returns null, and SPResultToNull turns failure markers into null
			// too, so callers cannot tell a failure from a Lua nil.
			return resultValue;
		}
		
		// スクリプトを全て削除する。
		public void ClearAllScripts()
		{
			// Null cache entries, which a failed creation can leave, are skipped.
			foreach (ScriptModule script in _scripts.Values)
			{
				if (script != null)
				{
					script.Dispose();
				}
			}

			_scripts.Clear();
		}

		// 指定のスクリプトを削除する。
		public bool ClearScript(string name)
		{
			if (!_scripts.ContainsKey(name))
			{
				return false;
			}

			ScriptModule script = _scripts[name];
			if (script != null)
			{
				script.Dispose();
			}

			// The key was checked above, so this returns true.
			return _scripts.Remove(name);
		}
		
		// ScriptBehaviourをGameObjectに追加。
		public ScriptBehaviourBase AddScript(GameObject gameObject, string componentName, object argument)
		{
			return this.AddScriptEx(gameObject, componentName, /*scriptModule*/null, /*scriptName*/null, argument);
		}
		public ScriptBehaviourBase AddScript(GameObject gameObject, string componentName, string scriptName, object argument)
		{
			return this.AddScriptEx(gameObject, componentName, /*scriptModule*/null, scriptName, argument);
		}
		public ScriptBehaviourBase AddScriptEx(GameObject gameObject, string componentName, ScriptModule scriptModule, string scriptName, object argument)
		{
			if (null == gameObject)
			{
				return null;
			}

			// Null comes back when the type cannot be resolved or the added component is not a
			// ScriptBehaviourBase.
			ScriptBehaviourBase scriptBehavour = this.addComponent(gameObject, componentName);
			if (null == scriptBehavour)
			{
				return null;
			}

			// AddScriptは、明示的な呼出しなので、スクリプトをここで実行する。
			scriptBehavour.AwakeScript(scriptModule, scriptName, argument, /*executeScript*/true);

			return scriptBehavour;
		}
		
		// =====================================
		//	ゲームオブジェクトに、指定のコンポーネントを登録して、返す。
		// =====================================
		protected virtual ScriptBehaviourBase addComponent(GameObject gameObject, string componentName)
		{
			// Type.GetType resolves a bare name only in the calling assembly or mscorlib; other
			// types need an assembly-qualified name.
			Type type = Type.GetType(componentName);
			if (null == type)
			{
				return null;
			}
			// If the type is not a ScriptBehaviourBase, the component stays attached but null is
			// returned.
			return gameObject.AddComponent(type) as ScriptBehaviourBase;
		}

		// =====================================
		//	スクリプトの情報を取得。
		// =====================================
		protected virtual ScriptInfo getScriptInfo(string name)
		{
			// Hook that derived classes override to map a call name to a file and function; null
			// makes Call fail.
			return null;
		}

		// =====================================
		//	中も空です。派生クラスで命令を実装せずに、ビルドが通る必要がある命令。
		// =====================================
		protected virtual ScriptModule createScriptModule(ScriptInfo scriptInfo)
		{
			// Hook that derived classes override to build the module; the returned value is cached
			// even when null.
			return null;
		}


		// ===================================================================================================
		// 構築済みのクラス
		// ===================================================================================================
		protected class ScriptInfo
		{
			// スクリプトファイル名
			public string Filename {
				get; protected set;
			}

			// 関数名
			public string FunctionName {
				get; protected set;
			}

			public ScriptInfo(string filename, string functionName)
			{
				this.Filename = filename;
				this.FunctionName = functionName;
			}
		}
	}
}
