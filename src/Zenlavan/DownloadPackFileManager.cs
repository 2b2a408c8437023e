/*
 * Downloads the files named in a remote file list into the local LibraryCaches area, skipping any
 * local copy whose size and MD5 already match the list. LoadURL claims the LOADING state and
 * starts loadProcess. loadProcess runs loadProcessOne until an attempt succeeds or the retries run
 * out, then publishes the final LoadStatus. Each attempt fetches an optional version string,
 * downloads the file list, checks its header bytes, and runs a pack crypt job over the body. It
 * then parses the list into a download set, checks free space, steps every per-file download
 * coroutine together and re-verifies the results, calling the notification hooks between stages.
 * Failures are recorded in _resultLoadStatus rather than thrown.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.IO;
using System.Text;

using AppDebug;

namespace Zenlavan
{
	public partial class DownloadPackFileManager : SingletonGO<DownloadPackFileManager>
	{
		/// <summary>
		/// Capacity of the shared static semaphore that is reset before each batch of per-file
		/// download coroutines.
		/// </summary>
		private const int PARALLEL_DOWNLOAD_COUNT = 10;

		/// <summary>
		/// Per-attempt failure flag. It is cleared just before downloads start, and set by
		/// checkDownloadFiles or by a completion notification that does not answer true.
		/// </summary>
		private bool _errorDownload = false;
		private object _errorDownloadLO = new object();

		/// <summary>
		/// Retries allowed after the first attempt. With 3, loadProcess runs up to four attempts,
		/// and only the last one passes forceLoad.
		/// </summary>
		private int _downloadRetryTimes = 3;
		private object _downloadRetryTimesLO = new object();
		private int _currentDownloadRetryTimes = 0;
		private object _currentDownloadRetryTimesLO = new object();

		/// <summary>
		/// Filled only when an attempt fully succeeds, with the names of the files that needed
		/// downloading. The getter returns this same list, so callers see it change on the next
		/// success.
		/// </summary>
		private List<string> _latestDownloadList = new List<string>();

		/// <summary>
		/// Bytes every downloaded file list must start with. They are compared byte by byte and
		/// then stripped before the text is parsed.
		/// </summary>
		public static readonly byte[] c_filelistHeadStr = { 0x46, 0x4C };

		public List<string> LatestDownloadList
		{
			get
			{
				return this._latestDownloadList;
			}
		}

		/// <summary>
		/// Each shared flag has its own lock object, so a single read or write is atomic, but
		/// read-then-write sequences on it are not.
		/// </summary>
		private bool ErrorDownload
		{
			get
			{
				lock (this._errorDownloadLO)
				{
					return this._errorDownload;
				}
			}
			set
			{
				lock (this._errorDownloadLO)
				{
					this._errorDownload = value;
				}
			}
		}

		public int DownloadRetryTimes
		{
			get
			{
				lock (this._downloadRetryTimesLO)
				{
					return this._downloadRetryTimes;
				}
			}
			set
			{
				lock (this._downloadRetryTimesLO)
				{
					this._downloadRetryTimes = value;
				}
			}
		}

		public int CurrentDownloadRetryTimes
		{
			get
			{
				lock (this._currentDownloadRetryTimesLO)
				{
					return this._currentDownloadRetryTimes;
				}
			}
			private set
			{
				lock (this._currentDownloadRetryTimesLO)
				{
					this._currentDownloadRetryTimes = value;
				}
			}
		}

		/// <summary>
		/// Increments under the lock and returns the new count, which loadProcess uses only for its
		/// retry log line.
		/// </summary>
		private int incCurrentDownloadRetryTimes()
		{
			lock (this._currentDownloadRetryTimesLO)
			{
				return (++this._currentDownloadRetryTimes);
			}
		}

		/// <summary>
		/// Negative values are failures. loadProcess copies the failing attempt's value into
		/// LoadStatus once retries are exhausted.
		/// </summary>
		public enum LoadStatusType
		{
			NONE		= 0,
			LOADING		= 1,
			COMPLETED	= 2,
			ERROR_DOWNLOAD	= -1,
			ERROR_ETC	= -2,
			ERROR_DISKFULL	= -3,
		}

		/// <summary>
		/// Public outcome seen by callers. _resultLoadStatus is the per-attempt result, where NONE
		/// means the attempt finished without error.
		/// </summary>
		private LoadStatusType _loadStatus = DownloadPackFileManager.LoadStatusType.NONE;
		private object _loadStatusLO = new object();
		private LoadStatusType _resultLoadStatus = DownloadPackFileManager.LoadStatusType.NONE;
		public LoadStatusType LoadStatus
		{
			get
			{
				lock (this._loadStatusLO)
				{
					return this._loadStatus;
				}
			}
			private set
			{
				lock (this._loadStatusLO)
				{
					this._loadStatus = value;
				}
			}
		}

		/// <summary>
		/// When true, saved MD5 digests are read to skip hashing an unchanged file, and written
		/// after a freshly computed digest matches the list.
		/// </summary>
		protected bool _enableMD5Caches = true;
		public bool EnableMD5Caches
		{
			get
			{
				return this._enableMD5Caches;
			}
			set
			{
				this._enableMD5Caches = value;
			}
		}

		private void Start()
		{
		}

		private void Update()
		{
		}

		/// <summary>
		/// The check and the switch to LOADING happen under one lock, so only one caller can start
		/// a load. It returns false while a load is running, but a finished or failed load can be
		/// restarted.
		/// </summary>
		public bool LoadURL(string group, string url, string urlFileExt, string versionUrl, string fileListName, IDownloadNotification notification, PackLoaderOption packLoaderOption = null)
		{
			lock(this._loadStatusLO)
			{
				if(this._loadStatus == LoadStatusType.LOADING)
				{
					return false;
				}
				this._loadStatus = LoadStatusType.LOADING;
			}

			base.StartCoroutine(this.loadProcess(group, url, urlFileExt, versionUrl, fileListName, notification, packLoaderOption));

			return true;
		}

		/// <summary>
		/// One row of the file list: a relative name, the expected size in bytes, and an MD5 string
		/// compared by exact string equality.
		/// </summary>
		[SLua.DoNotToLua()]
		public struct DownloadFileData
		{
			public DownloadFileData(string name, int size, string md5)
			{
				this.Name = name;
				this.Size = size;
				this.MD5 = md5;
			}

			public string Name
			{ 
				get; 
				private set; 
			}

			public int Size
			{ 
				get; 
				private set; 
			}

			public string MD5
			{ 
				get; 
				private set; 
			}
		}

		/// <summary>
		/// Each callback is driven to completion as a nested coroutine. For
		/// NotificationStartDownload, NotificationCompleteDownload and NotificationComplete, the
		/// final yielded value must be boolean true, or the attempt fails.
		/// </summary>
		public interface IDownloadNotification
		{
			EnhancedEnumerator		NotificationStartDownload(string group, List<DownloadFileData> filelist);
			EnhancedEnumerator		NotificationCompleteDownload(string group, DownloadFileData filedata, bool error);
			EnhancedEnumerator		NotificationComplete(string group, List<DownloadFileData> filelist, PackLoaderOption packLoaderOption);
			EnhancedEnumerator		NotificationProgress(string group, DownloadFileData filedata, int current);
			EnhancedEnumerator		NotificationFileProgress(string group, DownloadFileData filedata);
			EnhancedEnumerator		NotificationUnfileProgress(string group, UnfileProgressType type, long current, long total);
		}

		/// <summary>
		/// DownloadList holds the rows whose local copy is missing or differs. AllFilenameList
		/// holds every row that passed the name filter.
		/// </summary>
		[SLua.DoNotToLua()]
		public class ResultParseFLDL
		{
			public ResultParseFLDL(List<DownloadPackFileManager.DownloadFileData> downloadList, List<DownloadPackFileManager.DownloadFileData> allFilenameList)
			{
				this.DownloadList = downloadList;
				this.AllFilenameList = allFilenameList;
			}

			public List<DownloadPackFileManager.DownloadFileData> DownloadList
			{ 
				get;
				protected set;
			}

			public List<DownloadPackFileManager.DownloadFileData> AllFilenameList
			{ 
				get;
				protected set;
			}
		}

		/// <summary>
		/// The last Current of the returned enumerator is a ResultParseFLDL on success. If parsing
		/// aborts, no such value is produced, which callers detect with an "as" cast giving null.
		/// </summary>
		[SLua.DoNotToLua()]
		public EnhancedEnumerator	ParseFilelistAndMakeDownloadList(string group, string filelistText, string[]fileList, IDownloadNotification notification)
		{
			return _ParseFilelistAndMakeDownloadList(group, filelistText, fileList, notification).AsEnhanced();
		}

		private static Semaphore semaphore = new Semaphore(PARALLEL_DOWNLOAD_COUNT);

		public static bool PauseDownload
		{
			set; get;
		}


		/// <summary>
		/// Each non-empty line must be "name,size,md5". A wrong column count or an unsafe name
		/// aborts the whole parse, a non-numeric size throws from int.Parse, and fileList, when
		/// given, restricts which names are kept.
		/// </summary>
		protected IEnumerator	_ParseFilelistAndMakeDownloadList(string group, string filelistText, string[] fileList, IDownloadNotification notification)
		{


			Dictionary<string,int>	fileListDic = null;
			// A null fileList means no filter. Duplicate names in fileList make Dictionary.Add
			// throw.
			if(fileList != null)
			{
				fileListDic = new Dictionary<string,int>();
				foreach(string filename in fileList)
				{
					fileListDic.Add(filename, 0);
				}
			}

			List<DownloadFileData> filelistDatalist = new List<DownloadFileData>();

			List<DownloadFileData> allFilenameList = new List<DownloadFileData>();

			string[] lines = filelistText.Split('\n');

			Int64 fileSizeTotal = 0;

			foreach(string line in lines)
			{
				if(0 == line.Length)
				{
					continue;
				}

				string[] column = line.Split(',');

				if(3 != column.Length)
				{
					DebugLog.PrintWarningZenlavan("Error Filelist ColumnSize: {0}", column.Length);
					yield break;
				}

				DownloadFileData filedata = new DownloadFileData(column[0], int.Parse(column[1]), column[2]);

				if(!isRelativeFileName(filedata.Name))
				{
					DebugLog.PrintWarningZenlavan("Error Filelist FileName: {0}", filedata.Name);
					yield break;
				}

				if(fileListDic != null && !fileListDic.ContainsKey(filedata.Name))
				{
					continue;
				}

				filelistDatalist.Add(filedata);

				allFilenameList.Add(filedata);

				// fileSizeTotal covers every kept row and is the denominator for the CheckFiles
				// progress reports.
				fileSizeTotal += filedata.Size;
			}

			List<DownloadFileData>	downloadList = new List<DownloadFileData>();

			Int64	fileSizeCurrent = 0;

			// A row goes to the download list if its file is missing, its size differs, its MD5
			// cannot be computed, or its MD5 differs.
			foreach(DownloadFileData filelistData in filelistDatalist)
			{
				FileHandle	file = null;
				{
					var coroutine = FileManager.OpenFileAsync(FileManager.DataPath.LibraryCaches, makeFilename(group, filelistData.Name), FileHandle.Access.ReadOnly);
					while(coroutine.MoveNext()) yield return coroutine.Current;
					file = coroutine.Current as FileHandle;
				}
				if(file == null || !file.Exists)
				{
					downloadList.Add(filelistData);
				}
				else using(file)
				{
					if(notification != null)
					{
						var coroutine = notification.NotificationUnfileProgress(group, UnfileProgressType.CheckFiles, fileSizeCurrent, fileSizeTotal);
						while(coroutine.MoveNext()) yield return coroutine.Current;
					}

					int size = filelistData.Size;
					// Progress advances only for files that exist, so the running count can stay
					// below the total until the final report after the loop.
					fileSizeCurrent += size;

					if (file.FileSize != size)
					{
						downloadList.Add (filelistData);
					}
					else
					{
						string md5 = null;
						// A cached digest, when present, replaces hashing the whole file.
						if(_enableMD5Caches)
						{
							var coroutine = readMD5Cache(group, filelistData.Name);
							while(coroutine.MoveNext()) yield return coroutine.Current;
							md5 = coroutine.Current as string;
						}
						byte[]	makeMD5Bytes = null;
						bool	calcMD5Failed = false;
						// No usable cached digest: hash the file on a JobManager task, polled once
						// per frame.
						if (string.IsNullOrEmpty(md5))
						{
							JobManager.DataTaskFileMD5 task = Singleton<JobManager>.GetInstance(true).AddCreateDataTaskFileMD5(file, false);

							while(!task.IsCompleted)
							{
								yield return null;
							}

							if(!task.IsSucceeded)
							{
								DebugLog.PrintWarningZenlavan("Faild calc MD5 from file: {0}", filelistData.Name);
								downloadList.Add(filelistData);
								calcMD5Failed = true;
							}
							else
							{
								md5 = task.MD5;
								makeMD5Bytes = task.MD5Bytes;
							}
						}
						// On a match with a freshly computed digest, the digest is cached, so a
						// cache file is only written after the file has been verified.
						if(!calcMD5Failed)
						{
							if(filelistData.MD5 != md5)
							{
								downloadList.Add(filelistData);
							}
							else
							{
								if(_enableMD5Caches && makeMD5Bytes != null)
								{
									var coroutine = writeMD5Cache(group, filelistData.Name, makeMD5Bytes);
									while(coroutine.MoveNext()) yield return coroutine.Current;
								}
							}
						}
					}

					{
						// The handle is closed asynchronously inside the using block before the
						// next file is opened.
						var coroutine = file.CloseAsync();
						while(coroutine.MoveNext()) yield return coroutine.Current;
					}
				}
			}

			if(notification != null)
			{
				var coroutine = notification.NotificationUnfileProgress(group, UnfileProgressType.CheckFiles, fileSizeTotal, fileSizeTotal);
				while(coroutine.MoveNext()) yield return coroutine.Current;
			}

			// EndEnumerator carries the result out as the final Current, which
			// ParseFilelistAndMakeDownloadList's callers read.
			yield return new EndEnumerator(new ResultParseFLDL(downloadList, allFilenameList));
		}

		/// <summary>
		/// Re-verifies each downloaded file by existence, size and MD5. It stops at the first
		/// failure and sets ErrorDownload; progress totals come from the on-disk sizes measured
		/// first.
		/// </summary>
		private IEnumerator	checkDownloadFiles(string group, List<DownloadFileData> downloadList, IDownloadNotification notification)
		{
			int		fileSizeMax = 0;
			Int64	fileSizeTotal = 0;
			
			foreach(DownloadFileData filelistData in downloadList)
			{
				int fileSize = IOUtility.GetFileSize(FileManager.GetPathFromDataPath(FileManager.DataPath.LibraryCaches, makeFilename(group, filelistData.Name)));
				fileSizeTotal += fileSize;
				fileSizeMax = Math.Max(fileSizeMax, fileSize);
			}

			Int64	fileSizeCurrent = 0;

			foreach(DownloadFileData filelistData in downloadList)
			{
				if(notification != null)
				{
					var coroutine = notification.NotificationUnfileProgress(group, UnfileProgressType.CheckDownloadFiles, fileSizeCurrent, fileSizeTotal);
					while(coroutine.MoveNext()) yield return coroutine.Current;
				}

				FileHandle	file = null;
				{
					var coroutine = FileManager.OpenFileAsync(FileManager.DataPath.LibraryCaches, makeFilename(group, filelistData.Name), FileHandle.Access.ReadOnly);
					while(coroutine.MoveNext()) yield return coroutine.Current;
					file = coroutine.Current as FileHandle;
				}
				
				// A missing file fails the whole batch immediately, with no further files checked.
				if(file == null || !file.Exists)
				{
					DebugLog.PrintWarningZenlavan("LoadError(test open)[{0}]", filelistData.Name);
					ErrorDownload = true;
					break;
				}

				byte[]	md5Bytes = null;
				using(file)
				{
					bool succeeded = false; 

					// A size mismatch leaves succeeded false, so the file counts as a failure
					// after it is closed.
					if (file.FileSize != filelistData.Size)
					{
						DebugLog.PrintWarningZenlavan("LoadError(test size)[{0}]", filelistData.Name);
					}
					else
					{
						fileSizeCurrent += file.FileSize;

						JobManager.DataTaskFileMD5 task = Singleton<JobManager>.GetInstance(true).AddCreateDataTaskFileMD5(file, false);

						while(!task.IsCompleted)
						{
							yield return null;
						}

						if(!task.IsSucceeded || filelistData.MD5 != task.MD5)
						{
							DebugLog.PrintWarningZenlavan("LoadError(MD5)[{0}]", filelistData.Name);
						}
						else
						{
							md5Bytes = task.MD5Bytes;
							succeeded = true;
						}
					}

					{
						var coroutine = file.CloseAsync();
						while(coroutine.MoveNext()) yield return coroutine.Current;
					}

					// The break comes after CloseAsync, so the handle is closed before leaving the
					// loop.
					if(!succeeded)
					{
						ErrorDownload = true;
						break;
					}
					else
					{
						if(_enableMD5Caches && md5Bytes != null)
						{
							var coroutine = writeMD5Cache(group, filelistData.Name, md5Bytes);
							while(coroutine.MoveNext()) yield return coroutine.Current;
						}
					}
				}
			}

			if(notification != null)
			{
				// The 100% CheckDownloadFiles report is sent only when every file passed.
				if (!ErrorDownload)
				{
					var coroutine = notification.NotificationUnfileProgress(group, UnfileProgressType.CheckDownloadFiles, fileSizeTotal, fileSizeTotal);
					while(coroutine.MoveNext()) yield return coroutine.Current;
				}
			}
		}

		/// <summary>
		/// One download attempt. It leaves _resultLoadStatus as NONE on success and sets an error
		/// status before every early exit.
		/// </summary>
		private IEnumerator	loadProcessOne(string group, string url, string urlFileExt, string versionUrl, string fileListName, IDownloadNotification notification, bool forceLoad, PackLoaderOption packLoaderOption)
		{
			// The escaped current time serves as a cache-busting query value for the version
			// request and, under forceLoad, for the data requests.
			string suffixStr = WWW.EscapeURL(DateTime.Now.ToString());

			// version URL 
			string	versionInfo = string.Empty;
			// With no versionUrl, versionInfo stays empty and no version parameter is added to
			// later URLs.
			if(versionUrl != null && 0 < versionUrl.Length)
			{
				using(WWWResources www = FileManager.CreateWWWResources(IOUtility.AddSimpleURLParam(versionUrl, "v="+suffixStr)))
				{
					while(!www.isDone)
					{
						yield return null;
					}

					if(!string.IsNullOrEmpty(www.error))
					{
						DebugLog.PrintWarningZenlavan("LoadError(Version): {0}\n{1}", www.error, url);
						this._resultLoadStatus = LoadStatusType.ERROR_DOWNLOAD;
						yield break;
					}

					// The escaped version text becomes "v=<version>" and is appended to the file
					// list URL and passed to every per-file download.
					versionInfo = WWW.EscapeURL(www.text);
					DebugLog.PrintZenlavan("version="+versionInfo);
					versionInfo = "v="+versionInfo;
				}

				// forceLoad is set on the last retry and adds "&v2=<timestamp>", so that attempt
				// requests URLs not seen before.
				if(forceLoad)
				{
					versionInfo = versionInfo+"&v2="+suffixStr; 
				}
			}

			// get filelist 
			if (string.IsNullOrEmpty(fileListName))
			{
				DebugLog.PrintWarningZenlavan("LoadError(Empty FileList Name)\n", url);
				this._resultLoadStatus = LoadStatusType.ERROR_DOWNLOAD;
				yield break;
			}

			byte[]	fileListData = null;

			// For example, base "root" with name "list" and extension "bin" gives "root/list.bin",
			// followed by the version parameter.
			string downloadURL = url+"/"+fileListName;
			if(!string.IsNullOrEmpty(urlFileExt))
			{
				downloadURL = downloadURL+"."+urlFileExt;
			}

			downloadURL = IOUtility.AddSimpleURLParam(downloadURL, versionInfo);
			
			// The list is saved under the group folder, whose directory must exist before
			// WebDownload writes to it.
			string writeFilename = FileManager.GetPathFromDataPath(FileManager.DataPath.LibraryCaches, makeFilename(group, fileListName));
			
			FileManager.CreateDirectory(FileManager.DataPath.LibraryCaches, Path.GetDirectoryName(writeFilename));

			using(WebDownload webDownload = FileManager.CreateWebDownload(downloadURL, writeFilename))
			{
				// -1 means nothing has been reported yet. The first report always sends 0, and
				// later reports send the bytes received so far.
				Int64 currentBytes = -1;

				while(true)
				{
					bool yieldReturn = false;

					if(notification != null)
					{
						if(0 < webDownload.Progress_TotalBytes && currentBytes != webDownload.Progress_ReceivedBytes)
						{
							currentBytes = 0 <= currentBytes ? webDownload.Progress_ReceivedBytes : 0;
							var coroutine = notification.NotificationUnfileProgress(group, UnfileProgressType.FileList, currentBytes, webDownload.Progress_TotalBytes);
							while(coroutine.MoveNext())
							{
								yieldReturn = true;
								yield return coroutine.Current;
							}
						}
					}
					// The loop ends only when the download is complete and, where progress is
					// known, the last reported byte count equals the received count, so the final
					// progress value is always delivered first.
					if(webDownload.IsCompleted && (notification == null || 0 >= webDownload.Progress_TotalBytes || currentBytes == webDownload.Progress_ReceivedBytes))
					{
						break;
					}
					// A frame is waited only when the notification did not already yield, which
					// avoids an extra frame of delay per loop.
					if(!yieldReturn)
					{
						yield return null;
					}
				}

				if(webDownload.IsError)
				{
					DebugLog.PrintWarningZenlavan("LoadError(FileList): {0}\n{1}", webDownload.ErrorMessage, downloadURL);
					this._resultLoadStatus = LoadStatusType.ERROR_DOWNLOAD;
					yield break;
				}
			}

			// read filelist
			using(FileHandle file = new FileHandle(writeFilename))
			{
				if(!file.Exists)
				{
					DebugLog.PrintWarningZenlavan("LoadError(No found FileList)\n{0}", downloadURL);
					this._resultLoadStatus = LoadStatusType.ERROR_DOWNLOAD;
					yield break;
				}

				var coroutine = IOUtility.OpenReadCloseFileAsync(file);
				while(coroutine.MoveNext()) yield return coroutine.Current;
				fileListData = coroutine.Current as byte[];
			}

			if(fileListData == null)
			{
				DebugLog.PrintWarningZenlavan("LoadError(Read FileList)\n{0}", downloadURL);
				this._resultLoadStatus = LoadStatusType.ERROR_DOWNLOAD;
				yield break;
			}

			// A buffer shorter than the header, or one whose leading bytes differ from it, is a
			// format error (ERROR_ETC) rather than a download error.
			if(c_filelistHeadStr.Length > fileListData.Length)
			{
				DebugLog.PrintWarningZenlavan("LoadError FileList Head(size)\n{0}", downloadURL);
				this._resultLoadStatus = LoadStatusType.ERROR_ETC;
				yield break;
			}
			
			for(int i = 0; i < c_filelistHeadStr.Length; ++i)
			{
				if(fileListData[i] != c_filelistHeadStr[i])
				{
					DebugLog.PrintWarningZenlavan("LoadError FileList Head\n{0}", downloadURL);
					this._resultLoadStatus = LoadStatusType.ERROR_ETC;
					yield break;
				}
			}

			// A body exists beyond the header. The pack crypt job receives its offset and length,
			// and the parsed text is read back from the same buffer afterwards.
			if(c_filelistHeadStr.Length < fileListData.Length)
			{
				JobManager.DataTaskPackCrypt task = Singleton<JobManager>.GetInstance(true).AddCreateDataTaskPackCrypt(false, fileListData, fileListName, c_filelistHeadStr.Length, fileListData.Length-c_filelistHeadStr.Length, PackLoaderOption.IsEnableCryptEx(packLoaderOption), PackLoaderOption.GetPackVersion(packLoaderOption));

				if(task == null)
				{
					this._resultLoadStatus = LoadStatusType.ERROR_ETC;
					yield break;
				}

				while(!task.IsCompleted)
				{
					yield return new CriticalEnumerator();
				}

				if(!task.IsSucceeded)
				{
					this._resultLoadStatus = LoadStatusType.ERROR_ETC;
					yield break;
				}
			}

			// The whole buffer is decoded as ASCII, and Substring then drops the header
			// characters.
			string dataString = Encoding.ASCII.GetString(fileListData);

			List<DownloadFileData>	downloadList = null;
			List<DownloadFileData>	allFilenameList = null;

			//yield return in ParseFilelistAndMakeDownloadList
			{
			    // A null filter makes every row of the list eligible.
			    var coroutine = this.ParseFilelistAndMakeDownloadList(group, dataString.Substring(c_filelistHeadStr.Length), null, notification);
			    while(coroutine.MoveNext()) yield return coroutine.Current;
			    ResultParseFLDL rpfldl = coroutine.Current as ResultParseFLDL;
			    if( rpfldl == null )
			    {
				this._resultLoadStatus = LoadStatusType.ERROR_ETC;
				yield break;
			    }

			    downloadList = rpfldl.DownloadList;
			    allFilenameList = rpfldl.AllFilenameList;
			}

			// disk-full check 
			{
				// Needed space is the expected size of the rows to download minus the current size
				// of their local copies. For example, 3 MB expected over 1 MB of stale copies
				// gives 2 MB, raised to 3 MB by the margin below. A negative free-space result
				// skips the check.
				int totalDLSize = 0;
				int totalFileSize = 0;

				foreach(DownloadFileData filelistData in downloadList)
				{
					totalFileSize += IOUtility.GetFileSize(FileManager.GetPathFromDataPath(FileManager.DataPath.LibraryCaches, makeFilename(group, filelistData.Name)));
					totalDLSize += filelistData.Size;
					
				}
				
				long deltaSize = totalDLSize - totalFileSize;
				if (deltaSize > 0)
				{
					deltaSize += 1024*1024; // DL中は変室が進むので安全側に倒すために1MB追加
					
					long spaceSize = FileManager.GetStorageFreeSpace(FileManager.DataPath.LibraryCaches);
					
					if(spaceSize >=0 && spaceSize < deltaSize)
					{
						this._resultLoadStatus = LoadStatusType.ERROR_DISKFULL;
						yield break;
					}
				}
			}

			//一旦OSのキャッシュに圧迫をかけずにダウンロードを行うため、同期的に並列数を制限して並列ダウンロードを行う
			//並列度を上げすぎると各コールバックがタイムアウトで呼ばれない場合が発生するため注意

			if(notification != null)
			{
				// The caller may veto the download by not answering true.
				var coroutine = notification.NotificationStartDownload(group, downloadList);
				while(coroutine.MoveNext()) yield return coroutine.Current;
				bool? ret = coroutine.Current as bool?;
				if(ret != true)
				{
					this._resultLoadStatus = LoadStatusType.ERROR_ETC;
					yield break;
				}
			}

			this.ErrorDownload = false;

			semaphore.ResetSemaphore();
			// One coroutine per file is created up front, and none runs until the loop below steps
			// it.
			LinkedList<IEnumerator>	downloadCoroutines = new LinkedList<IEnumerator>();
			foreach(DownloadFileData filelistData in downloadList)
			{
				downloadCoroutines.AddLast(this.downloadFile(group, url, urlFileExt, versionInfo, filelistData, notification));
			}

			LinkedList<IEnumerator>	deleteCoroutines = new LinkedList<IEnumerator>();

			// Round robin: every frame, each active coroutine advances one step and its yielded
			// value is discarded. Finished ones are collected first and removed afterwards,
			// because removing from a LinkedList during foreach would throw.
			while(0 < downloadCoroutines.Count)
			{
				deleteCoroutines.Clear();
				foreach(IEnumerator coroutine in downloadCoroutines)
				{
					if(!coroutine.MoveNext())
					{
						deleteCoroutines.AddLast(coroutine);
					}
				}

				foreach(IEnumerator coroutine in deleteCoroutines)
				{
					downloadCoroutines.Remove(coroutine);
				}

				yield return null;
			}

			// check files
			{
				// Verification runs only after every download coroutine has finished.
				IEnumerator coroutine = this.checkDownloadFiles(group, downloadList, notification);
				while(coroutine.MoveNext()) yield return coroutine.Current;
			}

			if(notification != null)
			{
				// Every downloaded file gets a completion callback carrying the shared error flag,
				// even after an earlier failure. Any answer other than true marks the attempt as
				// failed.
				foreach(DownloadFileData filelistData in downloadList)
				{
					var coroutine = notification.NotificationCompleteDownload(group, filelistData, this.ErrorDownload);
					while(coroutine.MoveNext()) yield return coroutine.Current;

					if((coroutine.Current as bool?) != true)
					{
						this.ErrorDownload = true;
					}
				}
			}

			if(this.ErrorDownload)
			{
				this._resultLoadStatus = LoadStatusType.ERROR_DOWNLOAD;
				yield break;
			}

			// postprocess 
			if(notification != null)
			{
				// The completion hook receives every listed file, not only the ones just
				// downloaded.
				var coroutine = notification.NotificationComplete(group, allFilenameList, packLoaderOption);
				while(coroutine.MoveNext()) yield return coroutine.Current;

				if((coroutine.Current as bool?) != true)
				{
					this._resultLoadStatus = LoadStatusType.ERROR_ETC;
					yield break;
				}
			}

			// Reached only when every stage succeeded, so a failed attempt leaves the previous
			// list in place.
			this._latestDownloadList.Clear();
			foreach(DownloadFileData filelistData in downloadList)
			{
				this._latestDownloadList.Add(filelistData.Name);
			}
		}

		/// <summary>
		/// Retry driver. Yielding the started Unity coroutine suspends this loop until the attempt
		/// ends, then reads the result that attempt left in _resultLoadStatus.
		/// </summary>
		private IEnumerator	loadProcess(string group, string url, string urlFileExt, string versionUrl, string fileListName, IDownloadNotification notification, PackLoaderOption packLoaderOption)
		{
			CurrentDownloadRetryTimes = 0;

			for(;;)
			{
				this._resultLoadStatus = DownloadPackFileManager.LoadStatusType.NONE;

				// forceLoad is true only once the retry count has reached the limit, that is, on
				// the final attempt.
				yield return base.StartCoroutine(loadProcessOne(group, url, urlFileExt, versionUrl, fileListName, notification, CurrentDownloadRetryTimes >= this.DownloadRetryTimes, packLoaderOption));

				if(this._resultLoadStatus == LoadStatusType.NONE)
				{
					this.LoadStatus = LoadStatusType.COMPLETED;
					break;
				}

				if(CurrentDownloadRetryTimes >= this.DownloadRetryTimes)
				{
					this.LoadStatus = this._resultLoadStatus;
					break;
				}

				int times = this.incCurrentDownloadRetryTimes();
				DebugLog.PrintZenlavan("Retry download {0}times/{1}", times, this.DownloadRetryTimes);
			}
		}

		public enum UnfileProgressType
		{
			FileList,
			CheckFiles,
			CheckDownloadFiles
		}

		/// <summary>
		/// Rejects null, invalid path characters, rooted paths and any ".." segment split on either
		/// separator. For example, "a/../b" is rejected while "a/..b" is accepted.
		/// </summary>
		private static bool isRelativeFileName(string name)
		{
			if(name == null || name.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(name))
			{
				return false;
			}
			foreach(string part in name.Split('/', '\\'))
			{
				if(part == "..")
				{
					return false;
				}
			}
			return true;
		}

		string	makeFilename(string group, string filename)
		{
			// With no group the name is used as is; otherwise it is joined under the group folder.
			return string.IsNullOrEmpty(group) ? filename : System.IO.Path.Combine(group, filename);
		}

		string makeMD5CacheFilename(string group, string filename)
		{
			// The cache file sits beside the data file, so "g" and "a.pack" give "g/a.pack_md5" on
			// a platform that joins with '/'.
			return makeFilename(group, filename)+"_md5";
		}

		EnhancedEnumerator writeMD5Cache(string group, string name, byte[]bytes)
		{
			return _writeMD5Cache(group, name, bytes).AsEnhanced();
		}

		/// <summary>
		/// Opens the cache file write-only, writes the digest bytes through a JobManager task,
		/// calls EndOfFile and closes the file. The final EndEnumerator value is false when the
		/// file cannot be opened, true otherwise.
		/// </summary>
		private IEnumerator _writeMD5Cache(string group, string name, byte[]bytes)
		{
			FileHandle	file = null;
			{
				var coroutine = FileManager.OpenFileAsync(FileManager.DataPath.LibraryCaches, makeMD5CacheFilename(group, name), FileHandle.Access.WriteOnly);
				while(coroutine.MoveNext()) yield return coroutine.Current;
				file = coroutine.Current as FileHandle;
			}

			if(file == null)
			{
				DebugLog.PrintWarningZenlavan("Faild write MD5 cache", name);
				yield return new EndEnumerator(false);
			}
			else using(file)
			{
				var task = Singleton<JobManager>.GetInstance(true).AddCreateFileTaskWrite(file, bytes, 0, 0);
				while(!task.IsCompleted)
				{
					yield return null;
				}

				file.EndOfFile();

				{
					var coroutine = file.CloseAsync();
					while(coroutine.MoveNext()) yield return coroutine.Current;
				}

				yield return new EndEnumerator(true);
			}
		}

		EnhancedEnumerator readMD5Cache(string group, string name)
		{
			return _readMD5Cache(group, name).AsEnhanced();
		}

		/// <summary>
		/// Its final EndEnumerator value is null when the cache file is missing or unreadable;
		/// callers treat null or empty as "hash the file".
		/// </summary>
		private IEnumerator _readMD5Cache(string group, string name)
		{
			FileHandle	file = null;
			{
				var coroutine = FileManager.OpenFileAsync(FileManager.DataPath.LibraryCaches, makeMD5CacheFilename(group, name), FileHandle.Access.ReadOnly);
				while(coroutine.MoveNext()) yield return coroutine.Current;
				file = coroutine.Current as FileHandle;
			}

			if(file == null)
			{
				yield return new EndEnumerator(null);
				yield break;
			}

			using(file)
			{
				if(!file.Exists)
				{
					yield return new EndEnumerator(null);
					yield break;
				}

				var task = Singleton<JobManager>.GetInstance(true).AddCreateFileTaskRead(file, 0);
				while(!task.IsCompleted)
				{
					yield return null;
				}

				if(!task.IsSucceeded)
				{
					yield return new EndEnumerator(null);
					yield break;
				}

				// Each byte becomes two lowercase hex digits, so 0x0A,0xFF becomes "0aff". The
				// list's MD5 column must use the same lowercase form to match.
				StringBuilder md5Text = new StringBuilder(70);
				foreach(byte b in task.Bytes)
				{
					md5Text.Append(b.ToString("x2"));
				}

				yield return new EndEnumerator(md5Text.ToString());
			}
		}
	}
}
