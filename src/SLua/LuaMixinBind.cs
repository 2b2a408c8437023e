/*
 * Adds extra int-typed functions to the Lua tables that already exist for UnityEngine.Random and
 * UnityEngine.Mathf. They are RangeInt on Random, and MinInt, MaxInt, AbsInt and ClampInt on
 * Mathf. Each nested class's reg does not create a type. Instead it looks up the existing table in
 * the Lua registry by full type name and sets fields on it, so it must run after those Unity types
 * have been bound; if a table is missing, it logs a warning and skips. getBindLists pairs each
 * name path with the matching reg MethodInfo for a reflective binder.
 */
namespace SLua
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using LuaInterface;
    using UnityEngine;

    public class LuaMixinBind
    {
        public LuaMixinBind() { }

        /// <summary>
        /// Expects the target table at the top of the stack. It pushes the function and stores it
        /// under the C# method name, so the Lua name equals the method name, as in Mathf.MinInt.
        /// lua_setfield pops the function and leaves the table in place.
        /// </summary>
        private static void addField(IntPtr l, LuaCSFunction function)
        {
            LuaDLL.lua_pushcfunction(l, function);
            LuaDLL.lua_setfield(l, -2, function.Method.Name);
        }

        public static List<KeyValuePair<string[], MethodInfo[]>> getBindLists()
        {
            return new List<KeyValuePair<string[], MethodInfo[]>>{
                new KeyValuePair<string[], MethodInfo[]>(
                    new string[]{
                        "UnityEngine",
                        "Random",
                    },
                    new MethodInfo[]{
                        typeof(Random).GetMethod("reg"),
                    }
                ),
                new KeyValuePair<string[], MethodInfo[]>(
                    new string[]{
                        "UnityEngine",
                        "Mathf",
                    },
                    new MethodInfo[]{
                        typeof(Mathf).GetMethod("reg"),
                    }
                ),
            };
        }

        /// <summary>
        /// Inside LuaMixinBind the name Random refers to this nested class, so Unity's class must
        /// be written UnityEngine.Random in full.
        /// </summary>
        public class Random : LuaObject
        {
            public Random() { }

            /// <summary>
            /// Wraps Unity's integer Random.Range, whose upper bound is exclusive, so RangeInt(0,
            /// 3) returns 0, 1 or 2.
            /// </summary>
            [MonoPInvokeCallback(typeof(LuaCSFunction))]
            public static int RangeInt(IntPtr l)
            {
                try
                {
                    int a1;
                    checkValueType(l, 1, out a1);
                    int a2;
                    checkValueType(l, 2, out a2);
                    var num = UnityEngine.Random.Range(a1, a2);
                    pushValue(l, num);
                    return 1;
                }
                catch (Exception e)
                {
                    LuaDLL.luaL_error(l, e.ToString());
                    return 0;
                }
            }
            
            /// <summary>
            /// Reads the registry entry for the bound UnityEngine.Random table. A nil entry is
            /// popped before returning. Otherwise RangeInt is added and the table is popped, so
            /// either way the stack is left as it was.
            /// </summary>
            public static void reg(IntPtr l)
            {
                LuaDLL.lua_getfield(l, LuaIndexes.LUA_REGISTRYINDEX, "UnityEngine.Random");
                if (LuaDLL.lua_isnil(l, -1))
                {
                    Debug.LogWarning("Not found UnityEngine.Random");
                    LuaDLL.lua_pop(l, 1);
                    return;
                }
                addField(l, RangeInt);
                LuaDLL.lua_pop(l, 1);
            }
        }

        /// <summary>
        /// As with Random, this nested name hides Unity's Mathf, so the Unity calls below are fully
        /// qualified.
        /// </summary>
        public class Mathf : LuaObject
        {
            public Mathf() { }

            /// <summary>
            /// Chooses among overload shapes with matchType, in order: two ints, then a params list
            /// of ints, then no arguments, which passes an empty array. The two-int shape is tested
            /// first so that a plain pair takes the direct Min(int, int) call. Argument lists that
            /// fit none of the shapes raise a Lua error.
            /// </summary>
            [MonoPInvokeCallback(typeof(LuaCSFunction))]
            public static int MinInt(IntPtr l)
            {
                try
                {
                    int count = LuaDLL.lua_gettop(l);
                    if (matchType(l, count, 1, false, typeof(int), typeof(int)))
                    {
                        int a1;
                        checkValueType(l, 1, out a1);
                        int a2;
                        checkValueType(l, 2, out a2);
                        var num = UnityEngine.Mathf.Min(a1, a2);
                        pushValue(l, num);
                        return 1;
                    }
                    if (matchType(l, count, 1, true, typeof(int)))
                    {
                        int[] a1;
                        checkValueParams(l, 1, out a1);
                        var num = UnityEngine.Mathf.Min(a1);
                        pushValue(l, num);
                        return 1;
                    }
                    if (matchType(l, count, 1, false))
                    {
                        int[] a1 = {};
                        var num = UnityEngine.Mathf.Min(a1);
                        pushValue(l, num);
                        return 1;
                    }
                    LuaDLL.luaL_error(l, "No matched override function to call");
                    return 0;
                }
                catch (Exception e)
                {
                    LuaDLL.luaL_error(l, e.ToString());
                    return 0;
                }
            }

            
            /// <summary>
            /// Same overload dispatch as MinInt, routed to UnityEngine.Mathf.Max.
            /// </summary>
            [MonoPInvokeCallback(typeof(LuaCSFunction))]
            public static int MaxInt(IntPtr l)
            {
                try
                {
                    int count = LuaDLL.lua_gettop(l);
                    if (matchType(l, count, 1, false, typeof(int), typeof(int)))
                    {
                        int a1;
                        checkValueType(l, 1, out a1);
                        int a2;
                        checkValueType(l, 2, out a2);
                        var num = UnityEngine.Mathf.Max(a1, a2);
                        pushValue(l, num);
                        return 1;
                    }
                    if (matchType(l, count, 1, true, typeof(int)))
                    {
                        int[] a1;
                        checkValueParams(l, 1, out a1);
                        var num = UnityEngine.Mathf.Max(a1);
                        pushValue(l, num);
                        return 1;
                    }
                    if (matchType(l, count, 1, false))
                    {
                        int[] a1 = {};
                        var num = UnityEngine.Mathf.Max(a1);
                        pushValue(l, num);
                        return 1;
                    }
                    LuaDLL.luaL_error(l, "No matched override function to call");
                    return 0;
                }
                catch (Exception e)
                {
                    LuaDLL.luaL_error(l, e.ToString());
                    return 0;
                }
            }
            
            /// <summary>
            /// Wraps UnityEngine.Mathf.Abs(int), reading one integer from argument 1.
            /// </summary>
            [MonoPInvokeCallback(typeof(LuaCSFunction))]
            public static int AbsInt(IntPtr l)
            {
                try
                {
                    int a1;
                    checkValueType(l, 1, out a1);
                    var num = UnityEngine.Mathf.Abs(a1);
                    pushValue(l, num);
                    return 1;
                }
                catch (Exception e)
                {
                    LuaDLL.luaL_error(l, e.ToString());
                    return 0;
                }
            }
            
            /// <summary>
            /// Arguments are value, min and max in that order, so ClampInt(5, 0, 3) returns 3 and
            /// ClampInt(-2, 0, 3) returns 0.
            /// </summary>
            [MonoPInvokeCallback(typeof(LuaCSFunction))]
            public static int ClampInt(IntPtr l)
            {
                try
                {
                    int value_;
                    checkValueType(l, 1, out value_);
                    int a2;
                    checkValueType(l, 2, out a2);
                    int a3;
                    checkValueType(l, 3, out a3);
                    var num = UnityEngine.Mathf.Clamp(value_, a2, a3);
                    pushValue(l, num);
                    return 1;
                }
                catch (Exception e)
                {
                    LuaDLL.luaL_error(l, e.ToString());
                    return 0;
                }
            }
            
            
            /// <summary>
            /// Same registry-lookup pattern as Random.reg, for the "UnityEngine.Mathf" table. All
            /// four fields are added while the table sits at the top of the stack, and only then is
            /// it popped.
            /// </summary>
            public static void reg(IntPtr l)
            {
                LuaDLL.lua_getfield(l, LuaIndexes.LUA_REGISTRYINDEX, "UnityEngine.Mathf");
                if (LuaDLL.lua_isnil(l, -1))
                {
                    Debug.LogWarning("Not found UnityEngine.Mathf");
                    LuaDLL.lua_pop(l, 1);
                    return;
                }
                addField(l, MinInt);
                addField(l, MaxInt);
                addField(l, AbsInt);
                addField(l, ClampInt);
                LuaDLL.lua_pop(l, 1);
            }
        }
    }
}
