// Stand-in for Unity (UnityEngine.JsonUtility): JSON over public and [SerializeField] fields with Unity's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly object Skip = new object();

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, obj.GetType());
			return Encoding.UTF8.GetString(ms.ToArray());
		}
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			var o = Object.New(type);
			FromJsonOverwrite(json, o);
			return o;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			using (var doc = JsonDocument.Parse(json)) ReadInto(doc.RootElement, objectToOverwrite);
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }
		static bool Supported(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if ((t.IsArray && t.GetArrayRank() == 1) || IsList(t)) { var e = ElementType(t); return !e.IsArray && !IsList(e) && Supported(e); }
			if (typeof(Object).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.Assembly == typeof(object).Assembly) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
		}
		static List<FieldInfo> Fields(Type t)
		{
			var list = new List<FieldInfo>();
			for (; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				list.InsertRange(0, Array.FindAll(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
					f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Supported(f.FieldType)));
			return list;
		}

		static void WriteObject(Utf8JsonWriter w, object o, Type t)
		{
			w.WriteStartObject();
			foreach (var f in Fields(t)) { w.WritePropertyName(f.Name); WriteValue(w, f.GetValue(o), f.FieldType); }
			w.WriteEndObject();
		}
		static void WriteValue(Utf8JsonWriter w, object v, Type t)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t.IsEnum || t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(sbyte) || t == typeof(byte) || t == typeof(ushort) || t == typeof(uint) || t == typeof(char))
				w.WriteNumberValue(Convert.ToInt64(v));
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t == typeof(float)) w.WriteNumberValue((float)v);
			else if (t == typeof(double)) w.WriteNumberValue((double)v);
			else if (t.IsArray || IsList(t))
			{
				w.WriteStartArray();
				if (v != null) foreach (var e in (IList)v) WriteValue(w, e, ElementType(t));
				w.WriteEndArray();
			}
			else WriteObject(w, v ?? Object.New(t), t);
		}

		static void ReadInto(JsonElement e, object o)
		{
			if (e.ValueKind != JsonValueKind.Object) return;
			foreach (var f in Fields(o.GetType()))
			{
				JsonElement p;
				if (!e.TryGetProperty(f.Name, out p)) continue;
				var v = ReadValue(p, f.FieldType, f.GetValue(o));
				if (v != Skip) f.SetValue(o, v);
			}
		}
		static object ReadValue(JsonElement e, Type t, object existing)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.String:
					return t == typeof(string) ? e.GetString() : Skip;
				case JsonValueKind.True:
				case JsonValueKind.False:
					return t == typeof(bool) ? (object)e.GetBoolean() : Skip;
				case JsonValueKind.Number:
					if (t.IsEnum) return Enum.ToObject(t, e.TryGetInt64(out var n) ? n : (long)e.GetDouble());
					if (!t.IsPrimitive || t == typeof(bool)) return Skip;
					if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(e.GetDouble(), t);
					if (t == typeof(ulong)) return e.TryGetUInt64(out var u) ? u : (ulong)e.GetDouble();
					return Convert.ChangeType(e.TryGetInt64(out var l) ? l : (long)e.GetDouble(), t);
				case JsonValueKind.Array:
					if (!t.IsArray && !IsList(t)) return Skip;
					var et = ElementType(t);
					var items = new List<object>();
					foreach (var x in e.EnumerateArray()) { var v = ReadValue(x, et, null); items.Add(v == Skip ? (et.IsValueType ? Activator.CreateInstance(et) : null) : v); }
					IList r = t.IsArray ? (IList)Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
					for (int i = 0; i < items.Count; i++) { if (t.IsArray) r[i] = items[i]; else r.Add(items[i]); }
					return r;
				case JsonValueKind.Object:
					if (t.IsPrimitive || t == typeof(string) || t.IsArray || IsList(t)) return Skip;
					var o = existing ?? Object.New(t);
					ReadInto(e, o);
					return o;
				default:
					return Skip;
			}
		}
	}
}
