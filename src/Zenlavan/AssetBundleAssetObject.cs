using UnityEngine;

namespace Zenlavan
{
	/// <summary>
	/// An asset loaded through a handle. It holds the handle, so the bundle stays loaded while
	/// the asset object is kept.
	/// </summary>
	public class AssetBundleAssetObject
	{
		protected AssetBundleHandleBase _handle;

		public AssetBundleAssetObject(AssetBundleHandleBase handle, Object asset)
		{
			_handle = handle;
			Asset = asset;
		}

		public Object Asset { get; protected set; }
	}

	/// <summary>
	/// All assets (of a type) loaded through a handle; holds the handle like AssetBundleAssetObject.
	/// </summary>
	public class AssetBundleAssetObjects
	{
		protected AssetBundleHandleBase _handle;

		public AssetBundleAssetObjects(AssetBundleHandleBase handle, Object[] assets)
		{
			_handle = handle;
			Assets = assets;
		}

		public Object[] Assets { get; protected set; }
	}
}
