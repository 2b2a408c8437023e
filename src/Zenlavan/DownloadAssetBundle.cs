/*
 * Gets asset bundles either from local pack files or by download, and collects one handle per
 * requested name into a Result. Notification turns downloaded bytes into bundle data by decrypting
 * them, and inflating them when needed, on a worker thread. _LoadPPF first tries the pack manager
 * for each name and hands the rest to _Load. _Load skips bundles that are already registered,
 * downloads the others through DownloadResourceManager and registers them from memory. Both
 * coroutines wait until every non-null handle finishes loading, invoke the completion callback,
 * and then yield an EndEnumerator holding the Result; the public wrappers only adapt single names
 * and wrap the coroutines as EnhancedEnumerator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Zenlavan
{
    public class DownloadAssetBundle
    {
        /// <summary>
        /// Download notification whose resource step produces decoded bundle bytes rather than a
        /// loaded object; the pack version selects the decryption variant passed to PackUtility.
        /// </summary>
        public class Notification : DownloadResourceManager.DefaultDownloadResourceNotification
        {
            protected PackUtility.Version   _packVersion;

            public Notification(string resourceURL, string md5URL, string version,
						string cacheDirName = null, DownloadResourceManager.DownloadOption option = null,
						System.Action<int> startCallback = null,
						System.Action<DownloadResourceManager.ProgressType, float, float> progressCallback = null,
						System.Action<DownloadResourceManager.Result> completeCallback = null,
                        PackUtility.Version packVersion = PackUtility.Version.Default)
            : base(resourceURL, md5URL, version, cacheDirName, option, startCallback, progressCallback, null, completeCallback)
            {
                _packVersion = packVersion;
            }
			
			/// <summary>
			/// Yields an EndEnumerator with null for missing bytes or a failed decrypt or inflate,
			/// and otherwise with the decoded byte array. If the worker task cannot be queued, the
			/// coroutine ends without an EndEnumerator.
			/// </summary>
			protected override IEnumerator _createResource(string filename, byte[] bytes)
			{
                if (bytes == null)
				{
                    yield return new EndEnumerator(null);
                    yield break;
				}
				// assetbundleは復号化が必要。
				// 自身へのコピーを復号化処理のために渡す
                byte[] assetBundleResults = null;
                // Runs on a process thread and writes only assetBundleResults, which the coroutine
                // reads after IsCompleted turns true.
                TaskManager.Task task = new TaskManager.Task(delegate(TaskManager.Task t){
                    // Decryption works in place, so working on a clone keeps the caller's
                    // downloaded buffer unchanged.
                    byte[] decWork = bytes.Clone() as byte[];
                    // The key input is the bare file name, so the same file gets the same key
                    // whatever directory it came from.
                    if (!PackUtility.CryptDataFromKey(false, decWork, 0, decWork.Length, System.IO.Path.GetFileName(filename), true, _packVersion))
                    {
                        AppDebug.DebugLog.PrintWarningZenlavan("Faild to asset bundle decrypt. ({0})", filename);
                        return;
                    }
                    
                    // Extract Asset bundle data
                    if (8 > decWork.Length || decWork[0] != 0x47/*'G'*/ || decWork[1] != 0x5a/*'Z'*/ || decWork[2] != 0x00 || decWork[3] != 0x00)
                    {
                        assetBundleResults = decWork;
                        return;
                    }
                    // Header layout: four signature bytes, then a little-endian uncompressed size
                    // at offset 4, then the payload. A 108-byte buffer therefore gives a 100-byte
                    // payload.
                    var srcAssetBundleBytes = new byte[decWork.Length - 8];
                    System.Array.Copy(decWork, 8, srcAssetBundleBytes, 0, srcAssetBundleBytes.Length);
                    // 非圧縮か
                    var uncompressedSize = PackUtility.GetIntFromBytes_LE(decWork, 4);
                    // A stored size of zero means the payload is kept as it is, uncompressed.
                    if (0 == uncompressedSize)
                    {
                        assetBundleResults = srcAssetBundleBytes;
                        return;
                    }
                    // Inflates to the size read from the header; a null or empty output counts as
                    // failure and leaves the result null.
                    assetBundleResults = PluginInterface.GZInflate(uncompressedSize, srcAssetBundleBytes, srcAssetBundleBytes.Length, false);
                    if (null == assetBundleResults || 0 == assetBundleResults.Length)
                    {
                        AppDebug.DebugLog.PrintWarningZenlavan("Faild to asset bundle decompress. ({0})", filename);
                        assetBundleResults = null;
                        return;
                    }
                });
                if (!JobManager.Instance.AddProcessThreadTask(task))
                {
                    yield break;
                }
                // Polls once per step, yielding a CriticalEnumerator until the worker finishes.
                while (!task.IsCompleted)
                {
                    yield return new CriticalEnumerator();
                }
                yield return new EndEnumerator(assetBundleResults);
			}
        }

        /// <summary>
        /// Same decoding, built with a null resource URL, MD5 URL and version.
        /// </summary>
        public class Notification_NDL : Notification
        {
            public Notification_NDL(string cacheDirName = null, DownloadResourceManager.DownloadOption option = null,
						System.Action<int> startCallback = null,
						System.Action<DownloadResourceManager.ProgressType, float, float> progressCallback = null,
						System.Action<DownloadResourceManager.Result> completeCallback = null,
                        PackUtility.Version packVersion = PackUtility.Version.Default)
                : base(null, null, null, cacheDirName, option, startCallback, progressCallback, completeCallback, packVersion)
            { }
        }

        // AssetBundleのダウンロード結果を格納するclass
        public class ResultDownloadAssetBundle
        {
            public string Filename { get; protected set; }
            public AssetBundleHandleBase Handle { get; protected set; }

            public ResultDownloadAssetBundle(string filename, AssetBundleHandleBase handle)
            {
                Filename = filename;
                Handle = handle;
            }
        }

        // Singletonで保持するには大きすぎるので、外部で保持する形に
        public class Result
        {
            // list内に含まれるもののうち、成功が１つも含まれていない場合はデータの供給ができていない
            public List<ResultDownloadAssetBundle> List { get; protected set; }
            
            public Result()
            {
                List = new List<ResultDownloadAssetBundle>();
            }
        }

        /// <summary>
        /// Single-name form that wraps the name in a one-element array.
        /// </summary>
        public static EnhancedEnumerator LoadPPF(
            string filename,
            string groupId,
			string category,
            DownloadResourceManager.IDownloadResourceNotification notification,
            System.Func<string, string> packFilenameCallback = null,
            System.Action<Result> completeCallback = null
            )
        {
            return LoadPPF(new string[]{ filename }, groupId, category, notification, packFilenameCallback, completeCallback);
        }

        public static EnhancedEnumerator LoadPPF(
			string[] filenames,
			string groupId,
			string category,
            DownloadResourceManager.IDownloadResourceNotification notification,
            System.Func<string, string> packFilenameCallback = null,
			System.Action<Result> completeCallback = null
			)
        {
            return _LoadPPF(filenames, groupId, category, notification, packFilenameCallback, completeCallback).AsEnhanced();
        }

        /// <summary>
        /// The combined Result lists pack hits first, in request order, followed by whatever _Load
        /// returns for the rest. Each entry keeps the caller's original name, even when
        /// packFilenameCallback renamed it for the pack lookup.
        /// </summary>
        protected static IEnumerator _LoadPPF(
			string[] filenames,
			string groupId,
			string category,
            DownloadResourceManager.IDownloadResourceNotification notification,
            System.Func<string, string> packFilenameCallback,
			System.Action<Result> completeCallback
			)
        {
            var result = new Result();

            var manager = PackFileManager.Instance;
            var assetBundleManager = AssetBundleManager.Instance;
            {
                List<string> downloadFilenames = null;

                foreach (var filenameSrc in filenames)
                {
                    string filenameDst;
                    if (null != packFilenameCallback)
                    {
                        // The mapped name is used only for the pack lookup; downloads still use
                        // the source name.
                        filenameDst = packFilenameCallback(filenameSrc);
                    }
                    else
                    {
                        filenameDst = filenameSrc;
                    }
                    // A pack entry whose bundle fails to load falls through to the download list.
                    if (manager.ContainsFileId(groupId, filenameDst))
                    {
                        var packHandle = assetBundleManager.LoadAssetBundle<AssetBundleFromPackFile>(groupId, filenameDst, category);
                        if (null != packHandle)
                        {
                            result.List.Add(new ResultDownloadAssetBundle(filenameSrc, packHandle));
                            continue;
                        }
                    }
                    if (null == downloadFilenames)
                    {
                        downloadFilenames = new List<string>();
                    }
                    downloadFilenames.Add(filenameSrc);
                }
                // The download coroutine is created only when something needs downloading, and it
                // does not start until the loop below advances it.
                var iterator = (null != downloadFilenames) ? _Load(downloadFilenames.ToArray(), groupId, category, notification, null).AsEnhanced() : null;
                Result resultDownload = null;
                bool bLoop;
                // Each pass checks the pack handles and advances the download by one step. The
                // loop ends only when all pack handles report completion and the download
                // coroutine has finished.
                do
                {
                    bLoop = false;
                    foreach (var parameter in result.List)
                    {
                        if (!parameter.Handle.IsLoadCompleted)
                        {
                            bLoop = true;
                        }
                    }
                    bool bWaitFrame = true;
                    if (null != iterator)
                    {
                        // While the download is running, its values are forwarded directly and
                        // that pass adds no extra frame wait.
                        if (iterator.MoveNext())
                        {
                            bLoop = true;
                            bWaitFrame = false;
                            yield return iterator.Current;
                        }
                        else
                        {
                            // The final value of a finished _Load is its Result; the coroutine is
                            // then dropped, so later passes wait only on pack handles.
                            resultDownload = iterator.Current as Result;
                            iterator = null;
                        }
                    }
                    if (bWaitFrame)
                    {
                        yield return null;
                    }
                }
                while (bLoop);
                // Downloaded entries are appended after the wait, since _Load has already waited
                // for its own handles.
                if (null != resultDownload)
                {
                    foreach (var parameter in resultDownload.List)
                    {
                        result.List.Add(parameter);
                    }
                }
            }

            // The callback runs before the final EndEnumerator is yielded.
            if (null != completeCallback)
            {
                completeCallback(result);
            }
            yield return new EndEnumerator(result);
        }

		// ダウンロード処理
        // notificationは外部から渡す。または上記ヘルパーで作成する
		public static EnhancedEnumerator Load(
			string filename,
			string groupId,
			string category,
            DownloadResourceManager.IDownloadResourceNotification notification,
            System.Action<Result> completeCallback = null
			)
		{
            // Single-name form of Load.
            return Load(new string[]{ filename }, groupId, category, notification, completeCallback);
		}

		public static EnhancedEnumerator Load(
			string[] filenames,
			string groupId,
			string category,
            DownloadResourceManager.IDownloadResourceNotification notification,
			System.Action<Result> completeCallback = null
			)
		{
            return _Load(filenames, groupId, category, notification, completeCallback).AsEnhanced();
		}

		/// <summary>
		/// Adds one entry per downloaded name even when registration fails, and such entries carry
		/// a null handle. Names that are already registered reuse the existing handle and are added
		/// only if that handle is found.
		/// </summary>
		protected static IEnumerator _Load(
			string[] filenames,
			string groupId,
			string category,
            DownloadResourceManager.IDownloadResourceNotification notification,
			System.Action<Result> completeCallback
			)
		{
            var result = new Result();

            var assetBundleManager = AssetBundleManager.Instance;

            // Add重複チェック用
            var uniqueIds = new Dictionary<string, string>();

            List<string> downloadFilenames = null;

            // すでに登録されているものを確認
            foreach (var filename in filenames)
            {
                // uniquedId作成
                var uniqueId = assetBundleManager.MakeAssetBundleUniqueId(groupId, filename, category);
                // 重複しているファイル名はスキップ 
                if (uniqueIds.ContainsKey(filename))
                {
                    AppDebug.DebugLog.PrintWarningZenlavan("Duplicate download filename({0})", filename);
                    continue;
                }

                if (assetBundleManager.IsContainsUniqueId(uniqueId))
                {
                    var assetBundleHandle = assetBundleManager.GetAssetBundle<AssetBundleFromMemory>(groupId, filename, category, hintUniqueId: uniqueId);
                    // An already registered bundle that cannot be fetched as AssetBundleFromMemory
                    // is left out of the result entirely.
                    if (null != assetBundleHandle)
                    {
                        result.List.Add(new ResultDownloadAssetBundle(filename, assetBundleHandle));
                    }
                    continue;
                }
                else
                {
                    if (null == downloadFilenames)
                    {
                        downloadFilenames = new List<string>();
                    }
                    uniqueIds.Add(filename, uniqueId);
                    downloadFilenames.Add(filename);
                }
            }

            // ダウンロード必要なものをダウンロード、登録
            if( null != downloadFilenames)
            {
                // ダウンロードしてAssetBundle一括取得
                int retryCount = 3; // リトライを3回行う
                var loader = DownloadResourceManager.Instance.LoadResources(downloadFilenames.ToArray(), notification, retryCount);
                // The loader's values are forwarded to the caller unchanged; its final value is
                // the download Result.
                while (loader.MoveNext())
                {
                    yield return loader.Current;
                }
                // If the loader does not end with a DownloadResourceManager.Result, no entries are
                // added for the downloaded names.
                var resultDownload = loader.Current as DownloadResourceManager.Result;
                if (null != resultDownload)
                {
                    foreach (var parameter in resultDownload.ResultParams)
                    {
                        AssetBundleHandle handle;
                        if (null != parameter.Resource)
                        {
                            // The bytes are registered under the unique id computed earlier for
                            // that name, so every downloaded file name must be a key in uniqueIds.
                            handle = assetBundleManager.LoadAssetBundle<AssetBundleFromMemory>(groupId, parameter.Filename, category, parameter.Resource, uniqueIds[parameter.Filename]);
                        }
                        else
                        {
                            // A failed download still gets an entry, with a null handle.
                            handle = null;
                        }
                        result.List.Add(new ResultDownloadAssetBundle(parameter.Filename, handle));
                    }
                }
            }

            // 各パラメータが完了するまでループ
            bool bLoop;
            // Null handles are ignored. Because this is a do-while loop, at least one frame is
            // yielded even when everything has already finished.
            do
            {
                bLoop = false;
                foreach (var parameter in result.List)
                {
                    var handle = parameter.Handle;
                    if (null != handle && !handle.IsLoadCompleted)
                    {
                        bLoop = true;       // ダウンロードされていないものがある。待機する
                    }
                }

                yield return null;
            }
            while (bLoop);

            // Called only after the wait loop ends, and before the final EndEnumerator.
            if (null != completeCallback)
            {
                completeCallback(result);
            }
            yield return new EndEnumerator(result);
		}
    }
}
