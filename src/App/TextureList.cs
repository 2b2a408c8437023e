/*
 * Looks up inspector-assigned textures by a configured name, or by the texture's asset name when
 * the configured name is empty. GetAll returns every linked texture in list order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App {
	/// <summary>
	/// 名前かリソース名でTexture2Dを取得可能
	/// </summary>
	public class TextureList : MonoBehaviour {
		/// <summary>
		/// テクスチャリスト
		/// </summary>
		[SerializeField]
		List<Data> m_Textures = new List<Data>();
		/// <summary>
		/// 名前でテクスチャを取得
		/// </summary>
		/// <param name="name">Name.</param>
		public Texture2D Get(string name) {
			// This is a linear scan that returns the first match, so duplicate names resolve to
			// the earliest entry. An entry with a configured name matches only that name, never
			// its texture's name.
			for(int i = 0; i < m_Textures.Count; ++i) {
				Data component = m_Textures[i];
				if(!string.IsNullOrEmpty(component.m_Name)) {
					if(component.m_Name == name) {
						return component.m_ResLink;
					}
				} else {
					if(component.m_ResLink.name == name) {
						return component.m_ResLink;
					}
				}
			}
			return null;
		}
		public List<Texture2D> GetAll() {
			List<Texture2D> list = new List<Texture2D>();
			for(int i = 0; i < m_Textures.Count; ++i) {
				// Empty links are copied into the result as null entries, so the count always
				// equals the entry count.
				list.Add( m_Textures[i].m_ResLink );
			}
			return list;
		}

		/// <summary>
		/// 画像の名前とデータ
		/// </summary>
		[System.Serializable]
		public class Data {
			/// <summary>
			/// 名前
			/// </summary>
			[Tooltip("名前、空の場合はリソースの名前が使われる")]
			public string	m_Name;
			/// <summary>
			/// データ
			/// </summary>
			[Tooltip("リンクするリソースを指定")]
			public Texture2D	m_ResLink;
		}
	}
}
