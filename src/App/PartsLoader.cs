/*
 * Loads one parts prefab from an asset bundle as a coroutine and exposes the loaded GameObject
 * through PartsGo. LoadParts records the request first. It runs the inner load only when no load
 * is in progress, both strings are non-empty and the name differs from the last load started;
 * otherwise it ends at once. While the inner load runs, m_LoadPartsProc is non-null, which is what
 * IsEnd reports. The inner load drops the previous references, fetches the bundle named from path
 * plus name, then loads the same-named asset and keeps it only if it is a GameObject.
 */
using Zenlavan;
using System.Collections;
using UnityEngine;

namespace App
{
    //------------------------------------------------------------------------------------
    // パーツローダー
    //------------------------------------------------------------------------------------
    public class PartsLoader
    {
        /// <summary>
        /// Running inner load; it is set only between the start and the end of a load, so it serves
        /// as the busy flag both for IsEnd and for turning away a second request made meanwhile.
        /// </summary>
        private EnhancedEnumerator m_LoadPartsProc;

        private AssetBundleHandleBase m_LoadedAB;
        private GameObject m_PartsGo;

        private string m_ReqPartsName;
        private string m_ReqBundlePath;
        /// <summary>
        /// Set when a load starts and never cleared, so asking again for the same name after any
        /// earlier attempt, whether it worked or not, ends without loading.
        /// </summary>
        private string m_LoadingPartsName;

        public GameObject PartsGo
        {
            get { return m_PartsGo; }
        }

        public PartsLoader()
        {
        }

        /// <summary>
        /// ロード終わっているかのチェック
        /// </summary>
        public bool IsEnd()
        {
            return null == m_LoadPartsProc;
        }

        /// <summary>
        /// パーツのロード実行
        /// </summary>
        /// <param name="partsName">パーツ名</param>
        /// <param name="bundlePath">AssetBundleのパス</param>
        public EnhancedEnumerator LoadParts( string partsName, string bundlePath )
        {
            // The body of _LoadParts runs only as the returned enumerator is stepped, so the
            // request is not even recorded until the caller's first MoveNext.
            return _LoadParts(partsName, bundlePath).AsEnhanced();
        }

        private IEnumerator _LoadParts( string partsName, string bundlePath )
        {
            // 要求をセットしておく
            ReqParts(partsName, bundlePath);

            if (m_LoadPartsProc == null &&
                (!string.IsNullOrEmpty(m_ReqPartsName) && !string.IsNullOrEmpty(m_ReqBundlePath)) &&
                (m_LoadingPartsName != m_ReqPartsName))
            {
                // ロードできる状態
            }
            else
            {
                // ロードできない状態
                yield break;
            }

            // 実ロード
            m_LoadPartsProc = LoadPartsSub(m_ReqPartsName, m_ReqBundlePath);
            // Each yield of the inner load is passed up, so the caller's coroutine waits on the
            // same async steps.
            while (m_LoadPartsProc.MoveNext())
            {
                yield return m_LoadPartsProc.Current;
            }
            m_LoadPartsProc = null;
        }

        /// <summary>
        /// パーツをロードするリクエストをセットする
        /// </summary>
        void ReqParts(string partsName, string bundlePath)
        {
            m_ReqPartsName = partsName;
            m_ReqBundlePath = bundlePath;
        }

        /// <summary>
        /// パーツの解放
        /// </summary>
        void ReleaseParts()
        {
            // Only the references are dropped; PartsGo reads null from here until a new asset
            // finishes loading, and stays null if that load fails.
            m_PartsGo = null;

            m_LoadedAB = null;
        }

        /// <summary>
        /// パーツのロード
        /// </summary>
        private EnhancedEnumerator LoadPartsSub(string partsName, string bundlePath)
        {
            return _LoadPartsSub(partsName, bundlePath).AsEnhanced();
        }

        private IEnumerator _LoadPartsSub(string partsName, string bundlePath)
        {
            // パーツを解放する
            ReleaseParts();

            // 今回ロードしようとしているパーツ名を記録しておく(重複ロード防止)
            m_LoadingPartsName = partsName;

            // AssetBundleの取得
            EnhancedEnumerator coroutine = ResourceLoader.LoadAssetBundlePPF(string.Format("{0}{1}.assetbundle", bundlePath, partsName));
            // The file name is path and name joined directly, e.g. "chr/" and "hair01" give
            // "chr/hair01.assetbundle", so bundlePath must carry its own trailing separator.
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }

            // The handle is read from the last yielded value; anything else gives null and ends
            // the load with PartsGo still null.
            AssetBundleHandleBase handle = coroutine.Current as AssetBundleHandleBase;
            m_LoadedAB = handle;

            // AssetBundleの取得に失敗
            if (m_LoadedAB == null)
            {
                yield break;
            }

            // Assetの取得
            coroutine = m_LoadedAB.LoadAssetAsync<GameObject>(partsName);
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }

            // 取得したAssetをGameObjectにして返す
            AssetBundleAssetObject assetObj = coroutine.Current as AssetBundleAssetObject;
            if (assetObj == null)
            {
                yield break;
            }

            // An asset of another type ends the load here, again leaving PartsGo null.
            GameObject go = assetObj.Asset as GameObject;
            if (null == go)
            {
                yield break;
            }

            // パーツ取得成功
            m_PartsGo = go;
            AppDebug.Debug.Log("LoadPartsSub:Load Complete ... " + partsName);
        }
    }
}
