/*
 * Keeps a static registry of named audio groups, each mapping clip names to playback settings
 * (BGMInfo, JingleInfo or SEInfo) and holding the AssetBundle handles loaded for it. Callers first
 * bind SoundInfo arrays to a group with BindSoundList; the Play methods look up that binding and
 * hand its settings to the SoundManager singleton. For BGM and jingles, a serialized coroutine
 * first loads the bundle through AssetBundleManager and the audio data into SoundManager, then
 * plays and runs the callback; PlaySE calls SoundManager directly. The loading coroutines end with
 * an END value carrying the handle, or null on failure. Unload and Release free a group's audio
 * data and every handle it holds, and Release also drops its bindings.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;


namespace Zenlavan
{
    using END = EndEnumerator;

    /// <summary>
    /// SoundManagerを使用する上で必要な関連情報をまとめたヘルパークラスです。<br/>
    /// </summary>
    //==============================================================================
    public static class SoundHelper
	{
		//==============================================================================
		/// <summary>
		/// 音声情報を保持する抽象クラスです。
		/// </summary>
		//==============================================================================
		public abstract class SoundInfo
		{
            /// <summary>
            /// クリップ名
            /// </summary>
            //------------------------------------------
            public string            clipName;
            //------------------------------------------

            /// <summary>
            /// ボリューム
            /// </summary>
            //------------------------------------------
            public float             volume;
            //------------------------------------------

            /// <summary>
            /// ループ再生するかどうか
            /// </summary>
            //------------------------------------------
            public bool              loop;
            //------------------------------------------

            /// <summary>
            /// サウンドが使用するAudioClipが包含されている
            /// AssetBundle群を一意で識別するための識別子を示します
            /// </summary>
            //------------------------------------------
            public string            groupId;
            //------------------------------------------

            /// <summary>
            /// サウンドが使用するAudioClipが包含されている
            /// AssetBundle群のうち、実際に使用するBundleを
            /// 一意に識別するための識別子を示します。
            /// 式にするとこんな感じ
            /// groupId固有のBundle Graph上において
            /// bundleIdは目的のBundle一つを指し示す
            /// </summary>
            //------------------------------------------
            public string            bundleId;
            //------------------------------------------

            protected                SoundInfo(string _clipname, float _vol , bool _loop , string _gId = null, string _bId = null)
			{
                // groupId and bundleId may stay null; the BGM and jingle methods then use clipName
                // as the bundle id, so an entry for "bgm_title" with no bundleId loads the bundle
                // "bgm_title".
                groupId               = _gId;
                bundleId              = _bId;
                volume                = _vol;
                loop                  = _loop;
                clipName              = _clipname;
			}
        }

        //==============================================================================
        /// <summary>
        /// BGM情報クラスです。
        /// </summary>
        //==============================================================================
        public class BGMInfo : SoundInfo
        {
            /// <summary>
            /// The defaults give a BGM entry full volume and looping: new BGMInfo("x") has volume
            /// 1.0 and loop true.
            /// </summary>
            public                   BGMInfo(string _clipname, float _vol = 1.0f, bool _loop = true, string _gId = null, string _bId = null)
                : base(_clipname ,_vol, _loop, _gId, _bId)
            {

            }
        }

        //==============================================================================
        /// <summary>
        /// ジングル情報クラスです。
        /// </summary>
        //==============================================================================
        public class JingleInfo : SoundInfo
        {
            /// <summary>
            /// 再生時に、ジングル終了後にBGMを再開するかどうか
            /// </summary>
            //------------------------------------------
            public bool              isResumeBGM;
            //------------------------------------------

            public                   JingleInfo(string _clipname, float _vol = 1.0f, string _gId = null, string _bId = null)
                :
                base(_clipname, _vol, false, _gId, _bId)
            {

            }
        }

        //==============================================================================
        /// <summary>
        /// SE情報クラスです。
        /// </summary>
        //==============================================================================
        public class SEInfo : SoundInfo
        {
            /// <summary>
            /// サウンドの再生に使用するポート
            /// </summary>
            //------------------------------------------
            public int               port;
            //------------------------------------------

            /// <summary>
            /// サウンドのピッチ値
            /// </summary>
            //------------------------------------------
            public float             pitch;
            //------------------------------------------

            /// <summary>
            /// サウンドのパン値
            /// </summary>
            //------------------------------------------
            public float             pan;
            //------------------------------------------

            /// <summary>
            /// 指定した再生ポートで、再生中のサウンドを中断してサウンドの再生を開始するか、
            /// 指定した再生ポートで、再生中のサウンドの再生終了を待ってから再生を開始するか
            /// </summary>
            //------------------------------------------
            public bool              isMix;
            //------------------------------------------

            public                   SEInfo(string _clipname, int _port, float _vol = 1.0f, bool _loop = false, bool _mix = false, float _pitch = 1.0f, float _pan = 0.0f)
                :
                base(_clipname, _vol, _loop, null)
            {
                // SE entries never carry a group or bundle id, because the base call passes null
                // for both, and PlaySE starts no bundle load of its own; pitch 1.0 and pan 0.0 are
                // the neutral defaults.
                port = _port;
                // isMix chooses the SoundManager call in PlaySE: false uses PlaySE with loop,
                // pitch and pan, while true uses PlaySEOneShot, which receives only port and
                // volume.
                isMix = _mix;
                pitch = _pitch;
                pan = _pan;
            }
        }
        /// <summary>
        /// 再生情報を関連付けたサウンド情報を管理するライブラリです。
        /// </summary>
        //==============================================================================
        private class AudioGroupInfo
		{
            /// <summary>
            /// 再生情報を関連付けたSoundInfoを管理するグループ名
            /// </summary>
            //------------------------------------------
            public string            audioGroup;
            //------------------------------------------

            /// <summary>
            /// 一つのグループで使用される全てのAssetBundleのハンドル
            /// </summary>
            //------------------------------------------
            public List<AssetBundleHandle> handleList;
            //------------------------------------------

            /// <summary>
            /// ロードされたクリップ毎にコンテキストと再生を関連付ける辞書
            /// </summary>
            //------------------------------------------
            public Dictionary<string, SoundInfo> bindInfo;
            //------------------------------------------
		}


		/// <summary>
		/// Registry of all audio groups by name, shared by every method here; entries are only ever
		/// added, and Unload and Release just empty a group's collections.
		/// </summary>
		private static Dictionary<string, AudioGroupInfo> _audioInfo = new Dictionary<string, AudioGroupInfo>();

        //==============================================================================
        /// <summary>
        /// サウンドの再生情報を登録します。
        /// 既に存在している場合は上書きします。
        /// また、登録するグループ名が存在しない場合には、
        /// 対象になるグループを新規登録します。
        /// </summary>
        //==============================================================================
        public static void                BindSoundList(string audioGroup, SoundInfo[] list)
		{
            // AudioGroupInfo のセットアップ.
            AudioGroupInfo info       = _getAudioGroupInfo(audioGroup);
            // _getAudioGroupInfo creates the group when the name is unknown, so binding to a new
            // name registers it; null comes back only for a null or empty name, which is logged
            // there.
            if (info == null)
            {
                return;
            }

            foreach (var i in list)
			{
                // Null entries are skipped rather than stored.
                if (i == null)
                {
                    continue;
                }
                // The indexer is keyed by clipName, so a later entry with the same name replaces
                // an earlier one, both within one list and across calls: binding [A("se1"),
                // B("se1")] leaves only B.
                info.bindInfo[i.clipName] = i;
			}
		}

        //==============================================================================
        /// <summary>
        /// 指定したオーディオグループから BGM の再生を開始します。
        /// </summary>
        /// <param name="audioGroup">オーディオグループ名</param>
        /// <param name="clipName">音声クリップのリソース</param>
        /// <returns>true：再生開始、false：再生失敗</returns>
        //==============================================================================
        public static bool                PlayBGM(string audioGroup, string clipName, float fadeTime = 0.3f, Action callback = null)
		{
			// Only bound clips can be played: an empty name, an unknown group or a clip never
			// passed to BindSoundList yields null here, and no group is created.
			var info                  = _getSoundInfo(audioGroup, clipName);
			if (info == null)
			{
				// false means only that the clip is not bound; failures that occur later while
				// loading or playing are not reported through the return value.
				return false;
			}

            // クリップ名を取得.
			var groupId               = info.groupId;
            // When no bundleId was bound, the clip name serves as the bundle id.
            var bundleId              = info.bundleId ?? info.clipName;
            // SoundManager を取得.
            var sdMng                 = SingletonGO<SoundManager>.GetInstance(true);
			
			
			// The serializer runs the load first and the play step after it; the continuation
			// replaces a null handle with a CoroutineManager.Break so a failed load is not passed
			// on as a null result. Volume and loop come from the bound entry, and the callback
			// runs through _callAction after the play call.
			CoroutineExtensions.AsStart(
                CoroutineManager.BeginSerializer()

                // ロードするために、内部でハンドルを登録しておく.
				.Add(LoadFromPackFile(audioGroup, groupId, bundleId), handle => handle ?? new CoroutineManager.Break(null))
				.Add(CoroutineManager.Function(CoroutineManager.Null(() => sdMng.PlayBGM(audioGroup, info.clipName, fadeTime, info.volume, info.loop))), CoroutineManager.Null(_ => _callAction(callback)))
                , "PlayBGM", null, null, false
                );
            // true is returned as soon as the sequence is started, before the bundle has loaded or
            // any BGM plays.
            return true;
        }

        //==============================================================================
        /// <summary>
        /// 指定したオーディオグループから BGM の再生を開始します。
        /// 再生の命令を出してから、再生を開始するまでの間はフェードを行います。
        /// </summary>
        /// <param name="audioGroup">オーディオグループ名</param>
        /// <param name="clipName">音声クリップのリソース</param>
        /// <returns>true：再生開始、false：再生失敗</returns>
        //==============================================================================
        public static bool                PlayBGMWithFadeIn(string audioGroup, string clipName, float fadeTime, Action callback = null)
		{
			// Same lookup and bundle-id fallback as PlayBGM; only the stop-and-fade playback step
			// differs.
			var info                  = _getSoundInfo(audioGroup, clipName);
			if (info == null)
			{
				return false;
			}

            // クリップ名を取得.
			var groupId               = info.groupId;
            var bundleId              = info.bundleId ?? info.clipName;
            // SoundManager を取得.
            var sdMng                 = SingletonGO<SoundManager>.GetInstance(true);
			
			
			// sdMng.PlayBGMWithFadeIn takes volume before fadeTime, while sdMng.PlayBGM takes
			// fadeTime before volume; keep the argument order in step with each call.
			CoroutineExtensions.AsStart(
                CoroutineManager.BeginSerializer()

                // ロードするために、内部でハンドルを登録しておく.
				.Add(LoadFromPackFile(audioGroup, groupId, bundleId), handle =>
                {
                    // 先にBGMを止める.
                    sdMng.StopBGM();
                    // StopBGM runs before the null check, so the current BGM is stopped once
                    // loading ends, even when the load produced no handle.
                    return handle ?? new CoroutineManager.Break(null);
                })
				.Add(CoroutineManager.Function(CoroutineManager.Null(() => sdMng.PlayBGMWithFadeIn(audioGroup, info.clipName, info.volume, fadeTime, info.loop))), CoroutineManager.Null(_ => _callAction(callback)))
                , "PlayBGM", null, null, false
                );
            // As in PlayBGM, true only means the load-and-play sequence was started.
            return true;
        }

        //==============================================================================
        /// <summary>
        /// 指定したオーディオグループからジングルの再生を開始します。
        /// BGMは停止され、ジングルが再生後、resumeBGMを指定した場合はBGMは再開されます。
        /// resumeBGMを指定していない、又はfalseの場合はBGMは停止されたままになります
        /// 再生中のジングルがある場合は、ジングルを停止し、後から呼ばれたジングルを再生を開始します。
        /// </summary>
        /// <param name="audioGroup">オーディオグループ名</param>
        /// <param name="clipName">音声クリップのリソース</param>
        /// <param name="resumeBGM">BGMを再開するかどうかのフラグ</param>
        /// <returns>true：再生開始、false：再生失敗</returns>
        //==============================================================================
        public static bool                PlayJingle(string audioGroup, string clipName, bool resumeBGM, Action callback = null)
        {
            // The entry's type is not checked, so any SoundInfo bound under this clip name is
            // played as a jingle.
            var info                  = _getSoundInfo(audioGroup, clipName);
            if (info == null)
            {
                return false;
            }

            var groupId               = info.groupId;
            var bundleId              = info.bundleId ?? info.clipName;
            // SoundManager を取得.
            var sdMng                 = SingletonGO<SoundManager>.GetInstance(true);
			
			// resumeBGM is taken from this call's argument; the bound entry supplies only clipName
			// and volume to the jingle call.
			CoroutineExtensions.AsStart(
                CoroutineManager.BeginSerializer()

                // ロードするために、内部でハンドルを登録しておく.
				.Add(LoadFromPackFile(audioGroup, groupId, bundleId), handle => handle ?? new CoroutineManager.Break(null))
				.Add(CoroutineManager.Function(CoroutineManager.Null(() => sdMng.PlayJingle(audioGroup, info.clipName, resumeBGM, info.volume))), CoroutineManager.Null(_ => _callAction(callback))),
                "PlayJingle", null, null, false
                );
            // true means the sequence was started, not that the jingle is playing.
            return true;
        }

        //==============================================================================
        /// <summary>
        /// 指定したオーディオグループから SE の再生を開始します。
        /// </summary>
        /// <param name="audioGroup">オーディオグループ名</param>
        /// <param name="clipName">音声クリップリソース</param>
        /// <returns>true：再生開始、false：再生失敗</returns>
        //==============================================================================
        public static bool                PlaySE(string audioGroup, string clipName)
		{
            // 有効な管理下にある、Clip のコンテキストを取得.
            var info                  = _getSoundInfo(audioGroup, clipName);

            // Neutral defaults, kept when the bound entry is not an SEInfo: port 0, pitch 1.0, pan
            // 0.0 and no mixing.
            int port                  = 0;
            float pitch               = 1.0f;
            float pan                 = 0.0f;
            var isMix                 = false;

            // SE なので、出来る限り情報を用意しておく.
            if (info == null)
            {
                // An unbound clip fails before the SoundManager singleton is fetched.
                return false;
            }
            // A BGMInfo or JingleInfo bound under this name still plays as an SE, with the
            // defaults above and its own loop and volume.
            if (info is SEInfo)
            {
                var seInfo            = info as SEInfo;
                port                  = seInfo.port;
                pitch                 = seInfo.pitch;
                pan                   = seInfo.pan;
                isMix                 = seInfo.isMix;
            }
            // SoundManager を取得.
            var sdMng                 = SingletonGO<SoundManager>.GetInstance(true);
			
            // With isMix false, PlaySE receives every setting; with isMix true, PlaySEOneShot
            // receives only port and volume, so the entry's loop, pitch and pan have no effect on
            // that path.
            if (!isMix)
            {
			    sdMng.PlaySE(audioGroup, info.clipName, port, info.loop, info.volume, pitch, pan);
            }
            else
            {
                sdMng.PlaySEOneShot(audioGroup, info.clipName, port, info.volume);
            }

            // Unlike the BGM and jingle methods, this call is synchronous and starts no bundle
            // load, so true means the SoundManager call has been made.
            return true;
        }
        

        //==============================================================================
        /// <summary>
        /// 外部ファイルで指定されたバンドルIDを用いて、Bundleのロードを予約した後に、
        /// ロードしたバンドルから Clip のロードまで行う Enumerator を生成して返します。<br />
        /// 使用者は結果を待機する必要があります。
        /// 
        /// </summary>
        /// <param name="audioGroup">何のAudioGroup情報に対してロードを行うかを指定します。</param>
        /// <returns>成功時は AssetBundleHandle を返し、失敗時は null を返します。</returns>
        //==============================================================================
        public static EnhancedEnumerator  LoadFromFile(string audioGroup, string bundleId, string category = null, bool isPreloadData = true)
		{
            // Nothing runs until the caller iterates the returned enumerator; its final END
            // carries the handle, or null on failure.
            return _LoadFromFile(audioGroup, bundleId, category, isPreloadData).AsEnhanced();
		}

        //==============================================================================
        /// <summary>
        /// LoadFromFile用のコルーチンです。
        /// </summary>
        //==============================================================================
        private static IEnumerator        _LoadFromFile(string audioGroup, string bundleId, string category, bool isPreloadData)
		{
            // A null groupId is passed, so the reuse search in _loadAssetBundle matches only
            // handles whose GroupId is also null.
            var iterator              = _loadAssetBundle<AssetBundleFromFile>(audioGroup, null, bundleId, category, isPreloadData).AsEnhanced();
			// Each inner step is yielded outward as null so the caller drives the load; once the
			// loop ends, the code reads Current as the inner coroutine's END result.
			while (iterator.MoveNext())
			{
				yield return null;
			}
			// A null result is passed on as END(null); otherwise the handle is wrapped again for
			// this enumerator's caller.
			if (iterator.Current == null)
			{
				yield return new END(null);
				yield break;
			}
            yield return new END(iterator.Current);
		}

        //==============================================================================
        /// <summary>
        /// 外部ファイルで指定されたバンドルIDを用いて、Bundleのロードを予約した後に、
        /// ロードしたバンドルから Clip のロードまで行う Enumerator を生成して返します。<br />
        /// 使用者は結果を待機する必要があります。
        /// </summary>
        /// <param name="audioGroup">何のAudioGroup情報に対してロードを行うかを指定します。</param>
        /// <returns>成功時は AssetBundleHandle を返し、失敗時は null を返します。</returns>
        //==============================================================================
        public static EnhancedEnumerator  LoadFromPackFile(string audioGroup, string groupId, string bundleId, string category = null, bool isPreloadData = true)
		{
            return _LoadFromPackFile(audioGroup, groupId, bundleId, category, isPreloadData).AsEnhanced();
		}

        //==============================================================================
        /// <summary>
        /// LoadFromPackFile用のコルーチンです。
        /// </summary>
        //==============================================================================
        private static IEnumerator        _LoadFromPackFile(string audioGroup, string groupId, string bundleId, string category, bool isPreloadData)
		{
            // Same flow as _LoadFromFile, but with AssetBundleFromPackFile as the resource type
            // and the bound groupId, which takes part in the handle match.
            var iterator              = _loadAssetBundle<AssetBundleFromPackFile>(audioGroup, groupId, bundleId, category, isPreloadData).AsEnhanced();
			while (iterator.MoveNext())
			{
				yield return null;
			}
			if (iterator.Current == null)
			{
				yield return new END(null);
				yield break;
			}
            yield return new END(iterator.Current);
		}

        //==============================================================================
        /// <summary>
        /// 事前にロードを行われたバンドル情報から Clip のロードまで行う Enumerator を生成して返します。<br />
        /// 使用者は結果を待機する必要があります。
        /// </summary>
        //==============================================================================
        public static EnhancedEnumerator  LoadFromAssetBundle(string audioGroup, AssetBundleHandle handle, bool isPreloadData = true)
		{
            // Registers a caller-supplied handle with the group and loads its audio data, for
            // bundles that did not come through LoadFromFile or LoadFromPackFile.
            return _LoadFromAssetBundle(audioGroup, handle, isPreloadData).AsEnhanced();
		}

        //==============================================================================
        /// <summary>
        /// LoadFromAssetBundle用のコルーチンです。
        /// </summary>
        //==============================================================================
        public static IEnumerator         _LoadFromAssetBundle(string audioGroup, AssetBundleHandle handle, bool isPreloadData)
				{
            // The group is created if unknown; a null handle or an empty group name ends with
            // END(null).
            AudioGroupInfo ai         = _getAudioGroupInfo(audioGroup);
            if (ai == null || handle == null)
			{
				yield return new END(null);
				yield break;
			}
            // A handle already in the group's list is returned as is, matched with ==, and its
            // audio data is not loaded again.
            if (ai.handleList.Find(h => h == handle) != null)
			{
				yield return new END(handle);
				yield break;
			}
			// The handle is registered before its audio data loads and stays in handleList even if
			// that load ends with null, so Unload and Release still release it.
			ai.handleList.Add(handle);

            var iterator = _loadAudioData(audioGroup, handle, isPreloadData).AsEnhanced();
			while (iterator.MoveNext())
			{
				yield return null;
			}
			// A null result from SoundManager.LoadAudioData ends with END(null); otherwise the
			// handle itself is the result.
			if (iterator.Current == null)
			{
				yield return new END(null);
				yield break;
			}
			yield return new END(handle);
		}

        //==============================================================================
        /// <summary>
        /// 指定したグループの情報を物理メモリ上から開放します。<br />
        /// 再生情報に関連付けられているサウンドがある場合にはそれらのリソースもリリースされます。
        /// </summary>
        //==============================================================================
        public static void Unload(string audioGroup)
        {
            // Looking up an unknown name registers an empty group, so this returns early only for
            // a null or empty name.
            AudioGroupInfo ai         = _getAudioGroupInfo(audioGroup);
            if (ai == null)
            {
                return;
            }
            // AssetBundleManager を取得.
            var abMng                 = SingletonGO<AssetBundleManager>.GetInstance(true);
            // SoundManager を取得.
            var sdMng                 = SingletonGO<SoundManager>.GetInstance(true);
			
			// Audio data is released from SoundManager before the bundles it was loaded from are
			// released.
			sdMng.ReleaseAudioData(audioGroup);

			// Each handle is released through AssetBundleManager and the list is then emptied, so
			// a later load creates new handles; bindInfo is kept, so Play calls still find the
			// clip and load its bundle again.
			ai.handleList.ForEach(handle => abMng.ReleaseAssetBundle(handle, false, null));
			ai.handleList.Clear();
        }

        //==============================================================================
        /// <summary>
        /// 指定したグループの情報を物理メモリ上から開放します。<br />
        /// 再生情報に関連付けられているサウンドがある場合にはそれらのリソースもリリースされます。
        /// </summary>
        //==============================================================================
        public static void Release(string audioGroup)
		{
            AudioGroupInfo ai         = _getAudioGroupInfo(audioGroup);
            if (ai == null)
			{
				return;
			}
            // AssetBundleManager を取得.
            var abMng                 = SingletonGO<AssetBundleManager>.GetInstance(true);
            // SoundManager を取得.
            var sdMng                 = SingletonGO<SoundManager>.GetInstance(true);
			sdMng.ReleaseAudioData(audioGroup);

			ai.handleList.ForEach(handle => abMng.ReleaseAssetBundle(handle, false, null));
			ai.handleList.Clear();
			// Unlike Unload, Release also clears the bindings, so every Play call for this group
			// returns false until BindSoundList is called again.
			ai.bindInfo.Clear();
		}

        //==============================================================================
        /// <summary>
        /// 指定したグループ下にある、オーディオクリップ名の一覧を配列にして返します。
        /// </summary>
        //==============================================================================
        public static string[]           GetAudioClipNames(string audioGroup)
        {
            AudioGroupInfo ai;

            // TryGetValue is used instead of _getAudioGroupInfo, so an unknown or empty name
            // returns null without registering a group or logging.
            if (string.IsNullOrEmpty(audioGroup) || !_audioInfo.TryGetValue(audioGroup, out ai))
            {
                return null;
            }

            // The array is sized from Count and filled from the values in the dictionary's
            // enumeration order; each name is the entry's clipName, which matches the key it was
            // bound under.
            var num                   = ai.bindInfo.Count;
            var retval                = new string[num];

            int count  = 0;
            foreach (var info in ai.bindInfo.Values)
            {
                retval[count++] = info.clipName;
            }

            return retval;
        }

        //==============================================================================
        /// <summary>
        /// サウンドグループの情報を取得.
        /// なければ新規登録する.
        /// NULLの場合はエラー.
        /// </summary>
        //==============================================================================
        private static AudioGroupInfo     _getAudioGroupInfo(string audioGroup)
		{
            // Null or empty names are logged as errors and give null; every caller checks for that
            // result.
            if (string.IsNullOrEmpty(audioGroup))
			{
				AppDebug.DebugLog.PrintErrorZenlavan("audioGroup is null or empty");
				return null;
			}

            AudioGroupInfo ai;
			// Unknown names are registered with empty handle and binding collections, so callers
			// never receive a group with null collections.
			if (!_audioInfo.TryGetValue(audioGroup, out ai))
			{
				ai                    = new AudioGroupInfo();
				ai.audioGroup         = audioGroup;
				ai.handleList         = new List<AssetBundleHandle>();
				ai.bindInfo           = new Dictionary<string, SoundInfo>();
				_audioInfo.Add(audioGroup, ai);
			}
			return ai;
		}

        //==============================================================================
        /// <summary>
        /// サウンド情報を取得.
        /// </summary>
        //==============================================================================
        private static SoundInfo          _getSoundInfo(string audioGroup, string clipName)
		{
            // A pure lookup: unlike _getAudioGroupInfo it never creates a group, and any missing
            // piece gives null.
            if (string.IsNullOrEmpty(audioGroup) || string.IsNullOrEmpty(clipName))
			{
				return null;
			}

            AudioGroupInfo ai;
            if (!_audioInfo.TryGetValue(audioGroup, out ai))
			{
				return null;
			}

            SoundInfo info;
            if (!ai.bindInfo.TryGetValue(clipName, out info))
			{
				return null;
			}
			return info;
		}
		

        //==============================================================================
        /// <summary>
        /// Bundleから Clip のロードまで行う Enumerator を生成して返します。<br />
        /// 使用者は結果を待機する必要があります。
        /// 結果はifでnullチェックをした後に、AssetBundleHandle へキャストして利用してください。
        /// </summary>
        //==============================================================================
        private static IEnumerator        _loadAssetBundle<T>(string audioGroup, string groupId, string bundleId, string category, bool isPreload) where T : AssetBundleResource, new()
		{
            // Shared by _LoadFromFile and _LoadFromPackFile; T selects the AssetBundleResource
            // type handed to AssetBundleManager.
            AudioGroupInfo ai         = _getAudioGroupInfo(audioGroup);
            if (ai == null)
			{
				yield return new END(null);
				yield break;
			}

            // Groupに登録されているハンドルを検索して、
            // 見つかった場合はその時点でリターン.
            var handle                = ai.handleList.Find(h => groupId == h.GroupId && bundleId == h.BundleId && category == h.Category);
			// A handle is reused when groupId, bundleId and category all compare equal, with null
			// matching null, whatever T is; it is returned at once without waiting for
			// IsLoadCompleted, even while an earlier request is still loading it.
			if (handle != null)
			{
				yield return new END(handle);
				yield break;
			}

            // ハンドルがない場合はリソースのロードリクエストが未登録の可能性があるため、
            // 終了を待たずにリClipのロードまで登録しておく.
            // AssetBundleマネージャへリソースのロードを登録する.
            handle                    = SingletonGO<AssetBundleManager>.GetInstance(true).LoadAssetBundle<T>(groupId, bundleId, category, null, null);
			// Adding the handle before loading finishes lets the reuse check above find a load
			// already in progress.
			ai.handleList.Add(handle);
			
			// バンドルのロードが完了していない場合は待機する.
			while (!handle.IsLoadCompleted)
			{
				// Polls the handle once per step until the bundle reports completion; there is no
				// timeout.
				yield return null;
			}

            // Bundleの中身を展開する.
            var iterator              = _loadAudioData(audioGroup, handle, isPreload).AsEnhanced();
			// The result of LoadAudioData is not inspected here; this coroutine always ends with
			// the handle.
			while (iterator.MoveNext())
			{
				yield return null;
			}
			yield return new END(handle);
		}

        //==============================================================================
        /// <summary>
        /// 引数に与えられた値に AudioClip の読み込み（DSP配置まで）を行う Enumurator を返します。
        /// </summary>
        //==============================================================================
        private static IEnumerator _loadAudioData(string audioGroup, AssetBundleHandle handle, bool isPreload)
		{
            // Drives the SoundManager enumerator step by step and ends with an END carrying its
            // final Current, which _LoadFromAssetBundle checks for null to detect failure.
            var iterator              = SingletonGO<SoundManager>.GetInstance(true).LoadAudioData(audioGroup, handle, isPreload);

            while (iterator.MoveNext())
			{
				yield return null;
			}

			yield return new END(iterator.Current);
		}

		//==============================================================================
		private static object _callAction(Action action)
		{
			// A null callback is allowed and is skipped.
			if (action != null)
			{
				action();
			}
			// Returns null so it can serve as the value-returning continuation passed to
			// CoroutineManager.Null.
			return null;
		}
	}
}
