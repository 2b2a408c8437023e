/*
 * Turns downloaded image bytes into a Texture2D for the download manager; a subclass is built
 * without resource URL, MD5 URL or version.
 */
using UnityEngine;
using System.Collections;

namespace Zenlavan
{
    public class DownloadTextureNotification : DownloadResourceManager.DefaultDownloadResourceNotification
    {
        public DownloadTextureNotification(string resourceURL, string md5URL, string version,
						string cacheDirName = null, DownloadResourceManager.DownloadOption option = null,
						System.Action<int> startCallback = null,
						System.Action<DownloadResourceManager.ProgressType, float, float> progressCallback = null,
						System.Action<DownloadResourceManager.Result> completeCallback = null)
			: base(resourceURL, md5URL, version, cacheDirName, option, startCallback, progressCallback, null, completeCallback)
		{}

		protected override IEnumerator _createResource(string filename, byte[] bytes)
		{
            // The 8x8 size is only a starting point, because LoadImage replaces the size and
            // pixels with those of the decoded image. No mipmaps are created.
            Texture2D texture = new Texture2D(8, 8, TextureFormat.ARGB32, false);
			// Bytes that cannot be decoded produce an ErrorCreateResource as the final value
			// instead of a texture.
			if (!texture.LoadImage(bytes))
			{
				yield return new EndEnumerator(new DownloadResourceManager.ErrorCreateResource("Error Texture LoadImage"));
				yield break;
			}
			yield return new EndEnumerator(texture);
		}
	}

	/// <summary>
	/// Same texture creation, passing null for the resource URL, MD5 URL and version.
	/// </summary>
	public class DownloadTextureNotification_NDL : DownloadTextureNotification
    {
        public DownloadTextureNotification_NDL(string cacheDirName = null, DownloadResourceManager.DownloadOption option = null,
						System.Action<int> startCallback = null,
						System.Action<DownloadResourceManager.ProgressType, float, float> progressCallback = null,
						System.Action<DownloadResourceManager.Result> completeCallback = null)
			: base(null, null, null, cacheDirName, option, startCallback, progressCallback, completeCallback) { }
    }
}
