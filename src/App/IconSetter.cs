using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;

namespace App
{
	/// <summary>
	/// Shows an icon on the Image of this object: ReqIcon(name, path) loads the bundle
	/// path + name + ".assetbundle" and its texture `name`, one step per frame while active.
	/// A newer request replaces an unfinished one; a failed load leaves the current sprite.
	/// </summary>
	public class IconSetter : MonoBehaviour
	{
		private string m_ReqIconName;
		private IEnumerator m_LoadProc;
		private AssetBundleHandleBase m_LoadedAB;	// kept while its icon is shown

		public void ReqIcon(string iconName, string path)
		{
			m_ReqIconName = iconName;
			m_LoadProc = string.IsNullOrEmpty(iconName) ? null : LoadIcon(iconName, path);
		}

		void Update()
		{
			if (null != m_LoadProc && !m_LoadProc.MoveNext())
			{
				m_LoadProc = null;
			}
		}

		private IEnumerator LoadIcon(string iconName, string path)
		{
			var co = ResourceLoader.LoadAssetBundlePPF(null, path + iconName + ".assetbundle");
			while (co.MoveNext())
			{
				yield return co.Current;
			}
			var ab = co.Current as AssetBundleHandleBase;
			if (null == ab)
			{
				yield break;
			}
			co = ab.LoadAssetAsync<Texture2D>(iconName);
			while (co.MoveNext())
			{
				yield return co.Current;
			}
			var asset = co.Current as AssetBundleAssetObject;
			var image = GetComponent<Image>();
			if (null == asset || null == image || iconName != m_ReqIconName)
			{
				yield break;
			}
			image.sprite = Utility.CreateSpriteFromTex2D(asset.Asset as Texture2D);
			m_LoadedAB = ab;
		}
	}
}
