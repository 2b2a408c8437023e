/*
 * Keeps named groups of pack archives. Each group maps a file id to the pack that holds it, and
 * decoded file bytes are served through a size-limited cache kept per group. A pack is registered
 * by decoding its header from local storage, a Resources asset or a sandbox file list, or after a
 * download run by DownloadPackFileManager, which calls this class back through the Notification
 * methods to report progress and completion. Lookups try the id with the app-version suffix first
 * and then the plain id. Most operations are coroutines whose last value is wrapped in
 * EndEnumerator, and the _Sync variants drain the same coroutine on the calling thread after
 * checkSyncLoad has rejected storages that need frame waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zenlavan
{
	public class PackFileManager : Singleton<PackFileManager>, DownloadPackFileManager.IDownloadNotification
	{
		/// <summary>
		/// Where a pack or file list is read from. Each value except VirtualScheme has its own
		/// branch in createFileHandle and in _LoadSetupFromSandbox, and both Resources async values
		/// share one data path.
		/// </summary>
		public enum PackFileStorage
		{
			// ストレージ上
			LibraryCaches,
			StreamingAssets,
			// インストール上
			Resources,
			// インストール上 非同期
			ResourcesAsync,
			/// <summary>
			/// Reads the header through the asynchronous Resources path, but PackFile then records
			/// the storage as Resources, so later data reads for that pack go through the
			/// synchronous path and pass checkSyncLoad.
			/// </summary>
			ResourcesAsyncSync,
			// 仮想スキーム上
			VirtualScheme,
		}

		/// <summary>
		/// Receives progress for a group. ProgressUpdate carries byte counts, ProgressFileUpdate
		/// carries file counts, and ProgressStartUpdate comes once, before either of them, at the
		/// start of each download.
		/// </summary>
		public interface IPackFileProgress
		{
			void ProgressStartUpdate( string group, List<DownloadPackFileManager.DownloadFileData> filelist );
			void ProgressUpdate( string group, int current, int total );
			void ProgressFileUpdate( string group, int current, int total );
			void ProgressUnfileUpdate( string group, DownloadPackFileManager.UnfileProgressType type, long current, long total );
		}

		/// <summary>
		/// Wraps one pack archive. It keeps the decoder that holds the parsed header, plus the
		/// filename, storage and option needed to reopen the archive for every later data read.
		/// </summary>
		public class PackFile
		{
			/// <summary>
			/// Created at the start of every header load. While it is null, GetFileIdList returns
			/// null, GetMD5FromFileId returns an empty string and data loads end without a value.
			/// </summary>
			PackBlockDecoder _decoder;
			string _load_Filename;
			PackLoaderOption _load_PackLoaderOption;
			PackFileStorage _load_FileStorage;

			public PackFile()
			{
			}
			public string Load_Filename{
				get{ return _load_Filename; }
			}
			public PackFileStorage Load_FileStorage{
				get{ return _load_FileStorage; }
			}
			public PackLoaderOption Load_PackLoaderOption{
				get{ return _load_PackLoaderOption; }
			}

			/// <summary>
			/// Each call builds a new loader with its own file handle, so the header load and every
			/// data read each reopen the file.
			/// </summary>
			protected IPackLoader createPackLoader( string filename, PackFileStorage fileStorage )
			{
				return new PackFileManager.PackLoader_FileHandle( filename, fileStorage );
			}

			public EnhancedEnumerator LoadHeaderFromFile( string filename, PackFileStorage fileStorage, PackLoaderOption packLoaderOption = null )
			{
				return _LoadHeaderFromFile( filename, fileStorage, packLoaderOption ).AsEnhanced();
			}
			/// <summary>
			/// Passes on every step the decoder yields, then ends true or false. Filename, storage
			/// and option are stored only after a successful decode, so a failed load does not
			/// replace the values of an earlier successful one.
			/// </summary>
			protected IEnumerator _LoadHeaderFromFile( string filename, PackFileStorage fileStorage, PackLoaderOption packLoaderOption = null )
			{
				_decoder = new PackBlockDecoder();
				IPackLoader loader;
				EnhancedEnumerator coroutine;

				loader = createPackLoader( filename, fileStorage );
				coroutine = _decoder.DecodeHeader( loader, Path.GetFileName(filename), packLoaderOption );
				while( coroutine.MoveNext() )
				{
					yield return coroutine.Current;
				}
				// A last value that is null or not a bool fails the `as bool?` test, so anything
				// other than a boxed true counts as failure.
				if( (coroutine.Current as bool?) != true )
				{
					yield return new EndEnumerator( false );
					yield break;
				}
				_load_Filename = filename;
				// For example, a header read with ResourcesAsyncSync is stored as Resources. Later
				// LoadDataFromFileId calls then open the file synchronously.
				_load_FileStorage = (fileStorage==PackFileStorage.ResourcesAsyncSync) ? PackFileStorage.Resources : fileStorage;
				_load_PackLoaderOption = packLoaderOption;

				yield return new EndEnumerator( true );
			}
			public List<string> GetFileIdList()
			{
				if( _decoder == null )
				{
					return null;
				}
				return _decoder.GetFileIdList();
			}
			public EnhancedEnumerator LoadDataFromFileId( string fileId )
			{
				return _LoadDataFromFileId( fileId ).AsEnhanced();
			}
			/// <summary>
			/// Reopens the archive from the stored filename and storage and asks for a COPY decode.
			/// The decoder's last value is passed on unchanged, and callers in this class read it
			/// as a byte array. With no header loaded, the coroutine ends with no result value.
			/// </summary>
			protected IEnumerator _LoadDataFromFileId( string fileId )
			{
				IPackLoader loader;
				EnhancedEnumerator coroutine;
				if( _decoder == null )
				{
					yield break;
				}
				loader = createPackLoader( _load_Filename, _load_FileStorage );
				coroutine = _decoder.DecodeDataFromFileId( loader, PackBlockDecoder.DecodeDataType.COPY, fileId, _load_PackLoaderOption );
				while( coroutine.MoveNext() )
				{
					yield return coroutine.Current;
				}
				yield return new EndEnumerator( coroutine.Current );
			}
			/// <summary>
			/// Returns an empty string when no header has been loaded; otherwise the decoder
			/// answers for the given id.
			/// </summary>
			public string GetMD5FromFileId( string fileId )
			{
				if( _decoder == null )
				{
					return string.Empty;
				}
				return _decoder.GetMD5FromFileId( fileId );
			}
		}

		//==================================================
		// キャッシュ用
		protected class CacheList
		{
			/// <summary>
			/// Sum of the lengths of all cached arrays. AddCache, DeleteCache and shrinkCache keep
			/// it in step with _cache.
			/// </summary>
			int _cacheSize = 0;
			Dictionary<string,byte[]> _cache = new Dictionary<string, byte[]>();
			/// <summary>
			/// Keys in recency order, least recently used first. shrinkCache evicts from the front,
			/// and FindCache moves each hit to the back.
			/// </summary>
			List<string> _orderList = new List<string>();

			public CacheList()
			{
				
			}

			public void Clear()
			{
				_cache.Clear();
				_orderList.Clear();
				_cacheSize = 0;
			}

			public byte[] FindCache( string key )
			{
				if( string.IsNullOrEmpty(key) )
					return null;
				if( _cache.ContainsKey( key ) == false )
					return null;
				// Moving the key to the end marks it as most recently used. List.Remove scans the
				// list, so each hit costs time linear in the entry count.
				_orderList.Remove( key );
				_orderList.Add( key );
				return _cache[key];
			}
			/// <summary>
			/// Removes any existing entry under the key first, so a replacement is not counted
			/// twice. An array larger than limitSize is refused and returns false, and the old
			/// entry stays removed. Example: limit 1048576, 900000 cached, new 300000 bytes, so
			/// shrinkCache is asked to free 151424 bytes before the add.
			/// </summary>
			public bool AddCache( byte[] data, string key, int limitSize )
			{
				DeleteCache( key );
				if( limitSize < data.Length )
					return false;
				if( _cacheSize + data.Length > limitSize )
				{
					shrinkCache( _cacheSize + data.Length - limitSize );
				}
				_cache.Add( key, data );
				_orderList.Add( key );
				_cacheSize += data.Length;
				return true;
			}
			public bool DeleteCache( string key )
			{
				if( _cache.ContainsKey( key ) == false )
					return false;
				byte[] data = _cache[key];
				_cacheSize -= data.Length;
				_cache.Remove( key );
				_orderList.Remove( key );
				return true;
			}
			/// <summary>
			/// Evicts from the least recently used end until at least size bytes are freed, or
			/// until every entry is gone. Keys are collected first because removing from _orderList
			/// inside its own foreach would throw InvalidOperationException.
			/// </summary>
			void shrinkCache( int size )
			{
				LinkedList<string> removeKeyList = new LinkedList<string>();
				foreach( string key in _orderList )
				{
					removeKeyList.AddLast( key );
					byte[] data = _cache[key];
					size -= data.Length;
					_cacheSize -= data.Length;

					// Example: order a(400000), b(300000), c(200000) with size 151424. Removing a
					// leaves size at -248576, so the loop stops and b and c stay cached.
					if( 0 >= size )
					{
						break;
					}
				}
				foreach( string key in removeKeyList )
				{
					_cache.Remove( key );
					_orderList.Remove( key );
				}
			}
		}

		//==================================================
		// グループ化
		protected class PackGroupData
		{
			/// <summary>
			/// Several ids usually point to the same PackFile. A later registration of an id
			/// replaces the earlier pack for that id.
			/// </summary>
			Dictionary<string,PackFile> _fileId2PackFile = new Dictionary<string, PackFile>();
			/// <summary>
			/// Keyed by the id that actually matched, either the versioned or the plain one, so
			/// both forms can be cached separately.
			/// </summary>
			CacheList _decodedDataCacheList = new CacheList();

			public PackGroupData()
			{
			}

			public Dictionary<string,PackFile> FileId2PackFile
			{
				get{ return _fileId2PackFile; }
			}
			public CacheList DecodedDataCacheList
			{
				get{ return _decodedDataCacheList; }
			}
		}

		//==================================================

		IPackFileProgress _progressInterface = null;
		/// <summary>
		/// Groups by name. Removing a group drops its id map and its decoded cache together.
		/// </summary>
		Dictionary<string,PackGroupData> _packGroups = new Dictionary<string, PackGroupData>();
		/// <summary>
		/// Bytes received so far per file name for the current download. It is rebuilt by
		/// _NotificationStartDownload and summed by _NotificationProgress.
		/// </summary>
		Dictionary<string,int> _downloadSizeProgress;
		/// <summary>
		/// Names already counted as finished, so repeated per-file notifications for one file raise
		/// the file count only once.
		/// </summary>
		HashSet<string> _downloadFileProgress;
		int _downloadTotalSize = 0;
		int _currentDownloadedTotalSize = 0;
		int _downloadTotalFiles = 0;
		int _currentDownloadedTotalFiles = 0;
		/// <summary>
		/// Per-group cache limit in bytes (1 MiB by default). A new value is applied on the next
		/// AddCache call. Entries already cached are not trimmed until then.
		/// </summary>
		int _decodedDataCacheSizeMax = 1024*1024;

		/// <summary>
		/// Suffix for versioned file ids. It is static, so every group and instance uses the same
		/// value.
		/// </summary>
		static string _appVersion = string.Empty;
		/// <summary>
		/// Returns the previous value so a caller can restore it later.
		/// </summary>
		public static string SetAppVersion( string appVersion )
		{
			string oldAppVersion = _appVersion;
			_appVersion = appVersion;
			AppDebug.DebugLog.PrintZenlavan( "SetAppVersion: {0} => {1}", oldAppVersion, appVersion );
			return oldAppVersion;
		}

		public int DecodedDataCacheSizeMax{
			get{ return _decodedDataCacheSizeMax; }
			set{ _decodedDataCacheSizeMax = value; }
		}

		//--------------------------------------------------
		// ダウンロード進行

		public int DownloadTotalSize{
			get{ return _downloadTotalSize; }
		}
		public int DownloadTotalFiles{
			get{ return _downloadTotalFiles; }
		}
		public int CurrentDownloadedTotalSize{
			get{ return _currentDownloadedTotalSize; }
		}
		public int CurrentDownloadedTotalFiles{
			get{ return _currentDownloadedTotalFiles; }
		}

		/// <summary>
		/// Called at download start together with resetDownloadTotalFiles, which zeroes the running
		/// counters before new notifications arrive.
		/// </summary>
		void resetDownloadTotalSize( int size )
		{
			_downloadTotalSize = size;
			_currentDownloadedTotalSize = 0;
		}
		void resetDownloadTotalFiles( int size )
		{
			_downloadTotalFiles = size;
			_currentDownloadedTotalFiles = 0;
		}
		int addCurrentDownloadedTotalSize( int size )
		{
			return _currentDownloadedTotalSize += size;
		}
		int addCurrentDownloadedTotalFiles()
		{
			return ++_currentDownloadedTotalFiles;
		}

		//--------------------------------------------------
		// グループキャッシュ
		public void ClearCache()
		{
			// Drops every group, so every registered pack and decoded cache is released. Lookups
			// fail until the groups are set up again.
			_packGroups.Clear();
		}
		public bool ClearCacheGroup( string group )
		{
			return _packGroups.Remove( group );
		}

		//==================================================

		public override void Awake()
		{
		}
		public override void Update()
		{
		}
		public override void Destruct()
		{
		}

		//==================================================
		// ローカルファイル

		// 初期導入時にStreamingAssetsからCachesに展開されていなければ、手動でロードしなければならない。
		public EnhancedEnumerator LoadSetupFile( string group, string filename, PackFileStorage fileStorage = PackFileStorage.ResourcesAsyncSync, PackLoaderOption packLoaderOption = null )
		{
			return _LoadSetupFile( group, filename, fileStorage, packLoaderOption ).AsEnhanced();
		}
		/// <summary>
		/// The file is opened as group/filename through makeFilename. Its header is decoded, the
		/// group is created if it does not exist yet, and every id in the pack is mapped to this
		/// PackFile. A failure at any step ends false and leaves the groups unchanged.
		/// </summary>
		protected IEnumerator _LoadSetupFile( string group, string filename, PackFileStorage fileStorage, PackLoaderOption packLoaderOption )
		{
			PackFile packfile;
			List<string> idlist;
			PackGroupData packGroupData;
			EnhancedEnumerator coroutine;

			packfile = new PackFile();
			coroutine = packfile.LoadHeaderFromFile( makeFilename(group, filename), fileStorage, packLoaderOption );
			while( coroutine.MoveNext() )
			{
				yield return coroutine.Current;
			}
			if( (coroutine.Current as bool?) != true )
			{
				yield return new EndEnumerator( false );
				yield break;
			}

			idlist = packfile.GetFileIdList();
			if( idlist == null )
			{
				yield return new EndEnumerator( false );
				yield break;
			}

			// The group is created only after the header and id list are confirmed, so a failed
			// load never leaves an empty group behind.
			if( _packGroups.TryGetValue( group, out packGroupData ) == false )
			{
				packGroupData = new PackGroupData();
				_packGroups.Add( group, packGroupData );
			}
			foreach( string fileId in idlist )
			{
				if( packGroupData.FileId2PackFile.ContainsKey( fileId ) )
				{
					// A newer pack takes over the id, and any cached bytes for that id are evicted
					// so stale data from the old pack is not returned.
					packGroupData.FileId2PackFile[fileId] = packfile;
					packGroupData.DecodedDataCacheList.DeleteCache( fileId );
				}
				else
				{
					packGroupData.FileId2PackFile.Add( fileId, packfile );
				}
			}
			yield return new EndEnumerator( true );
		}

		/// <summary>
		/// A synchronous caller cannot wait on an asynchronous Resources request, so both async
		/// values fall back to Resources with a warning.
		/// </summary>
		protected PackFileStorage adjustPackFileStorageLoadSync( PackFileStorage fileStorage )
		{
			if( fileStorage == PackFileStorage.ResourcesAsync || fileStorage == PackFileStorage.ResourcesAsyncSync )
			{
				AppDebug.DebugLog.PrintWarningZenlavan( "'ResourcesAsync' in the synchronization process uses can not be used 'Resources'." );
				fileStorage = PackFileStorage.Resources;
			}
			return fileStorage;
		}
		/// <summary>
		/// Returns false for storages that need frame-by-frame waiting. The _Sync loaders call it
		/// after adjustPackFileStorageLoadSync, and _GetDataFromFileId calls it with the storage
		/// recorded on the pack.
		/// </summary>
		protected bool checkSyncLoad( string filename, PackFileStorage fileStorage )
		{
			// StreamingAssetsはファイルパスで参照できない場合(iOS以外)
			if( 
				(
					(fileStorage == PackFileStorage.StreamingAssets && GlobalParam.SupportedAndroidStreamingAsset)||
					fileStorage == PackFileStorage.ResourcesAsync || fileStorage == PackFileStorage.ResourcesAsyncSync
				) ){
				AppDebug.DebugLog.PrintErrorZenlavan( "Can't run synchronize:{0}", filename );
				return false;
			}
			return true;
		}

		public bool LoadSetupFile_Sync( string group, string filename, PackFileStorage fileStorage = PackFileStorage.Resources, PackLoaderOption packLoaderOption = null )
		{
			fileStorage = adjustPackFileStorageLoadSync( fileStorage );
			if( checkSyncLoad( filename, fileStorage ) == false )
			{
				return false;
			}
			EnhancedEnumerator coroutine = LoadSetupFile( group, filename, fileStorage, packLoaderOption );
			// Drains the coroutine in one call on the calling thread. Every value it yields along
			// the way is discarded.
			while( coroutine.MoveNext() )
			{
			}
			// A last value that is not a bool, including a coroutine that ended with no result,
			// gives false.
			return ( coroutine.Current is bool ) ? (bool)coroutine.Current : false;
		}

		// STREAMING_ASSET内のファイルリストを読み込む
		public EnhancedEnumerator LoadSetupFromInner( string group, string[] loadList, IPackFileProgress progress, PackFileStorage fileStorage = PackFileStorage.ResourcesAsyncSync, PackLoaderOption packLoaderOption = null )
		{
			return _LoadSetupFromInner( group, loadList, progress, fileStorage, packLoaderOption ).AsEnhanced();
		}
		/// <summary>
		/// Loads the names in order into one group. It reports file progress as 0/total and then
		/// count/total after each file. It stops at the first failure, and files loaded before that
		/// stay registered.
		/// </summary>
		protected IEnumerator _LoadSetupFromInner( string group, string[] loadList, IPackFileProgress progress, PackFileStorage fileStorage, PackLoaderOption packLoaderOption )
		{
			int total, count;

			total = loadList.Length;
			if( progress != null )
			{
				progress.ProgressFileUpdate( group, 0, total );
			}

			count = 0;
			foreach( string name in loadList )
			{
				EnhancedEnumerator coroutine = LoadSetupFile( group, name, fileStorage, packLoaderOption );
				while( coroutine.MoveNext() )
				{
					yield return coroutine.Current;
				}
				if( (coroutine.Current as bool?) != true )
				{
					AppDebug.DebugLog.PrintErrorZenlavan( "Error load inner file:{0}", name );
					yield return new EndEnumerator( false );
					yield break;
				}
				++count;

				if( progress != null )
				{
					progress.ProgressFileUpdate( group, count, total );
				}
			}
			yield return new EndEnumerator( true );
		}

		public bool LoadSetupFromInner_Sync( string group, string[] loadList, IPackFileProgress progress, PackFileStorage fileStorage = PackFileStorage.Resources, PackLoaderOption packLoaderOption = null )
		{
			fileStorage = adjustPackFileStorageLoadSync( fileStorage );
			// The string "Files" only names the load in the error log, because the check covers
			// the whole list.
			if( checkSyncLoad( "Files", fileStorage ) == false )
			{
				return false;
			}
			EnhancedEnumerator coroutine = LoadSetupFromInner( group, loadList, progress, fileStorage, packLoaderOption );
			while( coroutine.MoveNext() )
			{
			}
			return ( coroutine.Current is bool ) ? (bool)coroutine.Current : false;
		}

		//==================================================
		// サーバーから取得

		public bool StartLoadSetupFromOuter( string group, string url, string urlFileExt, string versionUrl, string fileListName, IPackFileProgress progress, PackLoaderOption packLoaderOption = null )
		{
			// Replaces any earlier progress receiver. The Notification callbacks, which
			// DownloadPackFileManager reaches through the `this` passed below, report to it.
			_progressInterface = progress;
			return SingletonGO<DownloadPackFileManager>.GetInstance( true ).LoadURL( group, url, urlFileExt, versionUrl, fileListName, this, packLoaderOption );
		}
		public EnhancedEnumerator LoadSetupFromOuter( string group, string url, string urlFileExt, string versionUrl, string fileListName, IPackFileProgress progress, bool waitAlreadyExists = false, PackLoaderOption packLoaderOption = null )
		{
			return _LoadSetupFromOuter( group, url, urlFileExt, versionUrl, fileListName, progress, waitAlreadyExists, packLoaderOption ).AsEnhanced();
		}
		/// <summary>
		/// Optionally waits out a load already in progress, starts a new one, then polls once per
		/// frame until the status leaves LOADING. The end value is then true; it does not carry
		/// whether the download succeeded. If the start is refused, the coroutine ends with no
		/// result.
		/// </summary>
		protected IEnumerator _LoadSetupFromOuter( string group, string url, string urlFileExt, string versionUrl, string fileListName, IPackFileProgress progress, bool waitAlreadyExists, PackLoaderOption packLoaderOption )
		{
			DownloadPackFileManager downloadPackFileManager = SingletonGO<DownloadPackFileManager>.GetInstance( true );
			if( waitAlreadyExists )
			{
				// 既に始まっていたら待つ
				while( downloadPackFileManager.LoadStatus == DownloadPackFileManager.LoadStatusType.LOADING )
				{
					// Yielding null waits one frame before checking the status again.
					yield return null;
				}
			}
			if( StartLoadSetupFromOuter( group, url, urlFileExt, versionUrl, fileListName, progress, packLoaderOption ) == false )
			{
				yield break;
			}
			while( downloadPackFileManager.LoadStatus == DownloadPackFileManager.LoadStatusType.LOADING )
			{
				yield return null;
			}
			yield return new EndEnumerator( true );
		}

		//==================================================
		// サンドボックス化
		protected static FileHandle createFileHandle( string filename, PackFileStorage fileStorage )
		{
			// dataPath stays null only for a value that has no case in this switch. The method
			// then returns null, which callers treat as a missing file.
			FileManager.DataPath? dataPath = null;
			switch( fileStorage )
			{
			case PackFileStorage.LibraryCaches:
				dataPath = FileManager.DataPath.LibraryCaches;
				break;
			case PackFileStorage.StreamingAssets:
				dataPath = FileManager.DataPath.StreamingAsset;
				break;
			case PackFileStorage.Resources:
				dataPath = FileManager.DataPath.Resources;
				break;
			case PackFileStorage.ResourcesAsync:
			case PackFileStorage.ResourcesAsyncSync:
				dataPath = FileManager.DataPath.ResourcesAsync;
				break;
			case PackFileStorage.VirtualScheme:
				dataPath = FileManager.DataPath.VirtualScheme;
				break;
			}
			if( dataPath == null )
				return null;
			return FileManager.CreateHandle( (FileManager.DataPath)dataPath, filename );
		}

		public EnhancedEnumerator LoadSetupFromSandbox( string group, string filelistName, string[] fileList = null, PackFileStorage fileStorage = PackFileStorage.LibraryCaches, PackLoaderOption packLoaderOption = null )
		{
			return _LoadSetupFromSandbox( group, filelistName, fileList, fileStorage, packLoaderOption ).AsEnhanced();
		}
		/// <summary>
		/// Reads the file-list bytes from the chosen storage and runs a JobManager crypt task over
		/// the part after the header. It then decodes the rest as ASCII and parses it. Setup
		/// succeeds only when nothing is left to download; every listed file is then loaded from
		/// the same storage into the group.
		/// </summary>
		protected IEnumerator _LoadSetupFromSandbox( string group, string filelistName, string[] fileList, PackFileStorage fileStorage, PackLoaderOption packLoaderOption )
		{
			byte[] data = null;
			// Only these two storages use the group-prefixed path. The Resources branches load
			// filelistName as given.
			if( fileStorage == PackFileStorage.LibraryCaches || fileStorage == PackFileStorage.StreamingAssets )
			{
				using( FileHandle file = createFileHandle( makeFilename(group,filelistName), fileStorage ) )
				{
					// A missing list ends the coroutine with no result, which the _Sync wrapper
					// reports as false.
					if( file == null || file.Exists == false )
						yield break;
					EnhancedEnumerator coroutine1 = IOUtility.OpenReadCloseFileAsync( file );
					while( coroutine1.MoveNext() )
					{
						yield return coroutine1.Current;
					}
					data = coroutine1.Current as byte[];
					if( data == null )
					{
						yield return new EndEnumerator( false );
						yield break;
					}
				}
			}
			else if( fileStorage == PackFileStorage.Resources )
			{
				TextAsset text = Resources.Load( filelistName, typeof(TextAsset) ) as TextAsset;
				if( null == text )
				yield break;
				data = text.bytes;
			}
			else if( fileStorage == PackFileStorage.ResourcesAsync || fileStorage == PackFileStorage.ResourcesAsyncSync )
			{
				ResourceRequest request = Resources.LoadAsync( filelistName, typeof(TextAsset) );
				if( null == request )
					yield break;
				while( !request.isDone )
				{
					yield return null;
				}
				TextAsset text = request.asset as TextAsset;
				if( null == text )
					yield break;
				data = text.bytes;
			}
			if(data==null)
			{
				yield break;
			}

			// ファイルリスト取得
			byte[] filelistHeadStr = DownloadPackFileManager.c_filelistHeadStr;
			// The header is excluded from the range the task covers: it starts at the header
			// length and spans data.Length minus that length. A list no longer than its header
			// skips the task.
			if( data.Length > filelistHeadStr.Length )
			{
				JobManager.DataTaskPackCrypt task;
				task = Singleton<JobManager>.GetInstance( true )
					.AddCreateDataTaskPackCrypt(
						false,
						data,
						filelistName,
						filelistHeadStr.Length,
						data.Length - filelistHeadStr.Length,
						PackLoaderOption.IsEnableCryptEx(packLoaderOption),
						PackLoaderOption.GetPackVersion(packLoaderOption) );
				if( task == null )
				{
					yield break;
				}
				// Yields until the job reports completion. A failed job ends the coroutine with no
				// result.
				while( !task.IsCompleted )
				{
					yield return new CriticalEnumerator();
				}
				if( !task.IsSucceeded )
				{
					yield break;
				}
			}

			// ここからファイル一覧テキスト解析

			string dataString = Encoding.ASCII.GetString( data );
			// The text is read from data after the task, not from the task object. The header
			// bytes are skipped by their count.
			string filelistText = dataString.Substring( filelistHeadStr.Length );

			List<Zenlavan.DownloadPackFileManager.DownloadFileData> allFilenameList = null;
			List<Zenlavan.DownloadPackFileManager.DownloadFileData> downloadList = null;

			// Passes this instance as the receiver of download notifications during parsing.
			EnhancedEnumerator parseEnm = SingletonGO<DownloadPackFileManager>.GetInstance(true).ParseFilelistAndMakeDownloadList(
				group
				, filelistText
				, fileList
				, (DownloadPackFileManager.IDownloadNotification)this );
			while( parseEnm.MoveNext() )
				yield return parseEnm.Current;

			DownloadPackFileManager.ResultParseFLDL result = parseEnm.Current as DownloadPackFileManager.ResultParseFLDL;
			if( result == null )
			{
				yield return new EndEnumerator( false );
				yield break;
			}
			downloadList = result.DownloadList;
			allFilenameList = result.AllFilenameList;

			// Any entry in the download list means some file is missing or out of date locally, so
			// setup fails instead of registering an incomplete set.
			if( downloadList.Count > 0 )
			{
				yield return new EndEnumerator( false );
				yield break;
			}

			{
				// Every listed name goes through LoadSetupFile with the same storage and group
				// prefix. The coroutine's last value becomes this method's result.
				EnhancedEnumerator coroutine2 = notificationCompleteIn( group, allFilenameList, fileStorage, packLoaderOption );
				while( coroutine2.MoveNext() )
				{
					yield return coroutine2.Current;
				}
				yield return new EndEnumerator( coroutine2.Current );
			}
		}
		public bool LoadSetupFromSandbox_Sync( string group, string filelistName, string[] fileList = null, PackFileStorage fileStorage = PackFileStorage.LibraryCaches, PackLoaderOption packLoaderOption = null )
		{
			fileStorage = adjustPackFileStorageLoadSync( fileStorage );
			if( checkSyncLoad( filelistName, fileStorage ) == false )
			{
				return false;
			}
			EnhancedEnumerator coroutine = LoadSetupFromSandbox( group, filelistName, fileList, fileStorage, packLoaderOption );
			while( coroutine.MoveNext() )
			{
			}
			return ( coroutine.Current is bool ) ? (bool)coroutine.Current : false;
		}

		//==================================================
		// ダウンロード進行ステータス

		public EnhancedEnumerator NotificationStartDownload( string group, List<DownloadPackFileManager.DownloadFileData> filelist )
		{
			return _NotificationStartDownload( group, filelist ).AsEnhanced();
		}
		/// <summary>
		/// Called when a download begins. It rebuilds the per-file maps and totals, then sends the
		/// start, byte and file updates, all at zero progress. Example: two files of 100 and 250
		/// bytes give a total of 350 bytes and 2 files. A duplicate name makes Dictionary.Add throw
		/// ArgumentException.
		/// </summary>
		protected IEnumerator _NotificationStartDownload( string group, List<DownloadPackFileManager.DownloadFileData> filelist )
		{
			_downloadSizeProgress = new Dictionary<string, int>();

			int totalSize = 0;
			foreach( DownloadPackFileManager.DownloadFileData filedata in filelist )
			{
				totalSize += filedata.Size;
				_downloadSizeProgress.Add( filedata.Name, 0 );
			}
			resetDownloadTotalSize( totalSize );

			_downloadFileProgress = new HashSet<string>();
			resetDownloadTotalFiles( filelist.Count );

			if( _progressInterface != null )
			{
				_progressInterface.ProgressStartUpdate( group, filelist );
				_progressInterface.ProgressUpdate( group, 0, totalSize );
				_progressInterface.ProgressFileUpdate( group, 0, filelist.Count );
			}
			yield return new EndEnumerator( true );
		}
		public EnhancedEnumerator NotificationCompleteDownload( string group, DownloadPackFileManager.DownloadFileData filedata, bool error )
		{
			return _NotificationCompleteDownload( group, filedata, error ).AsEnhanced();
		}
		/// <summary>
		/// Only a successful file adds its full size to the running byte total. A failed one leaves
		/// the total as it was.
		/// </summary>
		protected IEnumerator _NotificationCompleteDownload( string group, DownloadPackFileManager.DownloadFileData filedata, bool error )
		{
			if( error == false )
			{
				int currentSize = addCurrentDownloadedTotalSize( filedata.Size );
				if( _progressInterface != null )
				{
					_progressInterface.ProgressUpdate( group, currentSize, DownloadTotalSize );
				}
			}
			yield return new EndEnumerator( true );
		}
		public EnhancedEnumerator NotificationComplete( string group, List<DownloadPackFileManager.DownloadFileData> filelist, PackLoaderOption packLoaderOption = null )
		{
			// Downloaded files are always registered from LibraryCaches.
			return notificationCompleteIn( group, filelist, PackFileStorage.LibraryCaches, packLoaderOption );
		}

		public EnhancedEnumerator NotificationProgress( string group, DownloadPackFileManager.DownloadFileData filedata, int current )
		{
			return _NotificationProgress( group, filedata, current ).AsEnhanced();
		}
		/// <summary>
		/// Must follow NotificationStartDownload, which creates the map. Names not in the map are
		/// not stored, but they still trigger a report. Example: a at 40 of 100 and b at 250 of 250
		/// reports 290 of 350.
		/// </summary>
		protected IEnumerator _NotificationProgress( string group, DownloadPackFileManager.DownloadFileData filedata, int current )
		{
			if( _downloadSizeProgress.ContainsKey( filedata.Name ) )
			{
				_downloadSizeProgress[ filedata.Name ] = current;
			}
			if( _progressInterface != null )
			{
				int totalProgressSize = 0;
				foreach( KeyValuePair<string,int> fdata in _downloadSizeProgress )
				{
					totalProgressSize += fdata.Value;
				}
				_progressInterface.ProgressUpdate( group, totalProgressSize, DownloadTotalSize );
			}
			yield return new EndEnumerator( true );
		}
		public EnhancedEnumerator NotificationFileProgress( string group, DownloadPackFileManager.DownloadFileData filedata )
		{
			return _NotificationFileProgress( group, filedata ).AsEnhanced();
		}
		/// <summary>
		/// Also depends on the set created at download start. A name seen before is ignored, so
		/// each file is counted once.
		/// </summary>
		protected IEnumerator _NotificationFileProgress( string group, DownloadPackFileManager.DownloadFileData filedata )
		{
			if( _downloadFileProgress.Contains( filedata.Name ) == false )
			{
				_downloadFileProgress.Add( filedata.Name );
				int currentFiles = addCurrentDownloadedTotalFiles();
				if( _progressInterface != null )
				{
					_progressInterface.ProgressFileUpdate( group, currentFiles, DownloadTotalFiles );
				}
			}
			yield return new EndEnumerator( true );
		}

		public EnhancedEnumerator NotificationUnfileProgress( string group, DownloadPackFileManager.UnfileProgressType type, long current, long total )
		{
			return _NotificationUnfileProgress( group, type, current, total ).AsEnhanced();
		}
		/// <summary>
		/// Forwards unpacking progress as is and ends with a null value.
		/// </summary>
		protected IEnumerator _NotificationUnfileProgress( string group, DownloadPackFileManager.UnfileProgressType type, long current, long total )
		{
			if( _progressInterface != null )
			{
				_progressInterface.ProgressUnfileUpdate( group, type, current, total );
			}
			yield return new EndEnumerator( null );
		}

		//==================================================

		protected EnhancedEnumerator notificationCompleteIn( string group, List<DownloadPackFileManager.DownloadFileData> filelist, PackFileStorage fileStorage, PackLoaderOption packLoaderOption )
		{
			return _notificationCompleteIn( group, filelist, fileStorage, packLoaderOption ).AsEnhanced();
		}
		/// <summary>
		/// Registers the files in list order and stops at the first failure. Files registered
		/// before that stay in the group. An empty list ends true.
		/// </summary>
		protected IEnumerator _notificationCompleteIn( string group, List<DownloadPackFileManager.DownloadFileData> filelist, PackFileStorage fileStorage, PackLoaderOption packLoaderOption )
		{
			foreach( DownloadPackFileManager.DownloadFileData filedata in filelist )
			{

				EnhancedEnumerator coroutine = LoadSetupFile( group, filedata.Name, fileStorage, packLoaderOption );
				while( coroutine.MoveNext() )
				{
					yield return coroutine.Current;
				}
				if( (coroutine.Current as bool?) != true )
				{
					AppDebug.DebugLog.PrintErrorZenlavan( "Error load DL file:{0}", filedata.Name );
					yield return new EndEnumerator( false );
					yield break;
				}
			}

			yield return new EndEnumerator( true );
		}

		//--------------------------------------------------
		// データ取り出し

		// バージョンバッティング回避のための仮想ファイル名を作る
		protected string getFileIdWithVersion( string fileId )
		{
			return fileId + "." + _appVersion;
		}

		public EnhancedEnumerator GetDataFromFileId( string group, string fileId )
		{
			return _GetDataFromFileId( group, fileId, false ).AsEnhanced();
		}
		/// <summary>
		/// Checks the cache for the versioned id and then the plain id. After that it looks up the
		/// pack, again trying versioned first, loads the bytes and caches them under the id that
		/// matched. An empty id or unknown group ends with no result, and an unknown id ends null.
		/// checkSync is true only for the synchronous callers.
		/// </summary>
		protected IEnumerator _GetDataFromFileId( string group, string fileId, bool checkSync )
		{
			if( string.IsNullOrEmpty( fileId ) )
			{
				yield break;
			}

			PackGroupData packGroupData;
			if( _packGroups.TryGetValue( group, out packGroupData ) == false )
			{
				yield break;
			}

			// キャッシュから取得
			// APPバージョンに依存したファイルを優先して探す
			string vfileId = getFileIdWithVersion( fileId );
			{
				byte[] result1 = packGroupData.DecodedDataCacheList.FindCache( vfileId );
				if( result1 != null )
				{
					yield return new EndEnumerator( result1 );
					yield break;
				}

				byte[] result2 = packGroupData.DecodedDataCacheList.FindCache( fileId );
				if( result2 != null )
				{
					yield return new EndEnumerator( result2 );
					yield break;
				}
			}

			string findId;
			// キャッシュに無かったら、APPバージョンに依存したファイル名で探す
			// 見つからなければ、ファイルリストにあるファイル名で探す
			if( packGroupData.FileId2PackFile.ContainsKey( vfileId ) )
			{
				findId = vfileId;
			}
			else
			if(packGroupData.FileId2PackFile.ContainsKey( fileId ))
			{
				findId = fileId;
			}
			else
			{
				yield return new EndEnumerator( null );
				yield break;
			}

			// バッファにコピーして返す
			PackFile packfile = packGroupData.FileId2PackFile[ findId ];
			// Uses the storage recorded on the pack. A pack loaded with ResourcesAsyncSync was
			// recorded as Resources, so it passes.
			if( checkSync && checkSyncLoad( fileId, packfile.Load_FileStorage ) == false )
			{
				yield return new EndEnumerator( null );
				yield break;
			}

			EnhancedEnumerator coroutine = packfile.LoadDataFromFileId( findId );
			while( coroutine.MoveNext() )
			{
				yield return coroutine.Current;
			}
			byte[] result = coroutine.Current as byte[];
			if( result != null )
			{
				// AddCache refuses arrays larger than the cache limit. The bytes are still
				// returned, but they are read from the pack again on every later call.
				packGroupData.DecodedDataCacheList.AddCache( result, findId, _decodedDataCacheSizeMax );
			}
			yield return new EndEnumerator( result );
		}

		public byte[] GetDataFromFileId_Sync( string group, string fileId )
		{
			// Passes checkSync as true, so packs whose storage needs frame waits return null
			// instead of blocking.
			EnhancedEnumerator coroutine = _GetDataFromFileId( group, fileId, true ).AsEnhanced();
			while( coroutine.MoveNext() )
			{
			}
			return coroutine.Current as byte[];
		}

		// MD5取り出し
		public string GetMD5FromFileId( string group, string fileId )
		{
			// Indexing the group below cannot miss here, because a pack was just found in it.
			PackFile packfile = GetPackFileFromFileId( group, fileId );
			if( packfile == null )
				return string.Empty;
			// The pack is asked with the id that actually matched, versioned first, then plain.
			string vfileId = getFileIdWithVersion( fileId );
			string findId = _packGroups[group].FileId2PackFile.ContainsKey( vfileId ) ? vfileId : fileId;
			return packfile.GetMD5FromFileId( findId );
		}

		// XMLのみ読み込む
		public EnhancedEnumerator GetXMLFromFileId( string group, string fileId )
		{
			return _getXMLFromFileId( group, fileId, false ).AsEnhanced();
		}
		/// <summary>
		/// Decodes the bytes as UTF-8 and trims leading whitespace. If the first character is not
		/// '&lt;', it decodes them again as UTF-16 little-endian (Encoding.Unicode). The text from
		/// the second decode is returned without checking it again.
		/// </summary>
		protected IEnumerator _getXMLFromFileId( string group, string fileId, bool checkSync )
		{
			EnhancedEnumerator coroutine = _GetDataFromFileId( group, fileId, checkSync ).AsEnhanced();
			while( coroutine.MoveNext() )
			{
				yield return coroutine.Current;
			}
			byte[] result = coroutine.Current as byte[];
			if( result == null )
			{
				yield return new EndEnumerator( null );
				yield break;
			}
			string xmlStr = Encoding.UTF8.GetString( result );
			xmlStr = xmlStr.TrimStart();
			if( xmlStr[0] != '<' )
			{
				// Unicode?
				xmlStr = Encoding.Unicode.GetString( result );
				xmlStr = xmlStr.TrimStart();
			}

			yield return new EndEnumerator( xmlStr );
		}
		public string GetXMLFromFileId_Sync( string group, string fileId )
		{
			EnhancedEnumerator coroutine = _getXMLFromFileId( group, fileId, true ).AsEnhanced();
			while( coroutine.MoveNext() )
			{
			}
			return coroutine.Current as string;
		}

		// キャッシュから探して取得
		public byte[] GetCacheDataFromFileId( string group, string fileId )
		{
			// Only looks in the decoded cache and never opens a pack. A hit still moves the entry
			// to the recently used end.
			PackGroupData packGroupData;
			if( _packGroups.TryGetValue( group, out packGroupData ) == false )
			{
				return null;
			}

			// APPバージョンに依存したファイルを優先して探す
			string vfileId = getFileIdWithVersion( fileId );
			byte[] result1 = packGroupData.DecodedDataCacheList.FindCache( vfileId );
			if( result1 != null )
			{
				return result1;
			}
			return packGroupData.DecodedDataCacheList.FindCache( fileId );
		}

		// パックファイルを取得
		public PackFile GetPackFileFromFileId( string group, string fileId )
		{
			// Returns the shared PackFile, not a copy, so its header and id list belong to every
			// id mapped to it.
			PackGroupData packGroupData;
			if( _packGroups.TryGetValue( group, out packGroupData ) == false )
			{
				return null;
			}

			// APPバージョンに依存したファイルを優先して探す
			// 見つからなければ、ファイルリストにあるファイル名で探す
			string vfileId = getFileIdWithVersion( fileId );
			string findId;
			if( packGroupData.FileId2PackFile.ContainsKey( vfileId ) )
			{
				findId = vfileId;
			}
			else
			if(packGroupData.FileId2PackFile.ContainsKey( fileId ))
			{
				findId = fileId;
			}
			else
			{
				return null;
			}

			return packGroupData.FileId2PackFile[ findId ];
		}

		public bool ContainsFileId( string group, string fileId )
		{
			// Only consults the id map. A true result does not mean a later data read will
			// succeed.
			PackGroupData packGroupData;
			if( _packGroups.TryGetValue( group, out packGroupData ) == false )
			{
				return false;
			}

			// APPバージョンに依存したファイルを優先して探す
			// 見つからなければ、ファイルリストにあるファイル名で探す
			string vfileId = getFileIdWithVersion( fileId );
			if( packGroupData.FileId2PackFile.ContainsKey( vfileId ) )
			{
				return true;
			}
			else
			if(packGroupData.FileId2PackFile.ContainsKey( fileId ))
			{
				return true;
			}

			return false;
		}

		// フルパス化
		private string makeFilename( string group, string filename )
		{
			// An empty or null group leaves the name unchanged. Otherwise, for example, "g" and
			// "p.pack" combine to "g" + separator + "p.pack". Path.Combine returns filename alone
			// when it is rooted.
			if( string.IsNullOrEmpty(group) )
			{
				return filename;
			}
			return Path.Combine( group, filename );
		}
	
		//==================================================
		// pack用
		[SLua.DoNotToLua]
		protected class PackLoader_FileHandle : IPackLoader
		{
			/// <summary>
			/// Null when the file was missing, and also after End or a completed EndAsync. Every
			/// read checks it first.
			/// </summary>
			FileHandle _file;
			/// <summary>
			/// File length, fetched on the first LoadCopyByte and reused by later range checks.
			/// </summary>
			int? _fileSize;

			/// <summary>
			/// The whole file, for handles that cannot seek. It is read once and sliced on every
			/// later request.
			/// </summary>
			byte[] _buffer = null;

			/// <summary>
			/// A missing file only logs a warning and leaves _file null, so Begin returns false and
			/// reads end null.
			/// </summary>
			public PackLoader_FileHandle( string filename, PackFileStorage fileStorage )
			{
				_file = PackFileManager.createFileHandle( filename, fileStorage );
				if( _file == null || _file.Exists == false )
				{
					// ファイルが無い
					AppDebug.DebugLog.PrintWarningZenlavan( "Error not found file:{0}", filename );
					_file = null;
					return;
				}
			}
			/// <summary>
			/// Closes a handle still open when the loader is collected. End clears _file, so a
			/// second call does nothing.
			/// </summary>
			~PackLoader_FileHandle()
			{
				End();
			}

			public bool Begin()
			{
				if( _file == null )
				{
					return false;
				}
				return _file.Open( FileHandle.Access.ReadOnly );
			}
			public void End()
			{
				if( _file != null )
				{
					_file.Close();
					_file = null;
				}
			}

			public EnhancedEnumerator BeginAsync()
			{
				return _BeginAsync().AsEnhanced();
			}
			protected IEnumerator _BeginAsync()
			{
				if( _file == null )
				{
					yield return new EndEnumerator( false );
					yield break;
				}
				EnhancedEnumerator coroutine = _file.OpenAsync( FileHandle.Access.ReadOnly );
				while( coroutine.MoveNext() )
				{
					yield return coroutine.Current;
				}

				yield return new EndEnumerator( coroutine.Current );
			}
			public EnhancedEnumerator EndAsync()
			{
				return _EndAsync().AsEnhanced();
			}
			/// <summary>
			/// Closes only when the handle reports that its file exists, then clears it. The end
			/// value is null in every case.
			/// </summary>
			protected IEnumerator _EndAsync()
			{
				if( _file != null && _file.Exists )
				{
					EnhancedEnumerator coroutine = _file.CloseAsync();
					while( coroutine.MoveNext() )
					{
						yield return coroutine.Current;
					}
					_file = null;
				}
				yield return new EndEnumerator( null );
			}

			public EnhancedEnumerator LoadCopyByte( int pos, int size )
			{
				return _LoadCopyByte( pos, size ).AsEnhanced();
			}
			/// <summary>
			/// Copies size bytes starting at pos, either from memory for WWW handles or by seeking
			/// and running a background read. The range is checked against the file length first.
			/// Example: a 1000-byte file with pos 900 and size 200 needs 1100 bytes, so it logs a
			/// warning and ends null.
			/// </summary>
			protected IEnumerator _LoadCopyByte( int pos, int size )
			{
				if( _file == null )
				{
					AppDebug.DebugLog.PrintWarningZenlavan( "Error PackLoader null" );
					yield return new EndEnumerator( null );
					yield break;
				}
				if( _file.IsWWWResources )
				{
					// WWWの場合Openなどの操作が出来ないため、メモリに展開して操作をする。
					{
						// The first request reads the whole file into _buffer. Every later request
						// for this loader slices that buffer instead.
						if( _buffer == null )
						{
							EnhancedEnumerator coroutine = _file.ReadAsync();
							while( coroutine.MoveNext() )
							{
								yield return coroutine.Current;
							}
							_buffer = coroutine.Current as byte[];
							if( _buffer == null )
							{
								yield return new EndEnumerator( null );
								yield break;
							}
						}
					}

					{
						if( _fileSize == null )
						{
							_fileSize = _buffer.Length;
						}

						if( _fileSize.Value < pos + size )
						{
							AppDebug.DebugLog.PrintWarningZenlavan( "Error PackLoader fileSize(WWW)={0} pos={1} size={2}", _fileSize.Value, pos, size );
							yield return new EndEnumerator( null );
							yield break;
						}

						byte[] data = new byte[size];
						System.Array.Copy( _buffer, pos, data, 0, size );
						yield return new EndEnumerator( data );
					}
				}
				else
				{
					if( _fileSize == null )
					{
						_fileSize = (int)_file.FileSize;
					}

					if( _fileSize.Value < pos + size )
					{
						AppDebug.DebugLog.PrintWarningZenlavan( "Error PackLoader fileSize={0} pos={1} size={2}", _fileSize.Value, pos, size );
						yield return new EndEnumerator( null );
						yield break;
					}
					// A seek result of -1 means the position could not be set, so the read ends
					// null.
					if( _file.Seek( pos ) == -1 )
					{
						AppDebug.DebugLog.PrintWarningZenlavan( "Error PackLoader seek" );
						yield return new EndEnumerator( null );
						yield break;
					}
					// Reads size bytes from the position set by Seek. The task is polled until it
					// completes, and its Bytes are returned only if it succeeded.
					JobManager.FileTaskRead task = _file.BeginRead( size, null );
					if( task == null )
					{
						yield return new EndEnumerator( null );
						yield break;
					}
					while( !task.IsCompleted )
					{
						yield return new CriticalEnumerator();
					}
					if( !task.IsSucceeded )
					{
						yield return new EndEnumerator( null );
						yield break;
					}
					yield return new EndEnumerator( task.Bytes );
				}
			}

			public EnhancedEnumerator LoadRefByte( int pos, int size )
			{
				return _LoadRefByte( pos, size ).AsEnhanced();
			}
			/// <summary>
			/// Reading by reference is not supported and always ends null. PackFile asks its
			/// decoder for COPY decoding, which goes through LoadCopyByte.
			/// </summary>
			protected IEnumerator _LoadRefByte( int pos, int size )
			{
				AppDebug.DebugLog.PrintWarningZenlavan( "Error PackLoader Not supported(Ref)" );
				yield return new EndEnumerator( null );
			}
		}
	}
}
