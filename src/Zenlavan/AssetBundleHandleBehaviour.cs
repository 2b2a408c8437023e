using UnityEngine;

namespace Zenlavan
{
	/// <summary>
	/// Ties an AssetBundleHandle to a GameObject: the bundle stays loaded until the object is
	/// destroyed.
	/// </summary>
	public class AssetBundleHandleBehaviour : MonoBehaviour
	{
		public AssetBundleHandle Handle { get; set; }

		void OnDestroy()
		{
			Handle = null;
		}
	}
}
