/*
 * Shows m_TargetUI only while the main character's detect controller reports detected in both this
 * frame and the previous one, and hides it otherwise, so the UI appears one frame after detection
 * starts and goes off as soon as it ends.
 */
using UnityEngine;

namespace App
{
	public class FindUICtrl : MonoBehaviour
	{
		[HideInInspector]
		public Character m_MainChr = null ;
		public GameObject m_TargetUI = null ;
		private bool m_oldDetect = false ;
		void getChr()
		{
			if( null == LocalSystem<CharacterManager>.Instance ){
				return ;
			}
			GameObject chrObj = LocalSystem<CharacterManager>.Instance.MainCharacter ;
			if (chrObj != null)
			{
				m_MainChr = chrObj.GetComponent<Character>();
			}
		}
		void Update()
		{
			if( null == m_MainChr ){
				getChr();
				return ;
			}
			// m_oldDetect holds the previous frame's value, which is why a single detected frame
			// never shows the UI.
			if( true == m_oldDetect ){
				if( false == m_MainChr.GetDetectCtrl.IsDetected ){
					m_TargetUI.SetActive( false ) ;
				} else {
					m_TargetUI.SetActive( true ) ;
				}
			} else {
				if( true == m_TargetUI.activeSelf ){
					m_TargetUI.SetActive( false ) ;
				}
			}
			m_oldDetect = m_MainChr.GetDetectCtrl.IsDetected ;
		}
	}
}
