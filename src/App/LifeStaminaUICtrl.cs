/*
 * Draws the main character's life, stamina and indication gauges each frame and keeps an
 * indication effect on the character's chest. Update first finds the main character through
 * CharacterManager and the camera's tilt-shift blur, returning early until both exist. getChr
 * resizes the life frame whenever LifeMax changes. Life is split into up to five stacked tiers of
 * m_maxlifeBar each, and stamina is coloured by whichever m_staminaPram range holds its rate. That
 * stamina level drives the blur and disables or dims the configured UI elements, while
 * CreateIndicationEft is called every frame with the indication rank to create, retune or destroy
 * the effect.
 */
namespace App
{
	using UnityEngine;
	using UnityEngine.UI;
	
	public class LifeStaminaUICtrl : MonoBehaviour
	{
		/// <summary>
		/// Base life value; Start doubles it into m_maxlifeBar, and getChr scales the life frame
		/// width against it.
		/// </summary>
		public float			m_maxlife;
		/// <summary>
		/// Life covered by one gauge tier, set once in Start as m_maxlife * 2, so changing
		/// m_maxlife later does not move it.
		/// </summary>
		private float			m_maxlifeBar;
		//ライフゲージ
		public Image			m_lifeGauge		= null;
		//ライフゲージ2段目
		public Image            m_lifeGauge2    = null;
		//ライフゲージ3段目
		public Image            m_lifeGauge3    = null;
		//ライフゲージ4段目
		public Image            m_lifeGauge4    = null;
		//ライフゲージ5段目
		public Image            m_lifeGauge5    = null;
		//スタミナゲージ
		public Image			m_staminaGauge	= null;
		//秘匿度ゲージ
		public Image			m_indicationGauge	= null;

		//秘匿度エフェクト
		public GameObject		m_indicationEffect	= null;
		//実質エフェクト
		private GameObject		m_setIndicationEffect= null;
		/// <summary>
		/// Animator and particle system of the spawned effect, cached at spawn and cleared together
		/// with it on level 0.
		/// </summary>
		private Animator		m_setIndicationAnm	= null;
		private ParticleSystem	m_setIndicationPtcl	= null;
		//エフェクトのマテリアル
		public Material			m_IndicationMaterial= null;
        //秘匿度UIカラー
        public Color[]			m_indicationColor;

		//ライフゲージ背景
		public Image            m_lifeGauge_frame  = null;
		//ライフゲージ背景2段目
		public Image            m_lifeGauge_frame2 = null;
		//スタミナゲージ背景
		public Image            m_staminaGauge_frame = null;

		//ライフゲージ枠サイズ
		public UIPramSettingLife[]  m_lifePram  = null;
		//スタミナゲージ枠サイズ
		public UIPramSetting[]      m_staminaPram   = null;

        //スタミナ低下時オフ要素
        public Image[]      staminaOffImages;
        /// <summary>
        /// Each *_HideLv array is read with the same counter as its element array; an entry of -1
        /// keeps that element enabled at every stamina level, otherwise the element is turned off
        /// once m_staminaType reaches that value.
        /// </summary>
        public int[]        staminaOffImages_HideLv;
        public Image[]      staminaAlphaImages;
        public int[]        staminaAlphaImages_HideLv;
        public Button[]     staminaOffButtons;
        public int[]        staminaOffButtons_HideLv;
        public Toggle[]     staminaOffToggle;
        public int[]        staminaOffToggle_HideLv;

        /// <summary>
        /// Default widths of the life frame and bar; getChr adds the matching *_Add amount per unit
        /// of LifeMax above m_maxlife, scaled by 100 / m_maxlife.
        /// </summary>
        public float        m_LifeFrameWidth_Def;
		public float        m_StaminaFrameWidth_Def;

        public float        m_LifeBarWidth_Def;
		public float        m_LifeFrameWidth_Add;
        public float        m_LifeBarWidth_Add;

		public float        stBai;
		public float        stBai2;

		public float        indBai;
		public float        indBai2;

		/// <summary>
		/// The second life frame width is the first frame's width * hpbackRate + hpbackRate2.
		/// </summary>
		public float        hpbackRate;
		public float        hpbackRate2;

        public float SpriteChangeRange;

		/// <summary>
		/// Countdown in seconds until Update re-runs getChr; reset to 2 each time it drops below
		/// zero.
		/// </summary>
		private float		m_CheckTime		= 2.0f;
		
		/// <summary>
		/// LifeRate last drawn; the tier fills are recomputed only when the current LifeRate
		/// differs from it.
		/// </summary>
		private float		m_oldLife;
		/// <summary>
		/// Index of the m_staminaPram entry chosen last; it keeps its old value when no range
		/// matches, and it selects the blur case and is compared with the HideLv thresholds.
		/// </summary>
		private int			m_staminaType;
 		/// <summary>
 		/// LifeMax the life frame was last sized for; a mismatch in Update triggers getChr.
 		/// </summary>
 		private float		m_localMaxLife;

		private CameraFilterPack_Blur_Tilt_Shift_Hole	m_StaminaBlur			= null;
		
		private CharacterCore m_MainChr					= null;

		/// <summary>
		/// Shader property ID cached in Start and used when setting the refraction strength on the
		/// indication material.
		/// </summary>
		int _RefractionPow;


		void Start () 
		{

			// Needs at least one entry in each of m_lifePram and m_staminaPram; entry 0 gives the
			// starting colours.
			m_lifeGauge.color				= m_lifePram[0].UIColor;
			m_staminaGauge.color			= m_staminaPram[0].UIColor;


			m_maxlifeBar					= m_maxlife * 2.0f;
			m_setIndicationEffect			= null;

			_RefractionPow					= Shader.PropertyToID("_RefractionPow");
		}


		/// <summary>
		/// プレイヤー情報の取得
		/// </summary>
		void getChr()
		{
			// Without a CharacterManager nothing is set, so Update keeps calling back here every
			// frame.
			if( null == LocalSystem<CharacterManager>.Instance ){
				return;
			}		
			GameObject tmpObj = 
				LocalSystem<CharacterManager>.Instance.MainCharacter;
			// If no main character exists yet, the fields keep their previous values.
			if( tmpObj != null ){
				m_MainChr		= tmpObj.GetComponent<CharacterCore>();
				m_localMaxLife	= m_MainChr.Status.LifeMax;

				// Above two tiers of life the width is capped at the value for 100 added units;
				// below, it grows linearly. With m_maxlife 100, LifeMax 150 gives Def + Add * 50
				// and LifeMax 200 gives Def + Add * 100, equal to the capped width, so the
				// branches meet at m_maxlifeBar. A LifeMax below m_maxlife makes the width smaller
				// than the default.
				if( m_localMaxLife > m_maxlifeBar ){
					m_lifeGauge_frame.rectTransform.sizeDelta = new Vector2(m_LifeFrameWidth_Def + (m_LifeFrameWidth_Add * 100.0f), m_lifeGauge_frame.rectTransform.sizeDelta.y);		
					m_lifeGauge.rectTransform.sizeDelta = new Vector2(m_LifeBarWidth_Def + (m_LifeBarWidth_Add * 100.0f), m_lifeGauge.rectTransform.sizeDelta.y);		
				}else{
					m_lifeGauge_frame.rectTransform.sizeDelta = new Vector2(m_LifeFrameWidth_Def + (m_LifeFrameWidth_Add * (m_localMaxLife - m_maxlife)) * (100f / m_maxlife), m_lifeGauge_frame.rectTransform.sizeDelta.y);
					m_lifeGauge.rectTransform.sizeDelta = new Vector2(m_LifeBarWidth_Def + (m_LifeBarWidth_Add * (m_localMaxLife - m_maxlife)) * (100f / m_maxlife), m_lifeGauge.rectTransform.sizeDelta.y);
				}

				// Sized from the first frame after it has been set, so it follows whichever branch
				// ran.
				m_lifeGauge_frame2.rectTransform.sizeDelta = new Vector2(m_lifeGauge_frame.rectTransform.sizeDelta.x * hpbackRate + hpbackRate2, m_lifeGauge_frame.rectTransform.sizeDelta.y);

			}
		}


		void getStaminaBlur()
		{
			if (Camera.main)
			{
				m_StaminaBlur = Camera.main.gameObject.GetComponent<CameraFilterPack_Blur_Tilt_Shift_Hole>();
			}
        }

	    // 被捕捉度エフェクトを作成する.
	    void CreateIndicationEft( int level, bool isHide )
        {
	        // Without the character there is no bone to attach to.
	        if (null == m_MainChr) {
		        return;
		    }

            //エフェクトはまだ無いならスポーン.かつ、レベル0以外は.
		    if( !m_setIndicationEffect && level != 0  ){

                //実質エフェクトのスポーン
                m_setIndicationEffect               = Instantiate(m_indicationEffect, Vector3.zero, Quaternion.identity) as GameObject;
                // localPosition is zeroed after AttachToBone, so it is relative to whatever parent
                // that call gives the effect.
                m_MainChr.AttachToBone              (HumanBodyBones.Chest, m_setIndicationEffect);
                m_setIndicationEffect.transform.localPosition   = Vector3.zero;

                //実質エフェクトの各パーツ
                m_setIndicationAnm                  = m_setIndicationEffect.GetComponent<Animator>();
                // On the spawning call the level settings below are not applied; they take effect
                // on the next call, which Update makes the following frame.
                m_setIndicationPtcl                 = m_setIndicationEffect.GetComponent<ParticleSystem>();

            //実質エフェクトはもう有り、かつ、レベル0が入ってきたら強制destory
            }else if( level == 0 ){

				// Level 0 with no effect present does nothing.
				if( m_setIndicationEffect ){
	                Destroy( m_setIndicationEffect );
	                m_setIndicationEffect   = null;
	                m_setIndicationAnm      = null;
	                m_setIndicationPtcl     = null;
				}

            //実質エフェクトはもう有り、かつ、レベル0以外では、次のレベルに備える
            }else{
                // Levels 1 to 3 raise the tint's red and alpha and the refraction and shorten the
                // particle lifetime; any other level leaves the effect unchanged. Update calls
                // this every frame, so the trigger is set again each frame while the level holds.
                if( level == 1 ){
                    m_setIndicationAnm.SetTrigger               ("S");
                    m_setIndicationPtcl.startLifetime           = 1.3f;
                    m_IndicationMaterial.color                  = new Color(1f,1f,1f,0.2f);
                    m_IndicationMaterial.SetFloat( _RefractionPow, 0.008f );
                }else if( level == 2 ){
                    m_setIndicationAnm.SetTrigger               ("M");
                    m_setIndicationPtcl.startLifetime           = 1.0f;
                    m_IndicationMaterial.color                  = new Color(1f,0.7f,0.7f,0.3f);
                            m_IndicationMaterial.SetFloat( _RefractionPow, 0.012f );
                }else if( level == 3 ){
                    m_setIndicationAnm.SetTrigger               ("L");
                    m_setIndicationPtcl.startLifetime           = 0.7f;
                    m_IndicationMaterial.color                  = new Color(1f,0.3f,0.3f,0.4f);
                    m_IndicationMaterial.SetFloat( _RefractionPow, 0.015f );
                }
            }

	        // Skipped only when no effect exists, so it also runs on the spawning call.
	        if(null != m_setIndicationAnm){
		        m_setIndicationAnm.SetBool("Hide", isHide);
	        }
        }

		void Update ()
		{


            //プレイヤー情報があるか確認し、なければプレイヤー情報取得に専念.
			if (null == m_MainChr) {
				// Each guard returns after its lookup, so gauges update only in frames where the
				// character, the current LifeMax and the blur are all in place.
				getChr();
				return;
			}

			//プレイヤーのライフが変更されたか確認
			if (m_localMaxLife != m_MainChr.Status.LifeMax){
				// Re-running getChr resizes the life frame for the new LifeMax; the gauges are
				// redrawn on the next frame.
				getChr();
				return;
			}
			//ブラーを取得していない場合は取得に専念
			if (m_StaminaBlur == null) 
			{
				getStaminaBlur ();
				return;
			}
			
			//2秒間隔でプレイヤー情報の検知
			if (m_CheckTime < 0.0f){
				// The periodic refresh picks up a replaced main character and reapplies the frame
				// sizes.
				getChr();
				m_CheckTime = 2.0f;
			}else{
				m_CheckTime -= Time.deltaTime;
			}
			
			//プレイヤーのライフ情報に更新が合ったら画面上のUIと同期をとる。
			if (m_oldLife != m_MainChr.Status.LifeRate){

				// All tiers are cleared first so only the tiers set below keep a fill.
				m_lifeGauge.fillAmount	= 0f;
				m_lifeGauge2.fillAmount	= 0f;
				m_lifeGauge3.fillAmount	= 0f;
				m_lifeGauge4.fillAmount	= 0f;
				m_lifeGauge5.fillAmount	= 0f;

				// With more than one tier of life, only the current tier and the one beneath it
				// get a fill; lower tiers stay at 0 and are hidden below. With m_maxlifeBar 200
				// and Life 450, the third branch sets tier 2 full and tier 3 to (450 - 400) / 200
				// = 0.25, leaving tier 1 empty.
				if( m_MainChr.Status.LifeMax > m_maxlifeBar ){
					if(m_MainChr.Status.Life < m_maxlifeBar){
						m_lifeGauge.fillAmount		= m_MainChr.Status.Life / m_maxlifeBar;
						m_lifeGauge.color			= m_lifePram[0].UIColor;
					}else if(m_MainChr.Status.Life < m_maxlifeBar * 2){
						m_lifeGauge.fillAmount		= 1f;
						m_lifeGauge.color			= m_lifePram[0].UIColor;
						m_lifeGauge2.fillAmount		= (m_MainChr.Status.Life - m_maxlifeBar)/ m_maxlifeBar;
						m_lifeGauge2.color			= m_lifePram[1].UIColor;
					}else if(m_MainChr.Status.Life < m_maxlifeBar * 3){
						m_lifeGauge2.fillAmount		= 1f;
						m_lifeGauge2.color			= m_lifePram[1].UIColor;
						m_lifeGauge3.fillAmount		= (m_MainChr.Status.Life - (m_maxlifeBar * 2))/ m_maxlifeBar;
						m_lifeGauge3.color			= m_lifePram[2].UIColor;
					}else if(m_MainChr.Status.Life < m_maxlifeBar * 4){
						m_lifeGauge3.fillAmount		= 1f;
						m_lifeGauge3.color			= m_lifePram[2].UIColor;
						m_lifeGauge4.fillAmount		= (m_MainChr.Status.Life - (m_maxlifeBar * 3))/ m_maxlifeBar;
						m_lifeGauge4.color			= m_lifePram[3].UIColor;
					}else{
						m_lifeGauge4.fillAmount		= 1f;
						m_lifeGauge4.color			= m_lifePram[3].UIColor;
						m_lifeGauge5.fillAmount		= (m_MainChr.Status.Life - (m_maxlifeBar * 4))/ m_maxlifeBar;
						m_lifeGauge5.color			= m_lifePram[4].UIColor;

					}
				}else{
					// A LifeMax within one tier uses the plain life rate on the first gauge.
					m_lifeGauge.fillAmount		= m_MainChr.Status.LifeRate;
					m_lifeGauge.color			= m_lifePram[0].UIColor;
				}
				
				
			}
			// Runs every frame: a gauge whose fill is exactly 0 is deactivated, and any other fill
			// shows it.
			if(m_lifeGauge.fillAmount == 0f){
					m_lifeGauge.gameObject.SetActive(false);
			}else{
					m_lifeGauge.gameObject.SetActive(true);
			}
			if(m_lifeGauge2.fillAmount == 0f){
					m_lifeGauge2.gameObject.SetActive(false);
			}else{
					m_lifeGauge2.gameObject.SetActive(true);
			}
			if(m_lifeGauge3.fillAmount == 0f){
					m_lifeGauge3.gameObject.SetActive(false);
			}else{
					m_lifeGauge3.gameObject.SetActive(true);
			}
			if(m_lifeGauge4.fillAmount == 0f){
					m_lifeGauge4.gameObject.SetActive(false);
			}else{
					m_lifeGauge4.gameObject.SetActive(true);
			}
			if(m_lifeGauge5.fillAmount == 0f){
					m_lifeGauge5.gameObject.SetActive(false);
			}else{
					m_lifeGauge5.gameObject.SetActive(true);
			}

            //秘匿度を一旦processと定義。
			int process = m_MainChr.Status.IndicationRank;
           
		    //レベルに応じた色調を適応する.
            if( process >= 0 && process < m_indicationColor.Length ) {
                m_indicationGauge.color = m_indicationColor[process];
            }
            // エフェクト生成処理
            CreateIndicationEft( process, m_MainChr.IsHide() );


            //最大秘匿度、現在秘匿度を個別で取得
            float maxRate= m_MainChr.Status.StaminaMax / 100f;
	        float rate;
	        if( m_MainChr.Status.Indication > m_MainChr.Status.IndicationMax ){
		        //最大秘匿度を超えた場合は現在秘匿度を参照.
                rate                                        = m_MainChr.Status.Indication / 100f;
                // Fill is Indication * 0.01 * indBai + indBai2; with indBai 1 and indBai2 0,
                // Indication 40 gives 0.4.
                m_indicationGauge.fillAmount				= m_MainChr.Status.Indication * 0.01f * indBai + indBai2;
	        }else{
                rate                                        = m_MainChr.Status.IndicationMax / 100f;
                m_indicationGauge.fillAmount				= m_MainChr.Status.Indication * 0.01f * indBai + indBai2;
	        }
            //ゲージの長さを最大スタミナに合わせて変更します。
			m_staminaGauge_frame.rectTransform.sizeDelta	= new Vector2( maxRate * m_StaminaFrameWidth_Def, m_staminaGauge_frame.rectTransform.sizeDelta.y);		
			// Widths scale with StaminaMax / 100: StaminaMax 150 makes the frame 1.5 times
			// m_StaminaFrameWidth_Def, and the bar uses stBai as the multiplier and stBai2 as the
			// offset.
			m_staminaGauge.rectTransform.sizeDelta			= new Vector2( maxRate * stBai + stBai2, m_staminaGauge.rectTransform.sizeDelta.y);		


			//スタミナ状態から何戦左か判断
			int checkCnt = 0;



            // While the animator's IsTired flag is set, the last m_staminaPram entry is used
            // whatever the rate, and the other entries' effects are left as they were.
            if (m_MainChr.Anmt.GetBool(ChrDefine.APROP.IsTired)) {
				m_staminaType = m_staminaPram.Length - 1;
				m_staminaGauge.fillAmount = m_MainChr.Status.StaminaRate;
				m_staminaGauge.color = m_staminaPram[m_staminaType].UIColor;
				if(m_staminaPram[m_staminaType].UIEffect)
                {
					if( !m_staminaPram[m_staminaType].UIEffect.activeSelf ){
						m_staminaPram[m_staminaType].UIEffect.SetActive( true );
					}
				}
			}else{
				m_staminaGauge.fillAmount = m_MainChr.Status.StaminaRate;

				// Ranges exclude their lower bound and include their upper one; if several match
				// the last wins, and if none matches m_staminaType keeps its previous value. With
				// ranges (0.5,1] and (0,0.5], a rate of 0.5 selects index 1.
				foreach (UIPramSetting prm in m_staminaPram){
					if( m_staminaGauge.fillAmount > prm.CheckRange.x && m_staminaGauge.fillAmount <= prm.CheckRange.y){

						m_staminaGauge.color	= prm.UIColor;
						m_staminaType			= checkCnt;

						if(prm.UIEffect){
							if( !prm.UIEffect.activeSelf ){
								prm.UIEffect.SetActive(true);		
							}
						}
					}else{
						if( prm.UIEffect)
						{
							if( prm.UIEffect.activeSelf ){
								prm.UIEffect.SetActive(false);		
							}
						}
					}
		            checkCnt++;
				}
			}

			// Level 0 blurs only when Life is exactly 0; any higher level keeps the blur on and
			// sizes it from stamina, so Stamina 0 gives 0.5 and Stamina 35 gives about 1.0.
			switch( m_staminaType ) {
                //通常時.
			case 0:
				if( m_MainChr.Status.Life == 0f ){
					m_StaminaBlur.enabled = true;
				}else{
					if( m_StaminaBlur.enabled ){
						m_StaminaBlur.enabled		= false;
					}
				}
				break;
			
                default:
					if( !m_StaminaBlur.enabled  ){
						m_StaminaBlur.enabled = true;
					}

					m_StaminaBlur.Size	=
						0.5f + m_MainChr.Status.Stamina * 0.01428f;
                    break;
			}

			// Stored after the redraw so the tier fills are recalculated only on the next LifeRate
			// change.
			m_oldLife = m_MainChr.Status.LifeRate;


			checkCnt = 0;
			// Null entries are skipped, and each property is written only when it would change.
			foreach( Image image in staminaOffImages ){
				if( null == image ){
					continue;
				}
				if( m_staminaType >= staminaOffImages_HideLv[checkCnt] && staminaOffImages_HideLv[checkCnt] != -1 ){
					if( image.raycastTarget ){
						image.raycastTarget = false;
					}
				}else{
					if(  !image.raycastTarget ){
						image.raycastTarget = true;
					}
				}
				checkCnt++;
			}

			checkCnt = 0;
			// Dimmed images get a fixed half-grey, half-transparent colour and are restored to
			// opaque white, so any other tint set on them is overwritten.
			foreach( Image image in staminaAlphaImages ){
				if( null == image ){
					continue;
				}
				if( m_staminaType >= staminaAlphaImages_HideLv[checkCnt] && staminaAlphaImages_HideLv[checkCnt] != -1 ){
					if( image.color != new Color( 0.5f,0.5f,0.5f,0.5f ) ){
						image.color = new Color( 0.5f,0.5f,0.5f,0.5f );
					}
				}else{
					if( image.color != new Color( 1f,1f,1f,1f ) ){
						image.color = new Color( 1f,1f,1f,1f );
					}
				}
				checkCnt++;
			}

			checkCnt = 0;
			// Buttons and toggles follow the same threshold rule through interactable.
			foreach( Button button in staminaOffButtons ){
				if( null == button ){
					continue;
				}
				if( m_staminaType >= staminaOffButtons_HideLv[checkCnt] && staminaOffButtons_HideLv[checkCnt] != -1 ){
					if( button.interactable ){
						button.interactable = false;
					}
				}else{
					if( !button.interactable ){
						button.interactable = true;
					}
				}
				checkCnt++;
			}

			checkCnt = 0;
			foreach( Toggle toggle in staminaOffToggle ){
				if( null == toggle ){
					continue;
				}
				if( m_staminaType >= staminaOffToggle_HideLv[checkCnt] && staminaOffToggle_HideLv[checkCnt] != -1 ){
					if( toggle.interactable ){
						toggle.interactable = false;
					}
				}else{
					if( !toggle.interactable ){
						toggle.interactable = true;
					}
				}
				checkCnt++;
			}

		}
	}	
}
