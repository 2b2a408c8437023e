/*
 * Adds extension methods on Unity's AssetBundle that forward every call unchanged to the matching
 * ResourceUtility loader and return its EnhancedEnumerator. They cover a single asset, an asset
 * with its sub-assets, and all assets, each untyped, by generic type or by System.Type.
 */
using UnityEngine;

namespace Zenlavan
{
	public static class ResourceExtensions
	{
		// AssetBundle
        static public EnhancedEnumerator SafeLoadAssetAsync(this AssetBundle assetBundle, string name)
        {
            return ResourceUtility.SafeLoadAssetAsync(assetBundle, name);
        }
		static public EnhancedEnumerator SafeLoadAssetAsync<T>(this AssetBundle assetBundle, string name)
        {
            return ResourceUtility.SafeLoadAssetAsync<T>(assetBundle, name);
        }
		static public EnhancedEnumerator SafeLoadAssetAsync(this AssetBundle assetBundle, string name, System.Type type)
        {
            return ResourceUtility.SafeLoadAssetAsync(assetBundle, name, type);
        }

        /// <summary>
        /// Loads the named asset together with its sub-assets.
        /// </summary>
        static public EnhancedEnumerator SafeLoadAssetWithSubAssetsAsync(this AssetBundle assetBundle, string name)
        {
            return ResourceUtility.SafeLoadAssetWithSubAssetsAsync(assetBundle, name);
        }
		static public EnhancedEnumerator SafeLoadAssetWithSubAssetsAsync<T>(this AssetBundle assetBundle, string name)
        {
            return ResourceUtility.SafeLoadAssetWithSubAssetsAsync<T>(assetBundle, name);
        }
		static public EnhancedEnumerator SafeLoadAssetWithSubAssetsAsync(this AssetBundle assetBundle, string name, System.Type type)
        {
            return ResourceUtility.SafeLoadAssetWithSubAssetsAsync(assetBundle, name, type);
        }

        /// <summary>
        /// Loads every asset in the bundle; the overloads below narrow the result by type.
        /// </summary>
        static public EnhancedEnumerator SafeLoadAllAssetsAsync(this AssetBundle assetBundle)
        {
            return ResourceUtility.SafeLoadAllAssetsAsync(assetBundle);
        }
		static public EnhancedEnumerator SafeLoadAllAssetsAsync<T>(this AssetBundle assetBundle)
        {
            return ResourceUtility.SafeLoadAllAssetsAsync<T>(assetBundle);
        }
        static public EnhancedEnumerator SafeLoadAllAssetsAsync(this AssetBundle assetBundle, System.Type type)
        {
            return ResourceUtility.SafeLoadAllAssetsAsync(assetBundle, type);
        }
	}
}
