/*
 * Loads assets and prefabs either from Unity's Resources folders or from asset bundles obtained
 * through DownloadAssetBundle. The async loaders are coroutines wrapped as EnhancedEnumerator:
 * callers drive them with MoveNext, and the final value is an EndEnumerator holding the result.
 * LoadPrefab tries the bundle named by bundleId first and falls back to Resources, using the
 * bundle id as the folder path. The static PackGroup, PackPrefix and LoadPrefabSuffix settings are
 * shared by all calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenlavan
{
    public class ResourceLoader
	{
		/// <summary>
		/// Group passed to the pack lookup and the asset bundle manager for every bundle load here.
		/// </summary>
		static public string PackGroup { get; set; }
		/// <summary>
		/// Default pack name prefix, used when a load passes a null prefix.
		/// </summary>
		static public string PackPrefix { get; set; }
		/// <summary>
		/// Appended to prefab names when loading the asset, but not to the name given to the
		/// instance; a null value adds nothing.
		/// </summary>
		static public string LoadPrefabSuffix { get; set; }

        // リソースフォルダからのアセットの読み込み
        [SLua.DoNotToLua]
		static public EnhancedEnumerator LoadAssetFromResources<TAsset>(string path, string assetName) where TAsset : Object
		{
            return LoadAssetFromResources(path, assetName, typeof(TAsset));
		}

		static public EnhancedEnumerator LoadAssetFromResources(string path, string assetName, System.Type assetType)
		{
            return _LoadAssetFromResources(path, assetName, assetType).AsEnhanced();
		}

        // リソースフォルダからのアセットの同期的読み込み
        [SLua.DoNotToLua]
        static public TAsset LoadAssetFromResources_Sync<TAsset>(string path, string assetName) where TAsset : Object
        {
            return LoadAssetFromResources_Sync(path, assetName, typeof(TAsset)) as TAsset;
        }

        static public Object LoadAssetFromResources_Sync(string path, string assetName, System.Type assetType)
        {
            // Joins folder and asset with a single slash, so "UI" with "Title" and "UI/" with
            // "Title" both give "UI/Title". The path must not be null.
            string fullPath = string.Format("{0}{1}{2}",
                path,
                (path.EndsWith("/") ? string.Empty : "/"),
                assetName
            );
            // Returns null when nothing of that type exists at the path.
            return Resources.Load(fullPath, assetType);
        }

        static public EnhancedEnumerator LoadPrefabFromResources(string path, string filename, Transform parent, bool isInstantiate = true)
        {
            return _LoadPrefabFromResources(path, filename, parent, isInstantiate).AsEnhanced();
        }

        static IEnumerator _LoadPrefabFromResources(string path, string filename, Transform parent, bool isInstantiate)
        {
            // Only the final value of the inner loader is used; its intermediate values are
            // replaced by null frames.
            var iterator = _LoadAssetFromResources(path, filename + LoadPrefabSuffix, typeof(GameObject)).AsEnhanced();
            while (iterator.MoveNext())
            {
                yield return null;
            }

            var ret = iterator.Current as GameObject;
            if (isInstantiate && null != ret)
            {
                // The clone gets the requested name without the suffix, and it keeps its local
                // transform under parent because worldPositionStays is false.
                ret = Object.Instantiate<GameObject>(ret);
                ret.name = filename;
                ret.transform.SetParent(parent, false);
            }
            yield return new EndEnumerator(ret);
        }

        static public Sprite LoadSpriteFromResources(string path, string filename, string spriteName)
        {
            string fullPath = string.Format("{0}{1}{2}",
                path,
                (path.EndsWith("/") ? string.Empty : "/"),
                filename
            );
            // Loads every sprite stored under the path, then returns the first one whose name
            // matches exactly, or null.
            var sprites = Resources.LoadAll<Sprite>(fullPath);
            if (null == sprites || 0 == sprites.Length)
            {
                return null;
            }
            return System.Array.Find(sprites, delegate(Sprite a) { return a.name.Equals(spriteName); });
        }

        static public EnhancedEnumerator LoadAssetBundlePPF(string bundleId)
        {
            return _LoadAssetBundlePPF(null, bundleId, null).AsEnhanced();
        }

        static public EnhancedEnumerator LoadAssetBundlePPF(string prefix, string bundleId)
        {
            return _LoadAssetBundlePPF(prefix, bundleId, null).AsEnhanced();
        }

		static public EnhancedEnumerator LoadAssetBundlePPF(string prefix, string bundleId, string category)
		{
			return _LoadAssetBundlePPF(prefix, bundleId, category).AsEnhanced();
		}

		static IEnumerator _LoadAssetBundlePPF(string prefix, string bundleId, string category)
        {
            // The id is lowercased; a null or empty id becomes null.
            bundleId = string.IsNullOrEmpty(bundleId) ? null : bundleId.ToLower();

            var notification = new DownloadAssetBundle.Notification(null, null, null, null, null, null, null, null);

            // The pack name drops the extension and adds the prefix: prefix "ab/" with id
            // "Chara.bundle" gives "chara.bundle" and then "ab/chara". The download fallback still
            // uses the lowercased id itself.
            var loader = DownloadAssetBundle.LoadPPF(bundleId, PackGroup, category, notification, a => (prefix ?? PackPrefix) + System.IO.Path.ChangeExtension(a, null));
            while(loader.MoveNext())
            {
                yield return null;
            }
            var result = loader.Current as DownloadAssetBundle.Result;                        
            if (null == result)
            {
                yield return new EndEnumerator(null);
                yield break;
            }
            var resultList = result.List;
            // Only the first entry is checked, because a single id is requested.
            var resultDL = 0 < resultList.Count ? resultList[0] : null;
            var handle = (null != resultDL ? resultDL.Handle : null);
            // A handle that exists but is not in the Completed state counts as failure and yields
            // null.
            if (null == handle || AssetBundleResource.LoaderState.Completed != handle.State)
            {
                yield return new EndEnumerator(null);
                yield break;
            }

            yield return new EndEnumerator(handle);
        }


        // Prefabの読み込み（AssetBundleがない場合はリソースから）
		static public EnhancedEnumerator LoadPrefab(string bundleId, string prefabName, Transform parent, bool isInstantiate = true)
		{
			return _LoadPrefab(null, bundleId, prefabName, null, parent, isInstantiate).AsEnhanced();
		}

		static public EnhancedEnumerator LoadPrefab(string prefix, string bundleId, string prefabName, Transform parent, bool isInstantiate = true)
		{
			return _LoadPrefab(prefix, bundleId, prefabName, null, parent, isInstantiate).AsEnhanced();
		}

		static public EnhancedEnumerator LoadPrefab(string prefix, string bundleId, string prefabName, string category, Transform parent, bool isInstantiate = true)
		{
			return _LoadPrefab(prefix, bundleId, prefabName, category, parent, isInstantiate).AsEnhanced();
		}

		/// <summary>
		/// Yields the instance when instantiating. Without instantiation it yields the
		/// AssetBundleAssetObject from a bundle or the GameObject from Resources. It yields null
		/// when the prefab is not found in the bundle.
		/// </summary>
		static IEnumerator _LoadPrefab(string prefix, string bundleId, string prefabName, string category, Transform parent, bool isInstantiate)
		{
            var bundleLoader = LoadAssetBundlePPF(prefix, bundleId, category);
            while(bundleLoader.MoveNext())
            {
                yield return null;
            }
            var handle = bundleLoader.Current as AssetBundleHandleBase;
            if (null == handle)
            {
                // リソースからの読み込み
                var loader = LoadPrefabFromResources(bundleId, prefabName, parent, isInstantiate);
                while(loader.MoveNext())
                {
                    yield return null;
                }
                yield return new EndEnumerator(loader.Current);
                yield break;
            }

            // asset bundleから読み込み
            var assetLoader = handle.LoadAssetAsync<GameObject>(prefabName + LoadPrefabSuffix);
            while(assetLoader.MoveNext())
            {
                yield return null;
            }
            var assetObj = assetLoader.Current as AssetBundleAssetObject;
            var original = null != assetObj ? assetObj.Asset as GameObject : null;
            if (null == original)
            {
                yield return new EndEnumerator(null);
                yield break;
            }
            if (!isInstantiate)
            {
                // Yields the wrapper rather than the bare GameObject, so the result type differs
                // from the Resources path.
                yield return new EndEnumerator(assetObj);
                yield break;
            }
            
            // Instantiate
            var instance = Object.Instantiate<GameObject>(original);

            // AssetBundleHandleの寿命をこのobjに関連づける
            if(handle is AssetBundleHandle)
            {
                // Only a concrete AssetBundleHandle is attached; other handle types are not tied
                // to the instance.
                var associate = instance.AddComponent<AssetBundleHandleBehaviour>();
                associate.Handle = handle as AssetBundleHandle;
            }

            instance.name = prefabName;
            instance.transform.SetParent(parent, false);

            yield return new EndEnumerator(instance);
		}

        /// <summary>
        /// Polls the request once per frame; the final value is the loaded asset, or null if
        /// nothing matched.
        /// </summary>
        static IEnumerator _LoadAssetFromResources(string path, string assetName, System.Type assetType)
        {
            string fullPath = string.Format("{0}{1}{2}",
				path,
				(path.EndsWith("/") ? string.Empty : "/"),
				assetName
			);
			ResourceRequest request = Resources.LoadAsync(fullPath, assetType);
			while (!request.isDone)
			{
				yield return null;
			}
            
            yield return new EndEnumerator(request.asset);
        }
    }
}
