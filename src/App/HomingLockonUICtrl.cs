/*
 * A step machine (START, LOOP, END, then START again) drives the homing lock-on overlay. START
 * waits for the HOMING_LOCKON animation flag, then shows the overlay and plays the camera filter.
 * LOOP shows a percentage countdown marker over the current target, or a "LOCK !" marker over the
 * locked target, and tints targeted characters. When the flag clears, the end animations play, and
 * END hides everything once the base end animation finishes and restores the materials. From START
 * until shortly after the end, the main character is forced into full dither culling. Update does
 * nothing until SetUp has found the LockOn child and the main character is known.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class HomingLockonUICtrl : MonoBehaviour
	{
		public enum eStep : int
		{
			NONE = 0,

			START,
			LOOP,
			END,
		}

		private eStep m_Step ;
		private bool m_IsSetUpEnd;

		private bool m_IsCulling;
		private float m_CullingEndTimer;
		
		private Character m_MainChr;

		private GameObject m_LockonUI;
		private Animator m_LockonUIAnim;
		private GameObject m_LockonTarget;
		private Animator m_LockonTargetAnim;
		private RectTransform m_LockonTargetRT;

		private Animator m_MainCamAnim;

		private Text m_LockonTargetText;

		private Camera m_UICamera;
		private RectTransform m_UIRT;
		private Canvas m_UICanvas;


		void Start ()
		{
			SetUp ();
		}

		void SetUp()
		{
			// The overlay's parts are found by child path. The later steps use these fields
			// without null checks, so the hierarchy must contain these names.
			Transform lockon = this.transform.FindChild( "LockOn" );
			if( lockon != null )
			{
				m_LockonUI = lockon.gameObject;
				m_LockonUIAnim = m_LockonUI.GetComponent<Animator>();
			}
			// Without a LockOn child, SetUp returns before m_IsSetUpEnd is set, so Update never
			// runs.
			if( m_LockonUI == null ) return;

			Transform lockonTarget = this.transform.FindChild( "LockOn/LockOnTarget" );
			if( lockonTarget != null )
			{
				m_LockonTarget = lockonTarget.gameObject;
				m_LockonTargetAnim = lockonTarget.GetComponent<Animator>();
				m_LockonTargetRT = lockonTarget.GetComponent<RectTransform>();
			}
			Transform text = this.transform.FindChild( "LockOn/LockOnTarget/Text" );
			if( text != null )
			{
				m_LockonTargetText = text.GetComponent<Text>();
			}

			Camera mainCam = Camera.main;
			if( mainCam != null )
			{
				m_MainCamAnim = mainCam.gameObject.GetComponent<Animator>();
			}

			// The UI camera and canvas are found by their scene path. CalcTargetUIPos reads
			// m_UICanvas and m_UIRT from here.
			GameObject UICamObj = GameObject.Find( "Control_test01/BackCanvas/UICamera" );
			if( UICamObj != null )
			{
				m_UICamera = UICamObj.GetComponent<Camera>();
			}

			GameObject control = GameObject.Find( "Control_test01" );
			if( control != null )
			{
				m_UIRT = control.transform.Find( "BackCanvas" ).gameObject.GetComponent<RectTransform>();
				m_UICanvas = control.transform.Find( "BackCanvas" ).gameObject.GetComponent<Canvas>();
			}

			m_Step = eStep.START;

			m_IsSetUpEnd = true;
		}

		void Update ()
		{
			if( !m_IsSetUpEnd ) return;
			
			if( m_MainChr == null ){
				GetMainCharacter();
				return ;
			}

			UpdateLockonUI();
			UpdateMainChrCulling();
		}

		void GetMainCharacter()
		{
			if( LocalSystem<CharacterManager>.Instance != null )
			{
				GameObject chrObj = LocalSystem<CharacterManager>.Instance.MainCharacter ;
				if (chrObj != null)
				{
					m_MainChr = chrObj.GetComponent<Character>();
				}
			}
		}

		void UpdateLockonUI()
		{
			switch( m_Step )
			{
			case eStep.NONE:
				break;
				
			case eStep.START:
				if( Utility.tstFLAG( m_MainChr.m_AnmF, (uint)Character.eANM_FLAG.HOMING_LOCKON ) )
				{
					m_IsCulling = true;

					if(!m_LockonUI.activeSelf ) m_LockonUI.SetActive( true );

					m_MainCamAnim.Play( "LockOnFilter_mot" );

					m_Step = eStep.LOOP;
				}
				break;
				
			case eStep.LOOP:
				if( m_MainChr.HomingLockonTarget.Target == null )
				{
					//ロックオン目標がない
					
					if( !m_LockonTarget.activeSelf && m_MainChr.HomingLockonTimer > 0f )
					{
						if(!m_LockonTarget.activeSelf ) m_LockonTarget.SetActive( true );
						
						// The count animation's speed is set to 1 / HomingLockonEnd. For example,
						// a HomingLockonEnd of 2 plays it at half speed.
						m_LockonTargetAnim.Play( "LockOnTargetCount_mot" );

						//ロックオンまでの猶予で時間を合わせる
						if( m_MainChr.HomingLockonTimer > 0f )
						{
							m_LockonTargetAnim.speed = 1f / m_MainChr.HomingLockonEnd;
						}
					}
					else if( m_LockonTarget.activeSelf )
					{
						//ロックオンのカウントのUI表示
						CalcTargetUIPos( m_MainChr.CurrentTargetChr, m_LockonTargetRT );
	
						// While the end animation is not playing, the text shows progress, or the
						// end animation starts once the timer runs out.
						AnimatorStateInfo state = m_LockonTargetAnim.GetCurrentAnimatorStateInfo( 0 );
						if( !state.IsName( "LockOnTarget_end_mot" ) )
						{
							if( m_MainChr.HomingLockonTimer > 0f )
							{
								float progress = m_MainChr.GetHomingLockonProgress();
								// Progress is truncated to a whole percent: 0.734 becomes 73,
								// shown as "73%".
								int progress_per = (int)(progress * 100f);
								m_LockonTargetText.text = progress_per.ToString() + "%";
							}
							else 
							{
								if( !state.IsName( "LockOnTarget_end_mot" ) )
								{
									// When the timer has run out, the end animation starts and the
									// speed goes back to 1.
									m_LockonTargetAnim.Play( "LockOnTarget_end_mot" );
									//ロックオンまでの猶予で置いた値を戻す
									m_LockonTargetAnim.speed = 1f;
								}
								else if( state.normalizedTime >= 1f )
								{
									if( m_LockonTarget.activeSelf ) m_LockonTarget.SetActive( false );
								}
							}
						}
						else
						{
							//終了モーション中だが、ロックオン判定（再付着時）
							if( m_MainChr.HomingLockonTimer > 0f )
							{
								// A new count during the end animation restarts the count
								// animation with the timer-based speed.
								m_LockonTargetAnim.Play( "LockOnTargetCount_mot" );
								
								//ロックオンまでの猶予で時間を合わせる
								if( m_MainChr.HomingLockonTimer > 0f )
								{
									m_LockonTargetAnim.speed = 1f / m_MainChr.HomingLockonEnd;
								}
							}
						}
					}
				}
				else
				{
					//ロックオン成功時
					m_LockonTargetText.text = "LOCK !";

					//ロックオン成功のUI表示
					CalcTargetUIPos( m_MainChr.HomingLockonTarget.Target, m_LockonTargetRT );
					
					AnimatorStateInfo state = m_LockonTargetAnim.GetCurrentAnimatorStateInfo( 0 );
					// The start animation is only played when neither start nor loop is active, so
					// it is not restarted every frame.
					if( !state.IsName( "LockOnTarget_start_mot" ) && !state.IsName( "LockOnTarget_loop_mot" ) )
					{
						m_LockonTargetAnim.Play( "LockOnTarget_start_mot" );
						//ロックオンまでの猶予で置いた値を戻す
						m_LockonTargetAnim.speed = 1f;
					}
				}

				// Target materials are updated on every LOOP frame.
				ChangeTargetMaterial();
				break;
				
			case eStep.END:
				AnimatorStateInfo uiLockonState = m_LockonUIAnim.GetCurrentAnimatorStateInfo( 0 );
				if( uiLockonState.normalizedTime >= 1f || !uiLockonState.IsName( "LockOnBase_end_mot" ) ) //終ったら、終了モーション中ではなくなるので、end_mot終了した判定にした
				{
					if( m_LockonTarget.activeSelf ) m_LockonTarget.SetActive( false );
					if( m_LockonUI.activeSelf ) m_LockonUI.SetActive( false );

					m_Step = eStep.START;
				}

                // Passing true reverts the Detected material on every character, including those
                // still in the target list.
                ChangeTargetMaterial(true);
                break;
				
			}

			// When the flag clears outside END while the overlay is visible, the end animations
			// start and culling is given 0.2 seconds to finish.
			if( !Utility.tstFLAG( m_MainChr.m_AnmF, (uint)Character.eANM_FLAG.HOMING_LOCKON ) //ロックオン中のみ
				   && m_Step != eStep.END && m_LockonUI.activeSelf ) //終わったら無駄に通らないように
			{
				m_CullingEndTimer = 0.2f;
				
				m_MainCamAnim.Play( "LockOnFilter_end_mot" );
				m_LockonUIAnim.Play( "LockOnBase_end_mot" );


				m_Step = eStep.END;
			} 
		}

		/// <summary>
		/// The target's hips bone is used if it has one, otherwise its root. For a
		/// screen-space-camera canvas, the world position is projected with the main camera and
		/// converted into BackCanvas local space through the UI camera. Otherwise the screen point
		/// is used directly as the position.
		/// </summary>
		void CalcTargetUIPos( CharacterCore target, RectTransform uiRT )
		{
			if( target == null ) return;

			if( uiRT == null ) return;

			Transform parts = target.GetBoneTransform( HumanBodyBones.Hips );
			if( parts == null )
			{
				parts = target.transform;
			}

			//レイアウトがカメラ上なら
			if( m_UICanvas.renderMode == RenderMode.ScreenSpaceCamera && m_UICanvas.worldCamera != null )
			{
				Vector3 screenPos = RectTransformUtility.WorldToScreenPoint( Camera.main, parts.position );
				
				//実際に配置する座標
				Vector2 canvas = Vector2.zero;
				RectTransformUtility.ScreenPointToLocalPointInRectangle( m_UIRT, screenPos, m_UICamera, out canvas );
				
				uiRT.transform.localPosition = canvas;
			}
			else
			{
				uiRT.transform.position = RectTransformUtility.WorldToScreenPoint( Camera.main, parts.position );
			}
		}

		/// <summary>
		/// Characters that are detected or in the killer state are skipped. The others get the
		/// Detected material if their UniqueId is in the main character's TargetIdList, and are
		/// reverted otherwise or when isForceRev is set.
		/// </summary>
		void ChangeTargetMaterial( bool isForceRev=false )
		{
			for( int i=0; i<LocalSystem<CharacterManager>.Instance.Characters.Count; ++i )
			{
				CharacterCore chr = LocalSystem<CharacterManager>.Instance.Characters[ i ];

				//Detect中と殺戮状態はスルー
				if( chr.GetDetectCtrl.IsDetectedMat || chr.GetKillerStateCtrl.IsKillerState ) continue;

				bool isDetect = false;
				for( int n=0; n<m_MainChr.TargetIdList.Count; ++n )
				{
					//対象者ならオレンジに
					if( m_MainChr.TargetIdList[ n ] == chr.UniqueId )
					{
						chr.GetSpecialMatCtrl.ChangeMat( SpecialMatCtrl.eType.Detected );

						isDetect = true;

						break;
					}
				}

				//対象者じゃなくなったら戻す
				if( ( !isDetect ) || isForceRev )
				{
					chr.GetSpecialMatCtrl.ReverseMat( SpecialMatCtrl.eType.Detected );
				}
			}
		}

		/// <summary>
		/// While m_CullingEndTimer is 0 or less, culling holds for as long as m_IsCulling is set.
		/// Once END sets 0.2, it counts down, and on the frame it reaches zero culling stops
		/// without being applied.
		/// </summary>
		void UpdateMainChrCulling()
		{
			if( m_IsCulling )
			{
				if( m_CullingEndTimer > 0f )
				{
					m_CullingEndTimer -= Time.deltaTime;
					
					if( m_CullingEndTimer <= 0f )
					{
						m_IsCulling = false;
						return;
					}
				}
				
				m_MainChr.GetDitherFadeAnm.IsForceFade = true;
				m_MainChr.GetDitherFadeAnm.ChangeCulling( 1f );
			}
		}

	}
}
