/*
 * Shows the BIM control UI while the main character is in throw mode and plays its exit animation
 * when throw mode ends. Update finds the main character's Animator lazily, then tests a flag mask
 * on CharacterCore.m_AnmF every frame. On entry, both targets play the start motion. On exit, they
 * play either the normal or the cancel end motion, chosen by m_isCancel, and motWait deactivates
 * the target once the animations finish.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using AppDebug;

namespace App
{
	public class CheckAnimator : MonoBehaviour {
		private Animator m_CharAnm = null;
		public GameObject m_TargetObj;
		public Image m_TargetObj_BackImage;
		public GameObject m_TargetObj2;
		public bool m_isCancel = false;


		/// <summary>
		/// ステートのAnimatorを取得
		/// </summary>
		void getAnimator()
		{
			// With no manager, nothing is cached and Update tries again next frame.
			if (null == LocalSystem<CharacterManager>.Instance) {
				return;
			}
			for (int i = 0;i<LocalSystem<CharacterManager>.Instance.Characters.Count; i++)
			{
				var mych = LocalSystem<CharacterManager>.Instance.Characters[i];
				if(null == mych)
				{
					continue;
				}
				// If several entries match, the last one found is kept.
				if (LocalSystem<CharacterManager>.Instance.IsMainChr (mych.gameObject)  )
				{
					m_CharAnm = mych.gameObject.GetComponent<Animator>();
				}
			}
		}

		void Awake()
		{
			// Hidden at start so the first time throw mode is entered, the start motion plays.
			m_TargetObj.SetActive (false);

		}

		public void PressCancel(){
			m_isCancel = true;
		}
		public void EndCancel()
		{
			StartCoroutine ("EndCancel2");
		}

		IEnumerator EndCancel2()
		{
			// Keeps m_isCancel true for one more frame, so an Update in that span still picks the
			// cancel end motion.
			yield return 0;
			m_isCancel = false;
		}



		// Update is called once per frame
		void Update () {
			// Update does nothing else until an Animator is found.
			if( false == m_CharAnm ){
				getAnimator ();
				return;
			}
			//BIMの投げモードに入ったら
			if (Utility.tstFLAG(m_CharAnm.gameObject.GetComponent<CharacterCore>().m_AnmF, 1152u))
			{
				// Also restarts the start motion when the target is active but its back image has
				// faded to alpha 0.
				if(false == m_TargetObj.activeSelf || m_TargetObj_BackImage.color.a == 0)
				{
					m_TargetObj.SetActive(true);
					m_TargetObj.GetComponent<Animator>().Play("BimCtrl_Start_mot");
					m_TargetObj2.GetComponent<Animator>().Play("BimCtrl_Start_mot");
				}

			}
			//BIMの投げモードを抜けたら
			else
			{
				if(m_TargetObj.activeSelf)
				{
					//消滅アニメーション中じゃなかったら
					if(!m_TargetObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("BimCtrl_Def_mot"))
					{
						if(!m_TargetObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("BimCtrl_End_mot2"))
						{
							if(!m_TargetObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("BimCtrl_End_mot"))
							{
								if(m_isCancel)
								{
									m_TargetObj.GetComponent<Animator>().Play("BimCtrl_End_mot2");
									m_TargetObj2.GetComponent<Animator>().Play("BimCtrl_End_mot2");
									StartCoroutine("motWait");
								}else{
									m_TargetObj.GetComponent<Animator>().Play("BimCtrl_End_mot");
									m_TargetObj2.GetComponent<Animator>().Play("BimCtrl_End_mot");
									StartCoroutine("motWait");
								}
							}
						}
					}
				}
			}



		}

		//アニメーションが終わるまで
		IEnumerator motWait()
		{
			// Waits one frame so the state change from Play shows up before Def is checked.
			yield return 0;
			while(m_TargetObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("BimCtrl_Def_mot")==false)
			{
				yield return 0;
			}
			// Also waits while the character is aiming or moving into Throw_Start, so the UI does
			// not vanish mid-throw.
			while(m_CharAnm.GetCurrentAnimatorStateInfo(0).IsName("aim.Aim")
			      ||m_CharAnm.GetCurrentAnimatorStateInfo(0).IsName("aim.AimMove")
			      ||m_CharAnm.GetCurrentAnimatorStateInfo(0).IsName("aim.Throw_Start")
			      ||m_CharAnm.GetNextAnimatorStateInfo(0).IsName("aim.Throw_Start"))
			{
				yield return 0;
			}
			//動き終わったら消す
			m_TargetObj.SetActive(false);

		}
	}
}
