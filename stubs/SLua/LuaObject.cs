// Stand-in for SLua (LuaObject and helpers): the argument/result helpers and type-table building that binder classes inherit.
using System;
using System.Linq;
using System.Reflection;
using LuaInterface;
using MoonSharp.Interpreter;

namespace SLua
{
	public class LuaObject
	{
		public static bool DoNotBind;
		public static bool SilentIL2CPP;

		static LuaFrame F(IntPtr l)
		{
			return LuaFrame.Of(l);
		}

		protected static void pushValue(IntPtr l, object o)
		{
			F(l).push(LuaInterop.ToLua(F(l).script, o));
		}

		protected static void pushVar(IntPtr l, object o)
		{
			pushValue(l, o);
		}

		// Pushes an error handler; returns its stack index.
		protected static int pushTry(IntPtr l)
		{
			F(l).push(DynValue.NewCallback((ctx, args) => args[0]));
			return F(l).stack.Count;
		}

		// false (and default) when the value at p is not a T.
		protected static bool checkType<T>(IntPtr l, int p, out T v)
		{
			DynValue d = F(l).at(p);
			if (d.IsNil() || !fits(d, typeof(T)))
			{
				v = default(T);
				return false;
			}
			v = (T)(typeof(T) == typeof(object) ? LuaInterop.ToCs(d) : d.ToObject(typeof(T)));
			return true;
		}

		// Raises a Lua error when the value at p does not convert to T.
		protected static void checkValueType<T>(IntPtr l, int p, out T v)
		{
			v = (T)F(l).at(p).ToObject(typeof(T));
		}

		// The values from p to the top as one array.
		protected static void checkValueParams<T>(IntPtr l, int p, out T[] v)
		{
			LuaFrame f = F(l);
			v = f.stack.Skip(p - 1).Select(d => (T)d.ToObject(typeof(T))).ToArray();
		}

		protected static object checkSelf(IntPtr l)
		{
			return LuaInterop.ToCs(F(l).at(1));
		}

		// Whether the arguments from 'from' to 'total' fit the types (the last one repeating when isParams).
		protected static bool matchType(IntPtr l, int total, int from, bool isParams, params Type[] types)
		{
			int n = total - from + 1;
			int fixedCount = isParams ? types.Length - 1 : types.Length;
			if (isParams ? n < fixedCount : n != fixedCount) return false;
			for (int i = 0; i < n; i++)
			{
				if (!fits(F(l).at(from + i), types[Math.Min(i, types.Length - 1)])) return false;
			}
			return true;
		}

		static bool fits(DynValue v, Type t)
		{
			if (t == typeof(object)) return true;
			object o = LuaInterop.ToCs(v);
			if (o == null) return !t.IsValueType;
			if (v.Type == DataType.Number) return t.IsPrimitive && t != typeof(bool) || t.IsEnum;
			return t.IsInstanceOfType(o);
		}

		// ---- type tables: getTypeTable, addMember..., createTypeMetatable ----

		protected static void getTypeTable(IntPtr l, string name, int methodCount, int propertyCount)
		{
			LuaFrame f = F(l);
			f.typeName = name;
			f.typeTable = new Table(f.script);
		}

		protected static void addMember(IntPtr l, LuaCSFunction func, bool instance)
		{
			addMember(l, func, func.Method.Name, instance);
		}

		// Static members go on the type table. Instances of the bound type reach Lua as userdata whose
		// public members are read by reflection, so instance members need no entry here.
		protected static void addMember(IntPtr l, LuaCSFunction func, string name, bool instance)
		{
			LuaFrame f = F(l);
			if (!instance) f.typeTable.Set(name, LuaFrame.Function(f.state, func));
		}

		// Properties: the binders give only instance ones, read through reflection like the other instance members.
		protected static void addMember(IntPtr l, string name, LuaCSFunction get, LuaCSFunction set, bool instance)
		{
		}

		protected static void createTypeMetatable(IntPtr l, Type self)
		{
			createTypeMetatable(l, null, self);
		}

		// Finishes the type table: calling it runs the constructor (type table as argument 1); it is
		// kept in the registry under its name and set as that global path.
		protected static void createTypeMetatable(IntPtr l, LuaCSFunction con, Type self)
		{
			LuaFrame f = F(l);
			Table t = f.typeTable;
			t.MetaTable = new Table(f.script);
			if (con != null) t.MetaTable.Set("__call", LuaFrame.Function(f.state, con));
			LuaInterop.TypeOfTable.Remove(t);
			LuaInterop.TypeOfTable.Add(t, self);
			f.script.Registry.Set(f.typeName, DynValue.NewTable(t));
			string[] keys = f.typeName.Split('.');
			Table parent = f.script.Globals;
			for (int i = 0; i < keys.Length - 1; i++)
			{
				DynValue v = parent.Get(keys[i]);
				if (v.IsNil() && parent.MetaTable != null) v = f.script.Call(parent.MetaTable.Get("__index"), parent, keys[i]);
				if (v.Type != DataType.Table)
				{
					v = DynValue.NewTable(f.script);
					parent.Set(keys[i], v);
				}
				parent = v.Table;
			}
			parent.Set(keys[keys.Length - 1], DynValue.NewTable(t));
			f.typeTable = null;
		}

		protected static void createAlias(IntPtr l, string name, string alias)
		{
			LuaFrame f = F(l);
			f.script.Globals.Set(alias, f.script.Registry.Get(name));
		}
	}

	// Hands binders the C# object behind a userdata.
	public class ObjectCache
	{
		static readonly ObjectCache _cache = new ObjectCache();

		public static ObjectCache get(IntPtr l)
		{
			return _cache;
		}

		public object get(IntPtr l, int p)
		{
			DynValue v = LuaFrame.Of(l).at(p);
			return v.Type == DataType.UserData ? v.UserData.Object : null;
		}
	}

	// A type whose static members are reached through LuaVarObject.
	public class LuaClassObject
	{
		public readonly Type type;

		public LuaClassObject(Type type)
		{
			this.type = type;
		}
	}

	// Member access by name on any object (argument 2 is the name, 3 the value to set).
	public class LuaVarObject : LuaObject
	{
		public static bool ForceAccessMember;
		public static bool SilentLuaIndex;

		public static int luaIndexEx(IntPtr l, object o, bool forceAccess, bool silent)
		{
			LuaFrame f = LuaFrame.Of(l);
			DynValue key = f.at(2);
			DynValue ud = userdata(o);
			DynValue v = ud.UserData.Descriptor.Index(f.script, ud.UserData.Object, key, true);
			if (v == null && (forceAccess || ForceAccessMember))
			{
				MemberInfo m = member(o, key.CastToString());
				if (m is FieldInfo) v = LuaInterop.ToLua(f.script, ((FieldInfo)m).GetValue(ud.UserData.Object));
				if (m is PropertyInfo) v = LuaInterop.ToLua(f.script, ((PropertyInfo)m).GetValue(ud.UserData.Object));
			}
			if (v == null && !(silent || SilentLuaIndex)) LuaDLL.luaL_error(l, "no member '" + key.CastToString() + "' in " + ud.UserData.Descriptor.Name);
			f.push(v ?? DynValue.Nil);
			return 1;
		}

		public static int luaNewIndexEx(IntPtr l, object o, bool forceAccess)
		{
			LuaFrame f = LuaFrame.Of(l);
			DynValue key = f.at(2);
			DynValue ud = userdata(o);
			if (ud.UserData.Descriptor.SetIndex(f.script, ud.UserData.Object, key, f.at(3), true)) return 0;
			MemberInfo m = forceAccess || ForceAccessMember ? member(o, key.CastToString()) : null;
			Type mt = m is FieldInfo ? ((FieldInfo)m).FieldType : m is PropertyInfo ? ((PropertyInfo)m).PropertyType : null;
			if (mt == null) return LuaDLL.luaL_error(l, "no member '" + key.CastToString() + "' to set");
			object value = f.at(3).ToObject(mt);
			if (m is FieldInfo) ((FieldInfo)m).SetValue(ud.UserData.Object, value);
			else ((PropertyInfo)m).SetValue(ud.UserData.Object, value);
			return 0;
		}

		static DynValue userdata(object o)
		{
			var c = o as LuaClassObject;
			return c != null ? UserData.CreateStatic(c.type) : UserData.Create(o);
		}

		static MemberInfo member(object o, string name)
		{
			var c = o as LuaClassObject;
			Type t = c != null ? c.type : o.GetType();
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | (c != null ? BindingFlags.Static : BindingFlags.Instance);
			return t.GetMember(name, MemberTypes.Field | MemberTypes.Property, flags).FirstOrDefault();
		}
	}
}
