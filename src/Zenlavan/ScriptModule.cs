/*
 * Wraps one SLua LuaSvr and LuaState, loads a file or buffer into a fresh state with scmodule and
 * expansion globals set, then calls global Lua functions by name. Function lookups are memoized in
 * _functionMapper, which is cleared only by DoBuffer. Failures come back as SPResultBase subclass
 * instances, not exceptions; SPResultToNull turns them into null. The static helpers LoadBuffer
 * and CreateScriptModule prepare a buffer and a module, and the caller then runs the buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SLua;
using AppDebug;

namespace Zenlavan
{
	/// <summary>
	/// Luaスクリプトの実行単位。
	/// </summary>
	[DoNotToLua]
	public class ScriptModule : IDisposable
	{
		// ================================================
		// メンバー
		// ================================================

	//	===== 非公開 =====
		protected LuaState				_lua;
		protected LuaSvr				_luaSvr;
		/// <summary>
		/// Maps function names to looked-up LuaFunction values; Call and FunctionUpdateExists also
		/// store misses as null.
		/// </summary>
		protected Dictionary<string, LuaFunction> _functionMapper = new Dictionary<string, LuaFunction>();
		/// <summary>
		/// Holds what DoFile returned in the filename constructor; ScriptInterfaceBase treats an
		/// SPResultBase here as creation failure.
		/// </summary>
		protected object				_constructorResult;

		
		/// <summary>
		/// Static flag, so SetupCache does its work at most once per process.
		/// </summary>
		private static bool			_setupCache = false;



		// ================================================
		// 展開処理
		// ================================================

	//	===== 処理系 =====
		// コンストラクタ。
		public ScriptModule()
		{}
		/// <summary>
		/// Loads and runs the file at once; failure is not thrown but recorded in
		/// ConstructorResult.
		/// </summary>
		public ScriptModule(string filename, Dictionary<string, object> expansion = null)
		{
			_constructorResult = DoFile(filename, expansion);
		}


		// ================================================
		// プロパティ
		// ================================================

	//	===== 定数 =====
		public class SPResultBase
		{}
		public class SPResult_FileNotFound : SPResultBase
		{}
		public class SPResult_FunctionNotFound : SPResultBase
		{}
		public class SPResult_Error : SPResultBase
		{}

		/// <summary>
		/// Any failure marker becomes null; every other value, including null, passes through
		/// unchanged.
		/// </summary>
		public static object SPResultToNull(object obj)
		{
			return (obj is SPResultBase) ? null : obj;
		}

	//	===== 取得/設定 =====
		public LuaState		Lua {
			get { return _lua; }
		}

		public object		ConstructorResult	{
			get { return _constructorResult; }
		}


		// ================================================
		// メソッド
		// ================================================

		// =====================================
		//	後始末を行う。
		// =====================================
		~ScriptModule()
		{
			// ゴミ回収されるときに、Disposeが行われる。
			this.Dispose (/*dispose*/false);
		}
		public void Dispose()
		{
			// プログラムから明示的にDisposeされる。
			this.Dispose (/*dispose*/true);
		}

		/// <summary>
		/// The server is disposed only on an explicit Dispose, but _lua is cleared either way.
		/// After that, Call returns SPResult_Error or SPResult_FunctionNotFound.
		/// </summary>
		protected virtual void Dispose(bool dispose)
		{
			// （後片付け）
			if(dispose && null != _luaSvr)
			{
				_luaSvr.Dispose();
				_luaSvr = null;
			}

			// 参照をクリアしておく。
			_lua = null;
		}


		// =====================================
		//	Setup Cache.
		// =====================================
		public static void SetupCache()
		{
			if (_setupCache)
			{
				return;
			}

			// The flag is set before the work, so if what follows throws, it is not retried.
			_setupCache = true;
			LuaSvr luaSvr = new LuaSvr();
			luaSvr.start(null);
			luaSvr.luaState.callBind(new string[] { "." }, LuaState.CallBindNotFoundType.None);
			// The throwaway server exists only for the callBind run and is disposed right away.
			luaSvr.Dispose();
		}


		// =====================================
		//	指定された名前の関数が宣言されているかどうかを返す。
		// =====================================
		public bool FunctionExists(string function)
		{
			// Reads the cache but never adds to it, unlike FunctionUpdateExists.
			LuaFunction f;
			// 既に登録してあるかどうかで分岐。
			if (!_functionMapper.TryGetValue(function, out f))
			{
				// 関数を検索
				if (_lua != null)
				{
					f = _lua.getFunction(function);

				}
				else
				{
					f = null;
				}
			}

			// nullなら見つからなかったと判定
			return (null != (LuaVar)f);
		}

		// =====================================
		//	指定された名前の関数が宣言されているかどうかを返す。見つけた関数は登録する。
		// =====================================
		public bool FunctionUpdateExists(string function)
		{
			LuaFunction f;
			// 既に登録してあるかどうかで分岐。
			if (!_functionMapper.TryGetValue(function, out f))
			{
				// 登録→関数を検索
				if (_lua != null)
				{
					f = _lua.getFunction(function);
					// A miss is cached as null too; DoAddBuffer does not clear the cache, so such
					// a name stays missing until DoBuffer runs.
					_functionMapper.Add(function, f);
				}
				else
				{
					f = null;
				}
			}

			// nullなら見つからなかったと判定
			return (null != (LuaVar)f);
		}


		// =====================================
		//	宣言されているLuaの関数を呼び出す。
		// =====================================
		public object Call(string function, bool functionNotFoundError, params object[] args)
		{
			// A null _lua skips this check; that case is handled after the lookup.
			if (_lua != null && !_lua.validHandle)
			{
				return new SPResult_Error();
			}

			// 関数を探す。(既に登録してあるかどうかで、関数を検索するか分岐。)
			LuaFunction f;
			if (!_functionMapper.TryGetValue(function, out f))
			{
				if (_lua != null)
				{
					f = _lua.getFunction(function);
					_functionMapper.Add(function, f);
				}
				else
				{
					// With no Lua state, the name is recorded as missing.
					_functionMapper.Add(function, null);
					f = null;
				}
			}

			// A missing function returns SPResult_FunctionNotFound and raises OnFatalError only
			// when functionNotFoundError is true.
			if (null == (LuaVar)f)
			{
				if (functionNotFoundError)
				{
					LuaState.OnFatalError(string.Format("Can't find {0} function", function));
				}

				return new SPResult_FunctionNotFound();
			}

			// Reached when a function was cached before Dispose cleared _lua.
			if (_lua == null)
			{
				return new SPResult_Error();
			}

			// 実行
			try
			{
			 	object dummy;

				// ScriptInterfaceBase.Call(name) passes a null array, which takes the no-argument
				// call path.
				if (args != null)
				{
					dummy = f.call(args);
				}
				else
				{
					dummy = f.call();
				}

				return LuaTools.NormalizeObject(dummy, function);			// C#用に正規化させる。Luaのnilは、nullになり戻り値の確認には有効。
			}
			catch (Exception e)
			{
				// Lua errors are logged and turned into SPResult_Error, so they never reach the
				// caller.
				DebugLog.PrintErrorZenlavan(formatException(e, function));
			}
			return new SPResult_Error();
		}
		public object Call(string function, bool functionNotFoundError = true)
		{
			return this.Call(function, functionNotFoundError, null);
		}

		// =====================================
		//	指定されたバイナリをLuaで実行する。
		// =====================================
		public object DoBuffer(byte[] buffer, string filename, Dictionary<string, object> expansion = null)
		{
			// （もし設定されていれば、クリアしておく。バグ防止に。）
			_functionMapper.Clear();

			// Lua環境を作る。
			_luaSvr = new LuaSvr();
			_luaSvr.start(null);
			// Globals are set in order: scmodule, then the caller's expansion, then
			// Global.ExpansionObjects. A key found in both dictionaries ends up with the global
			// value.
			_lua = _luaSvr.luaState;

			// 自身の登録（Scriptから使えるように登録）
			_lua["scmodule"] = this;

			// 外部からの変数を渡す（Scriptから使えるように登録）
			SetExpansion(expansion);

			// 共通の変数を渡す（Scriptから使えるように登録）
			SetExpansion(Global.ExpansionObjects);

			// A null buffer still leaves a ready environment and returns plain null, not a failure
			// marker.
			if (null == buffer)
			{
				return null;
			}

			// Lua実行
			object obj;
			// On success, obj holds whatever the chunk returned.
			if (! _lua.doBuffer(buffer, filename, out obj))
			{
				return new SPResult_Error();
			}
			return obj;
		}

		// =====================================
		//	指定されたバイナリをLuaで実行する。(実装完了済みの上に追加。)
		// =====================================
		public object DoAddBuffer(byte[] buffer, string filename, Dictionary<string, object> expansion = null)
		{
			// まだ一度も実行されていないなら。
			if (null == _lua)
			{
				// On first use this does a full DoBuffer, which also sets scmodule and the shared
				// globals.
				return this.DoBuffer(buffer, filename, expansion);
			}
			
			// 外部からの変数を渡す（Scriptから使えるように登録）
			SetExpansion(expansion);

			// Only the caller's expansion is applied here; scmodule and the shared globals from
			// the first DoBuffer remain.
			if (null == buffer)
			{
				return null;
			}

			// Lua実行
			object obj;
			if (! _lua.doBuffer(buffer, filename, out obj))
			{
				return new SPResult_Error();
			}
			return obj;
		}

		// =====================================
		//	指定されたファイルをLuaで実行する。
		// =====================================
		public object DoFile(string filename, Dictionary<string, object> expansion = null, bool fileNotFoundError = true)
		{
			byte[] buffer = LuaState.loadBufferFromFile(filename);
			if (null == buffer)
			{
				if (fileNotFoundError)
				{
					LuaState.OnFatalError (String.Format ("Can't find {0}", filename));
				}
				return new SPResult_FileNotFound();
			}

			return this.DoBuffer (buffer, filename, expansion);
		}

		// =====================================
		//	外部コードから渡したいオブジェクトを登録する。
		// =====================================
		public bool SetExpansion(Dictionary<string, object> expansion)
		{
			// Returns false when no state exists yet or nothing was given; existing globals with
			// the same key are overwritten.
			if (_lua == null || expansion == null)
			{
				return false;
			}

			foreach (KeyValuePair<string, object> kv in expansion)
			{
				_lua [kv.Key] = kv.Value;
			}

			return true;
		}
		
		// =====================================
		//	GameObjectをこのLua用に関連付け登録する。
		// =====================================
		public bool AssociateObject(UnityEngine.Object  obj)
		{
			if (_lua == null)
			{
				return false;
			}

			return _lua.associateObject(obj);
		}
		
		// =====================================
		//	GameObjectをこのLua用の関連付けを解除する。
		// =====================================
		public bool UnassociateObject(UnityEngine.Object  obj)
		{
			if (_lua == null)
			{
				return false;
			}

			return _lua.unassociateObject(obj);
		}

		//	===== 非公開 =====
		// 例外を見やすく整理する。
		protected static string formatException(Exception e, string function)
		{
			// Debug builds prefix the function name and append the stack trace; other builds
			// return only the message.
			if (UnityEngine.Debug.isDebugBuild)
			{
				string msg = function != null ? "[" + function + "] " : string.Empty;
				msg += e.Message + "\n" + e.StackTrace;

				return msg;
			}
			else
			{
				// リリース用ならば、メッセージのみ表示。StackTraceは表示しない。
				return e.Message;
			}
		}

		// require処理が必要ならば、true。ただのファイル読み込みならば、false。
		public static byte[] LoadBuffer(string filename, bool require, bool fileNotFoundError)
		{
			// In require mode, the returned buffer is a small Lua chunk that calls require, not
			// the file's contents.
			if (filename == null)
			{
				// filename is null.
				if (fileNotFoundError)
				{
					LuaState.OnFatalError("Filename is null");
				}
				return null;
			}

			byte[] buffer;

			if (! require)
			{
				buffer = LuaState.loadBufferFromFile(filename);
			}
			else if (LuaState.loadFileExists(filename))
			{
				// requireで処理。
				string script = "require('" + filename.Replace("\\", "\\\\").Replace("'", "\\'") + "')";
				// Encoding.ASCII replaces non-ASCII characters with '?', so such names change in
				// the chunk.
				buffer = Encoding.ASCII.GetBytes(script);
			}
			else
			{
				buffer = null;
			}

			if (buffer == null)
			{
				if (fileNotFoundError)
				{
					LuaState.OnFatalError(string.Format("Can't find {0}", filename));
				}
				return null;
			}

			return buffer;
		}

		// ScriptModuleが作れるところまで、がんばって作る。
		public static ScriptModule CreateScriptModule(ScriptModule scriptModule, string filename, bool fileNotFoundError, out byte[] outBuffer, out bool outCreatedScriptModule, out bool outPackageLoaded)
		{
			outCreatedScriptModule = false;
			outPackageLoaded = false;
			
			// Three cases: with no module, plain file bytes are loaded and a new empty module is
			// returned. An existing module with a filename returns at once if the package is
			// already loaded, otherwise gets a require chunk. An existing module with an empty
			// filename is returned with no buffer.
			if (null == scriptModule || !string.IsNullOrEmpty(filename))
			{
				// 既にパッケージがロード済みならば、そのまま返す。
				if (null != scriptModule && null != scriptModule.Lua && scriptModule.Lua.packageLoaded (filename))
				{
					outPackageLoaded = true;
					outBuffer = null;
					return scriptModule;
				}

				// バッファを取得
				outBuffer = LoadBuffer(filename, null != scriptModule, fileNotFoundError);
				if (null == outBuffer)
				{
					// エラー表示は、LoadBuffer()内で行っている。
					return null;
				}
			}
			else
			{
				outBuffer = null;
			}

			if (null != scriptModule)
			{
				return scriptModule;
			}

			// 新しくScriptModuleを作る。
			outCreatedScriptModule = true;
			// The new module has no Lua state yet; the caller must run outBuffer, for example with
			// DoBuffer.
			return new ScriptModule();
		}
	}
}
