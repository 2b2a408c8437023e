/*
 * Downloads two list files through DownloadResourceManager and chains the work in a
 * CoroutineManager.Serializer, where each step reads the previous step's output from
 * serializer.LastResult. For the MD5 list, the bytes either go straight to the callback or have a
 * 6-byte header stripped and are inflated on a job first. For the thumbprint list, ASCII text is
 * split into trimmed entries. Each chain ends by returning a Break that wraps the callback's
 * value.
 */
using System;
using System.Text;
using LitJson;

namespace Zenlavan
{
	/// <summary>
	///		ダウンロード用ユーティリティ.
	/// </summary>
	public class DownloadUtility
    {
        //-----------------------------------------------------------------------
        /// <summary>
        ///		MD5 リストのダウンロード.
        /// </summary>
        /// <param name="filename"> 取得対象のファイル名. </param>
        /// <param name="notification"> ダウンロード通知設定の ResourceManager に渡す通知設定. </param>
        /// <param name="completeCallback"> ダウンロード完了時呼ばれるコールバック. </param>
        /// <returns> ダウンロード用 Enumerator. </returns>
        public static CoroutineManager.Serializer DownloadMD5List(string filename, DownloadResourceManager.IDownloadResourceNotification notification, Func<byte[], object> completeCallback)
        {
			var serializer = new CoroutineManager.Serializer();

			serializer.Add(Singleton<DownloadResourceManager>.GetInstance(true).LoadResources(new string[] { filename }, notification, 3), null).Add(
				CoroutineManager.Coroutine(() =>
				{
					// Reads the download step's result. A missing result or byte array returns
					// null without calling completeCallback.
					var result = serializer.LastResult as DownloadResourceManager.Result;
					if( null == result || null == result.Bytes)
                    {
						return null;
                    }
					var bytes = result.Bytes;
					var bytesSize = bytes.Length;
					// An empty payload, or one whose first byte is nonzero, goes to the callback
					// unchanged, and the Break skips the inflate steps. Only a zero first byte
					// marks the header-plus-compressed layout.
					if( 0 == bytesSize || 0 != bytes[0])
                    {
						return new CoroutineManager.Break(completeCallback(result.Bytes));
                    }

					//----------------------
					// 解凍処理.
					//----------------------
					// サイズチェック.
					if (6 >= bytesSize)
					{
						AppDebug.DebugLog.PrintErrorZenlavan("Invalid MD5List data size: {0}", bytesSize);
						return null;
					}

					// Bytes 2 to 5 hold the little-endian inflated size. Values below zero or
					// above 104857600 are rejected before being used as the output size.
					var estimatedSize = PackUtility.GetIntFromBytes_LE(bytes, 2);
					// サイズチェック
					if (0 > estimatedSize || 104857600 < estimatedSize)
					{
						AppDebug.DebugLog.PrintErrorZenlavan("Invalid MD5List inflate size: {0}", estimatedSize);
						return null;
					}

					// 圧縮データ部のサイズを確定
					var newLen = bytesSize - 6;

					// 先頭の圧縮フォーマットヘッダ（2Byte）とサイズ情報（4Byte）を取り除いた位置から圧縮データが始まる
					var data = new byte[newLen];
					// For a 20-byte payload, newLen is 14, so bytes 6 through 19 are copied.
					Array.Copy(result.Bytes, 6, data, 0, data.Length);

					// A zero in byte 1 passes nowrap as true. The inflated array becomes
					// LastResult for the final step.
					return GZUtility.GZInflateAsync(estimatedSize, data, data.Length, (0 == bytes[1]));
				}), null).Add(
				CoroutineManager.Coroutine(() =>
				{
					// If the inflate step did not yield a byte array, the as-cast hands the
					// callback null.
					return new CoroutineManager.Break(completeCallback(serializer.LastResult as byte[]));
				}), null);


			return serializer;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        ///		信頼できる証明書の Thumbprint リストのダウンロード.
        /// </summary>
        /// <param name="filename"> 取得対象のファイル名. </param>
        /// <param name="url"> 保存されている URL. </param>
        /// <param name="version"> MANIFEST Version. </param>
        /// <param name="completeCallback"> ダウンロード完了時呼ばれるコールバック. </param>
        /// <returns> ダウンロード用 Enumerator. </returns>
        public static CoroutineManager.Serializer DownloadCertificateTrustedThumbprintList(string filename, string url, string version, Func<string[], object> completeCallback)
        {
			var serializer = new CoroutineManager.Serializer();

			serializer.Add(Singleton<DownloadResourceManager>.GetInstance(true).LoadResources(new string[] { filename }, new DownloadResourceManager.DefaultDownloadResourceNotification(url, null, version, null, new DownloadResourceManager.DownloadOption(false, false, false, true, false), null, null, null, null), 3), null)
			.Add(
				CoroutineManager.Coroutine(() =>
				{
					var result = serializer.LastResult as DownloadResourceManager.Result;
					if (null == result || null == result.Bytes)
					{
						return null;
					}
					var bytes = result.Bytes;
					// Splitting on both '|' and '\n' lets either separator work, so "a|b\nc" gives
					// three entries. Adjacent separators produce empty strings.
					var str = Encoding.ASCII.GetString(bytes).Trim();
					var strList = str.Split('|', '\n');
					var trimmedStrList = new string[strList.Length];
					for (int i = 0; i < strList.Length; ++i)
					{
						// Trimming each entry also strips the '\r' left behind by CRLF line ends.
						trimmedStrList[i] = strList[i].Trim();
					}
					return trimmedStrList;
				}), null)
			.Add(
				CoroutineManager.Coroutine(() =>
				{
					return new CoroutineManager.Break(completeCallback(serializer.LastResult as string[]));
				}), null);

			return serializer;
        }
    }
}
