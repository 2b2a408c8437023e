/*
 * Copies a URL, a local file or a WWWResources-loaded resource into a file on disk, using a pool
 * of worker threads shared by all instances. The constructor normalizes the URL and fixes the
 * global options on first use. It then either queues the download directly, or first loads
 * resource paths on a hidden GameObject coroutine and queues it afterwards. The static map holds
 * one queue per worker thread. New workers are started up to ConnectionLimit, and further tasks
 * join the shortest queue. Each worker takes entries from its queue, finishes cancelled ones
 * without running them, and copies the rest in buffer-sized chunks. Progress is kept under a lock,
 * and completion is a volatile flag for polling.
 */
namespace Zenlavan
{
	using System;
	using System.Collections.Generic;
	using System.Net;
	using System.IO;
	using System.Threading;
	using UnityEngine;

	public class WebDownload : IDisposable
	{
		public class Option
		{
			public int ConnectionLimit;
			public int MaxIdleTime;
			public int WriteBufferSize;
			public int? Timeout;
			public bool Expect100Continue;
			public bool KeepAlive;

			/// <summary>
			/// A connectionLimit below 1 is raised to 1, for example 0 becomes 1. A null timeout
			/// leaves the request's default timeout in place.
			/// </summary>
			public Option(int connectionLimit = 5, int maxIdleTime = 1000, int writeBufferSize = 1024, int? timeout = null, bool expect100Continue = false, bool keepAlive = true)
			{
				if(connectionLimit < 1)
				{
					connectionLimit = 1;
				}
				this.ConnectionLimit = connectionLimit;
				this.MaxIdleTime = maxIdleTime;
				this.WriteBufferSize = writeBufferSize;
				this.Expect100Continue = expect100Continue;
				this.KeepAlive = keepAlive;
				this.Timeout = timeout;
			}
		}

		public class ThreadArgument
		{
			public LinkedList<WebDownload> List;
			public long ThreadId;

			public ThreadArgument(LinkedList<WebDownload> list, long threadId)
			{
				this.List = list;
				this.ThreadId = threadId;
			}
		}

		/// <summary>
		/// Set once by the first instance from BootOption. Later changes to BootOption have no
		/// effect on it.
		/// </summary>
		private static Option _option = null;
		private HttpWebRequest _webRequest;
		private FileStream _fileStream;
		/// <summary>
		/// Holds 0 or 1. It moves to 1 only in cancel, by an atomic exchange.
		/// </summary>
		private int _quit = 0;
		/// <summary>
		/// Filled by the WWWResources path. When this is non-null, taskProcess writes these bytes
		/// instead of fetching the URL.
		/// </summary>
		private byte[] _loadMemoryBytes;
		private long _progress_TotalBytes;
		private long _progress_ReceivedBytes;
		private object _fileStreamLO = new object();
		private object _progressLO = new object();
		private volatile bool _isCompleted = false;

		/// <summary>
		/// Maps each live worker's id to its queue. It is read and changed only under
		/// lock(typeof(WebDownload)).
		/// </summary>
		private static Dictionary<long, LinkedList<WebDownload>> _threadTasks;
		private static long _threadId;

		#region Properity
		public string URL
		{
			get;
			protected set;
		}
		public string Filename
		{
			get;
			protected set;
		}
		public long Progress_TotalBytes
		{
			get
			{
				long totalBytes;
				lock(this._progressLO)
				{
					totalBytes = this._progress_TotalBytes;
				}
				return totalBytes;
			}
		}
		public long Progress_ReceivedBytes
		{
			get
			{
				long receivedBytes;
				lock (this._progressLO)
				{
					receivedBytes = this._progress_ReceivedBytes;
				}
				return receivedBytes;
			}
		}
		public float Progress
		{
			get
			{
				float progress;
				lock(this._progressLO)
				{
					// For example, 512 bytes received of 2048 gives 0.25. A total of 0 gives 0
					// instead of dividing by zero.
					progress = ((this._progress_TotalBytes == 0)? 0f : (float)((double)this._progress_ReceivedBytes / (double)this._progress_TotalBytes));
				}
				return progress;
			}
		}
		public bool IsCompleted
		{
			get
			{
				return this._isCompleted;
			}
		}
		public bool IsCancelled
		{
			get;
			protected set;
		}
		public bool IsError
		{
			get;
			protected set;
		}
		public string ErrorMessage
		{
			get;
			protected set;
		}
		public bool IsFileOpened
		{
			get
			{
				bool isOpen;
				lock(this._fileStreamLO)
				{
					isOpen = (this._fileStream != null);
				}
				return isOpen;
			}
		}
		protected bool IsQuit
		{
			get
			{
				// Comparing with 0 and writing 0 changes nothing, so this is an atomic read of
				// _quit.
				return (Interlocked.CompareExchange(ref this._quit, 0, 0) == 1);
			}
		}

		public static Option BootOption
		{
			get;
			set;
		}

		#endregion Properity


		/// <summary>
		/// ダウンロードの開始
		/// </summary>
		/// <param name="url">ダウンロード元のURL</param>
		/// <param name="filename">保存先のファイル名</param>
		public WebDownload(string url, string filename)
		{
			url = url.Replace("\\", "/");
			if(url.Contains("://"))
			{
				this.URL = url;
			}
			else
			{
				this.URL = "file://" + url;
			}
			this.Filename = filename;
			// Must run before addThreadTask, which reads _option.ConnectionLimit.
			this.setupBoot();

			if(url.StartsWith("jar:file://")
				|| url.StartsWith("resources_async://")
				|| url.StartsWith("resources://")
				|| url.StartsWith("virtual://"))
			{
				this.loadFromWWWResources();
			}
			else
			{
				this.addThreadTask();
			}
		}


		/// <summary>
		/// スレッドタスクの登録
		/// </summary>
		protected void addThreadTask()
		{
			Thread createThread = null;
			long createdThreadId = 0L;
			LinkedList<WebDownload> list = null;
			lock(typeof(WebDownload))
			{
				if(WebDownload._threadTasks == null)
				{
					WebDownload._threadTasks = new Dictionary<long, LinkedList<WebDownload>>();
				}

				// For example, with a limit of 5 and 3 workers, a new thread and queue are made.
				// With 5 workers whose queues hold 2, 0 and 1 entries, the first queue with 0
				// entries is picked, and the -1 start value makes the first entry the first
				// candidate.
				if(WebDownload._threadTasks.Count < WebDownload._option.ConnectionLimit)
				{
					createThread = new Thread(new ParameterizedThreadStart(threadProcess));
					
					createdThreadId = ++WebDownload._threadId;
					list = new LinkedList<WebDownload>();
					WebDownload._threadTasks.Add(createdThreadId, list);
				}
				else
				{
					int min = -1;
					foreach(var kvp in WebDownload._threadTasks)
					{
						var _list = kvp.Value;
						if((_list.Count < min) || (min < 0))
						{
							min = _list.Count;
							list = _list;
						}
					}
				}

				// The entry is added under the same lock that a worker holds when it finds its
				// queue empty and removes itself. So the chosen queue is still served by a live
				// thread.
				list.AddLast(this);
			}

			if(createThread != null)
			{
				// The thread starts outside the lock, after its queue is registered and holds this
				// entry.
				createThread.Start(new ThreadArgument(list, createdThreadId));
			}
		}
	

		/// <summary>
		/// WWWResources経由でロードする
		/// </summary>
		protected void loadFromWWWResources()
		{
			// The empty WWWLoad component exists only to run the coroutine. The hidden, persistent
			// GameObject survives scene loads until the load loop ends.
			var obj = new GameObject("WebDownload_WWWResources");
			var wwwLoad = obj.AddComponent<WWWLoad>();
			obj.hideFlags = HideFlags.HideAndDontSave;
			GameObject.DontDestroyOnLoad(obj);

			wwwLoad.StartCoroutine(this.loadProcessWWWResources(obj));
		}

		/// <summary>
		/// WWWResources経由でロードする
		/// </summary>
		protected System.Collections.IEnumerator loadProcessWWWResources(GameObject gameObject)
		{
			using(WWWResources wwwResources = new WWWResources(this.URL))
			{
				// Checked once per frame. A cancel stops the wait, and the coroutine then ends
				// without queuing.
				while(wwwResources.isDone == false)
				{
					if(this.IsQuit)
					{
						break;
					}
					yield return null;
				}

				GameObject.Destroy(gameObject);

				if(this.IsQuit)
				{
					yield break;
				}
				if(string.IsNullOrEmpty(wwwResources.error) == false)
				{
					setError(wwwResources.error + "\n" + this.URL);
					yield break;
				}

				lock(this._progressLO)
				{
					this._progress_TotalBytes = wwwResources.size;
				}
				// The size from WWWResources becomes the progress total. The bytes are then
				// written by the worker queued below.
				this._loadMemoryBytes = wwwResources.bytes;
				if(this._loadMemoryBytes == null)
				{
					setError("WWWResources bytes is null");
					yield break;
				}
			}

			this.addThreadTask();
		}
		




		/// <summary>
		/// BootOptionの調整
		/// </summary>
		protected void setupBoot()
		{
			// Only the first call sets _option. Every later instance reuses it.
			if(WebDownload._option != null)
			{
				return;
			}

			WebDownload._option = WebDownload.BootOption;
			if(WebDownload._option == null)
			{
				WebDownload._option = new Option();
			}
		}


		/// <summary>
		/// スレッドの実行部分
		/// </summary>
		protected static void threadProcess(object arguments)
		{
			var argument = arguments as ThreadArgument;
			LinkedList<WebDownload> list = argument.List;
			long threadId = argument.ThreadId;
			LinkedList<WebDownload> quitList = null;
			bool isFinish = false;
			while(true)
			{
				if(isFinish)
				{
					Thread.Sleep(1);
				}

				WebDownload task = null;
				if(quitList != null)
				{
					quitList.Clear();
				}
				// Under the lock, an empty queue makes the worker remove its own entry and exit.
				// Otherwise cancelled entries are taken out and the first remaining one is removed
				// for running. If the id is missing from the map, the worker logs this and keeps
				// looping with 1 ms sleeps instead of exiting.
				lock(typeof(WebDownload))
				{
					if(list.Count == 0)
					{
						if(isFinish)
						{
							continue;
						}
						// remove
						if(false == WebDownload._threadTasks.Remove(threadId))
						{
							AppDebug.DebugLog.PrintErrorZenlavan("Remove thread not found");
							isFinish = true;
						}
						if(isFinish == false)
						{
							break;
						}
					}

					// 削除リストを作る
					foreach(var _task in list)
					{
						if(_task.IsQuit == false)
						{
							continue;
						}
						if(quitList == null)
						{
							quitList = new LinkedList<WebDownload>();
						}
						quitList.AddLast(_task);
					}
					if(quitList != null)
					{
						// 削除する
						foreach(var _task in quitList)
						{
							list.Remove(_task);
						}
					}

					// 先頭を抜き出す
					if(0 < list.Count)
					{
						task = list.First.Value;
						list.Remove(task);
					}
				}
				// 終了処理
				if(quitList != null)
				{
					// Cancelled entries are never run. setCompleted marks them cancelled, because
					// IsQuit is true for them.
					foreach(var _task in quitList)
					{
						_task.setCompleted();
					}
				}
				// 実行処理
				if(task != null)
				{
					// Runs outside the lock, so other instances can join this queue while a
					// download is in progress.
					task.taskProcess();
				}
			}
			
		}

		/// <summary>
		/// ダウンロード処理
		/// </summary>
		protected void taskProcess()
		{
			try
			{
				if(this._loadMemoryBytes != null)
				{
					this.threadProcess_writeMemoryBytes();
				}
				else
				{
					Uri uri = new Uri(this.URL);
					if(uri.Scheme == Uri.UriSchemeFile)
					{
						this.threadProcess_localFile(uri);
					}
					else
					{
						this._webRequest = WebRequest.Create(uri) as HttpWebRequest;
						this._webRequest.ServicePoint.MaxIdleTime = WebDownload._option.MaxIdleTime;
						this._webRequest.ServicePoint.ConnectionLimit = WebDownload._option.ConnectionLimit;
						this._webRequest.ServicePoint.Expect100Continue = WebDownload._option.Expect100Continue;
						if(WebDownload._option.Timeout.HasValue)
						{
							this._webRequest.Timeout = WebDownload._option.Timeout.Value;
						}
						this._webRequest.KeepAlive = WebDownload._option.KeepAlive;
						this.threadProcess_web();
					}
				}
				// On the normal path, the file is closed before IsCompleted turns true. If an
				// inner step already called setError, IsError stays set.
				this.closeFileStream();
				this.setCompleted();

			}
			catch(Exception e)
			{
				AppDebug.DebugLog.PrintWarningZenlavan("WebDownload Exception: {0}\n{1}", e.ToString(), this.URL);
				if(this._webRequest != null)
				{
					this._webRequest.Abort();
				}
				this.closeFileStream();
				this.setError(e.ToString());
			}
		}


		/// <summary>
		/// ダウンロード処理
		/// </summary>
		protected void threadProcess_web()
		{
			using(HttpWebResponse webResponse = this._webRequest.GetResponse() as HttpWebResponse)
			{
				if(webResponse == null)
				{
					this._webRequest.Abort();
					this.setError("HttpWebResponse is null");
					return;
				}

				// ステータスコードのチェック
				if(webResponse.StatusCode != HttpStatusCode.OK)
				{
					this._webRequest.Abort();
					this.setError("HttpWebResponse Status:" + webResponse.StatusCode);
					return;
				}

				lock(this._progressLO)
				{
					this._progress_TotalBytes = webResponse.ContentLength;
				}

				// The file is opened under the lock that closeFileStream uses, and only if not yet
				// cancelled. So cancel(true) either prevents the open or closes the stream.
				lock(this._fileStreamLO)
				{
					if(this.IsQuit == false)
					{
						this._fileStream = new FileStream(this.Filename, FileMode.Create, FileAccess.Write);
					}
				}

				// After a cancel, the body is not read. The target file may already have been
				// created.
				if(this.IsQuit == false)
				{
					using(var readStream = webResponse.GetResponseStream())
					{
						// ダウンロード・ファイル保存
						this.streamCopy(readStream);
					}
				}

				webResponse.Close();
			}
			this._webRequest.Abort();

		}

		/// <summary>
		/// ダウンロード処理
		/// </summary>
		protected void threadProcess_writeMemoryBytes()
		{
			lock(this._fileStreamLO)
			{
				if(this.IsQuit == false)
				{
					this._fileStream = new FileStream(this.Filename, FileMode.Create, FileAccess.Write);
				}
			}
			// The total was already set when the bytes were loaded.
			using(var readStream = new MemoryStream(this._loadMemoryBytes))
			{
				// ダウンロード・ファイル保存
				this.streamCopy(readStream);
			}
		}

		/// <summary>
		/// ダウンロード処理
		/// </summary>
		protected void threadProcess_localFile(Uri uri)
		{
			FileInfo fileinfo = new FileInfo(uri.LocalPath);
			if(fileinfo.Exists == false)
			{
				setError("File not found");
				return;
			}

			lock(this._progressLO)
			{
				this._progress_TotalBytes = fileinfo.Length;
			}

			lock(this._fileStreamLO)
			{
				if (IsQuit == false)
				{
					this._fileStream = new FileStream(this.Filename, FileMode.Create, FileAccess.Write);
				}
			}

			using(var reader = fileinfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				this.streamCopy(reader);
			}
		}

		/// <summary>
		/// ストリームコピー
		/// </summary>
		/// <param name="readStream"></param>
		protected void streamCopy(Stream readStream)
		{
			// Copies in chunks. For example, a 1024-byte buffer and a 2500-byte source read 1024,
			// 1024 and 452 bytes, then 0, and ReceivedBytes goes to 2500.
			byte[] buffer = new byte[WebDownload._option.WriteBufferSize];
			while(this.IsQuit == false)
			{
				int readSize = 0;
				try
				{
					// A read failure records the error and stops the copy. The caller still closes
					// the file.
					readSize = readStream.Read(buffer, 0, buffer.Length);
				}
				catch(Exception e)
				{
					setError(e.ToString());
					break;
				}
				if (readSize == 0)
				{
					// 読み込み終わり
					break;
				}

				lock(this._fileStreamLO)
				{
					if ((this._fileStream != null) && (this.IsQuit == false))
					{
						try
						{
							this._fileStream.Write(buffer, 0, readSize);
						}
						catch(Exception e)
						{
							setError(e.ToString());
							break;
						}
					}
					else
					{
						// Bytes read while no file is open are dropped and not counted as
						// received.
						readSize = 0;
					}
				}
				lock(this._progressLO)
				{
					this._progress_ReceivedBytes += readSize;
				}
			}
			readStream.Close();
		}


		#region IDisposable Members

		/// <summary>
		/// Finalization also runs cancel(true), which closes any open file.
		/// </summary>
		~WebDownload()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		public virtual void Dispose(bool disposeManagedResources)
		{
			this.cancel(true);
			this._loadMemoryBytes = null;
		}


		#endregion IDisposable Members


		public void cancel(bool closeFile = false)
		{
			// Only the first call gets past this check. Any later call returns at once.
			if(Interlocked.CompareExchange(ref this._quit, 1, 0) == 1)
			{
				return;
			}

			if(this._webRequest != null)
			{
				// Aborting lets a blocked GetResponse or Read return.
				this._webRequest.Abort();
			}

			if(closeFile)
			{
				this.closeFileStream();
			}

			// A download that already finished keeps its state, and IsCancelled is not set for it.
			if(this._isCompleted == false)
			{
				this.setCompleted();
			}
		}

		protected void closeFileStream()
		{
			lock(this._fileStreamLO)
			{
				if(this._fileStream != null)
				{
					this._fileStream.Close();
					this._fileStream = null;
				}
			}
		}

		protected void setError(string message)
		{
			this.IsError = true;
			// Every message, including full exception texts, gets the same prefix. IsCancelled is
			// not touched here.
			this.ErrorMessage = "StatusCode:" + message;
			this._isCompleted = true;
		}
		protected void setCompleted()
		{
			this._isCompleted = true;
			if(this.IsQuit)
			{
				this.IsCancelled = true;
			}
		}


		private class WWWLoad : MonoBehaviour
		{}
	}
}
