using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// Textures downloaded by name from the material server (banner and gacha images): LoadResource fetches
	/// those not held yet, GetResource hands one out, DeleteResource lets one go.
	/// </summary>
	public class DLTextures
	{
		/// <summary>The file type of the images on the material server.</summary>
		const string EXT = ".png";

		readonly Dictionary<string, Texture2D> m_Textures = new Dictionary<string, Texture2D>();

		/// <summary>The texture of this name, or null when it is not loaded.</summary>
		public Texture2D GetResource(string name)
		{
			Texture2D tex;
			return !string.IsNullOrEmpty(name) && m_Textures.TryGetValue(name, out tex) ? tex : null;
		}

		/// <summary>Downloads the named textures not held yet, one after another; a failed one stays missing.</summary>
		public IEnumerator LoadResource(string[] names)
		{
			foreach (string name in names)
			{
				if (string.IsNullOrEmpty(name) || m_Textures.ContainsKey(name)) { continue; }
				string url = Settings.Alias.MaterialURL + "/" + name + EXT;
				using (var www = new WWW(url))
				{
					while (!www.isDone) { yield return null; }
					if (!string.IsNullOrEmpty(www.error))
					{
						AppDebug.Debug.LogWarning("DLTextures: {0} {1}", url, www.error);
						continue;
					}
					var tex = new Texture2D(2, 2);
					if (tex.LoadImage(www.bytes))
					{
						tex.name = name;
						m_Textures[name] = tex;
					}
				}
			}
		}

		/// <summary>Lets the named texture go.</summary>
		public void DeleteResource(string name)
		{
			Texture2D tex;
			if (string.IsNullOrEmpty(name) || !m_Textures.TryGetValue(name, out tex)) { return; }
			m_Textures.Remove(name);
			if (null != tex) { Object.Destroy(tex); }
		}
	}
}
