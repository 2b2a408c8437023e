/*
 * Downloads named resources, keeps each one as a local cache file, and on later requests reuses a
 * cache when its stored checksums still match. LoadResources drives the retries. Each attempt
 * gathers per-file MD5 URLs, fetches the expected MD5 texts, tries the cache, downloads what the
 * cache could not supply, completes the cache files, and turns bytes into resources through a
 * caller-supplied IDownloadResourceNotification. A cache file holds the resource data, then a
 * 16-byte MD5 of the resource URL, then a 16-byte MD5 of the data. Every coroutine that reads or
 * writes a cache file first claims its path in a shared name set, yielding until no other holder
 * owns it.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using AppDebug;

namespace Zenlavan {

public class DownloadResourceManager: Singleton<DownloadResourceManager>, ISingleton
{
  /// <summary>
  /// Extra bytes added on top of the largest cache size when the shared read buffer is sized.
  /// </summary>
  private const int FILE_BUFFER_SURPLUS_SIZE = 256;
  /// <summary>
  /// Marker value: an MD5 URL equal to this skips both the MD5 download and the cache read for that
  /// file, so each attempt downloads the resource again.
  /// </summary>
  public const string INVALID_MD5_URL = "<invalid>";

  public DownloadResourceManager()
  {
  }

  // ファイル名排他(終了時に削除)
  protected HashSet<string> _filenameCS = new HashSet<string>();
  /// <summary>
  /// Claims a cache path for exclusive use. Returns null when another holder already owns the name,
  /// so callers loop and yield until it is free. A null or empty name is never added to the set and
  /// always gets an entry, so it never blocks and its release removes nothing.
  /// </summary>
  protected FilenameCSEntry entryFilenameCS(string name)
  {
    if (string.IsNullOrEmpty(name))
    {
      return new FilenameCSEntry(name, _filenameCS);
    }
    if (_filenameCS.Contains(name))
    {
      return null;
    }
    _filenameCS.Add(name);
    return new FilenameCSEntry(name, _filenameCS);
  }
  /// <summary>
  /// Releases a claim taken with entryFilenameCS and clears the caller's variable through ref, so a
  /// second call on the same field finds null and does nothing.
  /// </summary>
  protected void leaveFilenameCS(ref FilenameCSEntry entry)
  {
    if (entry == null)
    {
      return;
    }
    if (!string.IsNullOrEmpty(entry.Name))
    {
      _filenameCS.Remove(entry.Name);
    }
    entry = null;
  }

  // プロパティ
  private int _autoGCDownloadTotalSize = 10 * 1024 * 1024;
  public int AutoGCDownloadTotalSize
  {
    get
    {
      return _autoGCDownloadTotalSize;
    }
    set
    {
      _autoGCDownloadTotalSize = value;
    }
  }
  /// <summary>
  /// While set, the MD5 and resource download loops drop their active transfers and wait each frame
  /// until it is cleared, then start those transfers again from scratch.
  /// </summary>
  public static bool PauseDownload { get; set; }

  // キャッシュファイルサイズ取得
  protected EnhancedEnumerator getCacheFileSize(string cacheName)
  {
    return _getCacheFileSize(cacheName).AsEnhanced();
  }
  protected IEnumerator _getCacheFileSize(string cacheName)
  {
    /*
    コルーチン終了時に確実に解放できるように修正（CS2）。
    解放処理に入るための条件。
      ファイル名がnullではない。
      空文字ではない。
      ファイル名をFilenameCS(HashSet<string>)に登録できた。
    */
    FilenameCSEntry entry;
    // Spins one frame at a time until the name can be claimed, so a write to the same cache in
    // another coroutine finishes first.
    while (null == (entry= entryFilenameCS(cacheName)))
    {
      yield return null;
    }
    // AutoFilenameCS takes over the entry and nulls the local, so the claim is released when the
    // using block ends, including when the iterator is disposed before it finishes.
    using (new AutoFilenameCS(ref entry))
    {
      yield return new EndEnumerator(IOUtility.GetFileSize(cacheName));
    }
  }

  // キャッシュ読み込み
  protected EnhancedEnumerator loadCache(string filename, string url, string cacheName, byte[] resourceURLMD5Bytes, string resourceMD5Text, byte[] loadBuffer, IDownloadResourceNotification notification, DownloadOption option)
  {
      return _loadCache(filename, url, cacheName, resourceURLMD5Bytes, resourceMD5Text, loadBuffer, notification, option).AsEnhanced();
  }
  protected IEnumerator _loadCache(string filename, string url, string cacheName, byte[] resourceURLMD5Bytes, string resourceMD5Text, byte[] loadBuffer, IDownloadResourceNotification notification, DownloadOption option)
  {
    /*
    コルーチン終了時に確実に解放できるように修正（CS2）。
    解放処理に入るための条件。
      ファイル名がnullではない。
      空文字ではない。
      ファイル名をFilenameCS(HashSet<string>)に登録できた。
    */
    FilenameCSEntry entry;
    while (null == (entry= entryFilenameCS(cacheName)))
    {
      yield return null;
    }
    // Stays null unless every check passes, which the caller reads as a cache miss.
    ResultLoadCache result = null;
    using (new AutoFilenameCS(ref entry))
    {
      FileHandle file = new FileHandle(cacheName);

      // ファイルを開けるか
      if (file.Exists)
      {
        // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
        EnhancedEnumerator handler;
        // A failed open leaves a non-true result, and setting file to null makes the deletion step
        // below skip it.
        handler = file.OpenAsync(FileHandle.Access.ReadOnly);
        while (handler.MoveNext())
        {
          yield return handler.Current;
        }
        if (!(handler.Current is bool && ((bool)handler.Current)))
        {
          file = null;
        }
      }
      else
      {
        // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
        EnhancedEnumerator handler;
        // Missing file: the handle is still closed before being dropped, and the null file skips
        // both reading and deletion.
        handler = file.CloseAsync();
        while (handler.MoveNext())
        {
          yield return handler.Current;
        }
        file = null;
      }

      // キャッシュ読み込み
      if (file != null)
      {
        int fileSize = file.FileSize;
        // A file of 32 bytes or less cannot hold any data plus the two 16-byte trailers, so it is
        // treated as broken and deleted at the end.
        if (32 >= fileSize)
        {
          DebugLog.PrintWarningZenlavan("[DRM] Invalid file size:{0} [{1}]", cacheName, fileSize);
        }
        else
        {
          // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
          EnhancedEnumerator handler;
          // Example: a 1,032-byte cache gives 1,000 data bytes, the URL MD5 at offsets 1,000 to
          // 1,015 and the data MD5 at 1,016 to 1,031.
          int fileDataSize = fileSize - 32;
          // Handles backed by a WWW resource get no shared buffer; otherwise the buffer sized from
          // the largest cache is reused for every read.
          handler = file.ReadAsyncEx(0, true, 0, fileDataSize, false, file.IsWWWResources ? null : loadBuffer);
          while (handler.MoveNext())
          {
            yield return handler.Current;
          }
          FileHandle.ResultReadAsyncEx reader = handler.Current as FileHandle.ResultReadAsyncEx;
          if (reader != null)
          {
            byte[] bytes = reader.Bytes;

            // Checks run in order: returned length, stored URL MD5 against the MD5 of the current
            // URL (skipped when there is no URL), expected MD5 text against the MD5 the reader
            // computed, then the stored data MD5 against that computed MD5.
            if (32 >= bytes.Length)
            {
              DebugLog.PrintWarningZenlavan("[DRM] Invalid load size:{0} [{1}]", cacheName, bytes.Length);
            }
            else if (resourceURLMD5Bytes != null && CommonUtility.BytesCompare(bytes, fileDataSize, resourceURLMD5Bytes, 0, 16) != 0)
            {
              // A URL change makes the cache stale rather than damaged, but it is removed at the
              // end all the same.
              DebugLog.PrintZenlavan("[DRM] Different URL MD5:{0}", cacheName);
            }
            else
            {
              byte[] dataMD5 = reader.MD5Bytes;

              // An empty expected MD5 skips this comparison; the reader's MD5 is lowercased to
              // match the lowercase text that getWWWMD5 produces.
              if (!string.IsNullOrEmpty(resourceMD5Text) && resourceMD5Text != reader.MD5.ToLower())
              {
                DebugLog.PrintZenlavan("<@cc_yellow>[DRM] Different data MD5:{0}</color>", cacheName);
              }
              else if (CommonUtility.BytesCompare(bytes, fileDataSize+16, dataMD5, 0, 16) != 0)
              {
                // The stored checksum disagrees with the data actually read, so the file itself is
                // damaged.
                DebugLog.PrintWarningZenlavan("[DRM] Broken data MD5:{0}", cacheName);
              }
              else
              {
                byte[] resourceBytes = null;
                // A private copy is needed because the read may have filled the shared load
                // buffer, which the next cache read overwrites; download-only mode skips the copy
                // unless validation needs the bytes.
                if (!option.IsDownloadOnly || option.IsEnableCacheValidation)
                {
                  resourceBytes = new byte[fileDataSize];
                  Array.Copy(bytes, 0, resourceBytes, 0, fileDataSize);
                }

                if (option.IsEnableCacheValidation)
                {
                  EnhancedEnumerator validationHandler;
                  // The notification has the final say: any result other than true discards the
                  // cache.
                  validationHandler = notification.CacheValidation(filename, resourceBytes);
                  while (validationHandler.MoveNext())
                  {
                    yield return validationHandler.Current;
                  }
                  // 独自チェックで失敗した。
                  if (!(validationHandler.Current is bool && ((bool)validationHandler.Current)))
                  {
                    goto end;
                  }
                }

                object resultResource = null;
                // Download-only mode confirms that the cache exists and is intact but returns no
                // bytes and no resource.
                if (option.IsDownloadOnly)
                {
                  resourceBytes = null;
                }
                else
                {
                  EnhancedEnumerator resourceHandler;
                  resourceHandler = notification.CreateResource(filename, resourceBytes);
                  while (resourceHandler.MoveNext())
                  {
                    yield return resourceHandler.Current;
                  }
                  // An ErrorCreateResource result counts as a failed cache load; any other value,
                  // null included, is accepted as the resource.
                  ErrorCreateResource error = resourceHandler.Current as ErrorCreateResource;
                  if (error != null)
                  {
                    if (!string.IsNullOrEmpty(error.Message))
                    {
                      DebugLog.PrintZenlavan("[DRM] Error create resource:{0}", error.Message);
                    }
                    goto end;
                  }
                  resultResource = resourceHandler.Current;
                }

                {
                  EnhancedEnumerator handlerLocal;
                  // Closing and nulling the handle here is what keeps a good cache away from the
                  // deletion block below.
                  handlerLocal = file.CloseAsync();
                  while (handlerLocal.MoveNext())
                  {
                    yield return handlerLocal.Current;
                  }
                }
                file = null;

                result = new ResultLoadCache();
                result.resource = resultResource;
                result.bytes = resourceBytes;
              }
            }
          }
        }
      }
      // Every failure after a successful open reaches here with file still set.
      end:;

      // エラーファイルを削除
      if (file != null)
      {
        if (file.Exists)
        {
          DebugLog.PrintZenlavan("[DRM] Delete cache:{0}", cacheName);
          // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
          EnhancedEnumerator handler;
          // Closes and deletes the cache so the download phase replaces it.
          handler = file.CloseRemoveAsync();
          while (handler.MoveNext())
          {
            yield return handler.Current;
          }
          file = null;
        }
      }
    }
    // Emitted after the using block has released the claim.
    yield return new EndEnumerator(result);
  }
  
  // キャッシュ更新
  protected EnhancedEnumerator updateCache(DownloadData downloadData, byte[] loadBuffer)
  {
      return _updateCache(downloadData, loadBuffer).AsEnhanced();
  }
  protected IEnumerator _updateCache(DownloadData downloadData, byte[] loadBuffer)
  {
    // Bytes is cleared on an MD5 mismatch, and the caller treats null bytes as an update failure.
    byte[] bytes = null;
    int byteSize = 0;
    bool succeedWrite = false;

    /*
    コルーチン終了時に確実に解放できるように修正（CS2）。
    解放処理に入るための条件。
      ファイル名がnullではない。
      空文字ではない。
      ファイル名をFilenameCS(HashSet<string>)に登録できた。
    */
    FilenameCSEntry entry;
    while (null == (entry= entryFilenameCS(downloadData.CacheFilename)))
    {
      yield return null;
    }
    using (new AutoFilenameCS(ref entry))
    {
      FileHandle file = null;

      // WWWリソースの内容をファイルへ書き出し
      string md5 = string.Empty;
      byte[][] writeDatas;
      int writeSize;
      if (downloadData.WWWResources != null)
      {
        // The WWW branch creates the cache directory itself because nothing else has written to
        // this path.
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(downloadData.CacheFilename));

        bytes = downloadData.WWWResources.bytes;
        byteSize = bytes.Length;
        // Hashing runs as a JobManager task that is polled every frame instead of being computed
        // inline.
        JobManager.DataTaskMD5 md5Task = Singleton<JobManager>.GetInstance().AddCreateDataTaskMD5(bytes, 0, 0, string.IsNullOrEmpty(downloadData.ResourceMD5Text));
        if (md5Task == null)
        {
          DebugLog.PrintWarningZenlavan("[DRM] Create error MD5:{0}", downloadData.CacheFilename);
          goto end;
        }
        while (!md5Task.IsCompleted)
        {
          yield return new CriticalEnumerator();
        }
        if (!md5Task.IsSucceeded)
        {
          DebugLog.PrintWarningZenlavan("[DRM] Error MD5:{0}", downloadData.CacheFilename);
          goto end;
        }
        md5 = md5Task.MD5;

        {
          file = new FileHandle(downloadData.CacheFilename);
          // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
          EnhancedEnumerator handler;
          handler = file.OpenAsync(FileHandle.Access.WriteOnly);
          while (handler.MoveNext())
          {
            yield return handler.Current;
          }
          if (!(handler.Current is bool && ((bool)handler.Current)))
          {
            DebugLog.PrintWarningZenlavan("[DRM] Can't open:{0}", downloadData.CacheFilename);
            goto end;
          }
        }
        // The three pieces in file order: data, 16-byte URL MD5, 16-byte data MD5; writeSize is
        // their total and feeds the free-space check.
        writeDatas = new byte[][]{bytes, downloadData.URLMD5Bytes, md5Task.MD5Bytes};
        writeSize = bytes.Length + downloadData.URLMD5Bytes.Length + md5Task.MD5Bytes.Length;
      }

      // WWWリソースのファイルを開く
      else 
      {
        file = new FileHandle(downloadData.CacheFilename);
        // With no file at the cache path there is nothing to complete.
        if (!file.Exists)
        {
          DebugLog.PrintWarningZenlavan("[DRM] File not found:{0}", downloadData.CacheFilename);
          goto end;
        }
        {
          // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
          EnhancedEnumerator handler;
          // Opened for read and write so the same handle can read the data and then append the
          // trailers.
          handler = file.OpenAsync(FileHandle.Access.ReadWrite);
          while (handler.MoveNext())
          {
            yield return handler.Current;
          }
          if (!(handler.Current is bool && ((bool)handler.Current)))
          {
            DebugLog.PrintWarningZenlavan("[DRM] Can't open:{0}", downloadData.CacheFilename);
            goto end;
          }
        }

        JobManager.FileTaskRead readTask = Singleton<JobManager>.GetInstance().AddCreateFileTaskReadEx(file, 0, true, 0, 0, string.IsNullOrEmpty(downloadData.ResourceMD5Text), loadBuffer);
        if (readTask == null)
        {
          DebugLog.PrintWarningZenlavan("[DRM] Read error:{0}", downloadData.CacheFilename);
          goto end;
        }
        while (!readTask.IsCompleted)
        {
          yield return new CriticalEnumerator();
        }
        if(!readTask.IsSucceeded)
        {
          DebugLog.PrintWarningZenlavan("[DRM] Read error:{0}", downloadData.CacheFilename);
          goto end;
        }

        md5 = readTask.MD5;
        bytes = readTask.Bytes;
        byteSize = readTask.ReadSize;
        // Moves to the end of the data so the trailers follow it directly; for 1,000 data bytes
        // they land at offsets 1,000 and 1,016.
        file.Seek(byteSize);

        writeDatas = new byte[][]{downloadData.URLMD5Bytes, readTask.MD5Bytes};
        writeSize = downloadData.URLMD5Bytes.Length + readTask.MD5Bytes.Length;
      }

      // 内容のチェック
      if (!string.IsNullOrEmpty(downloadData.ResourceMD5Text) && md5 != downloadData.ResourceMD5Text)
      {
        // The data does not match the expected MD5, so nothing is written and the caller receives
        // null bytes.
        bytes = null;
        byteSize = 0;

        DebugLog.PrintWarningZenlavan("[DRM] Different download data MD5:{0}", downloadData.CacheFilename);
      }
      else
      {
        // Requires room for the write plus 1 MiB; writing 5,000,032 bytes needs 6,048,608 bytes
        // free.
        long dataSize = writeSize + 1 * 1024 * 1024; // 書き込みデータ + 1MB
        long spaceSize = FileManager.GetStorageFreeSpaceFromPath(downloadData.CacheFilename);
        // A negative free-space value is taken as unknown and the write goes ahead.
        if (0 <= spaceSize && spaceSize < dataSize)
        {
          DebugLog.PrintWarningZenlavan("[DRM] Free space of storage does not have not enough:{0}", downloadData.CacheFilename);
        }
        else
        {
          bool failed = false;
          foreach (byte[] data in writeDatas)
          {
            EnhancedEnumerator handler;
            handler = file.WriteAsync(data, 0, 0);
            while (handler.MoveNext())
            {
              yield return handler.Current;
            }
            if (!((bool)handler.Current))
            {
              failed = true;
              break;
            }
          }

          if (failed)
          {
            goto end;
          }
          // 事前に取得したデータと ファイルのData部分のサイズが異なる場合は何らかの理由で上記 Write系メソッドが失敗している。
          if (!file.EndOfFile())
          {
            goto end;
          }
          succeedWrite = true;
        }
      }

    end:;
      // The handle is closed on every path that opened it; a failed cache is left on disk here.
      if (file != null)
      {
        if (file.Exists)
        {
          // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
          EnhancedEnumerator handler;
          handler = file.CloseAsync();
          while (handler.MoveNext())
          {
            yield return handler.Current;
          }
        }
      }
    }

    // Only the warning depends on succeedWrite; the result below carries bytes and byteSize either
    // way.
    if (!succeedWrite)
    {
      DebugLog.PrintWarningZenlavan("[DRM] Error create cache:{0}", downloadData.CacheFilename);
    }
    yield return new EndEnumerator(new UpdateCacheResult(bytes, byteSize));
  }

  // WWWリソースからMD5を文字列で取得
  private bool getWWWMD5(WWWResources www, out string md5)
  {
    md5 = string.Empty;

    if (!string.IsNullOrEmpty(www.error))
    {
      DebugLog.PrintWarningZenlavan("[DRM] Failed to download MD5:{0}\n{1}", www.error, www.url);
      return false;
    }

    string text = www.text;
    if (string.IsNullOrEmpty(text))
    {
      return true;
    }

    text = text.Trim();
    if (text.Length != 32)
    {
      DebugLog.PrintWarningZenlavan("[DRM] Different MD5 size:{0}\n{1}", text.Length, www.url);
      return false;
    }

    md5 = text.ToLower();
    return true;
  }

  // リソースを一度だけ取得
  protected EnhancedEnumerator loadResourcesOneTime(string[] filenames, DownloadOption option, int downloadTotalSize, IDownloadResourceNotification notification, Result currentResult)
  {
    return _loadResourcesOneTime(filenames, option, downloadTotalSize, notification, currentResult).AsEnhanced();
  }
  protected IEnumerator _loadResourcesOneTime(string[] filenames, DownloadOption option, int downloadTotalSize, IDownloadResourceNotification notification, Result currentResult)
  {
    Result result = new Result();

    // 各リソースのパラメーターを作成
    LinkedList<DownloadMD5Data> downloadMD5Datas = new LinkedList<DownloadMD5Data>();
    // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
    {
      // Fills downloadMD5Datas, in filename order, with the files that still need work.
      IEnumerator handler = loadResourcesOneTime_setup(result, downloadMD5Datas, filenames, notification, currentResult);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
    }

    // MD5ファイルに通信（通信・非同期はNG 同期は優先度が高くなりすぎ）
    // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
    {
      // Does not return until every MD5 download has finished.
      IEnumerator handler = loadResourcesOneTime_MD5Download(downloadMD5Datas, notification);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
    }

    // キャッシュファイル状況取得 ＆ ロード用バッファサイズ取得
    // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
    int fileSizeMax = 0;
    {
	    EnhancedEnumerator handler;
  	  handler = loadResourcesOneTime_Preprocess(downloadMD5Datas, notification);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
	    // The preprocess coroutine ends with an int: the buffer size for cache reads, or 0 when no
	    // file has a cache name.
	    fileSizeMax = (int)handler.Current;
    }

    // キャッシュファイルからの読み込み
    List<DownloadData> downloadDatas = new List<DownloadData>();
    // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
    {
      // Files served from the cache go into result; misses become DownloadData entries.
      IEnumerator handler = loadResourcesOneTime_LoadCache(result, downloadMD5Datas, downloadDatas, option, fileSizeMax, notification);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
    }
  
    // ダウンロードに成功したWWWリソースを削除する
    foreach (DownloadMD5Data downloadMD5Data in downloadMD5Datas)
    {
      // The MD5 transfers are not needed once their text has been read.
      downloadMD5Data.cleanupWWWResources();
    }
    // Every file came from the cache or stopped on an MD5 error, so no network download follows.
    if (downloadDatas.Count == 0)
    {
      yield return new EndEnumerator(result);
      yield break;
    }

    // ダウンロード
    // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
    {
      IEnumerator handler = loadResourcesOneTime_Download(downloadDatas, option, notification);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
    }

    // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
    {
      IEnumerator handler = loadResourcesOneTime_ProcessData(result, downloadDatas, option, downloadTotalSize, notification);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
    }

    // ダウンロードの結果からキャッシュに保存したり WWWResourcesを破棄する
    foreach (DownloadData downloadData in downloadDatas)
    {
      // Drops transfers and releases any name claim still held, so a later attempt can claim the
      // same cache path.
      downloadData.CleanupDownload();
      leaveFilenameCS(ref downloadData.CSEntry);
    }
    
    yield return new EndEnumerator(result);
  }
  /// <summary>
  /// For each non-empty filename, either carries over a valid result from the previous attempt or
  /// asks the notification for an MD5 URL. An empty MD5 URL is stored as null, which later skips
  /// the MD5 download for that file.
  /// </summary>
  private IEnumerator loadResourcesOneTime_setup(Result result, LinkedList<DownloadMD5Data> downloadMD5Datas, string[] filenames, IDownloadResourceNotification notification, Result currentResult)
  {
    foreach (string filename in filenames)
    {
      // ファイル名が指定されていない
      if (string.IsNullOrEmpty(filename))
      {
        continue;
      }

      // リトライで前回処理した内容を引き継ぐ
      ResultParam param;
      // Only a param marked valid is carried over, so failed files are tried again; printError
      // false avoids logging its message a second time.
      if (currentResult != null && currentResult.ResultParamDictionary.TryGetValue(filename, out param) && param.IsValid)
      {
        result.AddResultParam(param, false);
        continue;
      }

      // MD5 URL を作成
      // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
      EnhancedEnumerator handler;
      handler = notification.MakeMD5URL(filename);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
      string md5URL = handler.Current as string;

      // ダウンロード設定を作成
      if (string.IsNullOrEmpty(md5URL))
      {
        downloadMD5Datas.AddLast(new DownloadMD5Data(filename, null));
      }
      else
      {
        downloadMD5Datas.AddLast(new DownloadMD5Data(filename, md5URL));
      }
    }
  }
  // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
  private IEnumerator loadResourcesOneTime_MD5Download(LinkedList<DownloadMD5Data> downloadMD5Datas, IDownloadResourceNotification notification)
  {
    bool loop;
    do
    {
      loop = false;

      // MD5ファイルの情報取得
      float currentProgress = 0f;
      int totalProgress = 0;
      foreach (DownloadMD5Data downloadMD5Data in downloadMD5Datas)
      {
        // MD5ファイルの情報が設定されていない or 無効
        if (string.IsNullOrEmpty(downloadMD5Data.URL) || downloadMD5Data.isInvalidURL())
        {
          continue;
        }

        // WWWリソース
        if (downloadMD5Data.WWWResources == null)
        {
          downloadMD5Data.createWWWResources();
        }
        ++totalProgress;
        currentProgress += downloadMD5Data.WWWResources.progress;

        // ダウンロード完了
        if (downloadMD5Data.WWWResources.isDone)
        {
         continue;
        }

        // ダウンロード中のファイルがある
        loop = true;
      }

      // 情報更新
      if (0 < totalProgress)
      {
        // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
        EnhancedEnumerator handler = notification.Progress(ProgressType.DownloadMD5, currentProgress, totalProgress);
        while (handler.MoveNext())
        {
          yield return handler.Current;
        }
      }

      // ダウンロード中
      if (loop)
      {
        // ダウンロード停止中
        if (PauseDownload)
        {
          // ダウンロードを解除する
          foreach (DownloadMD5Data downloadMD5Data in downloadMD5Datas)
          {
            // Disposing every transfer sets WWWResources to null, so the next pass creates new
            // ones once the pause ends.
            downloadMD5Data.cleanupWWWResources();
          }

          // ダウンロード停止が解除されるまで待つ
          while (PauseDownload)
          {
            yield return null;
          }
        }
        else
        {
          yield return null;
        }
      }
    } while(loop);
  }
  // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
  private EnhancedEnumerator loadResourcesOneTime_Preprocess(LinkedList<DownloadMD5Data> downloadMD5Datas, IDownloadResourceNotification notification)
  {
    return _loadResourcesOneTime_Preprocess(downloadMD5Datas, notification).AsEnhanced();
  }
  private IEnumerator _loadResourcesOneTime_Preprocess(LinkedList<DownloadMD5Data> downloadMD5Datas, IDownloadResourceNotification notification)
  {
    int fileSizeMax = 0;
    foreach (DownloadMD5Data downloadMD5Data in downloadMD5Datas)
    {
      // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
      EnhancedEnumerator handler;

      // Cache ファイル名を作る
      handler = notification.MakeCacheName(downloadMD5Data.Filename);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
      string cacheName = handler.Current as string;
      // The name is stored even when empty; the cache-load step then skips the cache for that
      // entry.
      downloadMD5Data.CacheName = cacheName;
      // ファイル名がnullの時は解放処理がすっぽ抜けるので continue する。
      if (string.IsNullOrEmpty(cacheName))
      {
        continue;
      }

      // ファイルサイズを取得
      handler = getCacheFileSize(cacheName);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
      // Example: caches of 1,000 and 5,000 bytes plus a third file with no size give max(1,256,
      // 5,256, 256) = 5,256.
      fileSizeMax = System.Math.Max((handler.Current is int ? (int)handler.Current : 0) + FILE_BUFFER_SURPLUS_SIZE, fileSizeMax);
    }
    yield return new EndEnumerator(fileSizeMax);
  }
  /// <summary>
  /// For each entry, settles the expected MD5, builds the resource URL and its MD5, and tries the
  /// cache. Hits go into result. Misses, including files skipped because of an MD5 error, an empty
  /// cache name or the invalid marker, become DownloadData entries for the download phase. With
  /// IsFailedByMD5LoadError the first MD5 error ends the loop, and the files after it are neither
  /// loaded nor downloaded.
  /// </summary>
  private IEnumerator loadResourcesOneTime_LoadCache(Result result, LinkedList<DownloadMD5Data> downloadMD5Datas, List<DownloadData> downloadDatas, DownloadOption option, int fileSizeMax, IDownloadResourceNotification notification)
  {
    // One buffer, allocated on the first cache read, is shared by all cache reads in this loop.
    byte[] loadBuffer = null;
    foreach (DownloadMD5Data downloadMD5Data in downloadMD5Datas)
    {
      string filename = downloadMD5Data.Filename;
      EnhancedEnumerator handler;

      // 優先の MD5を取得
      handler = notification.GetPriorityMD5(filename);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
      // Null from GetPriorityMD5 means no preferred MD5 and falls back to the MD5 download; an
      // empty string counts as an MD5 error; any other text is used as is.
      string resourceMD5Text = handler.Current as string;

      // WWWリソースから MD5を取得
      bool errorMD5;
      // With no priority MD5 and no MD5 transfer, errorMD5 is false and resourceMD5Text stays
      // null, so the data is accepted without an MD5 comparison.
      if (null == resourceMD5Text && downloadMD5Data.WWWResources != null)
      {
        errorMD5 = !getWWWMD5(downloadMD5Data.WWWResources, out resourceMD5Text);
        if (!errorMD5)
        {
          // The fetched MD5 is reported back, which lets DefaultDownloadResourceNotification
          // record it in its MD5Cache.
          handler = notification.FixMD5(filename, resourceMD5Text);
          while (handler.MoveNext())
          {
            yield return handler.Current;
          }
        }
      }
      else if (string.Empty == resourceMD5Text)
      {
        errorMD5 = true;
      }
      else
      {
        errorMD5 = false;
      }
      if (downloadMD5Data.WWWResources != null)
      {
        downloadMD5Data.WWWResources.Dispose();
      }

      // MD5ロードエラー
      if (errorMD5 && option.IsFailedByMD5LoadError)
      {
        result.AddResultParam(new ResultParam(false, filename, "Error load MD5"));
        result.SetEndCode(Result.EndCodeType.Error);
        break;
      }

      // リソース URLを作成
      handler = notification.MakeResourceURL(filename);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
      string resourceURL = IOUtility.ReplaceSettingKeywordURL(handler.Current as string);
      // The URL MD5 ties a cache to the URL it came from. With IsEnableCacheIgnoreURLParam the URL
      // passes through IOUtility.TrimURLParam before hashing, while the data MD5 check still
      // applies.
      byte[] resourceURLMD5Bytes = string.IsNullOrEmpty(resourceURL) ? null : CommonUtility.MakeMD5Bytes(System.Text.Encoding.UTF8.GetBytes(option.IsEnableCacheIgnoreURLParam ? IOUtility.TrimURLParam(resourceURL) : resourceURL));

      // キャッシュロード
      ResultLoadCache resultLoad;
      string cacheName = downloadMD5Data.CacheName;
      if (!string.IsNullOrEmpty(cacheName) && !errorMD5 && !downloadMD5Data.isInvalidURL())
      {
        // ロード用バッファの作成
        if (loadBuffer == null && 0 < fileSizeMax)
        {
          loadBuffer = new byte[fileSizeMax];
        }

        // キャッシュから読み込み
        handler = loadCache(filename, resourceURL, cacheName, resourceURLMD5Bytes, resourceMD5Text, loadBuffer, notification, option);
        while (handler.MoveNext())
        {
          yield return handler.Current;
        }
        resultLoad = handler.Current as ResultLoadCache;
      }
      else
      {
        resultLoad = null;
      }

      // ロード成功
      if (resultLoad != null)
      {
        if (option.IsDownloadOnly)
        {
          result.AddResultParam(new ResultParam(true, filename, string.Empty));
        }
        else
        {
          result.AddResultParam(new ResultParam(true, filename, resultLoad.bytes, resultLoad.resource, string.Empty));
        }
      }

      // ロード失敗
      else
      {
        // A miss keeps the expected MD5 so the downloaded data can be checked against it.
        downloadDatas.Add(new DownloadData(filename, cacheName, resourceURL, resourceURLMD5Bytes, resourceMD5Text));
      }
    }
  }
  /// <summary>
  /// Starts one transfer per entry that has a URL and polls them each frame until all are complete.
  /// An entry uses a WWW resource when IsForceWWWResources is set or it has no cache name.
  /// Otherwise it uses a WebDownload into its cache path, which first needs a claim on that path; a
  /// claim that cannot be taken yet just keeps the loop running for another frame.
  /// </summary>
  private IEnumerator loadResourcesOneTime_Download(List<DownloadData> downloadDatas, DownloadOption option, IDownloadResourceNotification notification)
  {
    bool loop;
    do
    {
      loop = false;

      // ダウンロードの設定
      float currentProgress = 0f;
      foreach (DownloadData downloadData in downloadDatas)
      {
        // URLが設定されていない
        if (string.IsNullOrEmpty(downloadData.URL))
        {
          continue;
        }

        // ダウンロード
        if (!downloadData.IsDownload)
        {
          // WWWリソースとしてダウンロード
          bool wwwResources = option.IsForceWWWResources || string.IsNullOrEmpty(downloadData.CacheFilename);
          if (!wwwResources)
          {
            // The claim survives a pause, so a restarted WebDownload does not need to claim again.
            if (downloadData.CSEntry == null)
            {
              downloadData.CSEntry = entryFilenameCS(downloadData.CacheFilename);
              if (downloadData.CSEntry == null)
              {
                loop = true;
                continue;
              }
            }
            // A WebDownload is created with the cache path, so its directory must exist first.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(downloadData.CacheFilename));
          }
          downloadData.CreateDownload(wwwResources);
        }

        // 情報更新
        currentProgress += downloadData.Progress;
        if (downloadData.IsCompleted)
        {
          // Released as soon as the transfer completes, because updateCache later claims the same
          // name in this coroutine and would wait forever if it were still held.
          leaveFilenameCS(ref downloadData.CSEntry);
          downloadData.CSEntry = null;
        }
        else
        {
          // ダウンロード中のファイルがある
          loop = true;
        }
      }
      {
        // The total is the full entry count, including entries with no URL, which never add
        // progress.
        EnhancedEnumerator handler = notification.Progress(ProgressType.DownloadResource, currentProgress, downloadDatas.Count);
        while (handler.MoveNext())
        {
          yield return handler.Current;
        }
      }

      // ダウンロード中
      if (loop)
      {
        // ダウンロード停止中
        if (PauseDownload)
        {
          // ダウンロードを解除する
          foreach (DownloadData downloadData in downloadDatas)
          {
            // CancelDownload disposes WWW transfers at once but only requests cancellation from
            // WebDownloads.
            downloadData.CancelDownload();
          }

          // 全てのファイルがダウンロードキャンセルを終えるまで待つ
          bool cancelLoop;
          // Waits until every WebDownload has closed its file, so cleanup never disposes one that
          // is still writing to the cache.
          do
          {
            cancelLoop = false;
            foreach (DownloadData downloadData in downloadDatas)
            {
              if (!downloadData.IsCancelDownloadCompleted)
              {
                cancelLoop = true;
                break;
              }
            }
            if (cancelLoop)
            {
              yield return null;
            }
          } while (cancelLoop);
          foreach (DownloadData downloadData in downloadDatas)
          {
            // After cleanup IsDownload is false for every entry, so the next pass starts all
            // transfers again.
            downloadData.CleanupDownload();
          }

          // ダウンロード停止が解除されるまで待つ
          while (PauseDownload)
          {
            yield return null;
          }
        }
        else
        {
          yield return null;
        }
      }
    } while(loop);
  }

  // ダウンロード結果の加工
  private IEnumerator loadResourcesOneTime_ProcessData(Result result, List<DownloadData> downloadDatas, DownloadOption option, int downloadTotalSize, IDownloadResourceNotification notification)
  {
    // ダウンロード失敗したファイルからロードできるかチェック
    byte[] loadBuffer = null;
    int fileSizeMax = 0;
    // In download-only mode the downloaded caches are measured first so updateCache can read into
    // one shared buffer; each entry contributes at least 256 bytes to the size.
    if (option.IsDownloadOnly)
    {
      foreach (DownloadData downloadData in downloadDatas)
      {
        // 取得済ファイルサイズ取得
        // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
        {
          EnhancedEnumerator handler;
          handler = getCacheFileSize(downloadData.CacheFilename);
          while (handler.MoveNext())
          {
            yield return handler.Current;
          }
          fileSizeMax = System.Math.Max((handler.Current is int ? (int)handler.Current : 0) + FILE_BUFFER_SURPLUS_SIZE, fileSizeMax);
        }
      }
    }

    // 各リソースを セットアップ
    foreach (DownloadData downloadData in downloadDatas)
    {
      // No transfer was started, which happens only for an entry without a URL.
      if (!downloadData.IsDownload)
      {
        result.AddResultParam(new ResultParam(true, downloadData.Filename, string.Empty));
        continue;
      }

      // ダウンロードエラー
      if (downloadData.IsError)
      {
        result.AddResultParam(new ResultParam(false, downloadData.Filename, downloadData.ErrorMessage));
        result.SetEndCode(Result.EndCodeType.Error);
        continue;
      }
      // その他のエラー
      if (!downloadData.IsCompleted)
      {
        result.AddResultParam(new ResultParam(false, downloadData.Filename, "Error load"));
        result.SetEndCode(Result.EndCodeType.Error);
        continue;
      }

      // ロード用バッファの作成
      if (0 < fileSizeMax && loadBuffer == null)
      {
        // Allocated for the first entry that passes the error checks and reused for every later
        // one.
        loadBuffer = new byte[fileSizeMax];
      }

      // WEBダウンロード と WWWリソースでロード方法が異なる
      byte[] downloadBytes;
      int downloadByteSize;
      // WebDownload data sits in the cache file and still needs its trailers; WWW data stays in
      // memory and is used without writing a cache.
      if (downloadData.WebDownload != null)
      {
        // キャッシュファイルに書き込む（EOFチェックを行うため内部では FileHandleを使用すること）
        // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
        EnhancedEnumerator handler;
        handler = updateCache(downloadData, loadBuffer);
        while (handler.MoveNext())
        {
          yield return handler.Current;
        }
        // A value that is not an UpdateCacheResult is treated the same as null bytes.
        UpdateCacheResult updateResult = handler.Current as UpdateCacheResult;
        if (updateResult != null)
        {
          downloadBytes = updateResult.Bytes;
          downloadByteSize = updateResult.ByteSize;
        }
        else
        {
          downloadBytes = null;
          downloadByteSize = 0;
        }

        if (downloadBytes == null)
        {
          result.AddResultParam(new ResultParam(false, downloadData.Filename, "Error UpdateCache"));
          result.SetEndCode(Result.EndCodeType.Error);
          continue;
        }
      }
      else
      {
        downloadBytes = downloadData.WWWResources.bytes;
        downloadByteSize = downloadBytes.Length;

        // 内容のチェック
        if (!string.IsNullOrEmpty(downloadData.ResourceMD5Text) && CommonUtility.MakeMD5String(downloadBytes) != downloadData.ResourceMD5Text)
        {
          result.AddResultParam(new ResultParam(false, downloadData.Filename, "Different MD5"));
          result.SetEndCode(Result.EndCodeType.Error);
          continue;
        }
      }

      // GC呼び出し
      if (loadBuffer == null)
      {
        // The running total grows only when no shared buffer is in use, which means outside
        // download-only mode. Example: with the 10 MiB default, 4,000,000 then 7,000,000 bytes
        // give 11,000,000 > 10,485,760, so a collection runs and the total restarts at 0.
        downloadTotalSize += downloadByteSize;
        if (0 < _autoGCDownloadTotalSize && _autoGCDownloadTotalSize < downloadTotalSize)
        {
          // The collection task is polled every frame before processing continues.
          JobManager.TaskGC task = Singleton<JobManager>.GetInstance().AddCreateTaskGC(true, null);
          while (!task.IsCompleted)
          {
            yield return null;
          }
          downloadTotalSize = 0;
        }
      }

      // ダウンロードのみ
      if (option.IsDownloadOnly)
      {
        result.AddResultParam(new ResultParam(true, downloadData.Filename, string.Empty));
      }

      // リソースを作成
      else
      {
        byte[] bytes;
        // Without a shared buffer the downloaded array is handed over directly; with one, the
        // first downloadByteSize bytes are copied, because the buffer is reused for the next entry
        // and may be longer than the data.
        if (loadBuffer == null)
        {
          bytes = downloadBytes;
        }
        else
        {
          bytes = new byte[downloadByteSize];
          Array.Copy(downloadBytes, bytes, downloadByteSize);
        }

        // The total travels to the next attempt through the result, since downloadTotalSize here
        // is a local copy.
        result.DownloadTotalSize = downloadTotalSize;
        EnhancedEnumerator resourceHandler;
        resourceHandler = notification.CreateResource(downloadData.Filename, bytes);
        while (resourceHandler.MoveNext())
        {
          yield return resourceHandler.Current;
        }
        ErrorCreateResource error = resourceHandler.Current as ErrorCreateResource;
        if (error != null)
        {
          result.AddResultParam(new ResultParam(false, downloadData.Filename, error.Message));
          result.SetEndCode(Result.EndCodeType.Error);
          continue;
        }

        result.AddResultParam(new ResultParam(true, downloadData.Filename, bytes, resourceHandler.Current, string.Empty));
      }
    }
  }

  // 外部に公開している読み込み処理
  public EnhancedEnumerator LoadResources(string[] filenames, IDownloadResourceNotification notification, int challengeCount = 3)
  {
    return this._LoadResources(filenames, notification, challengeCount).AsEnhanced();
  }
  protected IEnumerator _LoadResources(string[] filenames, IDownloadResourceNotification notification, int challengeCount)
  {
    // 通知クラスが得られない
    if (notification == null)
    {
      // A missing notification ends at once with an error Result, without Start or Complete calls.
      DebugLog.PrintWarningZenlavan("Notification is null");
      Result result0 = new Result();
      result0.SetEndCode(Result.EndCodeType.Error);
      yield return new EndEnumerator(result0);
      yield break;
    }

    // オプションの取得
    // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
    DownloadOption option;
    {
      EnhancedEnumerator handler;
      handler = notification.GetOption();
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
      option = handler.Current as DownloadOption;
    }
    if (option == null)
    {
      // A missing option leaves all flags false: resources are created, MD5 errors do not fail, no
      // custom validation runs, WebDownload is used wherever a cache path exists, and the full URL
      // is hashed.
      option = new DownloadOption(false, false, false, false, false);
    }

    // メイン
    int downloadTotalSize = 0;
    Result currentResult = null;
    for (int i=0;i<challengeCount;++i)
    {
      // 開始通知
      // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
      {
        // Attempt numbers passed to Start begin at 1.
        EnhancedEnumerator handler = notification.Start(i + 1);
        while (handler.MoveNext())
        {
          yield return handler.Current;
        }
      }

      // リソース取得
      bool error = false;
      // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
      {
        EnhancedEnumerator handler;
        handler = loadResourcesOneTime(filenames, option, downloadTotalSize, notification, currentResult);
        while (handler.MoveNext())
        {
          yield return handler.Current;
        }
        // The attempt's total and error state feed the next iteration and the final result.
        currentResult = handler.Current as Result;
      }
      downloadTotalSize = currentResult.DownloadTotalSize;
      error = currentResult.IsError;

      // ロード成功
      if (!error)
      {
        break;
      }
    }

    // 終了通知
    // コルーチンから戻ったときに nullを参照する可能性が少なくなるように修正（CS2）。
    {
      EnhancedEnumerator handler = notification.Complete(currentResult);
      while (handler.MoveNext())
      {
        yield return handler.Current;
      }
    }

    // 結果
    yield return new EndEnumerator(currentResult);
  }
  /// <summary>
  /// Single-file form of LoadResources; the Result's Filename, Bytes and Resource shortcuts then
  /// describe this file when it produced a param.
  /// </summary>
  public EnhancedEnumerator LoadResource(string filenames, IDownloadResourceNotification notification, int challengeCount = 3)
  {
    return this.LoadResources(new string[]{filenames}, notification, challengeCount);
  }

  // リソース Key系
  protected class DownloadDataBase
  {
    public DownloadDataBase() {}
    public string Filename   { get; protected set; } // ファイル名
    public string URL         { get; protected set; } // リソース URL
    public WWWResources WWWResources { get; protected set; } // ダウンロード方法

    // WWWリソース
    public void createWWWResources()
    {
      // Any earlier transfer is disposed first, so calling this again restarts the download.
      cleanupWWWResources();
      this.WWWResources = FileManager.CreateWWWResources(URL);
    }
    public void cleanupWWWResources()
    {
      if (this.WWWResources != null)
      {
        this.WWWResources.Dispose();
      }
      this.WWWResources = null;
    }
  }
  /// <summary>
  /// Per-file state for the resource download: the cache path, the URL MD5 and expected data MD5
  /// used for the cache, and either a WWW transfer or a WebDownload. Status properties consult the
  /// WWW transfer first, then the WebDownload.
  /// </summary>
  protected class DownloadData: DownloadDataBase
  {
    public DownloadData(string filename, string cacheFilename, string url, byte[] urlMD5Bytes, string resourceMD5Text)
    {
      Filename        = filename;
      CacheFilename   = cacheFilename;
      URL             = url;
      URLMD5Bytes     = urlMD5Bytes;
      ResourceMD5Text = resourceMD5Text;
    }
    public string CacheFilename   { get; protected set; } // キャッシュファイル名
    public byte[] URLMD5Bytes     { get; protected set; } // リソースURLのMD5 16Bytes
    public string ResourceMD5Text { get; protected set; } // リソースTextのMD5 32Char
    public WebDownload WebDownload  { get; protected set; } // ダウンロード方法

    // ダウンロード情報
    public FilenameCSEntry CSEntry = null; // ファイル名排他用のエントリｰ
    public float Progress
    {
      get
      {
        if (this.WWWResources != null)
        {
          return this.WWWResources.progress;
        }
        if (this.WebDownload != null)
        {
          return this.WebDownload.Progress;
        }
        return 0;
      }
    }
    public bool IsDownload
    {
      get
      {
        return this.WWWResources != null || null != this.WebDownload;
      }
    }
    public bool IsCompleted
    {
      get
      {
        if (this.WWWResources != null)
        {
          return this.WWWResources.isDone;
        }
        if (this.WebDownload != null)
        {
          return this.WebDownload.IsCompleted;
        }
        // No transfer counts as complete, so entries without a URL never keep the download loop
        // running.
        return true;
      }
    }
    public bool IsError
    {
      get
      {
        if (this.WWWResources != null)
        {
          return !string.IsNullOrEmpty(this.WWWResources.error);
        }
        if (this.WebDownload != null)
        {
          return this.WebDownload.IsError;
        }
        return false;
      }
    }
    public string ErrorMessage
    {
      get
      {
        if (this.WWWResources != null)
        {
          string error = this.WWWResources.error;
          if (string.IsNullOrEmpty(error))
          {
            // An empty or null error is returned unchanged; otherwise the URL is appended on a new
            // line.
            return error;
          }
          return error +"\n"+ this.WWWResources.url;
        }
        if (this.WebDownload != null)
        {
          return this.WebDownload.ErrorMessage;
        }
        return string.Empty;
      }
    }

    // WEBダウンロード
    public void CreateWebDownload()
    {
      CleanupWebDownload();
      this.WebDownload = FileManager.CreateWebDownload(URL, CacheFilename);
    }
    public void CleanupWebDownload()
    {
      if (this.WebDownload != null)
      {
        this.WebDownload.Dispose();
      }
      this.WebDownload = null;
    }
    public void CancelWebDownload()
    {
      if (this.WebDownload != null)
      {
        this.WebDownload.cancel();
      }
    }

    // ダウンロード停止
    public void CancelDownload()
    {
      cleanupWWWResources();
      CancelWebDownload();
    }
    public void CleanupDownload()
    {
      cleanupWWWResources();
      CleanupWebDownload();
    }
    /// <summary>
    /// True once a cancelled WebDownload has closed its file; entries without one are done at once.
    /// </summary>
    public bool IsCancelDownloadCompleted
    {
      get
      {
        if (this.WebDownload == null)
        {
          return true;
        }
        return !this.WebDownload.IsFileOpened;
      }
    }

    // 統合
    public void CreateDownload(bool wwwResources=false)
    {
      // WWWリソースを使用する
      if (wwwResources)
      {
        createWWWResources();
        CleanupWebDownload();
      }

      // WEBダウンロードを使用する
      else
      {
        CreateWebDownload();
        cleanupWWWResources();
      }
    }
  }

  // 結果系
  public class ResultParam
  {
    public ResultParam(bool valid, string filename, byte[] bytes, object resource, string message="")
    {
      IsValid     = valid;
      Filename    = filename;
      Bytes       = bytes;
      Resource    = resource;
      Message     = message;
    }
    public ResultParam(bool valid, string filename, string message="")
    {
      IsValid     = valid;
      Filename    = filename;
      Message     = message;
    }
    public string Filename      { get; protected set; }
    public byte[] Bytes         { get; protected set; }
    public object Resource      { get; protected set; }
    public string Message       { get; protected set; }
    public bool IsValid         { get; protected set; }
  }
  /// <summary>
  /// Collects per-file outcomes both in order and by filename. Once SetEndCode marks an error,
  /// nothing here clears it. The Filename, Message, Bytes and Resource shortcuts read the first
  /// param, or return null when there is none.
  /// </summary>
  public class Result
  {
    protected List<ResultParam> _resultParams = new List<ResultParam>();
    protected Dictionary<string, ResultParam> _resultParamDictionary = new Dictionary<string, ResultParam>();
    public Result()
    {
      EndCode  = EndCodeType.None;
    }
    public List<ResultParam> ResultParams { get { return _resultParams; } }
    public Dictionary<string, ResultParam> ResultParamDictionary { get { return _resultParamDictionary; } }
    public EndCodeType EndCode { get; set; }
    public bool IsError { get { return EndCodeType.Error == EndCode; } }
    /// <summary>
    /// Bytes counted toward automatic garbage collection, handed from one attempt to the next.
    /// </summary>
    public int DownloadTotalSize { get; set; }

    public enum EndCodeType
    {
      None,   // 初期化
      Error,  // エラー（エラーファイルがある）
    }
    public void SetEndCode(EndCodeType code)
    {
      EndCode = code;
    }
    /// <summary>
    /// A second param for the same filename replaces the dictionary entry while the list keeps
    /// both.
    /// </summary>
    public void AddResultParam(ResultParam param, bool printError=true)
    {
      _resultParams.Add(param);
      // Keyed by filename, which the next attempt's setup uses to find params worth carrying over.
      _resultParamDictionary[param.Filename] = param;
      if (printError)
      {
        if (!string.IsNullOrEmpty(param.Message))
        {
          DebugLog.PrintWarningZenlavan("[DRM] Result:{0}", param.Message);
        }
      }
    }
    public string Filename
    {
      get
      {
        return _resultParams.Count == 0 ? null : _resultParams[0].Filename;
      }
    }
    public string Message
    {
      get
      {
        return _resultParams.Count == 0 ? null : _resultParams[0].Message;
      }
    }
    public byte[] Bytes
    {
      get
      {
        return _resultParams.Count == 0 ? null : _resultParams[0].Bytes;
      }
    }
    public object Resource
    { 
      get
      {
        return _resultParams.Count == 0 ? null : _resultParams[0].Resource;
      }
    }
  }

  // リソース作成失敗
  public class ErrorCreateResource
  {
    public ErrorCreateResource(string message)
    {
      Message = message;
    }
    public string Message { get; set; }
  }

  // ダウンロードの設定
  public class DownloadOption
  {
    public DownloadOption(bool isDownloadOnly=false, bool isFailedByMD5LoadError=false, bool isEnableCacheValidation=false, bool isForceWWWResources=false, bool isEnableCacheIgnoreURLParam=false)
    {
      IsDownloadOnly      = isDownloadOnly;
      IsFailedByMD5LoadError = isFailedByMD5LoadError;
      IsEnableCacheValidation = isEnableCacheValidation;
      IsForceWWWResources = isForceWWWResources;
      IsEnableCacheIgnoreURLParam = isEnableCacheIgnoreURLParam;
    }
    public bool IsDownloadOnly { get; set; }                    // Resourceに変換せず Cacheチェックのみ
    public bool IsFailedByMD5LoadError { get; set; }            // MD5ロードエラーならば失敗
    public bool IsEnableCacheValidation { get; set; }           // Cache有効性チェックを行う
    public bool IsForceWWWResources { get; set; }               // WWWResourcesを強制的に使用する
    public bool IsEnableCacheIgnoreURLParam { get; set; }       // URLパラメータキャッシュ無視
  }

  // MD5のキャッシュ
  public class MD5Cache
  {
    private Dictionary<string, string> _cache;
    private Func<string, string> _filenameFilter = (filename) => filename.Replace('.', '_');
    public MD5Cache() {}
    public Func<string, string> FilenameFilter
    {
      get
      {
        return _filenameFilter;
      }
      set
      {
        _filenameFilter = value;
      }
    }

    // 取得
    public string GetCache(string filename)
    {
      // A cache that was never filled answers null, which the cache-load step reads as no
      // preferred MD5.
      if (_cache == null)
      {
        return null;
      }
      if (_filenameFilter != null)
      {
        filename = _filenameFilter(filename);
      }
      string md5;
      if (_cache.TryGetValue(filename, out md5))
      {
        return md5;
      }
      return null;
    }

    // 登録
    public void SetCache(string filename, string md5)
    {
      if (_cache == null)
      {
        _cache = new Dictionary<string, string>();
      }
      if (_filenameFilter != null)
      {
        filename = _filenameFilter(filename);
      }
      _cache[filename] = md5;
    }

    // 登録
    public void SetCacheDictionary(Dictionary<string, string> cache)
    {
      // Keeps the given dictionary itself, so later SetCache calls write into it; a null argument
      // returns the cache to its unfilled state.
      _cache = cache;
    }

    // リストの登録
    public void SetCacheList(string text, bool enableFilter=false)
    {
      if (_cache == null)
      {
        _cache = new Dictionary<string, string>();
      }
      char[] SplitChar = new char[]{','};
      string[] fileLists = text.Split('\n');
      foreach (string fileList in fileLists)
      {
        string fileList2 = fileList.Trim();
        if (string.IsNullOrEmpty(fileList2))
        {
          continue;
        }
        string[] fileList3 = fileList2.Split(SplitChar, 2);
        if (2 > fileList3.Length)
        {
          continue;
        }
        string filename = fileList3[0].TrimEnd();
        if (enableFilter && _filenameFilter != null)
        {
          filename = _filenameFilter(filename);
        }
        _cache[filename] = fileList3[1].TrimStart();
      }
    }
    // バイト列で受け取りバージョン
    public void SetCacheList(byte[] bytes, bool enableFilter=false)
    {
      // The bytes are decoded as ASCII before parsing.
      SetCacheList(System.Text.Encoding.ASCII.GetString(bytes), enableFilter);
    }

    // クリア
    public void ClearCache()
    {
      if (_cache != null)
      {
        _cache.Clear();
      }
    }
  }

  // デフォルトのリソース取得通知クラス
  public class DefaultDownloadResourceNotification: IDownloadResourceNotification
  {
    /// <summary>
    /// Extension added to MD5 file names; an empty value adds none.
    /// </summary>
    protected string _MD5Ext = "MD5";

    public DefaultDownloadResourceNotification(string resourceURL, string md5URL, string version, string cacheDirName=null, DownloadOption option=null, Action<int> startCallback=null, Action<ProgressType, float, float> progressCallback=null, Func<byte[], object> createResourceCallback=null, Action<Result> completeCallback=null)
    {
      ResourceURL    = resourceURL;
      MD5URL         = md5URL;
      Version        = version;
      // Keywords in the cache directory are replaced once, at construction.
      CacheDirName   = IOUtility.ReplaceSettingKeywordURL(cacheDirName);

      Option           = option;
      StartCallback    = startCallback;
      ProgressCallback = progressCallback;
      CreateResourceCallback = createResourceCallback;
      CompleteCallback = completeCallback;
    }

		/// <summary>
		/// Seconds a fetched automatic version stays valid, shared by all instances.
		/// </summary>
		protected static float _autoVersionCacheTime = 60f;
    protected static char[] PathKey = new char[]{'/', '\\'};
    /// <summary>
    /// Last fetched version and the realtimeSinceStartup of that fetch; a timer of 0 means nothing
    /// has been fetched yet.
    /// </summary>
    protected static string _autoVersionCache = null;
    protected static float _autoVersionCacheTimer = 0f;

    // プロパティ
    public string      ResourceURL  { get; set; } // Resource URL (Key of URL)
    public string          MD5URL   { get; set; } // MD5 URL
    public string           MD5Ext  { get { return _MD5Ext; } set { _MD5Ext = value; } }
    public string          Version  { get; set; } // バージョン
    public string     CacheDirName  { get; set; } // キャッシュの保存先ディレクトリ

    public DownloadOption Option    { get; set; } // ダウンロードの設定
    public Action<int>    StartCallback    { get; set; } // 開始通知
    public Action<ProgressType, float, float> ProgressCallback { get; set; } // ダウンロードの進捗中
    public Func<byte[], object> CreateResourceCallback { get; set; } // リソース作成
    public Action<Result> CompleteCallback { get; set; } // 終了通知

    public static string AutoVersionURL { get; set; }
    public static float AutoVersionCacheTime { get { return _autoVersionCacheTime; } set { _autoVersionCacheTime = value; } }
    public static string AutoVersionCache { get { return _autoVersionCache; } }
    public static float AutoVersionCacheTimer { get { return _autoVersionCacheTimer; } }

    public MD5Cache MD5Cache { get; set; }

    /// <summary>
    /// Changing the URL discards the cached version so the next URL build fetches again; the cache
    /// time is updated either way.
    /// </summary>
    public static void SetAutoVersion(string url, float cacheTime=60f)
    {
      if (AutoVersionURL != url)
      {
        AutoVersionURL = url;
        _autoVersionCache = null;
        _autoVersionCacheTimer = 0f;
      }
      AutoVersionCacheTime = cacheTime;
    }

    // キャッシュファイル名
    public EnhancedEnumerator MakeCacheName(string filename)
    {
      return _MakeCacheName(filename).AsEnhanced();
    }
    /// <summary>
    /// No cache directory yields null, which disables caching and forces WWW transfers. Example:
    /// directory "cache" and filename "ui/a.png" give Path.Combine of "cache" and "ui/a_png.cache".
    /// </summary>
    protected virtual IEnumerator _MakeCacheName(string filename)
    {
      if (string.IsNullOrEmpty(CacheDirName))
      {
        yield return new EndEnumerator(null);
      }
      else
      {
        yield return new EndEnumerator(System.IO.Path.Combine(CacheDirName, filename.Replace(".","_")+".cache"));
      }
    }
    // 共通URL
    protected EnhancedEnumerator makeCommonURL(string filename, string url)
    {
      return _makeCommonURL(filename, url).AsEnhanced();
    }
    protected virtual IEnumerator _makeCommonURL(string filename, string url)
    {
      if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(url))
      {
        yield return new EndEnumerator(null);
        yield break;
      }

      // バージョン番号
      if (Version == null && !string.IsNullOrEmpty(AutoVersionURL))
      {
        EnhancedEnumerator handler = this.getVersionFromURL(AutoVersionURL, AutoVersionCacheTime);
        while (handler.MoveNext())
        {
          yield return handler.Current;
        }
        // The fetched version is stored on this instance, so later URLs here reuse it; a null
        // fetch leaves Version null and the next call tries again.
        Version = handler.Current as string;
      }

      string path;
      if (url.EndsWith("/"))
      {
        path = url + filename;
      }
      else
      {
        path = url + "/" + filename;
      }
      if (string.IsNullOrEmpty(Version))
      {
        yield return new EndEnumerator(path);
      }
      else
      {
        yield return new EndEnumerator(IOUtility.AddSimpleURLParam(path, "v=" + WWW.EscapeURL(Version)));
      }
    }
    // Resource URL
    public virtual EnhancedEnumerator MakeResourceURL(string filename)
    {
      return makeCommonURL(filename, ResourceURL);
    }
    // MD5 URL
    public EnhancedEnumerator MakeMD5URL(string filename)
    {
      return _makeMD5URL(filename).AsEnhanced();
    }
    /// <summary>
    /// An empty MD5URL yields an empty string, which setup turns into no MD5 download, and the
    /// invalid marker passes through unchanged. Otherwise dots become underscores and MD5Ext is
    /// appended, so "a.png" becomes "a_png.MD5" under MD5URL.
    /// </summary>
    protected virtual IEnumerator _makeMD5URL(string filename)
    {
      if (string.IsNullOrEmpty(MD5URL))
      {
        yield return new EndEnumerator(string.Empty);
      }
      else if (MD5URL == INVALID_MD5_URL)
      {
        yield return new EndEnumerator(INVALID_MD5_URL);
      }
      else
      {
        filename = filename.Replace('.', '_');
        if (!string.IsNullOrEmpty(MD5Ext))
        {
          filename = filename +"."+ MD5Ext;
        }
        EnhancedEnumerator handler = this.makeCommonURL(filename, MD5URL);
        while (handler.MoveNext())
        {
          yield return handler.Current;
        }
        yield return new EndEnumerator(handler.Current);
      }
    }

    // 開始通知
    public EnhancedEnumerator Start(int times)
    {
      return _start(times).AsEnhanced();
    }
    protected virtual IEnumerator _start(int times)
    {
      if (StartCallback != null)
      {
        StartCallback(times);
      }
      yield return new EndEnumerator(null);
    }
    // ダウンロード中
    public EnhancedEnumerator Progress(ProgressType type, float current, float total)
    {
      return _progress(type, current, total).AsEnhanced();
    }
    protected virtual IEnumerator _progress(ProgressType type, float current, float total)
    {
			if (ProgressCallback != null)
      {
      	ProgressCallback(type, current, total);
      }
      yield return new EndEnumerator(null);
    }

    public EnhancedEnumerator GetPriorityMD5(string filename)
    {
      return _getPriorityMD5(filename).AsEnhanced();
    }
    protected virtual IEnumerator _getPriorityMD5(string filename)
    {
      if (this.MD5Cache != null)
      {
	      // Without an MD5Cache the result is null, which means no preferred MD5.
	      yield return new EndEnumerator(this.MD5Cache.GetCache(filename));
      }
      else
      {
        yield return new EndEnumerator(null);
      }
    }

    // MD5取得通知
    public EnhancedEnumerator FixMD5(string filename, string md5)
    {
      return _fixMD5(filename, md5).AsEnhanced();
    }
    /// <summary>
    /// Records the fetched MD5 so later GetPriorityMD5 calls for this filename return it without
    /// reading the MD5 download.
    /// </summary>
    protected virtual IEnumerator _fixMD5(string filename, string md5)
    {
      if (this.MD5Cache != null)
      {
        this.MD5Cache.SetCache(filename, md5);
      }
      yield return new EndEnumerator(null);
    }

    // Cache有効性チェック
    public EnhancedEnumerator CacheValidation(string filename, byte[] bytes)
    {
      return _cacheValidation(filename, bytes).AsEnhanced();
    }
    /// <summary>
    /// Accepts every cache; a subclass can override this to add its own check.
    /// </summary>
    protected virtual IEnumerator _cacheValidation(string filename, byte[] bytes)
    {
      yield return new EndEnumerator(true);
    }
    
    // リソース作成
    public EnhancedEnumerator CreateResource(string filename, byte[] bytes)
    {
      return _createResource(filename, bytes).AsEnhanced();
    }
    protected virtual IEnumerator _createResource(string filename, byte[] bytes)
    {
      if (CreateResourceCallback != null)
      {
        // Without a callback the resource is null, which callers accept as a success rather than
        // an error.
        yield return new EndEnumerator(CreateResourceCallback(bytes));
      }
      else
      {
        yield return new EndEnumerator(null);
      }
    }
    
    // 終了通知
    public EnhancedEnumerator Complete(Result result)
    {
      return _complete(result).AsEnhanced();
    }
    protected virtual IEnumerator _complete(Result result)
    {
      if (CompleteCallback != null)
      {
        CompleteCallback(result);
      }
      yield return new EndEnumerator(null);
    }

    // オプション取得
    public EnhancedEnumerator GetOption()
    {
      return _getOption().AsEnhanced();
    }
    public IEnumerator _getOption()
    {
      yield return new EndEnumerator(this.Option);
    }
    
    // 自動バージョン取得
    protected EnhancedEnumerator getVersionFromURL(string url, float cacheTime=60f)
    {
      return _getVersionFromURL(url, cacheTime).AsEnhanced();
    }
    /// <summary>
    /// Example: a version fetched at 100 s with cacheTime 60 is returned from the cache for a call
    /// at 150 s, while a call at 170 s fetches again.
    /// </summary>
    protected IEnumerator _getVersionFromURL(string url, float cacheTime=60f)
    {
      if (_autoVersionCacheTimer != 0f && Time.realtimeSinceStartup - _autoVersionCacheTimer < cacheTime)
      {
        yield return new EndEnumerator(_autoVersionCache);
      }
      else
      {
        EnhancedEnumerator handler;
        handler = IOUtility.GetVersionFromURL(url);
        while (handler.MoveNext())
        {
          yield return handler.Current;
        }
        _autoVersionCacheTimer = Time.realtimeSinceStartup;
        yield return new EndEnumerator(_autoVersionCache = handler.Current as string);
      }
    }
  }
  /// <summary>
  /// Passes null resource URL, MD5 URL and version, so no URL is ever built. Only existing caches
  /// can be loaded, with no URL check and no MD5 check unless an MD5Cache supplies one; files
  /// without a cache are reported as valid with no data.
  /// </summary>
  public class DefaultDownloadResourceNotification_NDL: DefaultDownloadResourceNotification
  {
    public DefaultDownloadResourceNotification_NDL(string cacheDirName=null, DownloadOption option=null, Action<int> startCallback=null, Action<ProgressType, float, float> progressCallback=null, Func<byte[], object> createResourceCallback=null, Action<Result> completeCallback=null): base(null, null, null, cacheDirName, option,  startCallback, progressCallback, createResourceCallback, completeCallback)
    {
    }
  }

  // ファイル名排他用
  public class FilenameCSEntry
  {
    public FilenameCSEntry(string name, HashSet<string> filenameCS)
    {
      FilenameCS   = filenameCS;
      Name = name;
    }
    public HashSet<string> FilenameCS { get; protected set; }
    public string Name { get; protected set; }
  }

  // ファイル名排他の自動解放クラス
  protected class AutoFilenameCS : IDisposable
  {
    protected FilenameCSEntry _entry;
    public AutoFilenameCS(ref FilenameCSEntry entry)
    {
      _entry = entry;
      entry = null;
    }
    ~AutoFilenameCS()
    {
      Dispose(false);
    }
    public void Dispose()
    {
      Dispose(true);
    }
    public void Dispose(bool disposeManagedResources)
    {
      if (_entry != null)
      {
        if (!string.IsNullOrEmpty(_entry.Name))
        {
          _entry.FilenameCS.Remove(_entry.Name);
        }
        _entry = null;
      }
    }
  }

  // キャッシュロードした結果
  private class ResultLoadCache
  {
    public object resource = null;
    public byte[] bytes    = null;
  }

  // キャッシュ更新した結果
  protected class UpdateCacheResult
  {
    public UpdateCacheResult(byte[] bytes, int byteSize)
    {
      Bytes = bytes;
      ByteSize = byteSize;
    }
    public byte[] Bytes    { get; protected set; }
    public int ByteSize    { get; protected set; }
  }

  // 情報
  protected class DownloadMD5Data: DownloadDataBase
  {
    public DownloadMD5Data(string filename, string url)
    {
      Filename  = filename;
      URL       = url;
    }
    public string CacheName { get; set; } // キャッシュの名前
    public bool isInvalidURL() { return INVALID_MD5_URL == URL; }
  }

  // 通知クラス
  public interface IDownloadResourceNotification
  {
    EnhancedEnumerator MakeCacheName(string filename);   // ローカルキャッシュファイル名を作るために呼ばれる
    EnhancedEnumerator MakeResourceURL(string filename); // リソースの URLを作るために呼ばれる
    EnhancedEnumerator MakeMD5URL(string filename);      // リソースの MD5URLを作るために呼ばれる
    EnhancedEnumerator Start(int times);                 // 開始通知
    EnhancedEnumerator Progress(ProgressType type, float current, float total); // ダウンロード中
    EnhancedEnumerator GetPriorityMD5(string filename);   // 優先して使用する MD5の取得
    EnhancedEnumerator FixMD5(string filename, string md5);   // MD5取得通知
    EnhancedEnumerator CacheValidation(string filename, byte[] bytes); // Cache有効性チェック
    EnhancedEnumerator CreateResource(string filename, byte[] bytes); // リソース作成
    EnhancedEnumerator Complete(Result result);                   // 終了通知
    EnhancedEnumerator GetOption();                      // オプション
  }

  // 区別用の列挙型
  public enum ProgressType
  {
    DownloadMD5,
    DownloadResource,
  }
}
}
