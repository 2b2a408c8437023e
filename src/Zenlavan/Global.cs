/*
 * Holds process-wide named objects in two separate stores, Default and Expansion, each an
 * ObjectParam created on the first Set into it. The public getters and setters choose a store by
 * its Type index and forward to it. Reads return null or false until that store exists, and every
 * stored value first passes through LuaTools.NormalizeObject; Set returns that normalized value.
 */
#define UNITYDISABLED

using System;
using System.Collections.Generic;

using SLua;

namespace Zenlavan
{
	public class Global
	{
		public enum Type
		{
			Default = 0,
			Expansion = 1,
			Max
		}

		/// <summary>
		/// Indexed by Type values; Max only gives the array length and is not a store of its own.
		/// </summary>
		protected static ObjectParam[] _globals = null;

		protected static object getFromType(int type, string name)
		{
			if(null == _globals)
			{
				return null;
			}

			// An out-of-range index, such as Max or a negative value, reads as absent instead of
			// throwing.
			if(0 > type || _globals.Length <= type)
			{
				return null;
			}

			if(null == _globals[type])
			{
				return null;
			}
			return _globals[type].Get(name);
		}
		public static bool ExistsFromType(int type, string name)
		{
			if(null == _globals)
			{
				return false;
			}

			if(0 > type || _globals.Length <= type)
			{
				return false;
			}

			if(null == _globals[type])
			{
				return false;
			}
			return _globals[type].Exists(name);
		}
		protected static object SetFromType(int type, string name, object obj)
		{
			if(null == _globals)
			{
				_globals = new ObjectParam[(int)Type.Max];
			}

			if(null == _globals[type])
			{
				_globals[type] = new ObjectParam();
			}
			object setObj = LuaTools.NormalizeObject(obj, name);
			_globals[type].Set(name, setObj);
			return setObj;
		}

		public static object Get(string name)
		{
			return getFromType((int)Type.Default, name);
		}

		public static object GetExpansion(string name)
		{
			return getFromType((int)Type.Expansion, name);
		}
		/// <summary>
		/// A stored null also yields def, because a null value cannot be told apart from a missing
		/// name here.
		/// </summary>
		public static object Get(string name, object def)
		{
			object obj = getFromType((int)Type.Default, name);
			if(null == obj)
			{
				return def;
			}
			return obj;
		}

		public static bool Exists(string name)
		{
			return ExistsFromType((int)Type.Default, name);
		}
		public static object Set(string name, object obj)
		{
			return SetFromType((int)Type.Default, name, obj);
		}
		public static object Expansion(string name, object obj)
		{
			return SetFromType((int)Type.Expansion, name, obj);
		}
		public static bool ExpansionExists(string name)
		{
			return ExistsFromType((int)Type.Expansion, name);
		}

		/// <summary>
		/// Returns the live dictionary, so changes made through it alter the Expansion store
		/// directly.
		/// </summary>
		public static Dictionary<string, object> ExpansionObjects
		{
			get
			{
				if(null == _globals)
				{
					return null;
				}

				if(null == _globals[(int)Type.Expansion])
				{
					return null;
				}
				return _globals[(int)Type.Expansion].Objects;
			}
		}
	}
}
