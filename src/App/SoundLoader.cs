/*
 * Prepares CRI sound data from two sources. SetupBuiltin binds the built-in CPK from streaming
 * assets, then registers the ACF and sets up the cue sheet. SetupDownload loads the sound cache
 * save and the mapper XML of name/CRC pairs, and downloads every file whose saved CRC differs or
 * whose local copy is missing. It then saves the updated cache and binds each installed or
 * unchanged CPK, setting up its cue sheet. The steps run in order through a coroutine serializer,
 * and they share queues, counters and save data through captured locals.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using AppDebug;
using DebugLog = AppDebug.DebugLog;
using Zenlavan;

using App;

namespace App
{
public class SoundLoader
{
    /// <summary>
    /// Used as the pack group for the mapper, as the local cache folder and as a segment of both
    /// the download and built-in paths.
    /// </summary>
    public const string GROUP_SOUND = ("Sound");

    private const string MAPPER_NAME = ("SndMapper");

    /// <summary>
    /// The same name serves as the CPK file name, with .cpk appended, and as the cue sheet name.
    /// </summary>
    private const string BUILT_IN_CPK_NAME = ("BuiltInSnd");
    private const string BUILT_IN_QUE_NAME = ("BuiltInSnd");
    private const string BUILT_IN_ACF_NAME = ("ProjB.acf");

    public static void Initialize()
    {
        PackFileManager pfm = Singleton<PackFileManager>.GetInstance(true);
        pfm.ClearCacheGroup(GROUP_SOUND);
    }

    /// <summary>
    /// CPKを展開してセットアップ
    /// </summary>
    /// <returns>列挙子</returns>
    public static EnhancedEnumerator SetupBuiltin()
    {
        string name = "";

        {
            // Resolves to the streaming-assets path Sound/BuiltInSnd.cpk.
            name = SoundLoader.GetBuiltInPath(SoundLoader.BUILT_IN_CPK_NAME);
        }

        return CoroutineManager.BeginSerializer()
            .Add(CoroutineManager.Coroutine(
            () =>
            {
                return SingletonGO<AppSoundManager>.Instance.BindCpk(name);
            },
            (obj) =>
            {
                // A null result means the bind succeeded; any string is the error message.
                string errorMsg = obj as string;

                if (errorMsg == null)
                {
                    Debug.Log("[BuiltInSnd] Completed bindCpk.{0}", name);
                    Debug.Log("[BuiltInSnd] RegistAcf.{0}", SoundLoader.BUILT_IN_ACF_NAME);

                    // The ACF is registered, and the cue sheet set up, only after a successful
                    // bind and in that order.
                    SingletonGO<AppSoundManager>.Instance.RegistAcf(SoundLoader.BUILT_IN_ACF_NAME);
                    SingletonGO<AppSoundManager>.Instance.SetupCueSheet(SoundLoader.BUILT_IN_CPK_NAME);
                }
                else
                {
                    AppDebug.Debug.LogWarning("[BuiltInSnd] Failed bindCpk.{0},{1}", name, errorMsg);
                }

                return null;
            })).GetEnumerator();
    }

    private static EnhancedEnumerator loadMapper()
    {
        // Its result is expected as a byte array holding the mapper XML, which the next step
        // decodes.
        return Singleton<PackFileManager>.GetInstance(true)
            .GetDataFromFileId(SoundLoader.GROUP_SOUND, SoundLoader.MAPPER_NAME);
    }

    //ダウンロードしてセットアップ
    private static EnhancedEnumerator loadFromMapper(Action<float, float> progress)
    {
        // installQueue holds name-to-CRC pairs from the mapper, and bindQueue holds names to bind
        // once the installs finish.
        Queue<KeyValuePair<string, string>> installQueue = new Queue<KeyValuePair<string, string>>();
        Queue<string> bindQueue = new Queue<string>();

        SoundCacheSave soundSaveData = null;

        // Progress counters handed to InstallData: queueMax is the total number of mapper entries,
        // and queueCount is how many have been handled so far.
        int queueMax = 0;
        int queueCount = 0;
        // Runs as soon as this method is called, before any serializer step. InstallEnd closes it
        // after the install loop.
        SingletonGO<AppSoundManager>.Instance.InstallInit();

        return CoroutineManager.BeginSerializer()
            .Add(CoroutineManager.Coroutine(() => {
                return SingletonGO<SaveDataManager>.Instance.Load<SoundCacheSave>();
            }), (obj) => {
                // May stay null when no save exists. Later steps check for null, and then every
                // entry is downloaded and no CRC is recorded.
                soundSaveData = SingletonGO<SaveDataManager>.Instance.GetData<SoundCacheSave>();
                return null;
            })
            .Add(loadMapper(), (obj) => {

                var data = obj as byte[];
                // A missing mapper leaves installQueue empty, so the install and bind loops end at
                // once, while InstallEnd and the save still run.
                if (data == null)
                {
                    DebugLog.PrintError("App", "Not found '{0}'", SoundLoader.MAPPER_NAME);
                    return null;
                }

                var d = SoundLoader.CreateFileMapDictionary(Encoding.UTF8.GetString(data));

                foreach (var entry in d)
                {
                    installQueue.Enqueue(entry);
                }
                
                queueMax = installQueue.Count;
                queueCount = 0;
                return null;
            })
            .Add(CoroutineManager.While(() => {

                // Returning null once the queue is empty ends the loop; returning true moves on to
                // the next entry without a download.
                if (installQueue.Count == 0) return null;

                var pair = installQueue.Dequeue();
                // An empty name is still counted, so the progress count stays in line with
                // queueMax.
                if (string.IsNullOrEmpty(pair.Key))
                {
                    queueCount++;
                    return true;
                }

                // A download is skipped only when the name is in the save, the local file exists
                // and the saved CRC equals the mapper's. With saved 100 and mapper 100 the file is
                // just queued for binding. A mapper value of 101, a missing file or a name not in
                // the save falls through to a download.
                if (soundSaveData != null && soundSaveData.file_list.ContainsKey(pair.Key))
                {
                    if (!SoundLoader.IsFileExists(pair.Key))
                    {
                        AppDebug.Debug.Log("[SoundCache] FileNotFound :{0},{1}", pair.Key, pair.Value);
                    }
                    else if (soundSaveData.file_list[pair.Key] == pair.Value)
                    {
                        AppDebug.Debug.Log("[SoundCache] SameHash :{0},{1}", pair.Key, pair.Value);
                        bindQueue.Enqueue(pair.Key);
                        queueCount++;
                        return true;
                    } 
                }
                
                var downloadPath = GetDownloadPath(pair.Key);
                var localPath = GetLocalPath(pair.Key);

                Debug.Log("[SoundDownloadUrl] {0} -> {1}", downloadPath, localPath);

                return CoroutineManager.Coroutine(() => {
                    // The post-increment passes the count of entries already handled and then
                    // advances it. With three entries where the first is skipped, the second
                    // download receives 1.
                    return SingletonGO<AppSoundManager>.Instance.InstallData(
                        downloadPath,
                        localPath,
                        progress,
                        queueMax,
                        queueCount++
                    );
                }, (obj) => {

                    var errorMsg = obj as string;
                    if (errorMsg == null)
                    {
                        Debug.Log("Completed installation.{0}", pair.Key);

                        if (soundSaveData != null)
                        {
                            // The new CRC is recorded only on success, so a failed file stays
                            // unmatched and is downloaded again next time; it is also never bound.
                            soundSaveData.file_list[pair.Key] = pair.Value;
                        }
                        
                        bindQueue.Enqueue(pair.Key);
                    }
                    else
                    {
                        AppDebug.Debug.LogWarning("Failed installation.{0},{1}", pair.Key, errorMsg);
                    }

                    return null;
                });

            }))
            .Add(CoroutineManager.Function(() => {

                SingletonGO<AppSoundManager>.Instance.InstallEnd();
                return null;
            }))

            .Add(CoroutineManager.Coroutine(() =>
            {
                // Saves the cache list after all downloads, including when nothing changed.
                return SingletonGO<SaveDataManager>.Instance.Save<SoundCacheSave>(soundSaveData);
            }))

            .Add(CoroutineManager.While(() =>
            {
                if (bindQueue.Count == 0) return null;

                var path = bindQueue.Dequeue();
                if (string.IsNullOrEmpty(path))
                {
                    return true;
                }

                // Binds from the local cache path but sets up the cue sheet under the bare mapper
                // name.
                var localPath = SoundLoader.GetLocalPath(path);
                return CoroutineManager.Coroutine(() => {
                    return SingletonGO<AppSoundManager>.Instance.BindCpk(localPath);
                }, (obj) => {

                    var errorMsg = obj as string;
                    if (errorMsg == null)
                    {
                        Debug.Log("Completed bindCpk.{0}", localPath);
                        SingletonGO<AppSoundManager>.Instance.SetupCueSheet(path);
                    }
                    else
                    {
                        Debug.LogWarning("Failed bindCpk.{0},{1}", localPath, errorMsg);
                    }

                    return null;
                });

            }))
            .GetEnumerator();
    }

    /// <summary>
    /// マッパーからデータをダウンロード
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public static EnhancedEnumerator SetupDownload(Action<float, float> progress)
    {
        return CoroutineManager.Coroutine ( 
            ()=>
            {
                // Defers loadFromMapper, and with it the InstallInit call, until the returned
                // coroutine invokes this lambda.
                return loadFromMapper(progress);
            }
            );
    }

    private static bool IsFileExists(string filename)
    {
        // An empty name counts as missing, which forces a download in the install loop.
        if (string.IsNullOrEmpty(filename)) return false;

        var path = SoundLoader.GetLocalPath(filename);
        var fh = new FileHandle(path);
        return fh.Exists;
    }

    private static string GetLocalPath(string filename)
    {
        // A name without a dot gets .cpk, so "Voice01" maps to Sound/Voice01.cpk under the library
        // caches path; a name containing a dot keeps its extension as given.
        if (filename.IndexOf('.') == -1)
        {
            filename += ".cpk";
        }

        var groupPath = SoundLoader.GROUP_SOUND;
        var localpath = Path.Combine(groupPath, filename);
        return FileManager.GetPathFromDataPath(FileManager.DataPath.LibraryCaches, localpath);
    }

    private static string GetDownloadPath(string filename)
    {
        if (filename.IndexOf('.') == -1)
        {
            filename += ".cpk";
        }

        var downloadBaseUrl = Settings.Alias.DownloadURL;
        string tag = IOUtility.ReplaceSettingKeywordURL("<str>/");

        // When the configured base contains the replaced tag, the tag is removed and the rest is
        // placed under streaming assets.
        if (downloadBaseUrl.Contains(tag))
        {
			// ローカルサーバへのテスト

            downloadBaseUrl = downloadBaseUrl.Replace(tag, string.Empty);
            
            downloadBaseUrl = Path.Combine(CriWare.streamingAssetsPath, downloadBaseUrl);
        }

        // Keywords in the path are replaced through the settings, so "Voice01" becomes the
        // replaced form of <DL_SOUND_NAME>/Sound/Voice01.cpk.
        filename = IOUtility.ReplaceSettingKeywordURL(
            string.Format("<DL_SOUND_NAME>/{0}/{1}", GROUP_SOUND, filename)
            );
        
        var urlCombined = System.IO.Path.Combine(downloadBaseUrl, filename);

        return urlCombined;
    }

    private static string GetBuiltInPath(string filename)
    {
        if (filename.IndexOf('.') == -1)
        {
            filename += ".cpk";
        }

        // Built-in files always come from the Sound folder under streaming assets.
        var urlCombined = System.IO.Path.Combine(CriWare.streamingAssetsPath, string.Format("{0}/{1}", GROUP_SOUND, filename));

        return urlCombined;
    }

    /// <summary>
    /// ファイル情報ドキュメントから 名前/ハッシュ の組み合わせを列挙
    /// </summary>
    /// <param name="xmlDocument">ファイル情報ドキュメント</param>
    /// <returns>名前をキーに、ハッシュが値として登録された辞書</returns>
    public static Dictionary<string, string> CreateFileMapDictionary(string xmlDocument)
    {
        const string nodeKey = ("file");

        var doc = CommonUtility.newXmlDocument();
        // With no resolver set, external entities and DTDs referenced by the document are not
        // fetched.
        doc.XmlResolver = null;
        var dic = new Dictionary<string, string>();

        // Empty input returns an empty dictionary; malformed XML makes LoadXml throw instead.
        if (string.IsNullOrEmpty(xmlDocument))
        {
            DebugLog.PrintErrorZenlavan("XML Document is null or empty");
            return dic;
        }

        doc.LoadXml(xmlDocument);

        XmlElement root = doc.DocumentElement;

        XmlNodeList nodeList = root.HasChildNodes ? root.ChildNodes : null;
        if (nodeList == null) return dic;

        foreach (XmlNode node in nodeList)
        {
            var nodeAttributes = node.Attributes;
            // Text and comment nodes have no attribute collection, so they are skipped here.
            if (nodeAttributes == null) continue;

            if (nodeKey != node.Name) continue;

            var attrName = nodeAttributes.GetNamedItem("name");
            string name = (attrName != null) ? attrName.Value : null;
            if (string.IsNullOrEmpty(name))
            {
                DebugLog.PrintErrorZenlavan("`name` is null or empty");
                continue;
            }
            name = name.Trim();

            var attrHash = nodeAttributes.GetNamedItem("crc");
            string crc = (attrHash != null) ? attrHash.Value : null;
            if (string.IsNullOrEmpty(crc))
            {
                DebugLog.PrintErrorZenlavan("`crc` is null or empty (filename : {0})", name);
                continue;
            }

            // A repeated name is logged and the later entry wins.
            if (dic.ContainsKey(name))
            {
                DebugLog.PrintWarningZenlavan("overwrite category : {0}", name);
            }

            dic[name] = crc.Trim();
        }

        return dic;
    }
}
}
