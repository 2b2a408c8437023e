/*
 * Exposes the static bit operations of LuaBit to Lua scripts through SLua. Each wrapper reads its
 * arguments from the Lua stack with checkValueType or checkValueParams, calls the matching LuaBit
 * method, pushes that one result and returns 1. Any exception becomes a Lua error carrying the
 * exception text. reg must run against a Lua state to build the LuaBit type table, register the 24
 * wrappers under their Lua names and attach constructor to the type's metatable. getBindList pairs
 * the Lua-side name with reg, which it looks up by reflection.
 */
namespace SLua {
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using LuaInterface;

	/// <summary>
	/// Holds no state of its own: every wrapper is static and works only on the Lua state pointer
	/// it is given, so the same methods serve any number of states.
	/// </summary>
	public class LuaBitBind : LuaObject {
		public LuaBitBind() {}

		/// <summary>
		/// Builds a fresh LuaBit and pushes it, returning 1 because one value is left on the stack
		/// as the call's result.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int constructor(IntPtr l) {
			try {
				var o = new LuaBit();
				pushValue(l, o);
				return 1;
			}
			catch(Exception e) {
				// Turns any managed exception into a Lua error with the full exception text, so
				// the failure surfaces in the calling script instead of unwinding through native
				// Lua frames.
				LuaDLL.luaL_error(l, e.ToString());
				// Reached only if luaL_error returns; 0 reports no results to Lua.
				return 0;
			}
		}

		/// <summary>
		/// The first argument is read as a signed Int32, unlike the other 32-bit wrappers, which
		/// read UInt32, so a negative Lua number is accepted here as a signed value.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int ARShift32_s(IntPtr l) {
			try {
				System.Int32 a1;
				checkValueType(l,1,out a1);
				System.Int32 a2;
				checkValueType(l,2,out a2);
				var ret = LuaBit.ARShift32( a1, a2);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int ARShift64_s(IntPtr l) {
			try {
				// Signed Int64 value with an Int32 shift count, matching the 32-bit arithmetic
				// shift's signed input.
				System.Int64 a1;
				checkValueType(l,1,out a1);
				System.Int32 a2;
				checkValueType(l,2,out a2);
				var ret = LuaBit.ARShift64( a1, a2);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Variadic: the Lua caller may pass any number of values, all combined by LuaBit.BAnd32.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int BAnd32_s(IntPtr l) {
			try {
				System.UInt32[] v1;
				// Reads the arguments from index 1 onward as one UInt32 array, so BAnd32(a, b, c)
				// arrives as a three-element array.
				checkValueParams(l,1,out v1);
				var ret = LuaBit.BAnd32(v1);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int BAnd64_s(IntPtr l) {
			try {
				System.UInt64[] v1;
				checkValueParams(l,1,out v1);
				var ret = LuaBit.BAnd64(v1);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Takes exactly one operand; any extra Lua arguments are never read.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int BNot32_s(IntPtr l) {
			try {
				System.UInt32 a1;
				checkValueType(l,1,out a1);
				var ret = LuaBit.BNot32( a1);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int BNot64_s(IntPtr l) {
			try {
				System.UInt64 a1;
				checkValueType(l,1,out a1);
				var ret = LuaBit.BNot64( a1);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int BOr32_s(IntPtr l) {
			try {
				System.UInt32[] v1;
				checkValueParams(l,1,out v1);
				var ret = LuaBit.BOr32(v1);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int BOr64_s(IntPtr l) {
			try {
				System.UInt64[] v1;
				checkValueParams(l,1,out v1);
				var ret = LuaBit.BOr64(v1);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Same variadic argument handling as BAnd32_s, only the LuaBit call differs.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int BTest32_s(IntPtr l) {
			try {
				System.UInt32[] v1;
				checkValueParams(l,1,out v1);
				var ret = LuaBit.BTest32(v1);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int BTest64_s(IntPtr l) {
			try {
				System.UInt64[] v1;
				checkValueParams(l,1,out v1);
				var ret = LuaBit.BTest64(v1);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int BXor32_s(IntPtr l) {
			try {
				System.UInt32[] v1;
				checkValueParams(l,1,out v1);
				var ret = LuaBit.BXor32(v1);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int BXor64_s(IntPtr l) {
			try {
				System.UInt64[] v1;
				checkValueParams(l,1,out v1);
				var ret = LuaBit.BXor64(v1);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Picks between two call shapes by counting the Lua arguments, since Lua has no overloads
		/// of its own.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int Extract32_s(IntPtr l) {
			try {
				// lua_gettop gives the number of arguments on the stack for this call.
				int argc = LuaDLL.lua_gettop(l);
				if(argc==3){
					System.UInt32 a1;
					checkValueType(l,1,out a1);
					System.Int32 a2;
					checkValueType(l,2,out a2);
					System.Int32 a3;
					checkValueType(l,3,out a3);
					var ret = LuaBit.Extract32( a1, a2, a3);
					pushValue(l,ret);
					return 1;
				}
				else if(argc==2){
					System.UInt32 a1;
					checkValueType(l,1,out a1);
					System.Int32 a2;
					checkValueType(l,2,out a2);
					// The two-argument form passes 1 as the third argument, so Extract32(x, 4)
					// behaves exactly like Extract32(x, 4, 1).
					var ret = LuaBit.Extract32( a1, a2, 1);
					pushValue(l,ret);
					return 1;
				}
				// Any other argument count, such as 1 or 4, matches neither branch and raises this
				// Lua error.
				LuaDLL.luaL_error(l,"No matched override function to call");
				return 0;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Same dispatch as Extract32_s, with a UInt64 value in place of the UInt32.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int Extract64_s(IntPtr l) {
			try {
				int argc = LuaDLL.lua_gettop(l);
				if(argc==3){
					System.UInt64 a1;
					checkValueType(l,1,out a1);
					System.Int32 a2;
					checkValueType(l,2,out a2);
					System.Int32 a3;
					checkValueType(l,3,out a3);
					var ret = LuaBit.Extract64( a1, a2, a3);
					pushValue(l,ret);
					return 1;
				}
				else if(argc==2){
					System.UInt64 a1;
					checkValueType(l,1,out a1);
					System.Int32 a2;
					checkValueType(l,2,out a2);
					var ret = LuaBit.Extract64( a1, a2, 1);
					pushValue(l,ret);
					return 1;
				}
				LuaDLL.luaL_error(l,"No matched override function to call");
				return 0;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Accepts four arguments, or three with the last one filled in.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int Replace32_s(IntPtr l) {
			try {
				int argc = LuaDLL.lua_gettop(l);
				if(argc==4){
					System.UInt32 a1;
					checkValueType(l,1,out a1);
					System.UInt32 a2;
					checkValueType(l,2,out a2);
					System.Int32 a3;
					checkValueType(l,3,out a3);
					System.Int32 a4;
					checkValueType(l,4,out a4);
					var ret = LuaBit.Replace32( a1, a2, a3, a4);
					pushValue(l,ret);
					return 1;
				}
				else if(argc==3){
					System.UInt32 a1;
					checkValueType(l,1,out a1);
					System.UInt32 a2;
					checkValueType(l,2,out a2);
					System.Int32 a3;
					checkValueType(l,3,out a3);
					// With three arguments the fourth is fixed at 1, so Replace32(a, b, 5) runs as
					// Replace32(a, b, 5, 1).
					var ret = LuaBit.Replace32( a1, a2, a3, 1);
					pushValue(l,ret);
					return 1;
				}
				// Two or fewer, or five or more, arguments end here with an error.
				LuaDLL.luaL_error(l,"No matched override function to call");
				return 0;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Same 4-or-3 argument dispatch as Replace32_s, over UInt64 values.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int Replace64_s(IntPtr l) {
			try {
				int argc = LuaDLL.lua_gettop(l);
				if(argc==4){
					System.UInt64 a1;
					checkValueType(l,1,out a1);
					System.UInt64 a2;
					checkValueType(l,2,out a2);
					System.Int32 a3;
					checkValueType(l,3,out a3);
					System.Int32 a4;
					checkValueType(l,4,out a4);
					var ret = LuaBit.Replace64( a1, a2, a3, a4);
					pushValue(l,ret);
					return 1;
				}
				else if(argc==3){
					System.UInt64 a1;
					checkValueType(l,1,out a1);
					System.UInt64 a2;
					checkValueType(l,2,out a2);
					System.Int32 a3;
					checkValueType(l,3,out a3);
					var ret = LuaBit.Replace64( a1, a2, a3, 1);
					pushValue(l,ret);
					return 1;
				}
				LuaDLL.luaL_error(l,"No matched override function to call");
				return 0;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Value read as UInt32 and count as Int32; checkValueType does the conversion from the Lua
		/// number for both.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int LRotate32_s(IntPtr l) {
			try {
				System.UInt32 a1;
				checkValueType(l,1,out a1);
				System.Int32 a2;
				checkValueType(l,2,out a2);
				var ret = LuaBit.LRotate32( a1, a2);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int LRotate64_s(IntPtr l) {
			try {
				System.UInt64 a1;
				checkValueType(l,1,out a1);
				System.Int32 a2;
				checkValueType(l,2,out a2);
				var ret = LuaBit.LRotate64( a1, a2);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		/// <summary>
		/// The shifted value is unsigned, unlike ARShift32_s.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int LShift32_s(IntPtr l) {
			try {
				System.UInt32 a1;
				checkValueType(l,1,out a1);
				System.Int32 a2;
				checkValueType(l,2,out a2);
				var ret = LuaBit.LShift32( a1, a2);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int LShift64_s(IntPtr l) {
			try {
				System.UInt64 a1;
				checkValueType(l,1,out a1);
				System.Int32 a2;
				checkValueType(l,2,out a2);
				var ret = LuaBit.LShift64( a1, a2);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int RRotate32_s(IntPtr l) {
			try {
				System.UInt32 a1;
				checkValueType(l,1,out a1);
				System.Int32 a2;
				checkValueType(l,2,out a2);
				var ret = LuaBit.RRotate32( a1, a2);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int RRotate64_s(IntPtr l) {
			try {
				System.UInt64 a1;
				checkValueType(l,1,out a1);
				System.Int32 a2;
				checkValueType(l,2,out a2);
				var ret = LuaBit.RRotate64( a1, a2);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Unsigned input, in contrast with the signed input read by ARShift32_s.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int RShift32_s(IntPtr l) {
			try {
				System.UInt32 a1;
				checkValueType(l,1,out a1);
				System.Int32 a2;
				checkValueType(l,2,out a2);
				var ret = LuaBit.RShift32( a1, a2);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int RShift64_s(IntPtr l) {
			try {
				System.UInt64 a1;
				checkValueType(l,1,out a1);
				System.Int32 a2;
				checkValueType(l,2,out a2);
				var ret = LuaBit.RShift64( a1, a2);
				pushValue(l,ret);
				return 1;
			}
			catch(Exception e) {
				LuaDLL.luaL_error(l, e.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Must be called with a live Lua state before any script can reach LuaBit; each addMember
		/// binds one wrapper to the Lua name given beside it.
		/// </summary>
		public static void reg(IntPtr l) {
			// 24 equals the number of addMember calls that follow.
			getTypeTable(l,"LuaBit",24,0);
			// Every member is registered with false as the last argument, identically for all 24.
			addMember(l,ARShift32_s,"ARShift32",false);
			addMember(l,ARShift64_s,"ARShift64",false);
			addMember(l,BAnd32_s,"BAnd32",false);
			addMember(l,BAnd64_s,"BAnd64",false);
			addMember(l,BNot32_s,"BNot32",false);
			addMember(l,BNot64_s,"BNot64",false);
			addMember(l,BOr32_s,"BOr32",false);
			addMember(l,BOr64_s,"BOr64",false);
			addMember(l,BTest32_s,"BTest32",false);
			addMember(l,BTest64_s,"BTest64",false);
			addMember(l,BXor32_s,"BXor32",false);
			addMember(l,BXor64_s,"BXor64",false);
			addMember(l,Extract32_s,"Extract32",false);
			addMember(l,Extract64_s,"Extract64",false);
			addMember(l,Replace32_s,"Replace32",false);
			addMember(l,Replace64_s,"Replace64",false);
			addMember(l,LRotate32_s,"LRotate32",false);
			addMember(l,LRotate64_s,"LRotate64",false);
			addMember(l,LShift32_s,"LShift32",false);
			addMember(l,LShift64_s,"LShift64",false);
			addMember(l,RRotate32_s,"RRotate32",false);
			addMember(l,RRotate64_s,"RRotate64",false);
			addMember(l,RShift32_s,"RShift32",false);
			addMember(l,RShift64_s,"RShift64",false);
			// constructor is the one wrapper not added through addMember; it is handed over here
			// along with the LuaBit type.
			createTypeMetatable(l,constructor, typeof(LuaBit));
		}

		/// <summary>
		/// Returns the Lua type name together with the reg method that registers it.
		/// </summary>
		public static KeyValuePair<string[],MethodInfo[]> getBindList() {
			// reg is found by its name string, so renaming reg makes GetMethod return null in this
			// array.
			return new KeyValuePair<string[], MethodInfo[]>(new string[] {"LuaBit"}, new MethodInfo[] {typeof(LuaBitBind).GetMethod("reg")});
		}
	}
}
