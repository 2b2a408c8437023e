/*
 * Fades a skinned mesh by its distance to the main character. Beyond 10 units the mesh is hidden;
 * otherwise the material's _Pow is (10 - len) * 0.1, for example 0.6 at 4 units. While either
 * reference is missing, each frame re-fetches the main character and skips the fade.
 */
using UnityEngine;


namespace App {
	public class gimmickEffectRange : MonoBehaviour {

		SkinnedMeshRenderer m_skinnedMesh;
		Character chr;

		void Start () {
			m_skinnedMesh = gameObject.GetComponent<SkinnedMeshRenderer>();
		}

		void reGet(){
			if(LocalSystem<CharacterManager>.Instance == null) return;
			GameObject mainChr = LocalSystem<CharacterManager>.Instance.MainCharacter;
			if(mainChr != null){
				chr = mainChr.GetComponent<Character>();
			}
		}
		
		void Update () {
			if(m_skinnedMesh == null || chr == null){
				reGet();
				return;
			}
			float len = Vector3.Distance(this.transform.position, chr.transform.position);
			if(len > 10.0f){
				m_skinnedMesh.enabled = false;
				m_skinnedMesh.material.SetFloat("_Pow",0);
			}else{
				m_skinnedMesh.enabled = true;
				m_skinnedMesh.material.SetFloat("_Pow", (10-len)*0.1f);
			}
		}
	}
}
