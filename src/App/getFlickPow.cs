/*
 * Shows one finger slot of tapCheker as text each frame. textID picks the m_output entry, its x
 * code chooses the label, and for codes 0 to 5 its y value, the flick speed from getTapFlick, is
 * prefixed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App {
	public class getFlickPow : MonoBehaviour {
		public tapCheker m_tapCheker;
		getTapFlick m_getTapFlick;//情報渡し用クラス
		public Text m_selfText;//情報表示用ラベル
		public int textID;//どの情報を表示するパラメータ

		void Update () {
			// Codes 0 to 5 come from getTapFlick, 10 and 11 from tapCheker's lock-on and map
			// point, and -1 from a reset slot. Any other x leaves the previous text in place.
			if(m_tapCheker.m_output[textID].x == 1.0f){
				m_selfText.text = m_tapCheker.m_output[textID].y + ": Tap";
			}else if(m_tapCheker.m_output[textID].x == 2.0f){
				m_selfText.text = m_tapCheker.m_output[textID].y + ": 右Flick";
			}else if(m_tapCheker.m_output[textID].x == 3.0f){
				m_selfText.text = m_tapCheker.m_output[textID].y + ": 左Flick";
			}else if(m_tapCheker.m_output[textID].x == 4.0f){
				m_selfText.text = m_tapCheker.m_output[textID].y + ": 上Flick";
			}else if(m_tapCheker.m_output[textID].x == 5.0f){
				m_selfText.text = m_tapCheker.m_output[textID].y + ": 下Flick";
			}else if(m_tapCheker.m_output[textID].x == 0.0f){
				m_selfText.text = string.Empty + m_tapCheker.m_output[textID].y + ": NoType";
			}else if(m_tapCheker.m_output[textID].x == 10.0f){
				m_selfText.text = "ロックオン対象";
			}else if(m_tapCheker.m_output[textID].x == 11.0f){
				m_selfText.text = "爆撃位置指定: " + m_tapCheker.m_outputPoint[textID];
			}else if(m_tapCheker.m_output[textID].x == -1.0f){
				m_selfText.text = "none";
			}
		}
	}
}
