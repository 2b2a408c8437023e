/*
 * Static helpers for the asset and server layer: keyword substitution in request strings, a
 * version-fetch coroutine, URL query edits, recursive directory copy and delete with optional
 * pattern filters, and coroutine wrappers around FileHandle for reading and sizing files. Keyword
 * substitution asks the caller's callback first, then FileManager file keywords for URLs, then a
 * small built-in table. The coroutine methods wrap private IEnumerator bodies with AsEnhanced and
 * end by yielding an EndEnumerator that carries the result. Callers step them to the end and read
 * that final value, as _OpenReadCloseFileAsync does with the FileHandle coroutines.
 */
using UnityEngine;
using System.Collections;
using SystemIO = System.IO;

namespace Zenlavan
{
	/// <summary>
	/// I/O関連の拡張メソッド群
	/// </summary>
	public class IOUtility
	{
		/// <summary>
		/// Built-in keyword table. It is created on first use by GetKeywordDic and is only assigned
		/// there, so it lives for the rest of the process.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, string> _keywordDic = null;
		
		private static System.Collections.Generic.Dictionary<string, string> GetKeywordDic()
		{
			// Lazy creation. The only entry maps "platform" to the fixed literal "Android",
			// whatever platform is actually running.
			if (_keywordDic == null)
			{
				_keywordDic = new System.Collections.Generic.Dictionary<string, string>();
				string platform = "Android";
				_keywordDic["platform"] = platform;
			}
			
			return _keywordDic;
		}
		
		private static string GetKeyword(string keyword)
		{
			System.Collections.Generic.Dictionary<string, string> keyList = GetKeywordDic();
			
			string tmpKeyword;
			// Unknown keywords give null, which lets the ?? chains in the Replace methods fall
			// through to the next resolver.
			if (keyList.TryGetValue(keyword, out tmpKeyword))
			{
				return tmpKeyword;
			}
			return null;
		}
		
		/// <summary>
		/// WWWでサーバに投げる文字列を置き換え
		/// 設定変数があれば変換
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string ReplaceSettingKeyword(string text, System.Func<string, string> exKeywordCallback = null)
		{
			// Scanning is delegated to the settings object's replace with the current keyword
			// list. The lambda supplies values for the names found, asking exKeywordCallback first
			// and using the built-in table when the callback returns null or is absent.
			Settings.SettingObject setting = Settings.SettingObject.GetInstance();
			
			return setting.KeywordSetting.replace(text, setting.Current.KeywordSetting.List,
				(keyword) => {
					if (exKeywordCallback != null) {
						return exKeywordCallback.Invoke(keyword) ?? GetKeyword(keyword);
					}
					return GetKeyword(keyword);
				},
				0, string.Empty);
		}
		
		/// <summary>
		/// WWWで投げるファイルURLを置き換え
		/// 設定変数があれば変換
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string ReplaceSettingKeywordURL(string text, System.Func<string, string> exKeywordCallback = null)
		{
			// Resolution order is exKeywordCallback, then FileManager.GetFileKeyword, then the
			// built-in table. Each step is consulted only when the previous one returned null.
			Settings.SettingObject setting = Settings.SettingObject.GetInstance();
			
			return setting.KeywordSetting.replace(text, setting.Current.KeywordSetting.List,
				(keyword) => {
					if (exKeywordCallback != null) {
						return exKeywordCallback.Invoke(keyword) ?? FileManager.GetFileKeyword(keyword) ?? GetKeyword(keyword);
					}
					return FileManager.GetFileKeyword(keyword) ?? GetKeyword(keyword);
				},
				0, string.Empty);
		}
		
		/// <summary>
		/// WWWのレスポンスを逆変換
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string ReverseReplaceSettingKeyword(string text)
		{
			//[MEMO]キーワードは返ってこない想定になっているので逆変換は未実装
			
			return text;
		}
		
		/// <summary>
		/// アプリのバージョン取得
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public static EnhancedEnumerator GetVersionFromURL(string url, bool errorNowDateTime = true)
		{
			// With errorNowDateTime false, a failed request ends with null instead of the
			// timestamp string.
			return _GetVersionFromURL(url, errorNowDateTime).AsEnhanced();
		}
		
		protected static System.Collections.IEnumerator _GetVersionFromURL(string url, bool errorNowDateTime)
		{
			// The local time string is appended as a v= parameter, so the request URL changes from
			// call to call at the resolution of DateTime.ToString. On failure this same string is
			// returned as the version when errorNowDateTime is true.
			string suffixStr = System.DateTime.Now.ToString();
			
			// The time string is escaped because it can contain spaces, slashes and colons. The
			// using block disposes the WWWResources once the body finishes.
			using (WWWResources www = FileManager.CreateWWWResources(AddSimpleURLParam(url, "v=" + WWW.EscapeURL(suffixStr)))) {
				// Yields once per step for as long as isDone stays false.
				while (!www.isDone) {
					yield return null;
				}
				
				// A non-empty error marks failure. On success the response text is returned as is,
				// without parsing.
				if (!string.IsNullOrEmpty(www.error)) {
					// バージョン取得失敗
					
					if (errorNowDateTime) {
						yield return new EndEnumerator(suffixStr);
					} else {
						yield return new EndEnumerator(null);
					}
				} else {
					yield return new EndEnumerator(www.text);
				}
			} // using
		}
		
		///<summary>
		/// 簡易なURLパラメータの追加処理
		///</summary>
		///<param name="url"></param>
		///<param name="param"></param>
		///<returns></returns>
		public static string AddSimpleURLParam(string url, string param)
		{
			// A null or empty param returns url unchanged. Otherwise a leading '?' on param is
			// dropped or kept depending on whether url already has a query: "a?x=1" + "?v=2" gives
			// "a?x=1&v=2", and "a" + "v=2" gives "a?v=2".
			if (string.IsNullOrEmpty(param)) {
				return url;
			}
			else if (url.IndexOf('?') >= 0) {
				if (param[0] == '?') {
					return url + "&" + param.Substring(1);
				} else {
					return url + "&" + param;
				}
			} else {
				if (param[0] == '?') {
					return url + param;
				} else {
					return url + "?" + param;
				}
			}
		}
		
		///<summary>
		/// 拡張子を省略したファイル名の取得
		///</summary>
		///<param name="filename"></param>
		///<returns></returns>
		public static string OmitFileExtension(string filename)
		{
			// Cuts at the last '.' anywhere in the string, without regard to directory separators.
			// "a.tar.gz" gives "a.tar", ".hidden" gives an empty string, and "dir.v2/readme" gives
			// "dir".
			int extensionIndex = filename.LastIndexOf('.');
			if (extensionIndex>=0) {
				return filename.Substring(0, extensionIndex);
			}
			return filename;
		}
		
		/// <summary>
		/// 指定ディレクトリ以下をコピー
		/// </summary>
		/// <param name="sourceDirName"></param>
		/// <param name="destName"></param>
		public static void CopyDirectory(string sourceDirName, string destDirName, string filePattern = "",
				System.Func<string, bool> targetFileCallback = null,
				System.Func<string, bool> targetDirCallback = null)
		{
			// Attributes are copied from the source only when the destination is newly created; an
			// existing destination keeps its own.
			if (System.IO.Directory.Exists(destDirName) == false) {
				System.IO.Directory.CreateDirectory(destDirName);
				System.IO.File.SetAttributes(destDirName, System.IO.File.GetAttributes(sourceDirName));
			}
			// A trailing separator is ensured so that file names can be appended by plain
			// concatenation below.
			if (destDirName[destDirName.Length - 1] != System.IO.Path.DirectorySeparatorChar) {
				destDirName += System.IO.Path.DirectorySeparatorChar;
			}
			
			// filePattern may hold several patterns joined by '|', and empty means all files. A
			// file matching two patterns is copied twice, which does no harm because Copy is told
			// to overwrite.
			string[] files = GetDirectoryFiles(sourceDirName, filePattern);
			for (int i = 0; i < files.Length; i++) {
				string filename = files[i];
				// targetFileCallback receives the full source path and returns false to skip the
				// file. The same pattern and callbacks are passed down, so filtering applies at
				// every depth.
				if (targetFileCallback != null && targetFileCallback.Invoke(filename) == false) {
					continue;
				}
				System.IO.File.Copy(filename, destDirName + System.IO.Path.GetFileName(filename), true);
			}
			
			// Subdirectories are listed without a pattern, so filePattern filters files only. A
			// directory rejected by targetDirCallback is not descended into.
			string[] dirs = System.IO.Directory.GetDirectories(sourceDirName);
			for (int i = 0; i < dirs.Length; i++) {
				string dir = dirs[i];
				if (targetDirCallback != null && targetDirCallback.Invoke(dir) == false) {
					continue;
				}
				CopyDirectory(dir, destDirName + System.IO.Path.GetFileName(dir), filePattern, targetFileCallback, targetDirCallback);
			}
		}
		
		/// <summary>
		/// ディレクトリの削除
		/// </summary>
		/// <param name="path"></param>
		public static void DeleteDirectory(string path)
		{
			// A missing path is a no-op.
			if (System.IO.Directory.Exists(path) == false) {
				return;
			}
			
			string[] files = System.IO.Directory.GetFiles(path);
			for (int i = 0; i < files.Length; i++) {
				string file = files[i];
				// Attributes are reset to Normal first because File.Delete refuses read-only
				// files.
				System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
				System.IO.File.Delete(file);
			}
			string[] dirs = System.IO.Directory.GetDirectories(path);
			for (int i = 0; i < dirs.Length; i++) {
				string dir = dirs[i];
				DeleteDirectory(dir);
			}

			// The non-recursive delete requires an empty directory, which holds only because files
			// and subdirectories were removed above.
			System.IO.Directory.Delete(path, false);
		}
		
		/// <summary>
		/// 指定パターンのファイル配列を取得（separatorはフィルタを分割する文字）
		/// </summary>
		/// <param name="di"></param>
		/// <param name="pattern"></param>
		/// <returns></returns>
		public static System.IO.FileInfo[] GetDirectoryFiles(System.IO.DirectoryInfo di, string pattern, string[] separator = null)
		{
			// An empty pattern returns every file in the top directory only. Otherwise pattern is
			// split on separator (default "|"), empty pieces are dropped, and results are
			// concatenated in pattern order, so "*.png|*.jpg" lists PNGs then JPGs. A file
			// matching several patterns appears once per match.
			if (string.IsNullOrEmpty(pattern)) {
				return di.GetFiles();
			} else {
				if (separator == null) {
					separator = new string[] { "|" };
				}
				
				System.Collections.Generic.List<System.IO.FileInfo> fileInfoList = new System.Collections.Generic.List<System.IO.FileInfo>();
				string[] patternList = pattern.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < patternList.Length; i++) {
					fileInfoList.AddRange(di.GetFiles(patternList[i]));
				}
				
				return fileInfoList.ToArray();
			}
		}
		
		/// <summary>
		/// 指定パターンのファイル配列を取得（separatorはフィルタを分割する文字）
		/// </summary>
		/// <param name="di"></param>
		/// <param name="pattern"></param>
		/// <returns></returns>
		public static string[] GetDirectoryFiles(string path, string pattern, string[] separator = null)
		{
			// Path-based twin of the DirectoryInfo overload, with the same splitting and duplicate
			// behaviour, returning full path strings.
			if (string.IsNullOrEmpty(pattern)) {
				return SystemIO.Directory.GetFiles(path);
			} else {
				if (separator == null) {
					separator = new string[] { "|" };
				}
				
				System.Collections.Generic.List<string> fileList = new System.Collections.Generic.List<string>();
				string[] patternList = pattern.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < patternList.Length; i++) {
					fileList.AddRange(SystemIO.Directory.GetFiles(path, patternList[i]));
				}
				
				return fileList.ToArray();
			}
		}
		
		/// <summary>
		/// ファイルからデータを取得
		/// </summary>
		/// <param name="path"> ファイルパス </param>
		public static EnhancedEnumerator OpenReadCloseFileAsync(string path)
		{
			return _OpenReadCloseFileAsync(new FileHandle(path)).AsEnhanced();
		}
		
		/// <summary>
		/// ファイルからデータを取得
		/// </summary>
		/// <param name="file"> ファイル </param>
		public static EnhancedEnumerator OpenReadCloseFileAsync(FileHandle file)
		{
			return _OpenReadCloseFileAsync(file).AsEnhanced();
		}
		
		private static System.Collections.IEnumerator _OpenReadCloseFileAsync(FileHandle file)
		{
			// Each inner coroutine is stepped inline and its yields are forwarded, so the caller's
			// loop drives the whole open, read and close sequence. Once MoveNext returns false,
			// Current holds that step's final result.
			EnhancedEnumerator openCoroutine = file.OpenAsync(FileHandle.Access.ReadOnly);
			while (openCoroutine.MoveNext()) {
				yield return openCoroutine.Current;
			}
			// A false or non-bool open result ends with null and skips both read and close.
			bool? result = openCoroutine.Current as bool?;
			if (!(result ?? false)) {
				yield return new EndEnumerator(null);
				yield break;
			}
			
			EnhancedEnumerator readCoroutine = file.ReadAsync();
			while (readCoroutine.MoveNext()) {
				yield return readCoroutine.Current;
			}
			// A null or non-byte[] read result is passed on as null, and close still runs in that
			// case.
			byte[] bytes = readCoroutine.Current as byte[];
			
			EnhancedEnumerator closeCoroutine = file.CloseAsync();
			while (closeCoroutine.MoveNext()) {
				yield return closeCoroutine.Current;
			}
			
			yield return new EndEnumerator(bytes);
		}
		
		public static int GetFileSize(string path)
		{
			// The handle is disposed on both paths. A missing file reports 0, the same as an empty
			// one.
			using (FileHandle file = new FileHandle(path)) {
				if (!file.Exists) {
					return 0;
				}
				return file.FileSize;
			}
		}
		
		public static EnhancedEnumerator GetFileSizeAsync(string path)
		{
			return _GetFileSizeAsync(new FileHandle(path)).AsEnhanced();
		}
		
		public static EnhancedEnumerator GetFileSizeAsync(FileHandle file)
		{
			return _GetFileSizeAsync(file).AsEnhanced();
		}
		
		private static System.Collections.IEnumerator _GetFileSizeAsync(FileHandle file)
		{
			// A missing file ends with 0 without waiting.
			if (!file.Exists) {
				yield return new EndEnumerator(0);
				yield break;
			}
			
			// For handles backed by a web request, FileSize is read only after the handle reports
			// completion; other handles are read at once.
			if (file.IsWWWResources) {
				while (!file.IsCompleted) {
					yield return null;
				}
			}
			
			yield return new EndEnumerator(file.FileSize);
		}
		
		/// <summary>
		/// URLからクエリをカットしたURLを取得
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public static string TrimURLParam(string url)
		{
			// Drops everything from the first '?': "a/b?x=1" gives "a/b". A URL without '?' comes
			// back unchanged.
			int endIdx = url.IndexOf('?');
			return (endIdx>=0) ? url.Substring(0, endIdx) : url;
		}
	}
}
