// Stand-in for SLua (LuaVar, LuaFunction, LuaTable): C# handles on Lua functions and tables of a MoonSharp script.
using System;
using System.Linq;
using MoonSharp.Interpreter;

namespace SLua
{
	// Marks C# collections that Lua scripts index from 1.
	public interface ILuaTable { }

	public class LuaVar
	{
		internal readonly DynValue value;

		internal LuaVar(DynValue value)
		{
			this.value = value;
		}

		internal Script owner
		{
			get { return value.Type == DataType.Table ? value.Table.OwnerScript : value.Type == DataType.Function ? value.Function.OwnerScript : null; }
		}
	}

	public class LuaFunction : LuaVar
	{
		internal LuaFunction(DynValue value) : base(value) { }

		// Runs the function; a Lua error is thrown as an exception carrying the script position.
		public object call(params object[] args)
		{
			Script s = owner ?? new Script(CoreModules.None);
			DynValue[] a = args == null ? new DynValue[0] : args.Select(o => LuaInterop.ToLua(s, o)).ToArray();
			try
			{
				return LuaInterop.ToCs(s.Call(value, a));
			}
			catch (InterpreterException e)
			{
				throw new Exception(e.DecoratedMessage ?? e.Message, e);
			}
		}
	}

	public class LuaTable : LuaVar
	{
		internal LuaTable(DynValue value) : base(value) { }

		public object this[string key]
		{
			get { return LuaInterop.ToCs(value.Table.Get(key)); }
			set { this.value.Table.Set(key, LuaInterop.ToLua(owner, value)); }
		}

		public object this[int index]
		{
			get { return LuaInterop.ToCs(value.Table.Get(index)); }
			set { this.value.Table.Set(index, LuaInterop.ToLua(owner, value)); }
		}

		// Number of entries (key/value pairs).
		public int getCount()
		{
			return value.Table.Pairs.Count();
		}
	}
}
