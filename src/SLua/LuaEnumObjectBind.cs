/*
 * Exposes LuaEnumObject to Lua through the SLua binding base. reg builds the type table with four
 * read-only properties, an equality operator and a constructor, and getBindList hands reg to the
 * registration code by reflection. Each callback reads its arguments from the Lua stack and either
 * pushes one result and returns 1, or turns any exception into a Lua error and returns 0.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LuaInterface;

namespace SLua
{
    using System;
    using System.Collections.Generic;
    public class LuaEnumObjectBind : LuaObject
    {
        public LuaEnumObjectBind()
        {
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int constructor(IntPtr l)
        {
            try
            {
                int count = LuaDLL.lua_gettop(l);
                LuaEnumObject o;
                if (matchType(l, count, 2, false, typeof(Type), typeof(string)))
                {
                    System.Type arg0;
                    checkType(l, 2, out arg0);
                    string arg1;
                    checkType(l, 3, out arg1);
                    o = new LuaEnumObject(arg0, arg1);
                    pushValue(l, o);
                    return 1;
                }
                else if (matchType(l, count, 2, false, typeof(Type), typeof(object)))
                {
                    System.Type arg0;
                    checkType(l, 2, out arg0);
                    object arg1;
                    checkType(l, 3, out arg1);
                    o = new LuaEnumObject(arg0, arg1);
                    pushValue(l, o);
                    return 1;
                }
                else if (matchType(l, count, 2, false, typeof(string), typeof(string)))
                {
                    string arg0;
                    checkType(l, 2, out arg0);
                    string arg1;
                    checkType(l, 3, out arg1);
                    o = new LuaEnumObject(arg0, arg1);
                    pushValue(l, o);
                    return 1;
                }
                else if (matchType(l, count, 2, false, typeof(string), typeof(object)))
                {
                    string arg0;
                    checkType(l, 2, out arg0);
                    object arg1;
                    checkType(l, 3, out arg1);
                    o = new LuaEnumObject(arg0, arg1);
                    pushValue(l, o);
                    return 1;
                }
                else if (count == 2)
                {
                    object obj;
                    checkType(l, 2, out obj);
                    o = new LuaEnumObject(obj);
                    pushValue(l, o);
                    return 1;
                }
                // No overload matched the argument count and types, so the call fails as a Lua
                // error.
                LuaDLL.luaL_error(l, "New object failed.");
                return 0;
            }
            catch (Exception e)
            {
                // The full exception text, including its stack trace, becomes the Lua error
                // message.
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_EnumType(IntPtr l)
        {
            try
            {
                // checkSelf supplies the instance that this getter reads; a failed cast ends in
                // the catch below as a Lua error.
                LuaEnumObject self = (LuaEnumObject)checkSelf(l);
                pushValue(l, self.EnumType);
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_Value(IntPtr l)
        {
            try
            {
                LuaEnumObject self = (LuaEnumObject)checkSelf(l);
                pushValue(l, self.Value);
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_IntValue(IntPtr l)
        {
            try
            {
                LuaEnumObject self = (LuaEnumObject)checkSelf(l);
                // IntValue is pushed as its boxed int, long or ulong, and is computed on its first
                // read.
                pushValue(l, self.IntValue);
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_Name(IntPtr l)
        {
            try
            {
                LuaEnumObject self = (LuaEnumObject)checkSelf(l);
                pushValue(l, self.Name);
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_Equality(IntPtr l)
        {
            try
            {
                LuaEnumObject a1;
                checkType(l, 1, out a1);
                LuaEnumObject a2;
                checkType(l, 2, out a2);
                // Goes through LuaEnumObject.Equals, so two wrappers match on enum type and boxed
                // number, not on Name.
                pushValue(l, a1.Equals(a2));
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }

        public static void reg(IntPtr l)
        {
            getTypeTable(l, "SLua.LuaEnumObject", 0, 5);
            // Passing null as the setter gives these properties no setter from Lua.
            addMember(l, "EnumType", get_EnumType, null, true);
            addMember(l, "Value", get_Value, null, true);
            addMember(l, "IntValue", get_IntValue, null, true);
            addMember(l, "Name", get_Name, null, true);
            addMember(l, op_Equality, true);
            createTypeMetatable(l, constructor, typeof(SLua.LuaEnumObject));
            // Lua code can also reach the type under the shorter alias aEnum.
            createAlias(l, "SLua.LuaEnumObject", "aEnum");
        }

        /// <summary>
        /// Pairs the namespace path with the reg method, which is looked up by name, so renaming
        /// reg would make GetMethod return null here.
        /// </summary>
        static public KeyValuePair<string[], MethodInfo[]> getBindList()
        {
            return new KeyValuePair<string[], MethodInfo[]>(new string[] { "SLua", "LuaEnumObject" }, new MethodInfo[] { typeof(LuaEnumObjectBind).GetMethod("reg") });
        }
    }
}
