// Stand-in for SLua (LuaBit): 32/64-bit bit operations in the manner of Lua 5.2's bit32 library.
namespace SLua
{
	public class LuaBit
	{
		public static int ARShift32(int v, int n) { return n >= 32 ? (v < 0 ? -1 : 0) : n <= -32 ? 0 : n >= 0 ? v >> n : (int)((uint)v << -n); }
		public static long ARShift64(long v, int n) { return n >= 64 ? (v < 0 ? -1 : 0) : n <= -64 ? 0 : n >= 0 ? v >> n : (long)((ulong)v << -n); }
		public static uint BAnd32(params uint[] v) { uint r = uint.MaxValue; foreach (uint x in v) r &= x; return r; }
		public static ulong BAnd64(params ulong[] v) { ulong r = ulong.MaxValue; foreach (ulong x in v) r &= x; return r; }
		public static uint BNot32(uint v) { return ~v; }
		public static ulong BNot64(ulong v) { return ~v; }
		public static uint BOr32(params uint[] v) { uint r = 0; foreach (uint x in v) r |= x; return r; }
		public static ulong BOr64(params ulong[] v) { ulong r = 0; foreach (ulong x in v) r |= x; return r; }
		public static bool BTest32(params uint[] v) { return BAnd32(v) != 0; }
		public static bool BTest64(params ulong[] v) { return BAnd64(v) != 0; }
		public static uint BXor32(params uint[] v) { uint r = 0; foreach (uint x in v) r ^= x; return r; }
		public static ulong BXor64(params ulong[] v) { ulong r = 0; foreach (ulong x in v) r ^= x; return r; }
		/// <summary>
		/// No range check: Lua 5.2's bit32.extract raises an error when field + width exceeds 32,
		/// while here C# masks the shift count to five bits.
		/// </summary>
		public static uint Extract32(uint v, int field, int width) { return (v >> field) & Mask32(width); }
		public static ulong Extract64(ulong v, int field, int width) { return (v >> field) & Mask64(width); }
		public static uint Replace32(uint v, uint x, int field, int width) { uint m = Mask32(width) << field; return (v & ~m) | ((x << field) & m); }
		public static ulong Replace64(ulong v, ulong x, int field, int width) { ulong m = Mask64(width) << field; return (v & ~m) | ((x << field) & m); }
		public static uint LShift32(uint v, int n) { return n >= 32 || n <= -32 ? 0 : n >= 0 ? v << n : v >> -n; }
		public static ulong LShift64(ulong v, int n) { return n >= 64 || n <= -64 ? 0 : n >= 0 ? v << n : v >> -n; }
		public static uint RShift32(uint v, int n) { return LShift32(v, -n); }
		public static ulong RShift64(ulong v, int n) { return LShift64(v, -n); }
		public static uint LRotate32(uint v, int n) { n &= 31; return (v << n) | (v >> ((32 - n) & 31)); }
		public static ulong LRotate64(ulong v, int n) { n &= 63; return (v << n) | (v >> ((64 - n) & 63)); }
		public static uint RRotate32(uint v, int n) { return LRotate32(v, -n); }
		public static ulong RRotate64(ulong v, int n) { return LRotate64(v, -n); }

		static uint Mask32(int width) { return width >= 32 ? uint.MaxValue : (1u << width) - 1; }
		static ulong Mask64(int width) { return width >= 64 ? ulong.MaxValue : (1ul << width) - 1; }
	}
}
