/*
 * Reflection helpers that read the calling method or class from the stack, parse enums, create
 * objects and invoke methods by name, and copy or parse values into same-named fields and
 * properties. convertRefrection reads each public property of a source, turns it into a string and
 * passes it to convert. convert parses that string according to the target property's type and
 * uses the vector helpers for comma-separated Vector values.
 */
using System;
using System.Reflection;
using UnityEngine;
using System.Diagnostics;
using System.Linq;

using AppDebug;

namespace App
{
	public class MyRefretion
	{
		/// <summary>
		/// Frame 0 of the new trace is this method itself, so index + 1 skips it, and index 0
		/// returns the direct caller.
		/// </summary>
		static MethodBase GetMethod(int index = 0)
		{
			StackFrame callStack = new StackTrace(true).GetFrame(index + 1);
			return callStack.GetMethod();
		}

		public static string methodName(int index = 0)
		{

			// Adds one more frame for methodName itself, so methodName(0) names the method that
			// called methodName; className counts frames the same way.
			return GetMethod (index + 1).Name;
		}

		public static string className(int index = 0)
		{
			return (GetMethod (index + 1)).DeclaringType.ToString();
		}
		
		/// <summary>
		/// A null string returns the first value from Enum.GetValues instead of parsing, and a name
		/// that is not in the enum makes Enum.Parse throw.
		/// </summary>
		public static T parseEnum<T>(string str)
		{
			if(str != null)
				return (T) Enum.Parse(typeof(T),str);
			else{
				Array values = Enum.GetValues(typeof(T));
				return (T)values.GetValue(0);
			}
		}

		//===============================================================
		// T.methodname()
		//cs create instance
		//===============================================================
		/// <summary>
		/// クラス名.メソッド名()の時に利用
		/// </summary>
		public static T createInstance<T>(string typename, object[] args = null) where T : class
		{
			// Type.GetType returns null for a name it cannot resolve, which makes CreateInstance
			// throw, be logged and yield null. A created object that is not a T also yields null
			// through the as cast.
			Type t =  Type.GetType(typename);
			return createInstance(t, args) as T;
		}

		public static object createInstance(Type t, object[] args = null)
		{
			try
			{
				object obj = Activator.CreateInstance(t, args);
				return obj;
			}catch(Exception e){
				AppDebug.Debug.Log(e);
				return null;
			}
		}

		public static T MethodInvoke<T>(string methodname = "GetInstance", T instance = null, object[] args = null)
			where T: class
		{
			// The result is cast to T, so the invoked method must return a T or null; a missing
			// method also gives null.
			return (T)MethodInvoke(typeof(T), instance, methodname, args);
		}

		public static T MethodInvoke<T>(Type type, string methodname = "GetInstance", T instance = null, object[] args = null)
			where T: class
		{
			return (T)MethodInvoke(type, instance, methodname, args);
		}

		public static object MethodInvoke<T>(Type type, T instance, string methodname, object[] args)
		{
			// Only public methods are found. A null instance invokes a static method.
			MethodInfo method = type.GetMethod(methodname);
			if(method == null)
			{
				return null;
			}
			return method.Invoke(instance, args);
		}

		//===============================================================
		// T.properyname
		//===============================================================
		public static PropertyInfo GetProperty<T>(T instance, string name)
		{
			// The lookup uses the compile-time type T, not the runtime type of instance.
			return typeof(T).GetProperty(name);
		}

		public static PropertyInfo[] GetPropertys<T>(T instance)
		{
			return typeof(T).GetProperties ();
		}

		public static void setFields<Tto, Tfrom>(ref Tto to, Tfrom from)
		{
			foreach(FieldInfo fi in typeof(Tfrom).GetFields())
			{
				// Public fields are matched by name, and a null source value is written as an
				// empty string.
				object fromval = fi.GetValue(from)==null ? String.Empty :  fi.GetValue(from);
				FieldInfo fiTo = typeof(Tto).GetField(fi.Name);
				if(fiTo!=null)
				{
					fiTo.SetValue(to, fromval);
				}
			}
		}

		public static void convertRefrection<T, Tdata>(ref T element, Tdata d)
		{
			foreach(PropertyInfo pi in GetPropertys(d))
			{
				// Each value becomes a string, with null becoming empty, and convert parses it
				// back into element's property of the same name.
				object val = pi.GetValue(d, null)==null ? String.Empty : pi.GetValue(d, null);
				convert(ref element, pi.Name, val.ToString());
			}
		}

		public static void convert<T>(ref T element, string name, string val)
		{
			PropertyInfo pi_w_z = GetProperty(element, name);
			if(pi_w_z != null)
			{
				// Parsing follows the property type: for example, "1.5,2,3" into a Vector3
				// property gives (1.5, 2, 3). float.Parse and int.Parse use the current culture,
				// and they and bool.Parse throw on empty text.
				if(pi_w_z.PropertyType == typeof(Vector2))
					pi_w_z.SetValue(element, convertVector2(val), null);
				else if(pi_w_z.PropertyType == typeof(Vector3))
					pi_w_z.SetValue(element, convertVector3(val), null);
				else if(pi_w_z.PropertyType == typeof(Vector4))
					pi_w_z.SetValue(element, convertVector4(val), null);
				else if(pi_w_z.PropertyType == typeof(float))
					pi_w_z.SetValue(element, float.Parse(val), null);
				else if(pi_w_z.PropertyType == typeof(int))
					pi_w_z.SetValue(element, int.Parse(val), null);
				else if(pi_w_z.PropertyType == typeof(string))
					pi_w_z.SetValue(element, val, null);
				else if(pi_w_z.PropertyType == typeof(bool))
					pi_w_z.SetValue(element, bool.Parse(val), null);
				else
					pi_w_z.SetValue(element, val, null);
			}
		}

		private static void getVectorString(ref string str)
		{
			// Null or empty input becomes four zeros, so every vector and colour parser returns
			// all-zero components instead of failing.
			if(String.IsNullOrEmpty(str))
			{
				str = "0,0,0,0";
			}
		}
		public static Vector2 convertVector2(string str)
		{
			getVectorString(ref str);
			// Extra comma-separated values are ignored, and fewer than two throw
			// IndexOutOfRangeException.
			string[] elements = str.Split(',');
			return new Vector2(float.Parse(elements[0]),float.Parse(elements[1]));
		}
		public static Vector3 convertVector3(string str)
		{
			getVectorString(ref str);
			string[] elements = str.Split(',');
			return new Vector3(float.Parse(elements[0]),float.Parse(elements[1]),float.Parse(elements[2]));
		}
		public static Vector4 convertVector4(string str)
		{
			getVectorString(ref str);
			string[] elements = str.Split(',');
			return new Vector4(float.Parse(elements[0]),float.Parse(elements[1]),float.Parse(elements[2]),float.Parse(elements[3]));
		}
		public static Color convertColor(string str)
		{
			getVectorString(ref str);
			string[] elements = str.Split(',');
			// Needs four values in r,g,b,a order; a three-value string throws.
			return new Color(float.Parse(elements[0]),float.Parse(elements[1]),float.Parse(elements[2]),float.Parse(elements[3]));
		}
	}
}
