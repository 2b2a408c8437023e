/*
 * A coroutine started on enable runs every 0.2 seconds. It finds the nearest active gimmick and
 * the nearest unfinished relief good that is not of type 3, then decides which action the shared
 * button handler performs and how near the character must be. The action button's animators are
 * then switched on or off according to that range, the ladder flags and whether the character is
 * getting goods. The character references are fetched each frame until the main character exists.
 */
using UnityEngine;
using UnityEngine.UI;
using App.CrossPlatformInput;
using System.Collections;
using System.Collections.Generic;

namespace App
{
	public class GimmickChangeButton : MonoBehaviour
	{
		public GameObject m_normalObj;
		public GameObject m_actionObj;
		public Image m_actionImage = null;
		public Image m_actionImage2 = null;
		public Animator m_actionAnm = null;
		public Animator m_actionAnmEft = null;
		public float nearRange = 0.0f;
		private Transform selfTrans;
		private Character m_chr ;
		private CharacterCore m_chrCore ;
		public float showRange = 1.0f ;
		private bool m_showActionButton = false;
		/// <summary>
		/// A single WaitForSeconds is cached and yielded on every loop pass.
		/// </summary>
		private WaitForSeconds m_Wait = new WaitForSeconds (0.2f);
		public ButtonHandler m_hundle ;
		void reGet() {
			if( null == LocalSystem<CharacterManager>.Instance ){
				return ;
			}
			GameObject chrObj = LocalSystem<CharacterManager>.Instance.MainCharacter ;
			if (chrObj != null)
			{
				selfTrans = chrObj.transform ;
				m_chr = chrObj.GetComponent<Character>() ;
				m_chrCore = chrObj.GetComponent<CharacterCore>() ;
			}
		}
        void OnEnable()
        {
            // The coroutine is stopped and restarted by name, so re-enabling the object does not
            // leave two loops running.
            StopCoroutine( "UpdateProc" );
            StartCoroutine( "UpdateProc" );
        }

        private IEnumerator UpdateProc()
		{
			while (true) {
				// Unity's bool conversion makes this true when the transform is null or destroyed,
				// so the references are retried every frame until the character exists.
				if( false == selfTrans ){
					reGet() ;
					yield return null ;
					continue ;
				}
				var gmkList = LocalSystem<GimmickManager>.Instance.GetAllGimmickList ();
				// Without a gimmick list the loop waits a frame; an empty list still lets relief
				// goods be checked.
				if (gmkList == null) {
					yield return null ;
					continue;
				}
				// 999 means nothing was found. With no active gimmick, nearRange stays 999.
				float tempRange = 999.0f ;
				for( int i = 0; i < gmkList.Count ; ++i ){
					var info = gmkList[i] ;
					bool activeCheck = true ;
					if( false == info.m_Gimmick.IsActive ){
						activeCheck = false ;
					}
					if( ( Vector3.Distance( info.m_Gimmick.transform.position, selfTrans.position ) < tempRange ) && ( true == activeCheck ) ){
						tempRange = Vector3.Distance( info.m_Gimmick.transform.position, selfTrans.position );
					}
				}
				nearRange = tempRange ;
				{	// 救急箱取得処理
					float distance = 999.0f;
					for( int i = 0; i < LocalSystem<ReliefGoodsManager>.Instance.ReliefGoodsList.Count; i++ ){
						var chParam = LocalSystem<ReliefGoodsManager>.Instance.ReliefGoodsList[i];
						if( chParam.IsEnd () == true ){
							continue ;
						}
                        if( chParam.GoodsType == 3 ){
                            continue;
                        }
						float _distance = Vector3.Distance ( chParam.transform.position, selfTrans.position ) ;
						if( distance > _distance ) {
							distance = _distance ;
						}
					}
					// A strictly nearer gimmick wins with a range of 1, and otherwise relief goods
					// win with a range of 2. For example, a gimmick at 1.5 and goods at 1.8 give
					// UseGimmick, and 1.5 is not under 1, so the button stays hidden. Goods at 1.2
					// give GetReliefGoods, and 1.2 is under 2, so it shows. With neither present,
					// both are 999 and the button is hidden.
					if( nearRange < distance ){
						m_hundle.Name = "UseGimmick" ;
						showRange = 1.0f ;
					} else {
						showRange = 2.0f ;
						nearRange = distance ;
						m_hundle.Name = "GetReliefGoods" ;
					}
				}
				// The button is also hidden while either ladder flag is set.
				if( (nearRange < showRange) && ( true != Utility.tstFLAG( m_chr.m_AnmF, (uint)Character.eANM_FLAG.LADDER))
				   && ( true != Utility.tstFLAG( m_chr.m_AnmF, (uint)Character.eANM_FLAG.LADDER_TOP))) {
					// ラダー開始中はボタンを出さない
					var currentAnmState = m_chr.Anmt.GetCurrentAnimatorStateInfo(0);
					if(currentAnmState.IsName("ladder_start")) {
						m_showActionButton = false;
					} else {
						m_showActionButton = true;
					}
				} else {
					m_showActionButton = false;
				}
				if( m_showActionButton == false) {
					// isActiveAndEnabled guards each SetBool, so parameters are only written to
					// animators that are currently active.
					if( m_actionAnm.isActiveAndEnabled ) {
						m_actionAnm.SetBool("isAction", false);
						m_actionAnm.SetBool("isGettingGoods", false);
					}
					if( m_actionAnmEft.isActiveAndEnabled ) {
						m_actionAnmEft.SetBool("isAction", false);
					}
				}
			    else {
					if( m_actionAnmEft.isActiveAndEnabled ) {
						m_actionAnmEft.SetBool("isAction", true);
					}
					// アクションボタンの見え方が変わる
					if( m_chrCore.IsGettingGoods() == true ) {
						if( m_actionAnm.isActiveAndEnabled ) {
							m_actionAnm.SetBool("isGettingGoods", true);
							m_actionAnm.SetBool("isAction", true);
						}
					} else {
						if( m_actionAnm.isActiveAndEnabled ) {
							m_actionAnm.SetBool("isGettingGoods", false);
							m_actionAnm.SetBool("isAction", true);
						}
					}
				}
				// Yielding the cached wait means the button state updates about five times per
				// second rather than every frame.
				yield return m_Wait ;
			}
		}
	}
}
