/*
 * Exposes a set of C# helpers to Lua as one table named "LuaFunctions", also reachable as "aFunc".
 * Each callback reads its arguments from the Lua stack, does one job, and returns how many results
 * it pushed. The jobs are: converting between Lua strings, byte arrays and chars; reflective
 * get/set through LuaVarObject; reading and flipping static binding flags; looking up System.Type
 * by name; and giving lengths and loop bounds for Lua tables and wrapped C# collections. reg must
 * run against a live state to build the table, and getBindList hands reg's MethodInfo to whatever
 * binder invokes it by reflection.
 */
using System;

namespace SLua
{
    using System.Collections.Generic;
    using System.Reflection;
    using LuaInterface;
    using UnityEngine;
    using System.Collections;

    /// <summary>
    /// The unqualified helpers used below (checkType, checkValueType, pushVar, pushValue, addMember
    /// and the type-table calls) come from the LuaObject base class.
    /// </summary>
    internal class LuaFunctions : LuaObject
    {
        public LuaFunctions() { }

        /// <summary>
        /// Requires a Lua string at argument 1; luaL_checktype raises a Lua error for any other
        /// type. lua_tobstring reads the raw bytes, and they are pushed back as a C# value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int StrToBin(IntPtr L)
        {
            try
            {
                LuaDLL.luaL_checktype(L, 1, LuaTypes.LUA_TSTRING);
                var str = LuaDLL.lua_tobstring(L, 1);
                pushVar(L, str);
                return 1;
            }
            catch (Exception e)
            {
                // The exception's ToString text, which includes type, message and stack trace,
                // becomes the Lua error message. Every callback below that has a catch block
                // follows this same pattern.
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Inverse of StrToBin. lua_pushlstring gets an explicit length, so every byte is copied
        /// into the Lua string, zero bytes included.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int BinToStr(IntPtr L)
        {
            try
            {
                byte[] bytes;
                checkValueType(L, 1, out bytes);
                LuaDLL.lua_pushlstring(L, bytes, bytes.Length);
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Turns a Lua string into one C# char.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int StrToChar(IntPtr L)
        {
            try
            {
                string v;
                checkType(L, 1, out v);
                // A null or empty string yields '\0' rather than an error.
                if (string.IsNullOrEmpty(v))
                {
                    pushVar(L, '\0');
                    return 1;
                }

                // Longer input is allowed but only its first char is kept, so "ab" pushes 'a'
                // after logging a warning.
                if (1 < v.Length)
                {
                    Debug.LogWarning("String is more than one character.[" + v + "]");
                }
                pushVar(L, v[0]);
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Pushes the string as a char[], so "abc" becomes a three-element array.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int StrToCharArray(IntPtr L)
        {
            try
            {
                string v;
                checkType(L, 1, out v);
                // A null string pushes nothing, so the Lua caller receives no value.
                if (v == null)
                {
                    return 0;
                }
                pushVar(L, v.ToCharArray());
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Indexes a member by reflection. The target comes from argument 1, and
        /// LuaVarObject.luaIndexEx does the lookup and pushes the results.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int Getter(IntPtr L)
        {
            try
            {
                object o;
                string systype;
                // When argument 1 reads as a string, it is taken as a type name. Type.GetType
                // resolves it and LuaClassObject wraps the type, so the lookup is made on the type
                // rather than on a string instance. Otherwise argument 1 is used as the object
                // itself.
                if (checkType(L, 1, out systype))
                {
                    o = new LuaClassObject(Type.GetType(systype));
                }
                else
                {
                    checkType<object>(L, 1, out o);
                }
                return LuaVarObject.luaIndexEx(L, o, true, false);
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Write counterpart of Getter. It resolves the target the same way and hands it to
        /// LuaVarObject.luaNewIndexEx.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int Setter(IntPtr L)
        {
            try
            {
                object o;
                string systype;
                if (checkType(L, 1, out systype))
                {
                    o = new LuaClassObject(Type.GetType(systype));
                }
                else
                {
                    checkType<object>(L, 1, out o);
                }
                return LuaVarObject.luaNewIndexEx(L, o, true);
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Runs argument 1 through LuaTools.NormalizeObject with the label "normalize". A null
        /// result pushes nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int Normalize(IntPtr L)
        {
            try
            {
                object o;
                checkType<object>(L, 1, out o);
                o = LuaTools.NormalizeObject(o, "normalize");
                if (o == null)
                {
                    return 0;
                }
                pushVar(L, o);
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Converts argument 1 with LuaTools.TableizeObject, which needs the LuaState that owns L.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int Tableize(IntPtr L)
        {
            try
            {
                var ls = LuaState.get(L);
                // If no LuaState is registered for this pointer, nothing is pushed and no error is
                // raised.
                if (ls == null)
                {
                    return 0;
                }

                object o;
                checkType<object>(L, 1, out o);
                o = LuaTools.TableizeObject(ls, o);
                if (o == null)
                {
                    return 0;
                }
                pushVar(L, o);
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Output goes wherever LuaTools.VarDump sends it. The Lua caller gets no return values.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int VarDump(IntPtr L)
        {
            try
            {
                object o;
                checkType<object>(L, 1, out o);
                LuaTools.VarDump(o);
                return 0;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }
        
        /// <summary>
        /// Combined getter and setter for the static LuaVarObject.ForceAccessMember. The flag is
        /// static, so a change is seen by every state in the process. With no arguments it pushes
        /// the current value. With one boolean it stores that value and pushes the old one. More
        /// arguments raise a Lua error.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ForceAccessMember_f(IntPtr l)
        {
            try
            {
                int count = LuaDLL.lua_gettop(l);
                if (count == 0)
                {
                    // get
                    pushValue(l, LuaVarObject.ForceAccessMember);
                }
                else if (count == 1)
                {
                    // set
                    bool r = LuaVarObject.ForceAccessMember;
                    // The old value is read before the new one is stored, so the caller can
                    // restore it. For example, if the flag is false, ForceAccessMember(true)
                    // returns false and leaves the flag true.
                    bool v;
                    checkValueType(l, 1, out v);
                    LuaVarObject.ForceAccessMember = v;
                    pushValue(l, r);
                }
                else
                {
                    LuaDLL.luaL_error(l, "invalid argc [ForceAccessMember([boolean val])]");
                    return 0;
                }
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }
        
        /// <summary>
        /// Same get/set-and-return-previous contract as ForceAccessMember_f, applied to the static
        /// LuaObject.DoNotBind.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int DoNotBind_f(IntPtr l)
        {
            try
            {
                int count = LuaDLL.lua_gettop(l);
                if (count == 0)
                {
                    // get
                    pushValue(l, LuaObject.DoNotBind);
                }
                else if (count == 1)
                {
                    // set
                    bool r = LuaObject.DoNotBind;
                    bool v;
                    checkValueType(l, 1, out v);
                    LuaObject.DoNotBind = v;
                    pushValue(l, r);
                }
                else
                {
                    LuaDLL.luaL_error(l, "invalid argc [DoNotBind([boolean val])]");
                    return 0;
                }
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Same get/set-and-return-previous contract, applied to the static
        /// LuaVarObject.SilentLuaIndex.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SilentLuaIndex_f(IntPtr l)
        {
            try
            {
                int count = LuaDLL.lua_gettop(l);
                if (count == 0)
                {
                    // get
                    pushValue(l, LuaVarObject.SilentLuaIndex);
                }
                else if (count == 1)
                {
                    // set
                    bool r = LuaVarObject.SilentLuaIndex;
                    bool v;
                    checkValueType(l, 1, out v);
                    LuaVarObject.SilentLuaIndex = v;
                    pushValue(l, r);
                }
                else
                {
                    LuaDLL.luaL_error(l, "invalid argc [SilentLuaIndex([boolean val])]");
                    return 0;
                }
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Same get/set-and-return-previous contract, applied to the static LuaObject.SilentIL2CPP.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SilentIL2CPP_f(IntPtr l)
        {
            try
            {
                int count = LuaDLL.lua_gettop(l);
                if (count == 0)
                {
                    // get
                    pushValue(l, LuaObject.SilentIL2CPP);
                }
                else if (count == 1)
                {
                    // set
                    bool r = LuaObject.SilentIL2CPP;
                    bool v;
                    checkValueType(l, 1, out v);
                    LuaObject.SilentIL2CPP = v;
                    pushValue(l, r);
                }
                else
                {
                    LuaDLL.luaL_error(l, "invalid argc [SilentIL2CPP([boolean val])]");
                    return 0;
                }
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Queries or sets auto-binding and always pushes the value as it was before any change.
        /// Argument 1 is a boolean to store, or nil to only query. Optional argument 2, when true,
        /// targets the static LuaState.DefaultEnableAutoBind; otherwise the call targets this
        /// state's EnableAutoBind.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int AutoBind(IntPtr l)
        {
            try
            {
                int count = LuaDLL.lua_gettop(l);
                if (count != 1 && count != 2)
                {
                    LuaDLL.luaL_error(l, "invalid argument autobind (boolean|nil [, boolean])");
                    return 0;
                }
                // A null value means "query only"; nil at argument 1 leaves it null.
                bool? enable = null;
                var t = LuaDLL.lua_type(l, 1);
                if (t == LuaTypes.LUA_TBOOLEAN)
                {
                    enable = LuaDLL.lua_toboolean(l, 1);
                }
                else if (t != LuaTypes.LUA_TNIL)
                {
                    LuaDLL.luaL_error(l, "argument(1) of autobind must of 'boolean' or 'nil'.");
                    return 0;
                }

                bool defaultOption = false;
                if (2 <= count)
                {
                    t = LuaDLL.lua_type(l, 2);
                    if (t != LuaTypes.LUA_TBOOLEAN)
                    {
                        LuaDLL.luaL_error(l, "argument(2) of autobind must of 'boolean'.");
                        return 0;
                    }
                    defaultOption = LuaDLL.lua_toboolean(l, 2);
                }

                // Worked example: autobind(nil) returns this state's flag unchanged, while
                // autobind(true, true) returns the old default and sets the default to true.
                if (defaultOption)
                {
                    pushValue(l, LuaState.DefaultEnableAutoBind);
                    if (enable != null)
                    {
                        LuaState.DefaultEnableAutoBind = (bool)enable;
                    }
                }
                else
                {
                    // Per-state mode needs the LuaState that owns l; without one the call is a Lua
                    // error.
                    var ls = LuaState.get(l);
                    if (ls == null)
                    {
                        LuaDLL.luaL_error(l, "not found luaState");
                        return 0;
                    }
                    pushValue(l, ls.EnableAutoBind);
                    if (enable != null)
                    {
                        ls.EnableAutoBind = (bool)enable;
                    }
                }
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Maps 1, 2 or 3 Lua arguments onto the matching Type.GetType overload; arguments past the
        /// third are ignored. With one argument, an unknown name pushes a null type. If
        /// throwOnError is true, a failed lookup throws, and the catch turns that into a Lua error.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetSystemType(IntPtr l)
        {
            try
            {
                LuaDLL.luaL_checktype(l, 1, LuaTypes.LUA_TSTRING);
                string typename = LuaDLL.lua_tostring(l, 1);
                bool throwOnError;
                bool ignoreCase;
                var argnum = LuaDLL.lua_gettop(l);
                if (argnum == 1)
                {
                    pushValue(l, Type.GetType(typename));
                    return 1;
                }

                LuaDLL.luaL_checktype(l, 2, LuaTypes.LUA_TBOOLEAN);
                throwOnError = LuaDLL.lua_toboolean(l, 2);
                if (argnum == 2)
                {
                    pushValue(l, Type.GetType(typename, throwOnError));
                    return 1;
                }

                LuaDLL.luaL_checktype(l, 3, LuaTypes.LUA_TBOOLEAN);
                ignoreCase = LuaDLL.lua_toboolean(l, 3);
                pushValue(l, Type.GetType(typename, throwOnError, ignoreCase));
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(l, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Computes a length for the value at stack position p. For userdata, the wrapped C# object
        /// is fetched from this state's ObjectCache: null gives 0, an ICollection gives Count, a
        /// LuaTable gives getCount(), and any other object gives 1.
        /// </summary>
        private static int _Length(IntPtr L, int p)
        {
            try
            {
                switch (LuaDLL.lua_type(L, p))
                {
                    case LuaTypes.LUA_TUSERDATA:
                        {
                            var cache = ObjectCache.get(L);
                            var o = cache.get(L, p);
                            if (o == null)
                            {
                                return 0;
                            }

                            if (o is ICollection)
                            {
                                var l = ((ICollection)o).Count;
                                return l;
                            }
                            var t = o as LuaTable;
                            if (t != null)
                            {
                                return t.getCount();
                            }
                            return 1;
                        }
                    case LuaTypes.LUA_TTABLE:
                        // lua_rawlen gives the raw border length and ignores any __len metamethod.
                        return LuaDLL.lua_rawlen(L, p);
                    case LuaTypes.LUA_TSTRING:
                        var s = LuaDLL.lua_tostring(L, p);
                        // This is the length of the converted C# string in chars.
                        return s.Length;
                    default:
                        // Numbers, booleans, nil and other scalar types count as one element.
                        return 1;
                }
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Pushes _Length of argument 1 as an integer. It has no try/catch of its own because
        /// _Length handles its own exceptions.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int Length(IntPtr L)
        {
            LuaDLL.luaS_pushinteger(L, _Length(L, 1));
            return 1;
        }

        /// <summary>
        /// Gives the first index for a numeric for loop over argument 1. The result is 1 for Lua
        /// tables and for userdata wrapping ILuaTable or LuaTable, 0 for other userdata such as C#
        /// arrays and lists, and -1 for anything else.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int GetStartIndex(IntPtr L)
        {
            try
            {
                var t = LuaDLL.lua_type(L, 1);
                if (t == LuaTypes.LUA_TUSERDATA)
                {
                    object o;
                    checkType<object>(L, 1, out o);
                    pushValue(L, o is ILuaTable || o is LuaTable ? 1 : 0);
                }
                else if (t == LuaTypes.LUA_TTABLE)
                {
                    pushValue(L, 1);
                }
                else
                {
                    pushValue(L, -1);
                }
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Gives the last index matching GetStartIndex. For example, a C# List of 3 gives 0..2, a
        /// Lua table of 3 gives 1..3, and an empty List gives 0..-1, so the loop body never runs.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int GetEndIndex(IntPtr L)
        {
            try
            {
                var t = LuaDLL.lua_type(L, 1);
                if (t == LuaTypes.LUA_TUSERDATA)
                {
                    var len = _Length(L, 1);
                    object o;
                    checkType<object>(L, 1, out o);
                    // Table-like userdata is 1-based, so its last index equals its length. Other
                    // userdata is 0-based, so its last index is the length minus one.
                    pushValue(L, o is ILuaTable || o is LuaTable ? len : len - 1);
                }
                else if (t == LuaTypes.LUA_TTABLE)
                {
                    pushValue(L, LuaDLL.lua_rawlen(L, 1));
                }
                else
                {
                    pushValue(L, -1);
                }
                return 1;
            }
            catch (Exception e)
            {
                LuaDLL.luaL_error(L, e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Calls jit.on() or jit.off() according to the boolean argument. If there is no global jit
        /// table, or it lacks the chosen field, this does nothing. It pushes no results.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        internal static int EnableJIT(IntPtr L)
        {
            LuaDLL.luaL_checktype(L, 1, LuaTypes.LUA_TBOOLEAN);
            var b = LuaDLL.lua_toboolean(L, 1);
            LuaDLL.lua_getglobal(L, "jit");
            if (LuaDLL.lua_isnil(L, -1))
            {
                // Pops the nil jit value so the stack is left as it was found.
                LuaDLL.lua_pop(L, 1);
                return 0;
            }
            LuaDLL.lua_getfield(L, -1, b ? "on" : "off");
            if (LuaDLL.lua_isnil(L, -1))
            {
                // Pops both the jit table and the nil field.
                LuaDLL.lua_pop(L, 2);
                return 0;
            }
            // The stack is now [jit, fn]. pushTry adds an error handler at index top, and
            // lua_pushvalue copies fn above it so lua_pcall can consume the copy and use top as
            // its message handler.
            var top = pushTry(L);
            LuaDLL.lua_pushvalue(L, -2);
            if (0 != LuaDLL.lua_pcall(L, 0, 0, top))
            {
                // On failure, lua_pcall leaves one error value on the stack. It is dropped here,
                // so a JIT switch error is silently discarded.
                LuaDLL.lua_pop(L, 1);
            }
            // Removes the handler, then pops fn and jit, which balances the stack.
            LuaDLL.lua_remove(L, top);
            LuaDLL.lua_pop(L, 2);
            return 0;
        }
        
        /// <summary>
        /// Builds the "LuaFunctions" type table, adds each callback to it, then calls
        /// createTypeMetatable once all members are in place. createAlias makes the same table
        /// reachable as "aFunc".
        /// </summary>
        public static void reg(IntPtr l)
        {
            getTypeTable(l, "LuaFunctions",19, 0);
            addMember(l, StrToBin, false);
            addMember(l, BinToStr, false);
            addMember(l, StrToChar, false);
            addMember(l, StrToCharArray, false);
            addMember(l, Getter, false);
            addMember(l, Setter, false);
            addMember(l, Normalize, false);
            addMember(l, Tableize, false);
            addMember(l, VarDump, false);
            // The four _f accessors get explicit Lua names without the suffix, so Lua calls
            // LuaFunctions.ForceAccessMember rather than ForceAccessMember_f.
            addMember(l, ForceAccessMember_f, "ForceAccessMember", false);
            addMember(l, DoNotBind_f, "DoNotBind", false);
            addMember(l, SilentLuaIndex_f, "SilentLuaIndex", false);
            addMember(l, SilentIL2CPP_f, "SilentIL2CPP", false);
            addMember(l, AutoBind, false);
            addMember(l, GetSystemType, false);
            addMember(l, Length, false);
            addMember(l, GetStartIndex, false);
            addMember(l, GetEndIndex, false);
            addMember(l, EnableJIT, false);
            createTypeMetatable(l, typeof(LuaFunctions));
            createAlias(l, "LuaFunctions", "aFunc");
        }

        /// <summary>
        /// Pairs the Lua name path with the public static reg method, so a binder can invoke reg by
        /// reflection.
        /// </summary>
        public static KeyValuePair<string[],MethodInfo[]> getBindList()
        {
            return new KeyValuePair<string[], MethodInfo[]>(
                new string[]{
                    "LuaFunctions",
                },
                new MethodInfo[]{
                    typeof(LuaFunctions).GetMethod("reg"),
                }
            );
        }
    }
}
