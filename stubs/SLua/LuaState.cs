// Stand-in for SLua (LuaState, LuaSvr): a Lua state is a MoonSharp script; scripts come from the loader delegate, C# types are reached by full name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using LuaInterface;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;

namespace SLua
{
	public class LuaState : IDisposable
	{
		public delegate byte[] LoaderDelegateType(string fn);
		public delegate bool FileExistsDelegateType(string fn);
		public enum CallBindNotFoundType { None }

		// Where scripts (and require'd modules) come from.
		public static LoaderDelegateType LoaderDelegate;
		public static FileExistsDelegateType FileExistsDelegate;
		public static bool DefaultEnableAutoBind = true;
		public bool EnableAutoBind;

		internal Script script;
		internal IntPtr L;
		readonly HashSet<object> _associated = new HashSet<object>();
		static List<KeyValuePair<string[], MethodInfo[]>> _bindLists;

		public LuaState()
		{
			LuaInterop.Init();
			script = new Script(CoreModules.Preset_Complete);
			script.Options.DebugPrint = s => log(s, false);
			script.Options.ScriptLoader = new Loader();
			LuaInterop.SetResolver(script.Globals, "");
			script.Globals["import"] = DynValue.NewCallback((ctx, args) => { LuaInterop.Import(script, args.AsType(0, "import", DataType.String).String); return DynValue.Nil; });
			EnableAutoBind = DefaultEnableAutoBind;
			// L comes from LuaFrame, not from a native Lua library as in SLua.
			L = LuaFrame.Open(this);
		}

		public bool validHandle
		{
			get { return script != null; }
		}

		// Global value by dotted path ("a.b.c").
		public object this[string path]
		{
			get
			{
				DynValue v = DynValue.NewTable(script.Globals);
				foreach (string key in path.Split('.'))
				{
					if (v.Type != DataType.Table) return null;
					v = v.Table.Get(key);
				}
				return LuaInterop.ToCs(v);
			}
			set
			{
				string[] keys = path.Split('.');
				Table t = script.Globals;
				for (int i = 0; i < keys.Length - 1; i++)
				{
					DynValue v = t.Get(keys[i]);
					if (v.Type != DataType.Table) throw new InvalidOperationException("not a table: " + keys[i] + " in " + path);
					t = v.Table;
				}
				t.Set(keys[keys.Length - 1], LuaInterop.ToLua(script, value));
			}
		}

		public LuaFunction getFunction(string key)
		{
			return this[key] as LuaFunction;
		}

		// Runs a chunk; a Lua or C# error is logged and gives false.
		public bool doBuffer(byte[] bytes, string fn, out object ret)
		{
			ret = null;
			try
			{
				ret = LuaInterop.ToCs(script.DoString(Encoding.UTF8.GetString(LuaTools.DeleteBOM(bytes)), null, fn));
				return true;
			}
			catch (InterpreterException e)
			{
				log(e.DecoratedMessage ?? e.Message, true);
			}
			catch (Exception e)
			{
				log("[" + fn + "] " + e, true);
			}
			return false;
		}

		public object doString(string str)
		{
			object ret;
			doBuffer(Encoding.UTF8.GetBytes(str), "chunk", out ret);
			return ret;
		}

		public object doFile(string fn)
		{
			byte[] bytes = loadBufferFromFile(fn);
			if (bytes == null)
			{
				OnFatalError("Can't find " + fn);
				return null;
			}
			object ret;
			doBuffer(bytes, fn, out ret);
			return ret;
		}

		public bool packageLoaded(string name)
		{
			DynValue package = script.Globals.Get("package");
			return package.Type == DataType.Table && package.Table.Get("loaded").Type == DataType.Table && !package.Table.Get("loaded").Table.Get(name).IsNil();
		}

		// Objects whose life is tied to this state.
		public bool associateObject(object obj)
		{
			return _associated.Add(obj);
		}

		public bool unassociateObject(object obj)
		{
			return _associated.Remove(obj);
		}

		// Runs the reg methods of the bind lists ("." = all) that SLua-namespace classes offer through
		// getBindList()/getBindLists().
		public void callBind(string[] paths, CallBindNotFoundType notFound)
		{
			foreach (string path in paths)
			{
				foreach (KeyValuePair<string[], MethodInfo[]> kv in bindLists())
				{
					string name = string.Join(".", kv.Key);
					if (path != "." && path != name && !name.StartsWith(path + ".")) continue;
					foreach (MethodInfo reg in kv.Value) reg.Invoke(null, new object[] { L });
				}
			}
		}

		static List<KeyValuePair<string[], MethodInfo[]>> bindLists()
		{
			if (_bindLists != null) return _bindLists;
			var lists = new List<KeyValuePair<string[], MethodInfo[]>>();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic) continue;
				Type[] ts;
				try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
				foreach (Type t in ts)
				{
					if (t == null || t.Namespace != "SLua") continue;
					MethodInfo one = t.GetMethod("getBindList", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
					MethodInfo many = t.GetMethod("getBindLists", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
					if (one != null && one.ReturnType == typeof(KeyValuePair<string[], MethodInfo[]>)) lists.Add((KeyValuePair<string[], MethodInfo[]>)one.Invoke(null, null));
					if (many != null && many.ReturnType == typeof(List<KeyValuePair<string[], MethodInfo[]>>)) lists.AddRange((List<KeyValuePair<string[], MethodInfo[]>>)many.Invoke(null, null));
				}
			}
			return _bindLists = lists;
		}

		public static byte[] loadBufferFromFile(string fn)
		{
			return LoaderDelegate != null ? LoaderDelegate(fn) : null;
		}

		public static bool loadFileExists(string fn)
		{
			return FileExistsDelegate != null ? FileExistsDelegate(fn) : loadBufferFromFile(fn) != null;
		}

		public static void OnFatalError(string msg)
		{
			log(msg, true);
		}

		public static LuaState get(IntPtr l)
		{
			LuaFrame f = LuaFrame.Of(l);
			return f != null ? f.state : null;
		}

		public void Dispose()
		{
			if (script == null) return;
			LuaFrame.Close(L);
			script = null;
			_associated.Clear();
		}

		internal static void log(string msg, bool error)
		{
			if (error) UnityEngine.Debug.LogError("[SLua] " + msg);
			else UnityEngine.Debug.Log(msg);
		}

		// require: module names go to the loader delegates as they are.
		class Loader : IScriptLoader
		{
			public object LoadFile(string file, Table globalContext)
			{
				byte[] bytes = loadBufferFromFile(file);
				return bytes == null ? null : Encoding.UTF8.GetString(LuaTools.DeleteBOM(bytes));
			}

			public string ResolveFileName(string filename, Table globalContext)
			{
				return filename;
			}

			public string ResolveModuleName(string modname, Table globalContext)
			{
				return loadFileExists(modname) ? modname : null;
			}
		}
	}

	public class LuaSvr
	{
		public LuaState luaState;

		// A fresh state with every bind list registered; runs main when given.
		public object start(string main)
		{
			luaState = new LuaState();
			luaState.callBind(new[] { "." }, LuaState.CallBindNotFoundType.None);
			// Returns the chunk's own result; SLua's LuaSvr.start also calls the global function
			// main afterwards and returns its result.
			return main == null ? null : luaState.doFile(main);
		}

		public void Dispose()
		{
			if (luaState != null) luaState.Dispose();
			luaState = null;
		}
	}
}
