/*
 * Decrypts, decompresses and checks one encrypted response payload, and returns its JSON text
 * through a coroutine. The base64 text in dataStream is decoded, decrypted with the given key and
 * version, inflated to dataSize bytes and read as UTF-8 on a job-manager worker task. The text is
 * split at its first colon into an MD5 string and a JSON body. The body is returned only when its
 * MD5 matches. The coroutine polls the task until it finishes, then yields an EndEnumerator that
 * carries the JSON, or null when any step failed.
 */
namespace Zenlavan.WebAPI.Response
{
	using System;
	using System.Collections;
	using System.Text;
	using System.Runtime.Serialization;
	using AppDebug;

	/// <summary>
	/// 暗号化系レスポンスのベースクラス
	/// </summary>
	[Serializable]
	public abstract class CryptBase : global::Zenlavan.SerializationBase
	{
		[SLua.DoNotToLua]
		public CryptBase()
		{}

		[SLua.DoNotToLua]
		public CryptBase(SerializationInfo si, StreamingContext ctx)
			: base(si, ctx)
		{
		}

		/// <summary>
		/// データストリーム返却サイズ(解凍後のサイズ)
		/// </summary>
		public int dataSize;

		/// <summary>
		/// RawDataのストリームデータ
		/// </summary>
		public string dataStream;

		/// <summary>
		/// MD5チェックエラー有無
		/// </summary>
		[NonSerialized]
		protected bool isMD5Error = false;

		/// <summary>
		/// MD5チェックエラー有無
		/// </summary>
		public bool IsMD5Error
		{
			get { return this.isMD5Error; }
		}

		/// <summary>
		/// レスポンスデータのデコード処理
		/// </summary>
		/// <param name="key">暗号鍵</param>
		/// <param name="cryptVersion">暗号バージョン</param>
		protected EnhancedEnumerator decode(string key, PackUtility.Version cryptVersion)
		{
			return this._decode(key, cryptVersion).AsEnhanced();
		}

		/// <summary>
		/// レスポンスデータのデコード処理
		/// </summary>
		/// <param name="key">暗号鍵</param>
		/// <param name="cryptVersion">暗号バージョン</param>
		protected IEnumerator _decode(string key, PackUtility.Version cryptVersion)
		{
			// An empty key or a missing stream ends the coroutine at once, with no EndEnumerator,
			// so the caller gets no result value.
			if ((string.IsNullOrEmpty(key) == true) || (this.dataStream == null))
			{
				yield break;
			}

			string json = null;
			// json is captured by the lambda and written on the worker thread. It is read only
			// after IsCompleted turns true.
			var task = new TaskManager.Task((t) =>
			{
				var data = Convert.FromBase64String(this.dataStream);
				
				// The same array is used afterwards, so the decrypted bytes are read back from
				// data. A false result leaves json null.
				bool isOK = PackUtility.CryptDataFromKey(false, data, 0, data.Length, key, true, cryptVersion);
				if (isOK == false)
				{
					return;
				}
					
				// dataSize is passed as the expected size after decompression. A null or empty
				// result also leaves json null.
				data = PluginInterface.GZInflate(this.dataSize, data, data.Length, true);
				if ((data == null) || (data.Length == 0))
				{
					return;
				}

				var s = Encoding.UTF8.GetString(data);
				if (string.IsNullOrEmpty(s) == true)
				{
					DebugLog.PrintErrorZenlavan("text is null");
					return;
				}
				data = null;
	
				
				// For example, "a1b2:{\"x\":1}" gives index 4, an MD5 string of "a1b2" and a body
				// of "{\"x\":1}". When there is no colon (-1), or the colon is the first character
				// (0), the whole text is used as JSON without any MD5 check.
				int firstDelimiter = s.IndexOf((char)':');
				if (firstDelimiter <= 0)
				{
					json = s;
					return;
				}
					
				var receiveMD5 = s.Substring(0, firstDelimiter);
				var jsonBase = s.Substring(firstDelimiter + 1, s.Length - firstDelimiter - 1);
					
				var makeMD5 = this.md5Make(Encoding.UTF8.GetBytes(jsonBase));
				// On a mismatch, isMD5Error is set and json stays null. Nothing clears the flag
				// again on this instance.
				if (receiveMD5 != makeMD5)
				{
					this.isMD5Error = true;
					DebugLog.PrintErrorZenlavan("MD5 error [ receive:{0}, make:{1} ]\nJSON:{2}", receiveMD5, makeMD5, jsonBase);
					return;
				}

				json = jsonBase;
			});

			// If the job manager refuses the task, the coroutine ends without yielding any result.
			bool isAdded = JobManager.GetInstance().AddProcessThreadTask(task);
			if (isAdded == false)
			{
				yield break;
			}
			
			// Yields a CriticalEnumerator on each poll while the worker runs.
			while (task.IsCompleted == false)
			{
				yield return new CriticalEnumerator();
			}

			// json is null here after any failed step or an MD5 mismatch.
			yield return new EndEnumerator(json);
		}

		protected string md5Make(byte[] data)
		{
			return PluginInterface.CalcMD5(data, 0);
		}
	}
}
