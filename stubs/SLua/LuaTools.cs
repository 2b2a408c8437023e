// Stand-in for SLua (LuaTools): turns Lua tables into plain C# containers and back, strips a BOM, dumps values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MoonSharp.Interpreter;

namespace SLua
{
	public class LuaTools
	{
		// Makes a value usable apart from the Lua state it came from: a table becomes a List<object>
		// (keys 1..n) or a Dictionary<object, object>, nested tables and several results likewise; nil stays null.
		public static object NormalizeObject(object obj, string name)
		{
			var results = obj as object[];
			if (results != null) return results.Select(o => NormalizeObject(o, name)).ToArray();
			var t = obj as LuaTable;
			if (t == null) return obj;
			var pairs = t.value.Table.Pairs.ToList();
			int n = t.value.Table.Length;
			if (n > 0 && n == pairs.Count)
			{
				var list = new List<object>(n);
				for (int i = 1; i <= n; i++) list.Add(NormalizeObject(LuaInterop.ToCs(t.value.Table.Get(i)), name));
				return list;
			}
			var dict = new Dictionary<object, object>();
			foreach (TablePair p in pairs) dict[LuaInterop.ToCs(p.Key)] = NormalizeObject(LuaInterop.ToCs(p.Value), name);
			return dict;
		}

		// A C# dictionary or list (or other sequence) as a Lua table of the state: lists from index 1.
		public static LuaTable TableizeObject(LuaState ls, object obj)
		{
			if (obj == null || obj is string) return null;
			var lt = obj as LuaTable;
			if (lt != null) return lt;
			var t = new Table(ls.script);
			var dict = obj as IDictionary;
			var seq = obj as IEnumerable;
			if (dict != null)
			{
				foreach (DictionaryEntry e in dict) t.Set(LuaInterop.ToLua(ls.script, e.Key), LuaInterop.ToLua(ls.script, e.Value));
			}
			else if (seq != null)
			{
				foreach (object o in seq) t.Append(LuaInterop.ToLua(ls.script, o));
			}
			else
			{
				return null;
			}
			return new LuaTable(DynValue.NewTable(t));
		}

		public static void VarDump(object obj)
		{
			var sb = new StringBuilder();
			dump(sb, obj, 0);
			LuaState.log(sb.ToString(), false);
		}

		static void dump(StringBuilder sb, object obj, int depth)
		{
			obj = NormalizeObject(obj, "VarDump");
			string pad = new string(' ', depth * 2);
			var dict = obj as IDictionary;
			var list = obj as IList;
			if (dict != null || list != null)
			{
				sb.Append(dict != null ? "{\n" : "[\n");
				if (dict != null) foreach (DictionaryEntry e in dict) { sb.Append(pad + "  " + e.Key + " = "); dump(sb, e.Value, depth + 1); sb.Append("\n"); }
				else foreach (object o in list) { sb.Append(pad + "  "); dump(sb, o, depth + 1); sb.Append("\n"); }
				sb.Append(pad + (dict != null ? "}" : "]"));
			}
			else
			{
				sb.Append(obj == null ? "nil" : obj is string ? "\"" + obj + "\"" : obj + " (" + obj.GetType().Name + ")");
			}
		}

		public static byte[] DeleteBOM(byte[] data)
		{
			if (data == null || data.Length < 3 || data[0] != 0xEF || data[1] != 0xBB || data[2] != 0xBF) return data;
			var ret = new byte[data.Length - 3];
			Array.Copy(data, 3, ret, 0, ret.Length);
			return ret;
		}
	}
}
