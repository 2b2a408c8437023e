/*
 * Numeric helpers. They map a position in the range [-aspect, aspect] by [-1, 1] into a 640x960
 * base screen frame, clamp float and double to int with truncation or ceiling, and find the lowest
 * set bit of a long through a multiply-and-shift lookup into _bitTable, optionally clearing it.
 * All methods are static and share only the read-only table.
 */
using UnityEngine;
using System;

namespace Zenlavan
{
    /// <summary>
    /// 便利メソッド
    /// </summary>
    public class MathUtility
    {
		// ビットテーブル
		private static readonly int[] _bitTable = new int[64] {
			0,1,59,2,60,40,54,3,
			61,32,49,41,55,19,35,4,
			62,52,30,33,50,12,14,42,
			56,16,27,20,36,23,44,5,
			63,58,39,53,31,48,18,34,
			51,29,11,13,15,26,22,43,
			57,38,47,17,28,10,25,21,
			37,46,9,24,45,8,7,6
		};
		
		public static Vector3 ConvertWorldToBaseScreenPos(Vector3 pos)
		{
			// 背景スプライト
			float screenWidth  = UnityEngine.Screen.width;
			float screenHeight = UnityEngine.Screen.height;
			float screenAspect = screenWidth / screenHeight;
			float screenBaseWidth    = 640.0f;
			float screenBaseHeight   = 960.0f;
			float baseAspect = screenBaseWidth / screenBaseHeight;
			float screenResWidth, screenResHeight;
			// The base frame is fitted inside the screen. On a 640x1136 screen the aspect 0.5634
			// is below 0.6667, so width stays 640 and height becomes 1136. x from -aspect to
			// +aspect then maps to 0..640, and y is flipped: y=1 gives -88 and y=-1 gives 1048,
			// with the 176-pixel overflow split evenly above and below the 960-pixel base.
			if (screenAspect < baseAspect)
			{
				screenResWidth  = screenBaseWidth;
				screenResHeight = screenBaseWidth / screenAspect;
			}
			else
			{
				screenResWidth  = screenAspect * screenBaseHeight;
				screenResHeight = screenBaseHeight;
			}
			
			pos.x +=  screenAspect;
			pos.x =  pos.x * screenResWidth/(2.0f * screenAspect);
			pos.x -=  (screenResWidth-screenBaseWidth)* 0.5f;
			pos.y *= -1.0f;
			pos.y +=  1.0f;
			pos.y *=  screenResHeight*0.5f;
			pos.y -=  (screenResHeight-screenBaseHeight)* 0.5f;
			
			return new Vector3(pos.x, pos.y, pos.z);
        }
		
		/// <summary>
        /// floatをintに安全に変換する
        /// 上限or下限を超える値だと誤差が発生するから、そこを回避する
        /// </summary>
        public static int SafeFloatToInt(float val)
        {
			// Out-of-range values saturate first, then the text form decides. With a '.', the cast
			// truncates toward zero (3.7 gives 3, -3.7 gives -3). Without one, TryParse is tried;
			// text such as "1E+09" fails to parse and falls back to the cast, giving 1000000000.
			if (val >= int.MaxValue) { return int.MaxValue; }
			if (val <= int.MinValue) { return int.MinValue; }
			string valStr = val.ToString();
			// floatToStringはどうも上限or下限を表現するとき、型を出力する。int.Parseというより小数点があるかどうかで判定したほうが安全そう
			if (0 <= valStr.IndexOf(".")) {
				return (int)val;
			} else {
				int tmp;
				if (Int32.TryParse(valStr, out tmp)) {
					return tmp;
				} else {
					return (int)val;
				}
			}
        }
		
		/// <summary>
        /// doubleをintに安全に変換する
        /// 上限or下限を超える値を渡されたとき、誤差が発生するから、そこを回避する
        /// stringから変換せず、上下限値をハードコードして回避してもいいが、
		/// 将来の変更に影響を受けないようにstringから出す方法を採用する.
        /// </summary>
        public static int SafeDoubleToInt(double val)
        {
			// Same flow as SafeFloatToInt, applied to a double.
			if (val >= int.MaxValue) { return int.MaxValue; }
			if (val <= int.MinValue) { return int.MinValue; }
			string valStr = val.ToString();
			// floatToStringはどうも上限or下限を表現するとき、型を出力する。int.Parseというより小数点があるかどうかで判定したほうが安全そう
			if (0 <= valStr.IndexOf(".")) {
				return (int)val;
			} else {
				int tmp;
				if (Int32.TryParse(valStr, out tmp)) {
					return tmp;
				} else {
					return (int)val;
				}
			}
        }
		
		/// <summary>
        /// doubleをintに安全に切り上げつつ変換する
        /// 上限or下限を超える値だと誤差が発生するから、そこを回避する
		/// 切り上げは、Math.Ceilを利用
        /// </summary>
        public static int SafeCeilDouble(double val)
        {
			return SafeCeilString(val.ToString(), val);
        }
		
		/// <summary>
        /// floatをintに安全に切り上げつつ変換する
        /// 上限or下限を超える値だと誤差が発生するから、そこを回避する
		/// 切り上げは、Math.Ceilを利用
        /// </summary>
        public static int SafeCeilFloat(float val)
        {
			return SafeCeilString(val.ToString(), val);
        }
		
		private static int SafeCeilString(string str, double val)
		{
			// Clamps like the truncating helpers, then takes the ceiling of the value parsed back
			// from str. The ceiling therefore applies to the digits ToString printed rather than
			// to the float's widened binary value; the raw val is used only when parsing fails.
			if (val >= int.MaxValue) { return int.MaxValue; }
			if (val <= int.MinValue) { return int.MinValue; }
			double tmpVal;
			if (double.TryParse(str, out tmpVal))
			{
				return (int)Math.Ceiling(tmpVal);
			}
			return (int)Math.Ceiling(val);
		}
		
		/// <summary>
		/// ビットフラグのインデックスを取得
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static int GetBitIndex(long x)
		{
			if (x == 0) {
				return -1;
			}
			
			// x & -x keeps only the lowest set bit. Multiplying by the constant and keeping the
			// top 6 bits of the 64-bit product gives an index 0..63 into _bitTable, whose entry is
			// returned. Zero has no set bit and returns -1.
			ulong njudge = (ulong)(x & -x);
			int index = (int)((njudge * 285247320157033569UL) >> 58);
			return _bitTable[index];
		}
		
		public static int GetBitIndexDelete(ref long x)
		{
			if (x == 0) {
				return -1;
			}
			
			ulong njudge = (ulong)(x & -x);
			// Clears the found bit in the caller's value, so repeated calls visit set bits from
			// lowest to highest and return -1 once x reaches 0. For x = 12, the first call
			// isolates 4 and leaves 8.
			x = x ^ (long)njudge; // MEMO:&-の処理skipしないよね...たぶん
			int index = (int)((njudge * 285247320157033569UL) >> 58);
			return _bitTable[index];
		}
	}
}
