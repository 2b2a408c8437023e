/*
 * Finds a serialized sprite by asset name. On the first Get it builds an array of names aligned by
 * index with the sprites, and reuses that array on later calls.
 */
using UnityEngine;

namespace App {
	/// <summary>
	/// ・リソース名を配列に登録
	/// </summary>
	[AddComponentMenu("UI/SpriteList")]
	public class UISpriteList : MonoBehaviour {
		
		[SerializeField]
		Sprite[] m_Sprites;

		/// <summary>
		/// Built once on demand, so sprites swapped into m_Sprites afterwards keep their old cached
		/// names.
		/// </summary>
		string[] m_SpritesName;

		void SetupSpriteName() {
			if(m_Sprites==null)
				return;
			if(m_Sprites.Length==0)
				return;
			m_SpritesName = new string[m_Sprites.Length];
			for(int i=0;i<m_Sprites.Length;++i) {
				if(null==m_Sprites[i]) {
					// An empty name keeps the null slot aligned with m_Sprites.
					m_SpritesName[i]=string.Empty;
				} else {
					m_SpritesName[i]=m_Sprites[i].name;
				}
			}
		}

		/// <summary>
		/// スプライト名から、スプライトを返します
		/// </summary>
		/// <returns>返さない場合、Null</returns>
		/// <param name="name">Name.</param>
		public Sprite Get(string name) {
			if(string.IsNullOrEmpty(name)) {
				return null;
			}
			if(m_Sprites==null)
				return null;
			if(m_Sprites.Length==0)
				return null;
			if(m_SpritesName==null) {
				SetupSpriteName();
				if(m_SpritesName==null)
					return null;
			}
			// Null entries are skipped and the first equal name is returned. Null is returned when
			// nothing matches.
			for(int i=0;i<m_Sprites.Length;++i) {
				if(m_Sprites[i] == null) {
					continue;
				}
				if(m_SpritesName[i].Equals(name)) {
					return m_Sprites[i];
				}
			}
			return null;
		}
	}
}
