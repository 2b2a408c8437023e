using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlavan
{
	/// <summary>
	/// Asset bundle loads started one at a time: each Safe* call waits until the request started
	/// before it is done, then starts its own and ends with the AssetBundleRequest.
	/// </summary>
	public static class ResourceUtility
	{
		static AssetBundleRequest _lastRequest;

		public static EnhancedEnumerator SafeLoadAssetAsync(AssetBundle assetBundle, string name)
		{
			return SafeLoadAssetAsync(assetBundle, name, typeof(UnityEngine.Object));
		}
		public static EnhancedEnumerator SafeLoadAssetAsync<T>(AssetBundle assetBundle, string name)
		{
			return SafeLoadAssetAsync(assetBundle, name, typeof(T));
		}
		public static EnhancedEnumerator SafeLoadAssetAsync(AssetBundle assetBundle, string name, Type type)
		{
			return safeRequest(() => assetBundle.LoadAssetAsync(name, type)).AsEnhanced();
		}

		public static EnhancedEnumerator SafeLoadAssetWithSubAssetsAsync(AssetBundle assetBundle, string name)
		{
			return SafeLoadAssetWithSubAssetsAsync(assetBundle, name, typeof(UnityEngine.Object));
		}
		public static EnhancedEnumerator SafeLoadAssetWithSubAssetsAsync<T>(AssetBundle assetBundle, string name)
		{
			return SafeLoadAssetWithSubAssetsAsync(assetBundle, name, typeof(T));
		}
		public static EnhancedEnumerator SafeLoadAssetWithSubAssetsAsync(AssetBundle assetBundle, string name, Type type)
		{
			return safeRequest(() => assetBundle.LoadAssetWithSubAssetsAsync(name, type)).AsEnhanced();
		}

		public static EnhancedEnumerator SafeLoadAllAssetsAsync(AssetBundle assetBundle)
		{
			return SafeLoadAllAssetsAsync(assetBundle, typeof(UnityEngine.Object));
		}
		public static EnhancedEnumerator SafeLoadAllAssetsAsync<T>(AssetBundle assetBundle)
		{
			return SafeLoadAllAssetsAsync(assetBundle, typeof(T));
		}
		public static EnhancedEnumerator SafeLoadAllAssetsAsync(AssetBundle assetBundle, Type type)
		{
			return safeRequest(() => assetBundle.LoadAllAssetsAsync(type)).AsEnhanced();
		}

		static IEnumerator safeRequest(Func<AssetBundleRequest> start)
		{
			while (null != _lastRequest && !_lastRequest.isDone)
			{
				yield return null;
			}
			_lastRequest = start();
			yield return new EndEnumerator(_lastRequest);
		}

		/// <summary>
		/// Unloads unused assets once the load started last is done; ends with true.
		/// </summary>
		public static EnhancedEnumerator SafeUnloadUnusedAssets()
		{
			return safeUnload().AsEnhanced();
		}

		static IEnumerator safeUnload()
		{
			while (null != _lastRequest && !_lastRequest.isDone) yield return null;
			var op = Resources.UnloadUnusedAssets();
			while (!op.isDone) yield return null;
			yield return new EndEnumerator(true);
		}

		/// <summary>
		/// Used by WWWResources for "virtual://" when no VirtualSchemeProcess is set: no virtual
		/// file system is registered, so there is no data.
		/// </summary>
		public static WWWResources.ResultVirtualSchemeProcess DefaultVirtualSchemeProcess(Uri uri, byte[] postData, Dictionary<string, string> headers)
		{
			return null;
		}
	}
}
