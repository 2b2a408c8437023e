/*
 * Reads the main character's IndicationSearch bits (1 top, 2 down, 4 right, 8 left) and sets each
 * direction animator's isOn to match. A caution value in the range 0 to 1 rises at 3 per second
 * while any bit is set and falls otherwise, and it is written to the character's Status.Caution.
 * Nothing runs until the main character is found.
 */
using UnityEngine;

namespace App
{
	public class IndicationMinimapUICtrl : MonoBehaviour
	{
		public GameObject m_UPImage ;
		public GameObject m_DownImage ;
		public GameObject m_RightImage ;
		public GameObject m_LeftImage ;
		public GameObject m_UPImage2 ;
		public GameObject m_DownImage2 ;
		public GameObject m_RightImage2 ;
		public GameObject m_LeftImage2 ;
		public Animator m_TopEft = null ;
		public Animator m_DownEft = null ;
		public Animator m_RightEft = null ;
		public Animator m_LeftEft = null ;
		public Animator m_MainChrAnm = null ;
		private float m_IndicationPow ;
		private Character m_MainChr ;
		protected void Awake()
		{
			m_IndicationPow = 0.0f ;
		}
		private float m_reGetTimer = RE_GET_TIME ;
		private const float RE_GET_TIME = 2.0f ;
		void getChr()
		{
			if( null == LocalSystem<CharacterManager>.Instance ){
				return ;
			}
			GameObject chrObj = LocalSystem<CharacterManager>.Instance.MainCharacter ;
			if (chrObj != null)
			{
				m_MainChr = chrObj.GetComponent<Character>();
				// The inspector value of m_MainChrAnm is replaced by the character's own Animator.
				m_MainChrAnm = m_MainChr.GetComponent<Animator>() ;
			}
		}
		void Update()
		{
			if( null == m_MainChr ){
				getChr();
				return ;
			}
			if( m_reGetTimer < 0.0f ){
				getChr();
				m_reGetTimer = RE_GET_TIME;
				return ;
			}
			
			// 上下左右を明示してアクティブにする
			if( ( null == m_DownEft ) || ( null == m_TopEft ) || ( null == m_RightEft ) || ( null == m_LeftEft ) ){
				return ;
			}
			bool flag = false ;
			if(Utility.tstFLAG (m_MainChr.IndicationSearch, 2)){
				m_DownEft.SetBool("isOn", true);
				flag = true ;
			} else {
				// isOn is only cleared when it is currently true.
				if(m_DownEft.GetBool("isOn")){
					m_DownEft.SetBool("isOn", false);
				}
			}
			if (Utility.tstFLAG (m_MainChr.IndicationSearch, 1)) {
				m_TopEft.SetBool("isOn", true);
				flag = true ;
			} else {
				if(m_TopEft.GetBool("isOn")){
					m_TopEft.SetBool("isOn", false);
				}
			}
			if (Utility.tstFLAG (m_MainChr.IndicationSearch, 4)) {
				m_RightEft.SetBool("isOn", true);
				flag = true ;
			} else {
				if(m_RightEft.GetBool("isOn")){
					m_RightEft.SetBool("isOn", false);
				}
			}
			if (Utility.tstFLAG (m_MainChr.IndicationSearch, 8)) {
				m_LeftEft.SetBool("isOn", true);
				flag = true ;
			} else {
				if(m_LeftEft.GetBool("isOn")){
					m_LeftEft.SetBool("isOn", false);
				}
			}

			if( flag ){
				// At 60 fps, each frame adds about 0.05, so the value climbs from 0 to 1 in about
				// a third of a second and is clamped there.
				m_IndicationPow += (Time.deltaTime * 3.0f ) ;
				if( m_IndicationPow > 1.0f ){
					m_IndicationPow = 1.0f ;
				}
			} else {
				m_IndicationPow -= (Time.deltaTime * 3.0f ) ;
				if( m_IndicationPow < 0.0f ){
					m_IndicationPow = 0.0f ;
				}
			}
			m_MainChr.Status.Caution = m_IndicationPow ;
		}
	}
}
