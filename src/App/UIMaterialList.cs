/*
 * Finds a serialized material by asset name. On the first Get it builds an array of names aligned
 * by index with the materials, and reuses that array on later calls.
 */
using UnityEngine;

namespace App {
	/// <summary>
	/// ・リソース名を配列に登録
	/// ・MaterialはReadに必要です
	/// </summary>
	[AddComponentMenu("UI/MaterialList")]
	public class UIMaterialList : MonoBehaviour {
		
		[SerializeField]
		Material[] m_Materials;

		/// <summary>
		/// Built once and never rebuilt, so later changes to m_Materials are not reflected in the
		/// cached names.
		/// </summary>
		string[] m_MaterialsName;

		void SetupMaterialName() {
			if(m_Materials==null)
				return;
			if(m_Materials.Length==0)
				return;
			m_MaterialsName = new string[m_Materials.Length];
			for(int i=0;i<m_Materials.Length;++i) {
				if(null==m_Materials[i]) {
					// A null slot gets an empty name so the indices stay aligned with m_Materials.
					m_MaterialsName[i]=string.Empty;
				} else {
					m_MaterialsName[i]=m_Materials[i].name;
				}
			}
		}

		/// <summary>
		/// マテリアル名から、Materialを返します
		/// </summary>
		/// <returns>返さない場合、Null</returns>
		/// <param name="name">Name.</param>
		public Material Get(string name) {
			// A null or empty name returns null before the arrays are touched, so an empty name
			// never matches a null slot.
			if(string.IsNullOrEmpty(name)) {
				return null;
			}
			if(m_Materials==null)
				return null;
			if(m_Materials.Length==0)
				return null;
			if(m_MaterialsName==null) {
				SetupMaterialName();
				if(m_MaterialsName==null)
					return null;
			}
			// Null slots are skipped and the first equal name wins, so duplicates resolve to the
			// lowest index.
			for(int i=0;i<m_Materials.Length;++i) {
				if(m_Materials[i] == null) {
					continue;
				}
				if(m_MaterialsName[i].Equals(name)) {
					return m_Materials[i];
				}
			}
			return null;
		}
	}
}
