/*
 * Reports memory figures in megabytes and wraps reflection-based method calls and field reads and
 * writes. Failures come back as a fallback value instead of an exception. Each reflection helper
 * looks up the member on the object's runtime type, using the flagless public lookup when flags is
 * Default and the given flags otherwise, and logs any thrown exception through DebugLog before
 * returning the fallback.
 */
#define UNITYDISABLED

using System;
using System.Reflection;

using UnityEngine;

using AppDebug;

namespace Zenlavan
{
	namespace Functions
	{
		/// HelperSystem.
		public class HelperSystem
		{
			/// Constructor.
			public HelperSystem()
			{
			}

			/// <summary>
			/// システムメモリー数を MB 単位で取得します.
			/// </summary>
			public static int SystemMemorySizeMB
			{
				get
				{
					return SystemInfo.systemMemorySize;
				}
			}

			/// <summary>
			/// ヒープメモリーによる使用メモリーサイズを MB 単位で取得します.
			/// </summary>
			public static double UsedHeapSizeMB
			{
				get
				{
					// Divides bytes by 1048576 (1024 × 1024); for example, 52428800 bytes gives
					// 50.0.
					return Profiler.usedHeapSize / 1048576.0;
				}
			}

			/// <summary>
			/// アプリケーションが利用しているメモリーサイズを取得します.
			/// </summary>
			public static double MemoryUsageSizeMB
			{
				get
				{
					return PluginInterface.GetMemoryUsage(false) / 1048576.0;
				}
			}

			/// <summary>
			/// 指定メソッドを実行します.
			/// </summary>
			/// <param name="obj">オブジェクト</param>
			/// <param name="name">メソッド名</param>
			/// <param name="args">引数</param>
			/// <param name="flags">BindingFlags</param>
			/// <param name="errorResult">エラー時の戻り値</param>
			public static object InvokeFunction(object obj, string name, object[] args = null, BindingFlags flags = BindingFlags.Default,
				object errorResult = null)
			{
				try
				{
					if(null == obj)
					{
						return errorResult;
					}

					// BindingFlags.Default specifies no flags, and with it the flagged overload
					// matches nothing, so the flagless GetMethod, which finds public members, is
					// used instead.
					MethodInfo method = (BindingFlags.Default == flags) ?
						obj.GetType().GetMethod(name) : obj.GetType().GetMethod(name, flags);
					// A missing method is not logged; only thrown exceptions are.
					if(null == method)
					{
						return errorResult;
					}
					// Exceptions thrown by the target method, an ambiguous overload lookup and
					// argument mismatches are all caught below and turn into errorResult.
					return method.Invoke(obj, args);
				}
				catch(Exception e)
				{
					DebugLog.PrintErrorZenlavan(e.ToString());
				}
				return errorResult;
			}
			/// <summary>
			/// 指定フィールドを取得します.
			/// </summary>
			/// <param name="obj">オブジェクト</param>
			/// <param name="name">メンバー名</param>
			/// <param name="flags">BindingFlags</param>
			/// <param name="errorResult">エラー時の戻り値</param>
			public static object PeekMember(object obj, string name, BindingFlags flags = BindingFlags.Default, object errorResult = null)
			{
				try
				{
					if(null == obj)
					{
						return errorResult;
					}

					FieldInfo field = (BindingFlags.Default == flags) ?
						obj.GetType().GetField(name) : obj.GetType().GetField(name, flags);
					if(null == field)
					{
						return errorResult;
					}
					return field.GetValue(obj);
				}
				catch(Exception e)
				{
					DebugLog.PrintErrorZenlavan(e.ToString());
				}
				return errorResult;
			}
			/// <summary>
			/// 指定フィールドを設定します.
			/// </summary>
			/// <param name="obj">オブジェクト</param>
			/// <param name="name">メンバー名</param>
			/// <param name="value">設定値</param>
			/// <param name="flags">BindingFlags</param>
			public static bool PokeMember(object obj, string name, object value, BindingFlags flags = BindingFlags.Default)
			{
				try
				{
					if(null == obj)
					{
						return false;
					}

					FieldInfo field = (BindingFlags.Default == flags) ?
						obj.GetType().GetField(name) : obj.GetType().GetField(name, flags);
					if(null == field)
					{
						return false;
					}
					// Returns true only when SetValue completes; a value of the wrong type throws,
					// is logged and gives false.
					field.SetValue(obj, value);
					return true;
				}
				catch(Exception e)
				{
					DebugLog.PrintErrorZenlavan(e.ToString());
				}
				return false;
			}
		}
	}
}
