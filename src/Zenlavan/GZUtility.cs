using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using ComponentAce.Compression.Libs.zlib;

namespace Zenlavan
{
	/// <summary>
	///		GZ圧縮クラス.
	/// </summary>
	public class GZUtility
	{
        //-----------------------------------------------------------------------
        /// <summary>
        ///		GZip 圧縮の非同期解凍処理.
        /// </summary>
        /// <param name="outDataSize"> 解凍後のデータサイズ. </param>
        /// <param name="inData"> 圧縮データ. </param>
        /// <param name="inDataSize"> 圧縮データのサイズ. </param>
        /// <param name="nowrap"> GZip の代わりに Zlib 形式の圧縮されたデータを使用する（解凍ならwrapped:デフォルトがfalsen）. </param>
        /// <returns> Enumerator. EndEnumerator には解凍後のデータ用の byte 配列が格納されている. </returns>
        public static EnhancedEnumerator GZInflateAsync(int outDataSize, byte[] inData, int inDataSize, bool nowrap)
        {
			return _GZInflateAsync(outDataSize, inData, inDataSize, nowrap).AsEnhanced();
		}

        //-----------------------------------------------------------------------
        /// <summary>
        ///		GZip 圧縮の非同期解凍処理.
        /// </summary>
		/// <param name="outDataSize"> 出力するデータのサイズ. </param>
		/// <param name="inData"> 圧縮対象のデータ. </param>
		/// <param name="inDataSize"> 圧縮対象データのサイズ. </param>
		/// <param name="nowrap"> GZip の代わりに Zlib 形式の圧縮されたデータを使用する（解凍ならwrapped:デフォルトがfalsen）. </param>
        /// <returns> inData.size() から非同期で圧縮を行う Enumerator. EndEnumerator には解凍後のデータ用の byte 配列が格納されている. </returns>
        private static IEnumerator _GZInflateAsync(int outDataSize, byte[] inData, int inDataSize, bool nowrap)
        {
			// 解凍タスク追加.
			var task = Singleton<JobManager>.GetInstance(true).AddCreateTaskGZInflate(outDataSize, inData, inDataSize, nowrap, null);
			// With no task created, the enumerator ends with null rather than waiting forever.
			if( null != task)
            {
				// 完了するまでループ
				while (!task.IsCompleted)
				{
					// The job runs on the JobManager; each frame the coroutine yields until the
					// task reports completion.
					yield return new CriticalEnumerator();
				}
				// The output is read only after completion, so a half-filled buffer is never
				// handed on.
				yield return new EndEnumerator(task.OutData);
            }
			else
            {
				yield return new EndEnumerator(null);
			}
			yield break;
		}


		//-----------------------------------------------------------------------
		/// <summary>
		///		GZip 圧縮の非同期圧縮処理.
		/// </summary>
		/// <param name="outDataSize"> 圧縮後のデータ予測サイズ. </param>
		/// <param name="inData"> 圧縮対象データ. </param>
		/// <param name="inDataSize"> 圧縮対象データのサイズ. </param>
		/// <param name="level"> 圧縮レベル（0:無圧縮, 1:最速(低), 9:最大(遅いし品質上がらない)）. </param>
		/// <returns> Enumerator. EndEnumerator には圧縮データ用の byte 配列が格納されている. </returns>
		public static EnhancedEnumerator GZDeflateAsync(int outDataSize, byte[] inData, int inDataSize, int level)
        {
			return _GZDeflateAsync(outDataSize, inData, inDataSize, level).AsEnhanced();
		}

		//-----------------------------------------------------------------------
		/// <summary>
		///		GZip 圧縮の非同期圧縮処理.
		/// </summary>
		/// <param name="outDataSize"> 出力するデータのサイズ. </param>
		/// <param name="inData"> 圧縮対象のデータ. </param>
		/// <param name="inDataSize"> 圧縮対象データのサイズ. </param>
		/// <param name="level"> 圧縮レベル（0:無圧縮, 1:最速(低), 9:最大(遅いし品質上がらない)）. </param>
		/// <returns> inData.size() から非同期で圧縮を行う Enumerator. EndEnumerator には圧縮データ用の byte 配列が格納されている. </returns>
		private static IEnumerator _GZDeflateAsync(int outDataSize, byte[] inData, int inDataSize, int level)
        {
			// 圧縮タスク追加.
			var task = Singleton<JobManager>.GetInstance(true).AddCreateTaskGZDeflate(outDataSize, inData, inDataSize, level, null);
			if (null != task)
			{
				// 完了するまでループ
				while (!task.IsCompleted)
				{
					// The wait yields every frame, as with inflation, until the background job
					// reports completion.
					yield return new CriticalEnumerator();
				}
				yield return new EndEnumerator(task.OutData);
			}
			else
			{
				yield return new EndEnumerator(null);
			}
			yield break;
		}
	}

}
