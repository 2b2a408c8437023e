using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenlavan
{
	/// <summary>
	/// What loaders hand out for an asset bundle. Assets come back wrapped in
	/// AssetBundleAssetObject(s), which keep the handle, and so the bundle, alive.
	/// </summary>
	public abstract class AssetBundleHandleBase
	{
		public abstract string BundleId { get; }
		public abstract AssetBundleResource.LoaderState State { get; }
		/// <summary>Loaded, failed or destroyed.</summary>
		public abstract bool IsCompleted { get; }
		public abstract bool IsLoadCompleted { get; }
		public abstract bool IsDestroyed { get; }

		public abstract void UnloadAssets(bool isAllObjects = false);
		/// <returns>The asset, or null.</returns>
		public abstract AssetBundleAssetObject LoadAsset<T>(string assetName) where T : Object;
		/// <summary>Ends with an AssetBundleAssetObject, or null.</summary>
		public abstract EnhancedEnumerator LoadAssetAsync<T>(string assetName) where T : Object;
		/// <summary>Ends with the new GameObject, or null.</summary>
		public abstract EnhancedEnumerator InstantiatePrefabAsync(string prefabName);
		/// <summary>Loads a scene held in this (streamed scene) bundle.</summary>
		public abstract EnhancedEnumerator LoadSceneAsync(string sceneName, bool isAdditive);
	}

	/// <summary>
	/// Editor-only handle over the asset database; the player never creates one
	/// (AssetBundleManager.GetAssetBundleSimulation returns null).
	/// </summary>
	public abstract class AssetBundleSimulationHandle : AssetBundleHandleBase
	{
	}

	/// <summary>
	/// Handle on an AssetBundleResource of AssetBundleManager. The manager holds it only weakly:
	/// once no handle (or asset object) is referenced, the bundle goes to its category cache or
	/// is released.
	/// </summary>
	public class AssetBundleHandle : AssetBundleHandleBase
	{
		/// <summary>Same order as AssetBundleResource.LoaderError.</summary>
		public enum RESULT_CODE
		{
			ERROR_NONE,
			ERROR_NOT_FOUND,
			ERROR_NO_BUNDLE,
			ERROR_CANNOT_CREATE,
			ERROR_READ,
		}

		public AssetBundleHandle(AssetBundleResource assetBundle)
		{
			_AssetBundle = assetBundle;
		}

		public AssetBundleResource _AssetBundle { get; private set; }

		public string GroupId { get { return _AssetBundle.GroupId; } }
		public string Category { get { return _AssetBundle.Category; } }
		public RESULT_CODE Error { get { return (RESULT_CODE)_AssetBundle.Error; } }
		public bool IsAvailable { get { return _AssetBundle.IsAvailable; } }
		public bool IsLoading { get { return _AssetBundle.IsLoading; } }

		public override string BundleId { get { return _AssetBundle.BundleId; } }
		public override AssetBundleResource.LoaderState State { get { return _AssetBundle.State; } }
		public override bool IsCompleted { get { return _AssetBundle.IsCompleted; } }
		public override bool IsLoadCompleted { get { return _AssetBundle.IsCompleted; } }
		public override bool IsDestroyed { get { return _AssetBundle.IsDestroyed; } }

		public override void UnloadAssets(bool isAllObjects = false)
		{
			_AssetBundle.UnloadAssets(isAllObjects);
		}

		public override AssetBundleAssetObject LoadAsset<T>(string assetName)
		{
			return wrap(_AssetBundle.LoadAsset<T>(assetName, false));
		}

		public override EnhancedEnumerator LoadAssetAsync<T>(string assetName)
		{
			return _loadAssetAsync(assetName, typeof(T)).AsEnhanced();
		}

		IEnumerator _loadAssetAsync(string assetName, Type type)
		{
			var loader = _AssetBundle.LoadAssetAsync(assetName, type, false);
			while (loader.MoveNext())
			{
				yield return loader.Current;
			}
			yield return new EndEnumerator(wrap(loader.Current as Object));
		}

		/// <summary>Ends with an AssetBundleAssetObjects, or null.</summary>
		public EnhancedEnumerator LoadAllAssetsAsync(Type type = null)
		{
			return _loadAllAssetsAsync(type).AsEnhanced();
		}

		IEnumerator _loadAllAssetsAsync(Type type)
		{
			var loader = _AssetBundle.LoadAllAssetsAsync(type);
			while (loader.MoveNext())
			{
				yield return loader.Current;
			}
			var assets = loader.Current as Object[];
			yield return new EndEnumerator(null != assets ? new AssetBundleAssetObjects(this, assets) : null);
		}

		public override EnhancedEnumerator InstantiatePrefabAsync(string prefabName)
		{
			return _AssetBundle.InstantiatePrefabAsync(prefabName);
		}

		public override EnhancedEnumerator LoadSceneAsync(string sceneName, bool isAdditive)
		{
			return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName,
				isAdditive ? UnityEngine.SceneManagement.LoadSceneMode.Additive : UnityEngine.SceneManagement.LoadSceneMode.Single).AsEnhanced();
		}

		AssetBundleAssetObject wrap(Object asset)
		{
			return null != asset ? new AssetBundleAssetObject(this, asset) : null;
		}
	}
}
