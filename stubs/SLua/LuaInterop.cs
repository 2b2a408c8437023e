// Stand-in for SLua (C# <-> Lua bridge): value conversion, type lookup by name and member visibility, over the MoonSharp interpreter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Interop.RegistrationPolicies;

namespace SLua
{
	internal static class LuaInterop
	{
		static Dictionary<string, Type> _types;                       // public top-level types by full name
		static Dictionary<string, List<Type>> _namespaces;            // namespace (and every prefix of one) -> its types
		internal static readonly ConditionalWeakTable<Table, Type> TypeOfTable = new ConditionalWeakTable<Table, Type>();
		static readonly HashSet<Type> _delegateTypes = new HashSet<Type>();

		static LuaInterop()
		{
			// MoonSharp takes the UnityEngine stand-in for Unity and prints a failure setting up its
			// Unity asset loader (never used here: LuaState sets its own loader); keep that quiet.
			TextWriter o = Console.Out, e = Console.Error;
			Console.SetOut(TextWriter.Null);
			Console.SetError(TextWriter.Null);
			try { RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle); }
			finally { Console.SetOut(o); Console.SetError(e); }
			UserData.RegistrationPolicy = new Policy();
			var conv = Script.GlobalOptions.CustomConverters;
			conv.SetScriptToClrCustomConversion(DataType.Table, typeof(object), ToCs);
			conv.SetScriptToClrCustomConversion(DataType.Table, typeof(LuaTable), v => new LuaTable(v));
			conv.SetScriptToClrCustomConversion(DataType.Table, typeof(Type), v => { Type t; return TypeOfTable.TryGetValue(v.Table, out t) ? t : null; });
			foreach (DataType dt in new[] { DataType.Function, DataType.ClrFunction })
			{
				conv.SetScriptToClrCustomConversion(dt, typeof(object), v => new LuaFunction(v));
				conv.SetScriptToClrCustomConversion(dt, typeof(LuaFunction), v => new LuaFunction(v));
			}
			conv.SetClrToScriptCustomConversion(typeof(LuaTable), (s, o) => ((LuaVar)o).value);
			conv.SetClrToScriptCustomConversion(typeof(LuaFunction), (s, o) => ((LuaVar)o).value);
		}

		internal static void Init() { }

		public static DynValue ToLua(Script s, object o)
		{
			if (o == null) return DynValue.Nil;
			var v = o as LuaVar;
			if (v != null) return v.value;
			var t = o as Type;
			Table tt = t != null && !t.ContainsGenericParameters ? TypeTable(s, t) : null;
			if (tt != null) return DynValue.NewTable(tt);
			return DynValue.FromObject(s, o);
		}

		// Lua value -> C#: numbers are double, tables LuaTable, functions LuaFunction, several results object[].
		public static object ToCs(DynValue v)
		{
			switch (v.Type)
			{
				case DataType.Nil:
				case DataType.Void: return null;
				case DataType.Boolean: return v.Boolean;
				case DataType.Number: return v.Number;
				case DataType.String: return v.String;
				case DataType.Table: Type t; return TypeOfTable.TryGetValue(v.Table, out t) ? (object)t : new LuaTable(v);
				case DataType.Function:
				case DataType.ClrFunction: return new LuaFunction(v);
				case DataType.UserData: return v.UserData.Object ?? v.UserData.Descriptor.Type;   // static userdata: its type
				case DataType.Tuple:
					if (v.Tuple.Length == 0) return null;
					if (v.Tuple.Length == 1) return ToCs(v.Tuple[0]);
					return v.Tuple.Select(ToCs).ToArray();
				default: return v.ToObject();
			}
		}

		// ---- C# types reached from Lua by their full names (SLua's bound types) ----

		static void scanTypes()
		{
			if (_types != null) return;
			var types = new Dictionary<string, Type>();
			var namespaces = new Dictionary<string, List<Type>>();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic) continue;
				Type[] ts;
				try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
				foreach (Type t in ts)
				{
					if (t == null || !t.IsPublic || t.IsGenericTypeDefinition || t.FullName == null) continue;
					types[t.FullName] = t;
					string ns = t.Namespace ?? "";
					List<Type> list;
					if (!namespaces.TryGetValue(ns, out list)) namespaces[ns] = list = new List<Type>();
					list.Add(t);
					for (int i = ns.IndexOf('.'); i > 0; i = ns.IndexOf('.', i + 1))
					{
						if (!namespaces.ContainsKey(ns.Substring(0, i))) namespaces[ns.Substring(0, i)] = new List<Type>();
					}
				}
			}
			_namespaces = namespaces;
			_types = types;
		}

		// A name under a namespace prefix ("" for the globals): a type table, a namespace table, or nil.
		public static DynValue Resolve(Script s, string fullName)
		{
			scanTypes();
			Type t;
			Table tt;
			if (_types.TryGetValue(fullName, out t) && (tt = TypeTable(s, t)) != null) return DynValue.NewTable(tt);
			if (fullName.Length > 0 && _namespaces.ContainsKey(fullName)) return DynValue.NewTable(NamespaceTable(s, fullName + "."));
			return DynValue.Nil;
		}

		public static Table NamespaceTable(Script s, string prefix)
		{
			var t = new Table(s);
			SetResolver(t, prefix);
			return t;
		}

		public static void SetResolver(Table t, string prefix)
		{
			t.MetaTable = new Table(t.OwnerScript);
			t.MetaTable["__index"] = DynValue.NewCallback((ctx, args) =>
			{
				DynValue key = args[1];
				if (key.Type != DataType.String) return DynValue.Nil;
				DynValue v = Resolve(ctx.GetScript(), prefix + key.String);
				if (!v.IsNil()) args[0].Table.Set(key, v);
				return v;
			});
		}

		// import "Namespace": every type of the namespace becomes a global.
		public static void Import(Script s, string ns)
		{
			scanTypes();
			List<Type> list;
			if (!_namespaces.TryGetValue(ns, out list)) throw new ScriptRuntimeException("import: namespace '" + ns + "' not found");
			foreach (Type t in list)
			{
				Table tt = TypeTable(s, t);
				if (tt != null) s.Globals[t.Name] = tt;
			}
		}

		// One table per type and state (kept in the registry under the full name): static members through
		// MoonSharp's static userdata, calling it constructs. Null for a type MoonSharp cannot describe.
		public static Table TypeTable(Script s, Type type)
		{
			string key = type.FullName.Replace('+', '.');
			DynValue cached = s.Registry.Get(key);
			if (cached.Type == DataType.Table) return cached.Table;
			DynValue make = s.Registry.Get("slua.maketype");
			if (make.IsNil())
			{
				make = s.DoString("return function(ud) return setmetatable({}, {__index = ud, __newindex = ud, __call = function(_, ...) return ud.__new(...) end}) end");
				s.Registry.Set("slua.maketype", make);
			}
			DynValue ud = UserData.CreateStatic(type);
			if (ud == null) return null;
			Table t = s.Call(make, ud).Table;
			TypeOfTable.Add(t, type);
			s.Registry.Set(key, DynValue.NewTable(t));
			return t;
		}

		// ---- Lua functions passed where C# wants a delegate ----

		static void registerDelegate(Type type)
		{
			if (type.IsByRef) type = type.GetElementType();
			if (!typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters) return;
			lock (_delegateTypes)
			{
				if (!_delegateTypes.Add(type)) return;
			}
			Func<DynValue, object> make = v => MakeDelegate(type, new LuaFunction(v));
			Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function, type, make);
			Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.ClrFunction, type, make);
		}

		public static Delegate MakeDelegate(Type type, LuaFunction fn)
		{
			MethodInfo invoke = type.GetMethod("Invoke");
			ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
			Expression args = Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))));
			Expression body = Expression.Call(Expression.Constant(fn), typeof(LuaFunction).GetMethod("call", new[] { typeof(object[]) }), args);
			if (invoke.ReturnType == typeof(void)) body = Expression.Block(typeof(void), body);
			else body = Expression.Convert(Expression.Call(typeof(LuaInterop).GetMethod("Coerce"), body, Expression.Constant(invoke.ReturnType)), invoke.ReturnType);
			return Expression.Lambda(type, body, ps).Compile();
		}

		public static object Coerce(object o, Type type)
		{
			if (o == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(o)) return o;
			if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(o));
			return Convert.ChangeType(o, Nullable.GetUnderlyingType(type) ?? type);
		}

		// ---- which members Lua sees: public ones less [DoNotToLua], plus [LuaPublic] non-public ones ----

		class Policy : IRegistrationPolicy
		{
			public IUserDataDescriptor HandleRegistration(IUserDataDescriptor newDescriptor, IUserDataDescriptor oldDescriptor)
			{
				var d = newDescriptor as StandardUserDataDescriptor;
				if (d == null) return newDescriptor;
				if (typeof(IDictionary).IsAssignableFrom(d.Type)) d = new DictionaryDescriptor(d.Type, d.AccessMode);
				adjust(d);
				return d;
			}

			public bool AllowTypeAutoRegistration(Type type)
			{
				return true;
			}
		}

		// A dictionary with string keys: obj.key (and obj["key"]) read and write its entries first, as
		// SLua's reflection access does.
		class DictionaryDescriptor : StandardUserDataDescriptor
		{
			readonly Type _valueType = typeof(object);
			readonly bool _stringKeys = true;

			public DictionaryDescriptor(Type type, InteropAccessMode mode) : base(type, mode)
			{
				Type generic = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
				if (generic == null) return;
				_stringKeys = generic.GetGenericArguments()[0] == typeof(string);
				_valueType = generic.GetGenericArguments()[1];
			}

			public override DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing)
			{
				var d = obj as IDictionary;
				if (d != null && _stringKeys && index.Type == DataType.String && d.Contains(index.String)) return ToLua(script, d[index.String]);
				return base.Index(script, obj, index, isDirectIndexing);
			}

			public override bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing)
			{
				var d = obj as IDictionary;
				if (d == null || !_stringKeys || index.Type != DataType.String || HasMember(index.String)) return base.SetIndex(script, obj, index, value, isDirectIndexing);
				d[index.String] = value.ToObject(_valueType);
				return true;
			}
		}

		const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

		static bool marked(MemberInfo m)
		{
			if (m.IsDefined(typeof(LuaPublic), false) || m.IsDefined(typeof(DoNotToLua), false)) return true;
			var p = m as PropertyInfo;
			return p != null && p.GetAccessors(true).Any(a => a.IsDefined(typeof(LuaPublic), false));
		}

		static bool shown(MemberInfo m, MemberInfo accessor, bool isPublic)
		{
			if (accessor == null || m.IsDefined(typeof(DoNotToLua), false) || accessor.IsDefined(typeof(DoNotToLua), false)) return false;
			return isPublic || m.IsDefined(typeof(LuaPublic), false) || accessor.IsDefined(typeof(LuaPublic), false);
		}

		static void adjust(StandardUserDataDescriptor d)
		{
			var chain = new List<Type>();
			for (Type t = d.Type; t != null && t != typeof(object); t = t.BaseType) chain.Add(t);
			foreach (MemberInfo m in chain.SelectMany(t => t.GetMembers(Declared)))
			{
				var mi = m as MethodInfo;
				if (mi != null) foreach (ParameterInfo p in mi.GetParameters()) registerDelegate(p.ParameterType);
				if (m is PropertyInfo) registerDelegate(((PropertyInfo)m).PropertyType);
				if (m is FieldInfo) registerDelegate(((FieldInfo)m).FieldType);
			}
			var names = new HashSet<string>(chain.SelectMany(t => t.GetMembers(Declared)).Where(marked).Select(m => m.Name));
			foreach (string name in names)
			{
				d.RemoveMember(name);
				var signatures = new HashSet<string>();
				bool valueAdded = false;
				// most derived first: an override or a 'new' member hides the base one
				foreach (MemberInfo m in chain.SelectMany(t => t.GetMember(name, Declared)))
				{
					var mi = m as MethodInfo;
					var pi = m as PropertyInfo;
					var fi = m as FieldInfo;
					if (mi != null && shown(mi, mi, mi.IsPublic) && MethodMemberDescriptor.CheckMethodIsCompatible(mi, false)
						&& signatures.Add(string.Join(",", mi.GetParameters().Select(p => p.ParameterType.FullName))))
					{
						d.AddMember(name, new MethodMemberDescriptor(mi, d.AccessMode));
					}
					else if (pi != null && !valueAdded && pi.GetIndexParameters().Length == 0)
					{
						MethodInfo get = pi.GetGetMethod(true), set = pi.GetSetMethod(true);
						if (!shown(pi, get, get != null && get.IsPublic)) get = null;
						if (!shown(pi, set, set != null && set.IsPublic)) set = null;
						valueAdded = true;
						if (get != null || set != null) d.AddMember(name, new PropertyMemberDescriptor(pi, d.AccessMode, get, set));
					}
					else if (fi != null && !valueAdded)
					{
						valueAdded = true;
						if (shown(fi, fi, fi.IsPublic)) d.AddMember(name, new FieldMemberDescriptor(fi, d.AccessMode));
					}
				}
			}
		}
	}
}
