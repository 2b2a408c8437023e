// Stand-in for SLua (LuaInterface.LuaDLL): the Lua C API calls that binders make, on a value stack per C-function call over MoonSharp.
using System;
using System.Collections.Generic;
using System.Text;
using MoonSharp.Interpreter;
using SLua;

namespace LuaInterface
{
	public delegate int LuaCSFunction(IntPtr luaState);

	public enum LuaTypes
	{
		LUA_TNIL = 0,
		LUA_TBOOLEAN = 1,
		LUA_TNUMBER = 3,
		LUA_TSTRING = 4,
		LUA_TTABLE = 5,
		LUA_TFUNCTION = 6,
		LUA_TUSERDATA = 7,
		LUA_TTHREAD = 8,
	}

	public class LuaIndexes
	{
		public static int LUA_REGISTRYINDEX = -10000;
	}

	// What an IntPtr "lua_State*" stands for here: a state and the value stack of one C-function call
	// (or of a bind run).
	internal class LuaFrame
	{
		static readonly Dictionary<IntPtr, LuaFrame> _frames = new Dictionary<IntPtr, LuaFrame>();
		static long _next;

		public readonly LuaState state;
		public readonly List<DynValue> stack = new List<DynValue>();
		public Table typeTable;          // the type table that getTypeTable began
		public string typeName;

		LuaFrame(LuaState state)
		{
			this.state = state;
		}

		public Script script
		{
			get { return state.script; }
		}

		public static IntPtr Open(LuaState state)
		{
			lock (_frames)
			{
				var l = new IntPtr(++_next);
				_frames[l] = new LuaFrame(state);
				return l;
			}
		}

		public static void Close(IntPtr l)
		{
			lock (_frames) _frames.Remove(l);
		}

		public static LuaFrame Of(IntPtr l)
		{
			lock (_frames)
			{
				LuaFrame f;
				return _frames.TryGetValue(l, out f) ? f : null;
			}
		}

		public int abs(int i)
		{
			return i > 0 ? i - 1 : stack.Count + i;
		}

		public DynValue at(int i)
		{
			if (i == LuaIndexes.LUA_REGISTRYINDEX) return DynValue.NewTable(script.Registry);
			int a = abs(i);
			return a >= 0 && a < stack.Count ? stack[a] : DynValue.Nil;
		}

		public void push(DynValue v)
		{
			stack.Add(v);
		}

		public DynValue pop()
		{
			DynValue v = stack[stack.Count - 1];
			stack.RemoveAt(stack.Count - 1);
			return v;
		}

		// A C function as a Lua value: each call gets its own frame holding the arguments; the
		// function's return count picks the results off the top.
		public static DynValue Function(LuaState state, LuaCSFunction f)
		{
			return DynValue.NewCallback((ctx, args) =>
			{
				IntPtr l = Open(state);
				try
				{
					LuaFrame fr = Of(l);
					for (int i = 0; i < args.Count; i++) fr.push(args[i]);
					int n = f(l);
					if (n == 0) return DynValue.Void;
					if (n == 1) return fr.at(-1);
					return DynValue.NewTuple(fr.stack.GetRange(fr.stack.Count - n, n).ToArray());
				}
				finally
				{
					Close(l);
				}
			}, f.Method.Name);
		}
	}

	public class LuaDLL
	{
		static LuaFrame F(IntPtr l)
		{
			return LuaFrame.Of(l);
		}

		public static LuaTypes lua_type(IntPtr l, int i)
		{
			switch (F(l).at(i).Type)
			{
				case DataType.Boolean: return LuaTypes.LUA_TBOOLEAN;
				case DataType.Number: return LuaTypes.LUA_TNUMBER;
				case DataType.String: return LuaTypes.LUA_TSTRING;
				case DataType.Table: return LuaTypes.LUA_TTABLE;
				case DataType.Function:
				case DataType.ClrFunction: return LuaTypes.LUA_TFUNCTION;
				case DataType.UserData: return LuaTypes.LUA_TUSERDATA;
				case DataType.Thread: return LuaTypes.LUA_TTHREAD;
				default: return LuaTypes.LUA_TNIL;
			}
		}

		// Raises a Lua error (does not return).
		public static int luaL_error(IntPtr l, string message)
		{
			throw new ScriptRuntimeException(message);
		}

		public static void luaL_checktype(IntPtr l, int i, LuaTypes t)
		{
			LuaTypes got = lua_type(l, i);
			if (got != t) luaL_error(l, string.Format("bad argument #{0} ({1} expected, got {2})", i, t, got));
		}

		public static int lua_gettop(IntPtr l)
		{
			return F(l).stack.Count;
		}

		public static void lua_pop(IntPtr l, int n)
		{
			List<DynValue> s = F(l).stack;
			s.RemoveRange(s.Count - n, n);
		}

		public static void lua_remove(IntPtr l, int i)
		{
			F(l).stack.RemoveAt(F(l).abs(i));
		}

		public static bool lua_isnil(IntPtr l, int i)
		{
			return lua_type(l, i) == LuaTypes.LUA_TNIL;
		}

		public static bool lua_toboolean(IntPtr l, int i)
		{
			return F(l).at(i).CastToBool();
		}

		public static string lua_tostring(IntPtr l, int i)
		{
			return F(l).at(i).CastToString();
		}

		public static byte[] lua_tobstring(IntPtr l, int i)
		{
			string s = lua_tostring(l, i);
			return s == null ? null : Encoding.UTF8.GetBytes(s);
		}

		public static int lua_rawlen(IntPtr l, int i)
		{
			DynValue v = F(l).at(i);
			return v.Type == DataType.Table ? v.Table.Length : v.Type == DataType.String ? Encoding.UTF8.GetByteCount(v.String) : 0;
		}

		public static void luaS_pushinteger(IntPtr l, int n)
		{
			F(l).push(DynValue.NewNumber(n));
		}

		public static void lua_pushlstring(IntPtr l, byte[] str, int size)
		{
			F(l).push(DynValue.NewString(Encoding.UTF8.GetString(str, 0, size)));
		}

		public static void lua_pushvalue(IntPtr l, int i)
		{
			F(l).push(F(l).at(i));
		}

		public static void lua_pushcfunction(IntPtr l, LuaCSFunction f)
		{
			F(l).push(LuaFrame.Function(F(l).state, f));
		}

		public static void lua_getglobal(IntPtr l, string name)
		{
			F(l).push(F(l).script.Globals.Get(name));
		}

		// t[k] of the table at i; in the registry a type's full name also finds the type's table.
		public static void lua_getfield(IntPtr l, int i, string k)
		{
			LuaFrame f = F(l);
			DynValue t = f.at(i);
			DynValue v = t.Type == DataType.Table ? t.Table.Get(k) : DynValue.Nil;
			if (v.IsNil() && i == LuaIndexes.LUA_REGISTRYINDEX) v = LuaInterop.Resolve(f.script, k);
			f.push(v);
		}

		// t[k] = top of the stack (popped), for the table at i.
		public static void lua_setfield(IntPtr l, int i, string k)
		{
			LuaFrame f = F(l);
			DynValue t = f.at(i);
			DynValue v = f.pop();
			if (t.Type != DataType.Table) luaL_error(l, "attempt to index a " + t.Type.ToLuaTypeString() + " value");
			t.Table.Set(k, v);
		}

		// Calls the function below the nargs arguments; on an error leaves the message and returns 2.
		public static int lua_pcall(IntPtr l, int nargs, int nresults, int errfunc)
		{
			LuaFrame f = F(l);
			int fi = f.stack.Count - nargs - 1;
			DynValue fn = f.stack[fi];
			DynValue[] args = f.stack.GetRange(fi + 1, nargs).ToArray();
			f.stack.RemoveRange(fi, nargs + 1);
			try
			{
				DynValue r = f.script.Call(fn, args);
				DynValue[] rs = r.Type == DataType.Tuple ? r.Tuple : r.Type == DataType.Void ? new DynValue[0] : new[] { r };
				int n = nresults < 0 ? rs.Length : nresults;
				for (int i = 0; i < n; i++) f.push(i < rs.Length ? rs[i] : DynValue.Nil);
				return 0;
			}
			catch (InterpreterException e)
			{
				f.push(DynValue.NewString(e.DecoratedMessage ?? e.Message));
				return 2;
			}
		}
	}
}
