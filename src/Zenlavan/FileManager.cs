/*
 * Maps a small set of logical storage kinds to concrete per-platform paths, and builds file
 * handles, WWW and download objects, directories and cache cleanups on top of them. The static
 * constructor calls Initialize once. Initialize chooses the directory roots by
 * Application.platform and stores them in three static fields that the properties expose.
 * GetPathFromDataPath is the central resolver: sandbox kinds join the filename onto a stored root,
 * StreamingAsset joins it onto Unity's streaming assets path, and the resource and virtual kinds
 * become scheme-prefixed strings. CreateHandle, OpenFile, OpenFileAsync and CreateFile all resolve
 * through it, and the open methods refuse write access for the read-only kinds.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.IO;

using Zenlavan;
using AppDebug;
using UnityEngine;

namespace Zenlavan
{
	public static class FileManager
	{

		#region DataPathID

		/// <summary>
		/// Kinds 0 to 2 resolve to the writable roots held in the static fields. Resources,
		/// ResourcesAsync and VirtualScheme are always rejected by OpenFile for non-READ access,
		/// and StreamingAsset is rejected only when GlobalParam.SupportedAndroidStreamingAsset is
		/// true.
		/// </summary>
		public enum DataPath
		{
			Documents			= 0,	///< (windows/osx)SandBox/Document   (ios)Library/Document
			LibraryCaches		= 1,	///< (windows/osx)SandBox/Library     (ios)Library/Cache
			Tmp					= 2,	///< (windows/osx)SandBox/tmp         (ios)tmp
			StreamingAsset		= 3,	///< (win/osx)StremingAssets (ios)Data
			Resources			= 4,	///< Resourcesフォルダ
			ResourcesAsync		= 5,	///< Resourcesフォルダ非同期
			VirtualScheme		= 6,	///< Virtualファイルシステム

		}
		#endregion

		/// <summary>
		/// These suffixes are appended by plain string concatenation, so each one carries its own
		/// leading slash.
		/// </summary>
		private const string DOCUMENTS_PATH = "/Documents";
		private const string TEMPORARY_PATH = "/tmp";
		private const string LIBRARY_PATH = "/Library";
		private const string CACHES_PATH = "/Caches";
		private const string iOS_CACHES_APP_PATH = "/App";

		/// <summary>
		/// This is the folder inserted between the project's parent directory and the suffixes on
		/// Windows and OSX. It is read only inside the one-time Initialize body, so changing it
		/// after the static constructor has run does not move any root.
		/// </summary>
		public static string editorDataPath = "SandBox";

		/// <summary>
		/// This is built lazily by GetFileKeywordDic as a snapshot of the roots taken at the first
		/// call.
		/// </summary>
		private static Dictionary<string, string> _fileKeywordDic;

		/// <summary>
		/// This guard makes the Initialize body run once. Because the static constructor already
		/// calls Initialize, any explicit call afterwards returns immediately.
		/// </summary>
		private static bool _initialized;
		private static string _documentPath;
		private static string _temporaryPath;
		/// <summary>
		/// The library root already includes the Caches suffix (or /App on iOS). These roots stay
		/// null on any platform the Initialize chain does not list.
		/// </summary>
		private static string _libraryPath;

		#region PROPERTY_ACCESS

		public static string DocumentPath
		{
			get { return _documentPath; }
		}

		public static string TemporaryPath
		{
			get { return _temporaryPath; }
		}

		public static string LibraryPath
		{
			get { return _libraryPath; }
		}
		#endregion

		// 静的コンストラクタ
		static FileManager()
		{
			// This runs before the first access to any static member, so the roots are set before
			// any path is resolved.
			Initialize();
		}

		#region MEMBER_METHOD

		/// <summary>
		/// Returns null when the resolver yields null or empty. When useWWW is null, WWW mode is
		/// chosen only for StreamingAsset with GlobalParam.SupportedAndroidStreamingAsset set; an
		/// explicit value overrides that choice.
		/// </summary>
		public static FileHandle CreateHandle(DataPath dataPath, string filename, bool? useWWW = null)
		{
			string path = GetPathFromDataPath(dataPath, filename);
			if (string.IsNullOrEmpty(path)){
				return null;
			}

			bool www;
			if (useWWW == null) {
				www = ((dataPath == DataPath.StreamingAsset) && GlobalParam.SupportedAndroidStreamingAsset) ? true : false;
			} else {
				www = (bool)useWWW;
			}
			if (www && !path.Contains("://")) {
				System.Uri _url = new System.Uri(path);
				path = _url.AbsoluteUri;
			}
			return new FileHandle(path);
		}

		public static FileHandle OpenFile(DataPath dataPath, string filename, FileHandle.Access access, bool? useWWW = null)
		{
			// リソース系は強制的にReadOnly
			if (access != FileHandle.Access.READ) {
				// Writing to a read-only kind is refused before any handle is created: the error
				// is logged and null is returned.
				if ((dataPath == DataPath.StreamingAsset && GlobalParam.SupportedAndroidStreamingAsset) ||
					(dataPath == DataPath.Resources) ||
					(dataPath == DataPath.ResourcesAsync) ||
					(dataPath == DataPath.VirtualScheme)

				) {
					DebugLog.PrintErrorZenlavan("OpenFile Must be a ReadOnly.");
					return null;
				}
			}

			// The handle is returned whether or not the file exists. It is opened, with false as
			// the second argument, only when it exists, so callers must check the handle's state
			// themselves.
			FileHandle handle = CreateHandle(dataPath, filename, useWWW);

			// ファイル存在チェックしてオープン
			if (handle.Exists) {
				handle.Open(access, false);
			}

			return handle;
		}

		/// <summary>
		/// ハンドルを非同期で取得
		/// </summary>
		/// <returns>The file async.</returns>
		/// <param name="dataPath">Data path.</param>
		/// <param name="filename">Filename.</param>
		/// <param name="access">Access.</param>
		/// <param name="useWWW">Use www.</param>
		public static EnhancedEnumerator OpenFileAsync(DataPath dataPath, string filename, FileHandle.Access access, bool? useWWW = null)
		{
			// The caller drives the returned enumerator. Its last value is an EndEnumerator
			// carrying the handle, unless the read-only check stops it first.
			return _OpenFileAsync(dataPath, filename, access, useWWW).AsEnhanced();
		}

		/// <summary>
		/// ハンドルを非同期で取得
		/// </summary>
		/// <param name="dataPath">Data path.</param>
		/// <param name="filename">Filename.</param>
		/// <param name="access">Access.</param>
		/// <param name="useWWW">Use www.</param>
		private static IEnumerator _OpenFileAsync(DataPath dataPath, string filename, FileHandle.Access access, bool? useWWW)
		{
			// リソース系は強制的にReadOnly
			if (access != FileHandle.Access.READ) {
				// On this rejection the coroutine ends without yielding any EndEnumerator, so the
				// caller receives no handle.
				if ((dataPath == DataPath.StreamingAsset && GlobalParam.SupportedAndroidStreamingAsset) ||
					(dataPath == DataPath.Resources) ||
					(dataPath == DataPath.ResourcesAsync) ||
					(dataPath == DataPath.VirtualScheme)
				) {
					DebugLog.PrintErrorZenlavan("OpenFileAsync Must be a ReadOnly.");
					yield break;
				}
			}

			FileHandle handle = CreateHandle(dataPath, filename, useWWW);

			// ファイル存在チェックしてオープン
			if (handle.Exists) {
				// Every step of the nested open is re-yielded, which lets the caller's own
				// iteration loop drive handle.OpenAsync.
				EnhancedEnumerator coroutine = handle.OpenAsync(access);
				while(coroutine.MoveNext()) {
					yield return coroutine.Current;
				}

				// 最後の戻り値
				bool ret = (true == (coroutine.Current as bool?)) ? true : false;
				if (!ret) {
					DebugLog.PrintWarningZenlavan("Can't open file:{0}", filename);
				}
			}

			// The handle is always delivered here, even if the file did not exist or did not open.
			yield return new EndEnumerator(handle);
		}

		/// <summary>
		/// Returns null only when the path cannot be resolved. If Create fails, the warning
		/// includes LastError and the handle is still returned, so the caller must inspect it.
		/// </summary>
		public static FileHandle CreateFile(DataPath path, string filename)
		{
			string strPath = GetPathFromDataPath(path, filename);
			FileHandle file = null;
			if (string.IsNullOrEmpty(strPath)){
				return null;
			}
			file = new FileHandle(strPath);
			if (file == null) {
				DebugLog.PrintErrorZenlavan("CreateFile:Can't open file - {0} (LastError:{1})", filename, file.LastError.ToString());
				return null;
			}

			bool ret = file.Create();
			if (ret) {
				DebugLog.PrintZenlavan("CreateFile:{0}", filename);
			} else {
				DebugLog.PrintWarningZenlavan("CreateFile:{0} ( {1} )", filename, file.LastError.ToString());
			}
			return file;
		}
		#endregion


		public static string GetCachesDirName()
		{
			// This returns the library root, which already ends in /Caches (or /App on iOS).
			return LibraryPath;
		}

		/// <summary>
		/// Clean up the caches in Library/Caches.
		/// </summary>
		/// <param name="deleteDir">[option]Set true to remove all directories.</param>
		public static void CleanupCaches_LibraryCaches(bool deleteDir = false, string dir = null, string filePattern = null)
		{
			CleanupCaches(DataPath.LibraryCaches, deleteDir, dir, filePattern);
		}

		/// <summary>
		/// Tmpディレクトリ以下のキャッシュを削除
		/// </summary>
		/// <param name="deleteDir">[option]Set true to remove all directories.</param>
		/// <param name="dir"></param>
		/// <param name="filePattern"></param>
		public static void CleanupCaches_Tmp(bool deleteDir = false, string dir = null, string filePattern = null)
		{
			CleanupCaches(DataPath.Tmp, deleteDir, dir, filePattern);
		}

		/// <summary>
		/// Clean up the caches.
		/// </summary>
		/// <param name="deleteDir">[option]Set true to remove all directories.</param>
		public static void CleanupCaches(DataPath dataPath = DataPath.LibraryCaches, bool deleteDir = false, string dir = null, string filePattern = null)
		{
			// Only the two cache kinds can be cleaned; Documents and the read-only kinds are
			// refused with a warning.
			if (dataPath != DataPath.LibraryCaches && dataPath != DataPath.Tmp) {
				DebugLog.PrintWarningZenlavan("Caches cleanup is , it must be 'LibraryCaches' or 'Tmp'. {0}", dataPath.ToString());
				return;
			}

			// A null or empty dir makes the resolver return the root itself, so the whole root is
			// cleaned. For example, dir "wwwcache" on Tmp cleans only the wwwcache folder under
			// the temporary root.
			string path = GetPathFromDataPath(dataPath, dir);
			DebugLog.PrintZenlavan("Caches cleanup:{0}", path);
			DirectoryInfo rootInfo = new DirectoryInfo(path);
			// The first IO exception stops the remaining deletions and is logged as a warning;
			// anything already deleted stays deleted.
			try {
				if (rootInfo.Exists) {
					// Load all files in the directory
					foreach (FileInfo info in IOUtility.GetDirectoryFiles(rootInfo, filePattern)) {
						// Delete the file
						DebugLog.PrintZenlavan("Delete File:{0}", info.Name);
						info.Delete();
					}
					// Delete all directories
					if (deleteDir) {
						// Only the immediate subdirectories of the target are listed, and each one
						// is deleted with its whole contents.
						DirectoryInfo[] info = rootInfo.GetDirectories();
						foreach (DirectoryInfo dirInfo in info) {
							DebugLog.PrintZenlavan("Delete Directory:{0}", dirInfo.Name);
							// 再帰的に削除
							dirInfo.Delete(true);
						}
					}
				}
			} catch (Exception exc) {
				DebugLog.PrintWarningZenlavan("CleanupCaches:{0}", exc.ToString());
			}

		}

		//========================================================================
		#region HELPER_METHODS

		/// <summary>
		/// デバッグディレクトリ
		/// </summary>
		private static string _debugDataPath = null;

		/// <summary>
		/// デバッグディレクトリの設定
		/// </summary>
		/// <param name="path">Path.</param>
		public static void SetDebugDataPath(string path)
		{
			// This value has an effect only through getDebugDataPath, and only once
			// SetEnableDebugDataPath(true) has been called.
			_debugDataPath = path;
		}

		private static bool _enableDebugDataPath = false;

		/// <summary>
		/// デバッグモードの設定
		/// </summary>
		/// <param name="val">If set to <c>true</c> value.</param>
		public static void SetEnableDebugDataPath(bool val)
		{
			_enableDebugDataPath = val;
		}

		/// <summary>
		/// パスファイル管理の初期化
		/// </summary>
		public static void Initialize()
		{
			if (_initialized) {
				return;
			}
			_initialized = true;

			// iOS takes its roots directly from the plugin, and its library root gets /App instead
			// of /Caches.
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				_documentPath = getiPhoneDocumentsPath();
				_temporaryPath = getiPhoneTemporaryPath();
				_libraryPath = getiPhoneLibraryPath() + iOS_CACHES_APP_PATH;
			} else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
				// Windows and OSX build each root from the project's parent folder plus
				// editorDataPath plus a suffix.
				_documentPath = getWindowsDocumentsPath();
				_temporaryPath = getWindowsTemporaryPath();
				_libraryPath = getWindowsLibraryPath() + CACHES_PATH;
			} else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
				_documentPath = getOSXDocumentsPath();
				_temporaryPath = getOSXTemporaryPath();
				_libraryPath = getOSXLibraryPath() + CACHES_PATH;
			} else if (Application.platform == RuntimePlatform.Android) {
				// AndroidのSandBoxのパスを作成
				createAndroidSandBoxDirectory();

				_documentPath = getAndroidDocumentsPath();
				_temporaryPath = getAndroidTemporaryPath();
				// The Android library root is the plugin cache dir plus /Library/Caches. That is
				// the same cachesPath that createAndroidSandBoxDirectory has just created, so the
				// folder exists before first use.
				_libraryPath = getAndroidLibraryPath() + CACHES_PATH;
			} else if (Application.platform == RuntimePlatform.PS4) {
				// PS4のSandBoxのパスを作成
				createPS4SandBoxDirectory();

				_documentPath = getPS4DocumentsPath();
				_temporaryPath = getPS4TemporaryPath();
				// PS4 follows the Android layout and creates its directories first in the same
				// way.
				_libraryPath = getPS4LibraryPath() + CACHES_PATH;
			}
			DebugLog.PrintZenlavan("------------- Path information -----------------\n _documentsPath = {0}\n _temporaryPath = {1}\n _libraryPath : {2}\n",
			                       _documentPath, _temporaryPath, _libraryPath);
		}

		/// <summary>
		/// データパスからファイルパスを取得
		/// </summary>
		/// <returns>Dataタグで始まるファイルパス</returns>
		/// <param name="path">Path.データパスの種類.</param>
		/// <param name="filename">Filename.パス以降のファイル名</param>
		public static string GetPathFromDataPath(DataPath path, string filename)
		{
			// Sandbox and StreamingAsset kinds fall through the switch and are joined with the
			// filename below. The scheme kinds return early inside the switch.
			string strPath = null;

			switch (path) {
			case DataPath.Documents:
				strPath = DocumentPath;
				break;
			case DataPath.LibraryCaches:
				strPath = LibraryPath;
				break;
			case DataPath.Tmp:
				strPath = TemporaryPath;
				break;
			case DataPath.StreamingAsset:
				strPath = Application.streamingAssetsPath;
				break;
			case DataPath.Resources:
				strPath = "resources://";
				if (!string.IsNullOrEmpty(filename)){
					strPath += filename.Replace('\\', '/');
				}
				return strPath;	// 特殊

			case DataPath.ResourcesAsync:
				strPath = "resources_async://";
				if (!string.IsNullOrEmpty(filename)){
					strPath += filename.Replace('\\', '/');
				}
				return strPath;	// 特殊

			case DataPath.VirtualScheme:
				strPath = "virtual://";
				if (!string.IsNullOrEmpty(filename)){
					strPath += filename.Replace('\\', '/');
				}
				return strPath;	// 特殊
			}

			// A null or empty filename returns the bare root; GetFileKeywordDic relies on this.
			if(string.IsNullOrEmpty(filename)) {
				return strPath;
			} 

			// If filename is rooted, Path.Combine returns it unchanged and the root is ignored.
			return Path.Combine(strPath, filename);
		}

		/// <summary>
		/// ストレージの空き容量を取得する
		/// </summary>
		/// <returns>The storage free space.単位：byte</returns>
		/// <param name="dataPath">Data path.</param>
		public static long GetStorageFreeSpace(DataPath dataPath)
		{
			string path;
			switch (dataPath) {
			case DataPath.Documents:
				path = DocumentPath;
				break;
			case DataPath.LibraryCaches:
				path = LibraryPath;
				break;
			case DataPath.Tmp:
				path = TemporaryPath;
				break;
			// -1 signals an unsupported kind; only the three sandbox roots can be queried.
			default:
				DebugLog.PrintWarningZenlavan("Invalid DataPath:{0}", dataPath.ToString());
				return -1;
			}

			return PluginInterface.GetStorageFreeSpace(path);
		}

		/// <summary>
		/// ファイルパスからストレージの空き容量を取得する.
		/// </summary>
		/// <returns>The storage free space with path.単位:byte.</returns>
		/// <param name="path">Path.</param>
		public static long GetStorageFreeSpaceFromPath(string path)
		{
			// Parsing the input as a URI reduces both file URIs and plain paths to a local path
			// before the prefix test.
			Uri _url = new Uri (path);
			path = _url.LocalPath;

			// Roots are tested in the order Documents, Library, Tmp, and the first one whose local
			// path is a prefix supplies the query. -1 is returned when none matches.
			string [] paths = { DocumentPath, LibraryPath, TemporaryPath };
			foreach (string prefix in paths) {
				Uri _prefix = new Uri (prefix);
				// ファイルパスの先頭文字列を一致しているか
				if (path.StartsWith (_prefix.LocalPath)) {
					return PluginInterface.GetStorageFreeSpace (prefix);
				}
			}

			return -1;
		}

		/// <summary>
		/// 特定文字列によるデータパスの取得
		/// </summary>
		/// <returns>The file keyword.</returns>
		/// <param name="keyword">Keyword.</param>
		public static string GetFileKeyword(string keyword)
		{
			var dic = GetFileKeywordDic();
			string path;
			// Unknown keywords give null. The only keys are "doc", "lib", "tmp" and "str".
			if (dic.TryGetValue(keyword, out path)){
				return path;
			}
			return null;
		}

		public static Dictionary<string, string> GetFileKeywordDic()
		{
			// The dictionary is filled once, on first use, from the roots resolved with a null
			// filename.
			if (null == _fileKeywordDic) {
				_fileKeywordDic = new Dictionary<string, string>();
				_fileKeywordDic["doc"] = GetPathFromDataPath(DataPath.Documents, null);
				_fileKeywordDic["lib"] = GetPathFromDataPath(DataPath.LibraryCaches, null);
				_fileKeywordDic["tmp"] = GetPathFromDataPath(DataPath.Tmp, null);
				_fileKeywordDic["str"] = GetPathFromDataPath(DataPath.StreamingAsset, null);
			}
			return _fileKeywordDic;
		}

		/// <summary>
		/// FilenameからWWWオブジェクトの生成
		/// </summary>
		/// <returns>The file W.</returns>
		/// <param name="url">URL.URL ex."doc://example.ipa"</param>
		public static WWW CreateWWW(string url)
		{
			// The url passes through IOUtility.ReplaceSettingKeywordURL with a null second
			// argument before the WWW is built.
			return new WWW (IOUtility.ReplaceSettingKeywordURL (url, null));
		}

		/// <summary>
		/// FilenameからWWWResourcesオブジェクトの生成
		/// </summary>
		/// <returns>The file W.</returns>
		/// <param name="url">URL.URL ex."tmp://wwwcache/aaa.dat"</param>
		public static WWWResources CreateWWWResources(string url)
		{
			return new WWWResources(IOUtility.ReplaceSettingKeywordURL(url, null));
		}

		/// <summary>
		/// FilenameからFileHandleオブジェクトの生成
		/// </summary>
		/// <returns>The file handle.</returns>
		/// <param name="url">URL.URL ex."doc://example.ipa"</param>
		public static FileHandle CreateFileHandle (string filename)
		{
			return new FileHandle(IOUtility.ReplaceSettingKeywordURL(filename, null));
		}

		/// <summary>
		/// URLとFilenameからWebDownloadオブジェクトの生成
		/// </summary>
		/// <returns>The file W.</returns>
		/// <param name="url">URL.URL ex."http://example.com/example.ipa"</param>
		/// <param name="filename">Filename.URL ex."doc://example.ipa"</param>
		public static WebDownload CreateWebDownload(string url, string filename)
		{
			// The source url and the destination filename are each passed through the same keyword
			// replacement.
			return new WebDownload(
				IOUtility.ReplaceSettingKeywordURL(url, null),
				IOUtility.ReplaceSettingKeywordURL(filename, null));
		}

		///　新規フォルダの作成
		/// <summary>
		/// デライブ上に、フォルダを新規作成
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="dir">Dir.</param>
		public static void CreateDirectory(DataPath path, string dir)
		{
			try
			{
				string strPath = null;
				// Only the three sandbox roots are accepted. Any other kind logs an error and
				// returns without creating anything.
				switch (path) {
				case DataPath.Documents:
					strPath = DocumentPath;
					break;
				case DataPath.LibraryCaches:
					strPath = LibraryPath;
					break;
				case DataPath.Tmp:
					strPath = TemporaryPath;
					break;
				default:
					DebugLog.PrintErrorZenlavan("CreateDirectory DataPathType:{0}", path.ToString());
					return;
				}

				// Directory.CreateDirectory also creates missing parent folders and does nothing
				// if the folder already exists. Any exception is logged as a warning and
				// swallowed.
				System.IO.Directory.CreateDirectory(Path.Combine(strPath, dir));
			} catch (Exception e) {
				DebugLog.PrintWarningZenlavan("CreateDirectory:{0}", e.ToString());
				return;
			}
		}
		#endregion

		/// 実機で動作しているiPhoneのドキュメントパス
		/// <summary>
		/// 実機で動作しているiPhoneのアプリパスを返却する
		/// </summary>
		/// <returns>The ipho NE app path.</returns>
		/// <param name='appendPath'>アプリ以下の相対ファイルパス</param>
		private static string getiPhoneAppPath(string appendPath)
		{
			// appendPath is concatenated directly, so it must start with a slash; null appends
			// nothing.
			string path = Application.persistentDataPath;
			return path + (appendPath ?? string.Empty);
		}

		private static string getWindowsAppPath(string appendPath)
		{
			// In the editor Application.dataPath is the project's Assets folder, so for example
			// "C:/Proj/Assets" with DOCUMENTS_PATH gives "C:/Proj/SandBox/Documents".
			string dataPath = Path.GetDirectoryName(Application.dataPath);
			return string.Format("{0}/{1}{2}", dataPath, editorDataPath, appendPath ?? string.Empty);
		}

		private static string getOSXAppPath(string appendPath)
		{
			string dataPath = Path.GetDirectoryName(Application.dataPath);
			return string.Format("{0}/{1}{2}", dataPath, editorDataPath, appendPath ?? string.Empty);
		}

		// Documentフォルダのパスを返す
		private static string getiPhoneDocumentsPath()
		{
			// iOS roots are exactly what the plugin returns, with no suffix added here.
			return PluginInterface.GetFilesDirPath();
		}

		// tmpフォルダのパスを返す
		private static string getiPhoneTemporaryPath()
		{
			return PluginInterface.GetTmpDirPath();
		}

		// Library、ライブラリのパスを返す
		private static string getiPhoneLibraryPath()
		{
			return PluginInterface.GetCacheDirPath();
		}

		// Documentフォルダのパスを返す
		private static string getWindowsDocumentsPath()
		{
			return getWindowsAppPath(DOCUMENTS_PATH);
		}

		// tmpフォルダのパスを返す
		private static string getWindowsTemporaryPath()
		{
			return getWindowsAppPath(TEMPORARY_PATH);
		}

		// Library、ライブラリのパスを返す
		private static string getWindowsLibraryPath()
		{
			return getWindowsAppPath(LIBRARY_PATH);
		}

		// Documentフォルダのパスを返す
		private static string getOSXDocumentsPath()
		{
			return getOSXAppPath(DOCUMENTS_PATH);
		}

		// tmpフォルダのパスを返す
		private static string getOSXTemporaryPath()
		{
			return getOSXAppPath(TEMPORARY_PATH);
		}

		// Library、ライブラリのパスを返す
		private static string getOSXLibraryPath()
		{
			return getOSXAppPath(LIBRARY_PATH);
		}

		/// <summary>
		/// AndroidのSandBoxディレクトリが存在しない場合は作成を行います
		/// </summary>
		private static void createAndroidSandBoxDirectory()
		{
			//Documents
			string docPath = getAndroidDocumentsPath();

			//tmpフォルダの作成
			string tmpPath = getAndroidTemporaryPath();

			//Libraryフォルダの作成
			string libPath = getAndroidLibraryPath();

			//Caches
			string cachesPath = (libPath == null) ? null : libPath + CACHES_PATH;

			// 作成対象フォルダ
			string[] pathList = {
				docPath,
				tmpPath,
				libPath,
				cachesPath
			};

			// Null or empty entries are skipped, and folders that already exist are left
			// untouched. Creating the Library path before its Caches child is not required,
			// because CreateDirectory builds parents anyway.
			foreach (string path in pathList) {
				// パスが有効ならば
				if (string.IsNullOrEmpty(path)) {
					continue;
				}
				//存在しない場合は、フォルダを作りに行く
				Directory.CreateDirectory(path);
			}
		}
	

		// Documentフォルダのパスを返す
		private static string getAndroidDocumentsPath()
		{
			// The Android Documents root is the plugin files dir plus /Documents.
			return PluginInterface.GetFilesDirPath() + DOCUMENTS_PATH;
		}

		// tmpフォルダのパスを返す
		private static string getAndroidTemporaryPath()
		{
			return _getAndroidTemporaryPath(false);
		}

		///	tmpフォルダのパスを返す
		///	@param isPersistentTemporary	永続一時領域?
		private static string _getAndroidTemporaryPath(bool isPersistentTemporary)
		{
			// false uses the plugin's tmp dir directly; true uses the cache dir plus /tmp.
			return isPersistentTemporary ? (PluginInterface.GetCacheDirPath() + TEMPORARY_PATH) : PluginInterface.GetTmpDirPath();
		}

		// Library、ライブラリのパスを返す
		private static string getAndroidLibraryPath()
		{
			// This is the Library folder only; Initialize appends /Caches to it for the stored
			// root.
			return PluginInterface.GetCacheDirPath() + LIBRARY_PATH;
		}

		/// <summary>
		/// PS4のSandBoxディレクトリが存在しない場合は作成を行います
		/// </summary>
		private static void createPS4SandBoxDirectory()
		{
			//Documents
			string docPath = getPS4DocumentsPath();

			//tmpフォルダの作成
			string tmpPath = getPS4TemporaryPath();

			//Libraryフォルダの作成
			string libPath = getPS4LibraryPath();

			//Caches
			string cachesPath = (libPath == null) ? null : libPath + CACHES_PATH;

			// 作成対象フォルダ
			string[] pathList = {
				docPath,
				tmpPath,
				libPath,
				cachesPath
			};

			// Each PS4 folder is created the same way as on Android, skipping empty entries.
			foreach (string path in pathList) {
				// パスが有効ならば
				if (string.IsNullOrEmpty(path)) {
					continue;
				}
				//存在しない場合は、フォルダを作りに行く
				Directory.CreateDirectory(path);
			}
		}


		// Documentフォルダのパスを返す
		private static string getPS4DocumentsPath()
		{
			// The PS4 Documents root is the plugin files dir plus /Documents, as on Android.
			return PluginInterface.GetFilesDirPath() + DOCUMENTS_PATH;
		}

		// tmpフォルダのパスを返す
		private static string getPS4TemporaryPath()
		{
			return _getPS4TemporaryPath(false);
		}

		///	tmpフォルダのパスを返す
		///	@param isPersistentTemporary	永続一時領域?
		private static string _getPS4TemporaryPath(bool isPersistentTemporary)
		{
			// As on Android, false uses the plugin tmp dir and true uses the cache dir plus /tmp.
			return isPersistentTemporary ? (PluginInterface.GetCacheDirPath() + TEMPORARY_PATH) : PluginInterface.GetTmpDirPath();
		}

		// Library、ライブラリのパスを返す
		private static string getPS4LibraryPath()
		{
			return PluginInterface.GetCacheDirPath() + LIBRARY_PATH;
		}


		/// <summary>
		/// デバッグモードのフルパスの取得
		/// </summary>
		/// <returns>The debug data path.</returns>
		/// <param name="path">Path.</param>
		private static string getDebugDataPath(string path)
		{
			// The path is returned unchanged unless debug mode is on and a debug folder is set. In
			// that case the folder is joined beneath the path, for example path "/root" with "dbg"
			// gives "/root/dbg".
			if (!_enableDebugDataPath) {
				return path;
			}
			if (string.IsNullOrEmpty(_debugDataPath)) {
				return path;
			}
			return Path.Combine(path, _debugDataPath);
		}
	}
}
