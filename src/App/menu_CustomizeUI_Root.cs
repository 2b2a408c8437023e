/*
 * Runs a multi-page character customization menu. Button and slider callbacks change indices and
 * scale values held on this component. Each change is pushed to the character through
 * AvatarScaleCtrl (body scales), AvatarMatCtrl (colors) or ChrModelCtrl (part requests), and the
 * matching label is rewritten as "index. showName". GoNextWindow and GoBackWindow choose a page
 * from whichever window is active, play a menu animation, record the page on m_random and tween
 * the character's parent. maleFemaleChange resets part indices, may swap the template, and starts
 * waitInit, which reapplies all stored values once the character reports IsInit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


namespace App
{
	public class menu_CustomizeUI_Root : MonoBehaviour {

		public List<PartsData_Object> m_Faces_M;
		public List<PartsData_Object> m_Faces_F;
		/// <summary>
		/// Hair entries for each sex, indexed by m_HairID. One index serves both lists, so
		/// maleFemaleChange resets it to 0 before the other list is read, because that list may be
		/// shorter.
		/// </summary>
		public List<PartsData_Object> m_Hairs_M;
		public List<PartsData_Object> m_Hairs_F;

		/// <summary>
		/// Accessory entries indexed by m_acc1ID and m_acc2ID. Besides a part name and a label,
		/// each entry's use2Color flag decides whether setColorNum_acc shows the one-color or the
		/// two-color panel.
		/// </summary>
		public List<PartsData_Object2Color> m_Accs_M;
		public List<PartsData_Object2Color> m_Accs_F;
		/// <summary>
		/// Top and bottom clothing entries, indexed by m_topPartsID and m_bottomPartsID. Their
		/// use2Color flag drives setColorNum_topBottom in the same way.
		/// </summary>
		public List<PartsData_Object2Color> m_Top_M;
		public List<PartsData_Object2Color> m_Top_F;
		public List<PartsData_Object2Color> m_Down_M;
		public List<PartsData_Object2Color> m_Down_F;

		/// <summary>
		/// This one palette serves hair, eye, top, bottom and accessory colors. Those color indices
		/// therefore stay valid across a sex change, and maleFemaleChange does not reset them.
		/// </summary>
		public List<PartsData_Color> m_CmnColors;	// 基本カラーデータ
		public List<PartsData_Color> m_SkinColors;	// スキンカラーデータ

		/// <summary>
		/// Index into m_SkinColors. Awake sets it to 0, and a sex change leaves it as it is.
		/// </summary>
		public int m_SkinColorID ;
		public Text m_SkinColorText;

		public int m_HairID;
		public Text m_HairText;
		public int m_HairColorID;
		public Text m_HairColorText;

		public int m_EyeColorID;
		public Text m_EyeColorText;

		/// <summary>
		/// A feeds the TOP_1 slot and is shown on both the one-color label and the first two-color
		/// label. B feeds TOP_2 and appears only on the second two-color label. The Down fields
		/// follow the same pattern with BOTTOM_1 and BOTTOM_2.
		/// </summary>
		public int m_UpColorIDA;
		public int m_UpColorIDB;
		public Text m_UpColorText;
		public Text m_UpColorText_2color1;
		public Text m_UpColorText_2color2;

		public int m_DownColorIDA;
		public int m_DownColorIDB;
		public Text m_DownColorText;
		public Text m_DownColorText_2color1;
		public Text m_DownColorText_2color2;

		public Text m_TopText;
		public Text m_BottomText;

		/// <summary>
		/// Indices into the male or female list chosen by m_isMale. The selected parts go to
		/// ChrModelCtrl.RequestParts slot 5 (top) and slot 2 (bottom).
		/// </summary>
		public int m_topPartsID;
		public int m_bottomPartsID;

		/// <summary>
		/// m_acc1ID picks the accessory part for RequestParts slot 0. m_acc1IDA and m_acc1IDB are
		/// its two color indices into m_CmnColors (ACCES_1_1 and ACCES_1_2). The acc2 fields mirror
		/// this and use slot 1.
		/// </summary>
		public int m_acc1ID;
		public int m_acc1IDA;
		public int m_acc1IDB;
		public Text m_acc1Text;
		public Text m_acc1Text_1color;
		public Text m_acc1Text_2color1;
		public Text m_acc1Text_2color2;

		public int m_acc2ID;
		public int m_acc2IDA;
		public int m_acc2IDB;
		public Text m_acc2Text;
		public Text m_acc2Text_1color;
		public Text m_acc2Text_2color1;
		public Text m_acc2Text_2color2;

		/// <summary>
		/// Character being customized. All scale, color and part changes go through components
		/// found under it. Page transitions tween its parent transform, not the character itself.
		/// </summary>
		public CharacterCreate m_CustomChr ;
		public Animator m_CustomChrAnimator;
		
		/// <summary>
		/// maleFemaleChange compares m_CustomChrAnimator.avatar with these two to tell which sex is
		/// loaded at the moment.
		/// </summary>
		public Avatar m_maleAvatar;
		public Avatar m_famaleAvatar;

		/// <summary>
		/// GoNextWindow and GoBackWindow test these in order, and the first active one decides the
		/// transition. When none of the windows tested is active, the method falls back to its last
		/// branch.
		/// </summary>
		public GameObject m_CustomizeWindow00 ;
		public GameObject m_CustomizeWindow01 ;
		public GameObject m_CustomizeWindow02 ;
		public GameObject m_CustomizeWindow03 ;
		public Animator m_Animator ;
		public Animator m_PopUpWindow00_Animator ;

		[HideInInspector]
		public bool m_isMale;
		[HideInInspector]
		public bool m_debugScale;

		public GameObject m_DetailText;
		/// <summary>
		/// The height slider's share of each limb scale, (1 - v) * heightRate_*. These start at 0,
		/// so before the first heightChange the limb scales come from weight alone.
		/// </summary>
		private float _heightRate_Arm;
		private float _heightRate_Hip;
		private float _heightRate_Waist;
		private float _heightRate_Leg;
		/// <summary>
		/// Inspector coefficients. headScaleRate and heightRate_* set how much a height value below
		/// 1 raises the head and limb scales. weightRate_* sets how far a weight value's step away
		/// from 1 is amplified.
		/// </summary>
		public float headScaleRate = 1.0f;
		public float heightRate_Arm = 1.0f;
		public float heightRate_Hip = 1.0f;
		public float heightRate_Waist = 1.0f;
		public float heightRate_Leg = 1.0f;
		public float weightRate_Arm = 1.0f;
		public float weightRate_Hip = 1.0f;
		public float weightRate_Waist = 1.0f;
		public float weightRate_Leg = 1.0f;
		/// <summary>
		/// The weight slider's share of each limb scale. Starting these at 1 means every limb scale
		/// is 1 before either slider has moved.
		/// </summary>
		private float _weightRate_Arm = 1.0f;
		private float _weightRate_Hip = 1.0f;
		private float _weightRate_Waist = 1.0f;
		private float _weightRate_Leg = 1.0f;
		/// <summary>
		/// Final scales that ScaleAllSet writes into AvatarScaleCtrl.ScaleData. The page
		/// transitions also read m_Scale_Base to work out the tween height.
		/// </summary>
		public float m_Scale_Base = 1;
		public float m_Scale_Head = 1;
		public float m_Scale_Arm = 1;
		public float m_Scale_Hip = 1;
		public float m_Scale_Waist = 1;
		public float m_Scale_Leg = 1;
		public float m_Scale_Breast = 1;

		public menu_CustomizeUI_SetRandom m_random;
		public menu_SetChrTemplate m_chrtype;

		/// <summary>
		/// The page-1 tween height is (base height of the current sex * m_Scale_Base) *
		/// CamMoveHeightRate + CamMoveHeightHosei.
		/// </summary>
		public float Male_BaseHeight;
		public float Female_BaseHeight;
		public float CamMoveHeightRate;
		public float CamMoveHeightHosei;

		/// <summary>
		/// Panel pairs. setColorNum_topBottom and setColorNum_acc always set the two members of a
		/// pair to opposite states, so exactly one of each pair is left active.
		/// </summary>
		public GameObject topObj1Color;
		public GameObject topObj2Color;
		public GameObject bottomObj1Color;
		public GameObject bottomObj2Color;
		public GameObject acc1Obj1Color;
		public GameObject acc1Obj2Color;
		public GameObject acc2Obj1Color;
		public GameObject acc2Obj2Color;

		public List<menu_CustomizeUI_SelectUIChild> m_initSelect;		// ランダムで最初に選択状態になるものリスト
		/// <summary>
		/// maleFemaleChange sets m_isSelect to false on these and to true on m_initSelect,
		/// restoring the default selection state.
		/// </summary>
		public List<menu_CustomizeUI_SelectUIChild> m_initNoSelect;
		/// <summary>
		/// Each run starts as male with skin color 0. After these calls m_CustomizeWindow00 ends up
		/// inactive.
		/// </summary>
		private void Awake()
		{
			m_CustomizeWindow00.SetActive(true);
			m_CustomizeWindow00.SetActive(false);
			m_CustomizeWindow00.SetActive(false);

			m_isMale = true;
			m_SkinColorID = 0;
		}

		/// <summary>
		/// Every enable puts m_random back on page 0.
		/// </summary>
		private void OnEnable() { m_random.m_page = 0; }

		/// <summary>
		/// Moves forward one page. The active-window test picks the outgoing page, plays its
		/// "_next" clip, records the new page number on m_random, and tweens the character's parent
		/// over 0.4 s with easeOutExpo. The animator's isFirst flag is cleared first on every call.
		/// </summary>
		public void GoNextWindow()
		{
			m_CustomChr.GetComponent<Animator>().SetBool("isFirst", false);

			float _HeightHosei ;	// 高さによるカメラ移動位置ほせい

			// Example: Male_BaseHeight 1.6, m_Scale_Base 1.1, CamMoveHeightRate 0.5 and
			// CamMoveHeightHosei 0.2 give 1.6 * 1.1 * 0.5 + 0.2 = 1.08, so a larger base scale
			// places the character higher. Only the page 0 to 1 branch uses this value.
			if( m_isMale )
			{
				_HeightHosei = ( Male_BaseHeight * m_Scale_Base ) * CamMoveHeightRate + CamMoveHeightHosei ;
			}
			else
			{
				_HeightHosei = ( Female_BaseHeight * m_Scale_Base ) * CamMoveHeightRate + CamMoveHeightHosei ;
			}

			// Page 0 to 1 tweens position only, to fixed x and z with the scale-dependent y, and
			// leaves scale unchanged.
			if (m_CustomizeWindow00.activeSelf)
			{
				m_Animator.Play("MenuCustomize_00_next");
				m_random.m_page = 1;
				
				iTween.MoveTo( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", 1.271f, "y", _HeightHosei, "z", 2f, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));
			}
			else if (m_CustomizeWindow01.activeSelf)
			{
				// Page 1 to 2 returns scale to 1 and moves to a fixed position. The top and bottom
				// color panels are then matched to the chosen clothes.
				m_Animator.Play("MenuCustomize_01_next");
				m_random.m_page = 2;
				
				iTween.ScaleTo( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));
				iTween.MoveTo ( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", -0.29f, "y", -0.07f, "z", -0.359f, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));	
				setColorNum_topBottom();
			}
			else if (m_CustomizeWindow02.activeSelf)
			{
				// Page 2 to 3 makes the same reset, then matches the accessory color panels to the
				// selected accessories.
				m_Animator.Play("MenuCustomize_02_next");
				m_random.m_page = 3;
				iTween.ScaleTo( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));
				iTween.MoveTo ( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", -0.29f, "y", -0.07f, "z", -0.359f, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));	
				setColorNum_acc();
			}
			else
			{
				// Any other state counts as the last forward step and records page 4.
				m_Animator.Play("MenuCustomize_03_next");
				m_random.m_page = 4;
				iTween.ScaleTo( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));
				iTween.MoveTo ( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", -0.29f, "y", -0.07f, "z", -0.359f, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));	
			}
		}

		/// <summary>
		/// For each accessory slot on its own, shows the two-color panel when the selected entry's
		/// use2Color is true, and the one-color panel otherwise. The entry is read from m_Accs_M or
		/// m_Accs_F according to m_isMale, so m_acc1ID and m_acc2ID must be in range for that list.
		/// </summary>
		void setColorNum_acc()
		{
			if(m_isMale)
			{
				if ( m_Accs_M[m_acc1ID].use2Color == true )
				{
					acc1Obj1Color.SetActive(false);
					acc1Obj2Color.SetActive(true);
				}
				else
				{
					acc1Obj1Color.SetActive(true);
					acc1Obj2Color.SetActive(false);
				}

				if ( m_Accs_M[m_acc2ID].use2Color == true )
				{
					acc2Obj1Color.SetActive(false);
					acc2Obj2Color.SetActive(true);
				}
				else
				{
					acc2Obj1Color.SetActive(true);
					acc2Obj2Color.SetActive(false);
				}
			}
			else
			{
				if ( m_Accs_F[m_acc1ID].use2Color == true )
				{
					acc1Obj1Color.SetActive(false);
					acc1Obj2Color.SetActive(true);
				}
				else
				{
					acc1Obj1Color.SetActive(true);
					acc1Obj2Color.SetActive(false);
				}

				if ( m_Accs_F[m_acc2ID].use2Color == true )
				{
					acc2Obj1Color.SetActive(false);
					acc2Obj2Color.SetActive(true);
				}
				else
				{
					acc2Obj1Color.SetActive(true);
					acc2Obj2Color.SetActive(false);
				}
			}
		}
		/// <summary>
		/// Same switch for tops and bottoms. The top and bottom panels are chosen independently
		/// from the entries at m_topPartsID and m_bottomPartsID.
		/// </summary>
		void setColorNum_topBottom()
		{
			if(m_isMale)
			{
				if ( m_Top_M[m_topPartsID].use2Color == true )
				{
					topObj1Color.SetActive(false);
					topObj2Color.SetActive(true);
				}
				else
				{
					topObj1Color.SetActive(true);
					topObj2Color.SetActive(false);
				}

				if ( m_Down_M[m_bottomPartsID].use2Color == true )
				{
					bottomObj1Color.SetActive(false);
					bottomObj2Color.SetActive(true);
				}
				else
				{
					bottomObj1Color.SetActive(true);
					bottomObj2Color.SetActive(false);
				}
			}
			else
			{
				if ( m_Top_F[m_topPartsID].use2Color == true )
				{
					topObj1Color.SetActive(false);
					topObj2Color.SetActive(true);
				}
				else
				{
					topObj1Color.SetActive(true);
					topObj2Color.SetActive(false);
				}

				if ( m_Down_F[m_bottomPartsID].use2Color == true )
				{
					bottomObj1Color.SetActive(false);
					bottomObj2Color.SetActive(true);
				}
				else
				{
					bottomObj1Color.SetActive(true);
					bottomObj2Color.SetActive(false);
				}
			}
		}



		/// <summary>
		/// Mirror of GoNextWindow. It plays the outgoing page's "_back" clip, records the page one
		/// lower and runs the same kind of tweens. Returning to page 1 restores the scale-dependent
		/// height tween.
		/// </summary>
		public void GoBackWindow()
		{
			m_CustomChr.GetComponent<Animator>().SetBool("isFirst", false);

			float _HeightHosei ;	// 高さによるカメラ移動位置ほせい

			if( m_isMale )
			{
				_HeightHosei = ( Male_BaseHeight * m_Scale_Base ) * CamMoveHeightRate + CamMoveHeightHosei ;
			}
			else
			{
				_HeightHosei = ( Female_BaseHeight * m_Scale_Base ) * CamMoveHeightRate + CamMoveHeightHosei ;
			}

			if (m_CustomizeWindow01.activeSelf) 
			{
				m_Animator.Play("MenuCustomize_01_back");
				m_random.m_page = 0;
				iTween.ScaleTo( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));
				iTween.MoveTo ( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", -0.29f, "y", -0.07f, "z", -0.359f, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));	
			}
			else if (m_CustomizeWindow02.activeSelf)
			{
				m_Animator.Play("MenuCustomize_02_back");
				m_random.m_page = 1;

				iTween.MoveTo( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", 1.271f, "y", _HeightHosei, "z", 2f, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));
			}
			else if (m_CustomizeWindow03.activeSelf)
			{
				// From page 3 back to page 2, the top and bottom panels are refreshed for the page
				// being shown again.
				m_Animator.Play("MenuCustomize_03_back");
				m_random.m_page = 2;
				iTween.ScaleTo( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));
				iTween.MoveTo ( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", -0.29f, "y", -0.07f, "z", -0.359f, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));	
				setColorNum_topBottom();
			}
			else
			{
				// Fallback branch: plays MenuCustomize_04_back and records page 3. The accessory
				// panels are refreshed before the clip starts.
				setColorNum_acc();
				m_Animator.Play("MenuCustomize_04_back");
				m_random.m_page = 3;
				iTween.ScaleTo( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));
				iTween.MoveTo ( m_CustomChr.transform.parent.gameObject, iTween.Hash ("x", -0.29f, "y", -0.07f, "z", -0.359f, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));	
			}
		}

		/// <summary>
		/// true plays the popup's open motion and false plays its close motion. No state is kept
		/// here.
		/// </summary>
		public void PoPUpWindow00Ctrl(bool isOpen)
		{
			if(isOpen)
			{
				m_PopUpWindow00_Animator.Play("MenuCustomizePopUp_open_mot");
			}
			else
			{
				m_PopUpWindow00_Animator.Play("MenuCustomizePopUp_close_mot");
			}
		}


		/// <summary>
		/// Copies the toggle's state into m_debugScale.
		/// </summary>
		public void debugChange(Toggle toggle)
		{
			if(toggle.isOn == true)
			{
				m_debugScale = true;
			}
			else
			{
				m_debugScale = false;
			}
		}

		/// <summary>
		/// Part indices and selection flags are reset first, because the same indices are reused
		/// for the other sex's lists. The template is swapped only when the animator's avatar
		/// belongs to the other sex. Choosing the current sex again keeps the model, but still
		/// resets parts and reruns waitInit.
		/// </summary>
		public void maleFemaleChange(bool isMale)
		{
			m_topPartsID = 0;
			m_bottomPartsID = 0;
			m_acc1ID = 0;
			m_acc2ID = 0;
			m_HairID = 0;
			foreach(menu_CustomizeUI_SelectUIChild data in m_initSelect)
			{
				data.m_isSelect = true;
			}
			foreach(menu_CustomizeUI_SelectUIChild data in m_initNoSelect)
			{
				data.m_isSelect = false;
			}

			if(isMale == false)
			{
				if(m_CustomChrAnimator.avatar == m_maleAvatar)
				{
					// 女性セット
					m_CustomChr.m_TemplateName = "CustomGirl";
					// The template name must be set before SetupTemplateData, which rebuilds the
					// character from it. waitInit then waits for IsInit before applying anything.
					m_CustomChr.SetupTemplateData() ;

					m_isMale = false;
				}
			}
			else
			{
				if(m_CustomChrAnimator.avatar == m_famaleAvatar)
				{
					// 男性セット
					m_CustomChr.m_TemplateName = "CustomGuy";
					m_CustomChr.SetupTemplateData() ;
					m_isMale = true;
				}
			}

			// The coroutine is started by its name as a string, so renaming waitInit breaks this
			// call without a compile error.
			StartCoroutine("waitInit");
		}

		/// <summary>
		/// Moves the character to y -1000 so the rebuild is out of view. It waits at least one
		/// frame, then waits until CharacterCreate.IsInit is true. After that it reapplies every
		/// stored value, refreshes m_chrtype, plays Jump_fall and returns the character to the
		/// local origin. If IsInit never becomes true, the character stays at y -1000.
		/// </summary>
		IEnumerator waitInit()
		{
			m_CustomChr.transform.localPosition = new Vector3(0 ,-1000 ,0);

//			ここで待ち時間
			yield return 0 ;
			while(m_CustomChr.GetComponent<CharacterCreate>().IsInit == false)
			{
				yield return 0 ;
			}

			// Scales are applied first, then colors and labels. Each *Set method only pushes the
			// current index again and never moves it.
			ScaleAllSet();

			skinColorSet();
			
			hairSet();
			hairColorSet();
			
			eyeColorSet();

 			// topSet, bottomSet, hairSet, acc1Set and acc2Set rewrite labels only and do not write
 			// RequestParts.
 			topSet();
			bottomSet();

			upColorSetA()	;
  			upColorSetB()	;
			downColorSetA()	;
  			downColorSetB()	;

  			acc1Set();
  			acc2Set();
			acc1ColorSetA()	;
 			acc1ColorSetB()	;
			acc2ColorSetA()	;
 			acc2ColorSetB()	;

			m_chrtype.typeSet();

			m_CustomChr.GetComponent<Animator>().Play("Jump_fall");
			m_CustomChr.transform.localPosition = new Vector3(0 ,0 ,0);
		}

		/// <summary>
		/// Writes all seven m_Scale_* values and calls Apply once. Every slider callback ends here,
		/// so the whole set is rewritten even when only one value changed. The waist value goes to
		/// the SPINE entry.
		/// </summary>
		public void ScaleAllSet()
		{
			// スケールセット
			AvatarScaleCtrl chrScale = m_CustomChr.GetComponentInChildren<AvatarScaleCtrl>() ;
			chrScale.ScaleData[ AvatarScaleCtrl.eKind.BASE  ] = m_Scale_Base;
			chrScale.ScaleData[ AvatarScaleCtrl.eKind.HEAD  ] = m_Scale_Head; 
			chrScale.ScaleData[ AvatarScaleCtrl.eKind.ARMS  ] = m_Scale_Arm;
			chrScale.ScaleData[ AvatarScaleCtrl.eKind.HIP   ] = m_Scale_Hip; 
			chrScale.ScaleData[ AvatarScaleCtrl.eKind.SPINE ] = m_Scale_Waist; 
			chrScale.ScaleData[ AvatarScaleCtrl.eKind.LEGS  ] = m_Scale_Leg;
			chrScale.ScaleData[ AvatarScaleCtrl.eKind.BREAST  ] = m_Scale_Breast;
			chrScale.Apply();
		}
//--------------------------------------------------------------------------------------
//
//	身長体重
//
//--------------------------------------------------------------------------------------
		public void heightChange(Slider slider)
		{
			m_DetailText.SetActive(false);
			m_Scale_Base = slider.value;
			m_Scale_Head = 1 + (1 - slider.value) * headScaleRate;
			_heightRate_Arm = (1 - slider.value) * heightRate_Arm;
			_heightRate_Hip = (1 - slider.value) * heightRate_Hip;
			_heightRate_Waist = (1 - slider.value) * heightRate_Waist;
			_heightRate_Leg = (1 - slider.value) * heightRate_Leg;
			m_Scale_Arm  = _weightRate_Arm + _heightRate_Arm;
			m_Scale_Hip   = _weightRate_Hip+ _heightRate_Hip;
			m_Scale_Waist = _weightRate_Waist+ _heightRate_Waist;
			m_Scale_Leg  = _weightRate_Leg + _heightRate_Leg;

			ScaleAllSet();
		}
		/// <summary>
		/// Each limb's weight share is v + weightRate_* * (v - 1), so v = 1 always gives 1.
		/// Example: v 1.2 with weightRate_Arm 0.5 gives 1.2 + 0.1 = 1.3. Adding the stored height
		/// share lets the two sliders be moved in any order. Base and head are not touched.
		/// </summary>
		public void weightChange(Slider slider)
		{
			m_DetailText.SetActive(false);
			_weightRate_Arm = slider.value + weightRate_Arm * (slider.value-1);
			_weightRate_Hip = slider.value + weightRate_Hip * (slider.value-1);
			_weightRate_Waist = slider.value + weightRate_Waist * (slider.value-1);
			_weightRate_Leg = slider.value + weightRate_Leg * (slider.value-1);
			m_Scale_Arm  = _weightRate_Arm + _heightRate_Arm;
			m_Scale_Hip   = _weightRate_Hip+ _heightRate_Hip;
			m_Scale_Waist = _weightRate_Waist+ _heightRate_Waist;
			m_Scale_Leg  = _weightRate_Leg + _heightRate_Leg;

			ScaleAllSet();
		}
		/// <summary>
		/// Sets breast scale straight from the slider. Unlike the other detail sliders, it leaves
		/// m_DetailText as it is.
		/// </summary>
		public void breastChange(Slider slider)
		{
			m_Scale_Breast = slider.value;

			ScaleAllSet();
		}

		
		/// <summary>
		/// Each detail slider sets one scale directly and shows m_DetailText. A later heightChange
		/// overwrites base, head and the four limbs, and a later weightChange overwrites the four
		/// limbs.
		/// </summary>
		public void baseChange(Slider slider)
		{
			m_Scale_Base = slider.value;

			ScaleAllSet();
			m_DetailText.SetActive(true);
		}

		public void headChange(Slider slider)
		{
			m_Scale_Head = slider.value;

			ScaleAllSet();
			m_DetailText.SetActive(true);
		}

		public void waistChange(Slider slider)
		{
			m_Scale_Waist = slider.value;

			ScaleAllSet();
			m_DetailText.SetActive(true);
		}

		public void hipChange(Slider slider)
		{
			m_Scale_Hip = slider.value;

			ScaleAllSet();
			m_DetailText.SetActive(true);
		}

		public void armChange(Slider slider)
		{
			m_Scale_Arm = slider.value;

			ScaleAllSet();
			m_DetailText.SetActive(true);
		}

		public void legChange(Slider slider)
		{
			m_Scale_Leg = slider.value;

			ScaleAllSet();
			m_DetailText.SetActive(true);
		}


		//--------------------------------------------------------------------------------------
		//
		//	肌の色
		//
		//--------------------------------------------------------------------------------------
		public void skinColorSet()
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>() ;
			matCtrl.ColorData[ AvatarMatCtrl.eColorKind.SKIN_1 ] = m_SkinColors[m_SkinColorID].m_Color;	
			m_SkinColorText.text = m_SkinColorID + ". " +  m_SkinColors[m_SkinColorID].m_showName;
			matCtrl.Apply();
		}
		
		/// <summary>
		/// Steps the index by one with wrap-around. With 5 colors, 4 + 1 wraps to 0 and 0 - 1 wraps
		/// to 4. On an empty list the wrapped index is 0 or -1, and the list access throws.
		/// </summary>
		public void skinColorChange(bool isAdd)
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>();

			if(isAdd)
			{
				m_SkinColorID++;

				if(m_SkinColorID > (m_SkinColors.Count -1))
 					{m_SkinColorID = 0;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.SKIN_1 ] = m_SkinColors[m_SkinColorID].m_Color;	
			}
			else
			{
				m_SkinColorID--;

				if(m_SkinColorID < 0)
 					{m_SkinColorID = m_SkinColors.Count-1;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.SKIN_1 ] = m_SkinColors[m_SkinColorID].m_Color;	
			}
			
			m_SkinColorText.text = m_SkinColorID + ". " +  m_SkinColors[m_SkinColorID].m_showName;
			matCtrl.Apply();
		}

		//--------------------------------------------------------------------------------------
		//
		//	アクセサリ
		//
		//--------------------------------------------------------------------------------------
		public void acc1Set()
		{
			if(m_isMale)
			{ m_acc1Text.text = m_acc1ID + ". " + m_Accs_M[m_acc1ID].m_showName;}
			else
			{ m_acc1Text.text = m_acc1ID + ". " + m_Accs_F[m_acc1ID].m_showName;}
		}
		public void acc2Set()
		{
			if(m_isMale)
			{ m_acc2Text.text = m_acc2ID + ". " + m_Accs_M[m_acc2ID].m_showName;}
			else
			{ m_acc2Text.text = m_acc2ID + ". " + m_Accs_F[m_acc2ID].m_showName;}
		}

		/// <summary>
		/// Wraps m_acc1ID within the current sex's list and submits the part through acc1GoChange.
		/// It then picks the color panel again, since the new accessory's use2Color may differ.
		/// </summary>
		public void acc1Change(bool isAdd)
		{
			if(isAdd)
			{
				m_acc1ID++;

				if(m_isMale)
				{
					if(m_acc1ID > (m_Accs_M.Count -1))
	 					{m_acc1ID = 0;}
				}
				else
				{
					if(m_acc1ID > (m_Accs_F.Count -1))
	 					{m_acc1ID = 0;}
				}
			}
			else
			{
				m_acc1ID--;

				if(m_isMale)
				{
					if(m_acc1ID < 0)
	 					{m_acc1ID = m_Accs_M.Count-1;}
				}
				else
				{
					if(m_acc1ID < 0)
	 					{m_acc1ID = m_Accs_F.Count-1;}
				}
			}
			
			acc1GoChange();
			setColorNum_acc();
		}

		/// <summary>
		/// Same as acc1Change for the second accessory slot, using m_acc2ID.
		/// </summary>
		public void acc2Change(bool isAdd)
		{
			if(isAdd)
			{
				m_acc2ID++;

				if(m_isMale)
				{
					if(m_acc2ID > (m_Accs_M.Count -1))
	 					{m_acc2ID = 0;}
				}
				else
				{
					if(m_acc2ID > (m_Accs_F.Count -1))
	 					{m_acc2ID = 0;}
				}
			}
			else
			{
				m_acc2ID--;

				if(m_isMale)
				{
					if(m_acc2ID < 0)
	 					{m_acc2ID = m_Accs_M.Count-1;}
				}
				else
				{
					if(m_acc2ID < 0)
	 					{m_acc2ID = m_Accs_F.Count-1;}
				}
			}
			
			acc2GoChange();

			setColorNum_acc();
		}

		/// <summary>
		/// Writes the part name and the ACC kind into RequestParts slot 0, then calls
		/// SetupPartsRequest so ChrModelCtrl acts on the filled slot. The slot must be written
		/// before that call.
		/// </summary>
		public void acc1GoChange()
		{
			if(m_isMale)
			{
				m_acc1Text.text = m_acc1ID + ". " + m_Accs_M[m_acc1ID].m_showName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[0].m_Name = m_Accs_M[m_acc1ID].m_partsName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[0].m_Kind = ChrDefine.ePart.ACC;
			}
			else
			{ 
				m_acc1Text.text = m_acc1ID + ". " + m_Accs_F[m_acc1ID].m_showName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[0].m_Name = m_Accs_F[m_acc1ID].m_partsName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[0].m_Kind = ChrDefine.ePart.ACC;
			}
			m_CustomChr.GetComponentInChildren<ChrModelCtrl>().SetupPartsRequest();
		}

		/// <summary>
		/// Same as acc1GoChange but uses RequestParts slot 1, which is kept separate from the first
		/// accessory's slot 0.
		/// </summary>
		public void acc2GoChange()
		{
			if(m_isMale)
			{
				m_acc2Text.text = m_acc2ID + ". " + m_Accs_M[m_acc2ID].m_showName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[1].m_Name = m_Accs_M[m_acc2ID].m_partsName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[1].m_Kind = ChrDefine.ePart.ACC;
			}
			else
			{ 
				m_acc2Text.text = m_acc2ID + ". " + m_Accs_F[m_acc2ID].m_showName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[1].m_Name = m_Accs_F[m_acc2ID].m_partsName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[1].m_Kind = ChrDefine.ePart.ACC;
			}
			m_CustomChr.GetComponentInChildren<ChrModelCtrl>().SetupPartsRequest();
		}
		
		//--------------------------------------------------------------------------------------
		//
		//	ヘアスタイル
		//
		//--------------------------------------------------------------------------------------
		public void hairSet()
		{
			if(m_isMale)
			{ m_HairText.text = m_HairID + ". " +  m_Hairs_M[m_HairID].m_showName;}
			else
			{ m_HairText.text = m_HairID + ". " +  m_Hairs_F[m_HairID].m_showName;}
		}

		/// <summary>
		/// Wraps m_HairID within the current sex's hair list, then sends the result through
		/// hairGoChange.
		/// </summary>
		public void hairChange(bool isAdd)
		{
			if(isAdd)
			{
				m_HairID++;

				if(m_isMale)
				{
					if(m_HairID > (m_Hairs_M.Count -1))
	 					{m_HairID = 0;}
				}
				else
				{
					if(m_HairID > (m_Hairs_F.Count -1))
	 					{m_HairID = 0;}
				}
			}
			else
			{
				m_HairID--;

				if(m_isMale)
				{
					if(m_HairID < 0)
	 					{m_HairID = m_Hairs_M.Count-1;}
				}
				else
				{
					if(m_HairID < 0)
	 					{m_HairID = m_Hairs_F.Count-1;}
				}
			}
			
			hairGoChange();
		}

		/// <summary>
		/// Hair goes into RequestParts slot 4 with kind HAR, followed by SetupPartsRequest.
		/// </summary>
		public void hairGoChange()
		{
			if(m_isMale)
			{
				m_HairText.text = m_HairID + ". " +  m_Hairs_M[m_HairID].m_showName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[4].m_Name = m_Hairs_M[m_HairID].m_partsName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[4].m_Kind = ChrDefine.ePart.HAR;
			}
			else
			{ 	
				m_HairText.text = m_HairID + ". " +  m_Hairs_F[m_HairID].m_showName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[4].m_Name = m_Hairs_F[m_HairID].m_partsName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[4].m_Kind = ChrDefine.ePart.HAR;
			}
			m_CustomChr.GetComponentInChildren<ChrModelCtrl>().SetupPartsRequest();
		}

		//--------------------------------------------------------------------------------------
		//
		//	ヘアカラー
		//
		//--------------------------------------------------------------------------------------
		public void hairColorSet()
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>() ;
			matCtrl.ColorData[ AvatarMatCtrl.eColorKind.HAIR_1 ] = m_CmnColors[m_HairColorID].m_Color;	
			m_HairColorText.text = m_HairColorID + ". " +  m_CmnColors[m_HairColorID].m_showName;
			matCtrl.Apply();
		}

		/// <summary>
		/// Wraps over m_CmnColors, the palette shared with eye and clothing colors. Its size
		/// therefore bounds all of those indices.
		/// </summary>
		public void hairColorChange(bool isAdd)
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>();

			if(isAdd)
			{
				m_HairColorID++;

				if(m_HairColorID > (m_CmnColors.Count -1))
 					{m_HairColorID = 0;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.HAIR_1 ] = m_CmnColors[m_HairColorID].m_Color;	
			}
			else
			{
				m_HairColorID--;

				if(m_HairColorID < 0)
 					{m_HairColorID = m_CmnColors.Count-1;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.HAIR_1 ] = m_CmnColors[m_HairColorID].m_Color;	
			}
			
			m_HairColorText.text = m_HairColorID + ". " +  m_CmnColors[m_HairColorID].m_showName;
			matCtrl.Apply();
		}

		//--------------------------------------------------------------------------------------
		//
		//	目の色
		//
		//--------------------------------------------------------------------------------------
		public void eyeColorSet()
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>() ;
			matCtrl.ColorData[ AvatarMatCtrl.eColorKind.EYE_1 ] = m_CmnColors[m_EyeColorID].m_Color;	
			m_EyeColorText.text = m_EyeColorID + ". " +  m_CmnColors[m_EyeColorID].m_showName;
			matCtrl.Apply();
		}

		public void eyeColorChange(bool isAdd)
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>();

			if(isAdd)
			{
				m_EyeColorID++;

				if(m_EyeColorID > (m_CmnColors.Count -1))
 					{m_EyeColorID = 0;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.EYE_1 ] = m_CmnColors[m_EyeColorID].m_Color;	
			}
			else
			{
				m_EyeColorID--;

				if(m_EyeColorID < 0)
 					{m_EyeColorID = m_CmnColors.Count-1;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.EYE_1 ] = m_CmnColors[m_EyeColorID].m_Color;	
			}
			
			m_EyeColorText.text = m_EyeColorID + ". " +  m_CmnColors[m_EyeColorID].m_showName;
			matCtrl.Apply();
		}

		//--------------------------------------------------------------------------------------
		//
		//	上パーツ
		//
		//--------------------------------------------------------------------------------------
		public void topSet()
		{
			if(m_isMale)
			{ m_TopText.text = m_topPartsID + ". " + m_Top_M[m_topPartsID].m_showName;}
			else
			{ m_TopText.text = m_topPartsID + ". " + m_Top_F[m_topPartsID].m_showName;}
		}

		/// <summary>
		/// After the new top is submitted, the color panels are picked again, since use2Color can
		/// differ between entries.
		/// </summary>
		public void topChange(bool isAdd)
		{
			if(isAdd)
			{
				m_topPartsID++;

				if(m_isMale)
				{
					if(m_topPartsID > (m_Top_M.Count -1))
	 					{m_topPartsID = 0;}
				}
				else
				{
					if(m_topPartsID > (m_Top_F.Count -1))
	 					{m_topPartsID = 0;}
				}
			}
			else
			{
				m_topPartsID--;

				if(m_isMale)
				{
					if(m_topPartsID < 0)
	 					{m_topPartsID = m_Top_M.Count-1;}
				}
				else
				{
					if(m_topPartsID < 0)
	 					{m_topPartsID = m_Top_F.Count-1;}
				}
			}
			topGoChange();
			setColorNum_topBottom();
		}
		
		/// <summary>
		/// The top goes into RequestParts slot 5 with kind TOP, followed by SetupPartsRequest.
		/// </summary>
		public void topGoChange()
		{
			if(m_isMale)
			{
				m_TopText.text = m_topPartsID + ". " + m_Top_M[m_topPartsID].m_showName;

				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[5].m_Name = m_Top_M[m_topPartsID].m_partsName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[5].m_Kind = ChrDefine.ePart.TOP;
			}
			else
			{ 
				m_TopText.text = m_topPartsID + ". " + m_Top_F[m_topPartsID].m_showName;

				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[5].m_Name = m_Top_F[m_topPartsID].m_partsName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[5].m_Kind = ChrDefine.ePart.TOP;
			}
			m_CustomChr.GetComponentInChildren<ChrModelCtrl>().SetupPartsRequest();
		}

		//--------------------------------------------------------------------------------------
		//
		//	下パーツ
		//
		//--------------------------------------------------------------------------------------
		public void bottomSet()
		{
			if(m_isMale)
			{ m_BottomText.text = m_bottomPartsID + ". " + m_Down_M[m_bottomPartsID].m_showName;}
			else
			{ m_BottomText.text = m_bottomPartsID + ". " + m_Down_F[m_bottomPartsID].m_showName;}
		}

		/// <summary>
		/// Wraps within the current sex's bottom list, submits the part and picks the color panels
		/// again.
		/// </summary>
		public void bottomChange(bool isAdd)
		{
			if(isAdd)
			{
				m_bottomPartsID++;

				if(m_isMale)
				{
					if(m_bottomPartsID > (m_Down_M.Count -1))
	 					{m_bottomPartsID = 0;}
				}
				else
				{
					if(m_bottomPartsID > (m_Down_F.Count -1))
	 					{m_bottomPartsID = 0;}
				}
			}
			else
			{
				m_bottomPartsID--;

				if(m_isMale)
				{
					if(m_bottomPartsID < 0)
	 					{m_bottomPartsID = m_Down_M.Count-1;}
				}
				else
				{
					if(m_bottomPartsID < 0)
	 					{m_bottomPartsID = m_Down_F.Count-1;}
				}
			}
			bottomGoChange();
			setColorNum_topBottom();
		}
		
		/// <summary>
		/// The bottom goes into RequestParts slot 2 with kind BTM, followed by SetupPartsRequest.
		/// </summary>
		public void bottomGoChange()
		{
			if(m_isMale)
			{
				m_BottomText.text = m_bottomPartsID + ". " + m_Down_M[m_bottomPartsID].m_showName;

				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[2].m_Name = m_Down_M[m_bottomPartsID].m_partsName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[2].m_Kind = ChrDefine.ePart.BTM;
			}
			else
			{ 
				m_BottomText.text = m_bottomPartsID + ". " + m_Down_F[m_bottomPartsID].m_showName;

				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[2].m_Name = m_Down_F[m_bottomPartsID].m_partsName;
				m_CustomChr.GetComponentInChildren<ChrModelCtrl>().RequestParts[2].m_Kind = ChrDefine.ePart.BTM;
			}
			m_CustomChr.GetComponentInChildren<ChrModelCtrl>().SetupPartsRequest();
		}

		//--------------------------------------------------------------------------------------
		//
		//	上側
		//
		//--------------------------------------------------------------------------------------
		public void upColorSetA()
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>() ;
			matCtrl.ColorData[ AvatarMatCtrl.eColorKind.TOP_1 ] = m_CmnColors[m_UpColorIDA].m_Color;	
			m_UpColorText.text = m_UpColorIDA + ". " +  m_CmnColors[m_UpColorIDA].m_showName;
			m_UpColorText_2color1.text = m_UpColorIDA + ". " +  m_CmnColors[m_UpColorIDA].m_showName;
			matCtrl.Apply();
		}


		/// <summary>
		/// Wraps m_UpColorIDA over m_CmnColors and keeps both A labels in step.
		/// </summary>
		public void upColorChangeA(bool isAdd)
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>();

			if(isAdd)
			{
				m_UpColorIDA++;

				if(m_UpColorIDA > (m_CmnColors.Count -1))
 					{m_UpColorIDA = 0;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.TOP_1 ] = m_CmnColors[m_UpColorIDA].m_Color;	
			}
			else
			{
				m_UpColorIDA--;

				if(m_UpColorIDA < 0)
 					{m_UpColorIDA = m_CmnColors.Count-1;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.TOP_1 ] = m_CmnColors[m_UpColorIDA].m_Color;	
			}
			
			m_UpColorText.text = m_UpColorIDA + ". " +  m_CmnColors[m_UpColorIDA].m_showName;
			m_UpColorText_2color1.text = m_UpColorIDA + ". " +  m_CmnColors[m_UpColorIDA].m_showName;
			matCtrl.Apply();
		}

		/// <summary>
		/// Color B appears only on the two-color panel, so only its second label is written.
		/// </summary>
		public void upColorSetB()
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>() ;
			matCtrl.ColorData[ AvatarMatCtrl.eColorKind.TOP_2 ] = m_CmnColors[m_UpColorIDB].m_Color;	
			m_UpColorText_2color2.text = m_UpColorIDB + ". " +  m_CmnColors[m_UpColorIDB].m_showName;
			matCtrl.Apply();
		}


		/// <summary>
		/// Wraps m_UpColorIDB over m_CmnColors and writes TOP_2.
		/// </summary>
		public void upColorChangeB(bool isAdd)
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>();

			if(isAdd)
			{
				m_UpColorIDB++;

				if(m_UpColorIDB > (m_CmnColors.Count -1))
 					{m_UpColorIDB = 0;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.TOP_2 ] = m_CmnColors[m_UpColorIDB].m_Color;	
			}
			else
			{
				m_UpColorIDB--;

				if(m_UpColorIDB < 0)
 					{m_UpColorIDB = m_CmnColors.Count-1;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.TOP_2 ] = m_CmnColors[m_UpColorIDB].m_Color;	
			}
			
			m_UpColorText_2color2.text = m_UpColorIDB + ". " +  m_CmnColors[m_UpColorIDB].m_showName;
			matCtrl.Apply();
		}

		//--------------------------------------------------------------------------------------
		//
		//	下側
		//
		//--------------------------------------------------------------------------------------
		public void downColorSetA()
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>() ;
			matCtrl.ColorData[ AvatarMatCtrl.eColorKind.BOTTOM_1 ] = m_CmnColors[m_DownColorIDA].m_Color;	
			m_DownColorText.text = m_DownColorIDA + ". " +  m_CmnColors[m_DownColorIDA].m_showName;
			m_DownColorText_2color1.text = m_DownColorIDA + ". " +  m_CmnColors[m_DownColorIDA].m_showName;
			matCtrl.Apply();
		}


		/// <summary>
		/// Wraps m_DownColorIDA over m_CmnColors and keeps both A labels in step.
		/// </summary>
		public void downColorChangeA(bool isAdd)
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>();

			if(isAdd)
			{
				m_DownColorIDA++;

				if(m_DownColorIDA > (m_CmnColors.Count -1))
 					{m_DownColorIDA = 0;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.BOTTOM_1 ] = m_CmnColors[m_DownColorIDA].m_Color;	
			}
			else
			{
				m_DownColorIDA--;

				if(m_DownColorIDA < 0)
 					{m_DownColorIDA = m_CmnColors.Count-1;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.BOTTOM_1 ] = m_CmnColors[m_DownColorIDA].m_Color;	
			}
			
			m_DownColorText.text = m_DownColorIDA + ". " +  m_CmnColors[m_DownColorIDA].m_showName;
			m_DownColorText_2color1.text = m_DownColorIDA + ". " +  m_CmnColors[m_DownColorIDA].m_showName;
			matCtrl.Apply();
		}

		/// <summary>
		/// Bottom color B feeds BOTTOM_2 and only the second two-color label.
		/// </summary>
		public void downColorSetB()
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>() ;
			matCtrl.ColorData[ AvatarMatCtrl.eColorKind.BOTTOM_2 ] = m_CmnColors[m_DownColorIDB].m_Color;	
			m_DownColorText_2color2.text = m_DownColorIDB + ". " +  m_CmnColors[m_DownColorIDB].m_showName;
			matCtrl.Apply();
		}


		/// <summary>
		/// Wraps m_DownColorIDB over m_CmnColors and writes BOTTOM_2.
		/// </summary>
		public void downColorChangeB(bool isAdd)
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>();

			if(isAdd)
			{
				m_DownColorIDB++;

				if(m_DownColorIDB > (m_CmnColors.Count -1))
 					{m_DownColorIDB = 0;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.BOTTOM_2 ] = m_CmnColors[m_DownColorIDB].m_Color;	
			}
			else
			{
				m_DownColorIDB--;

				if(m_DownColorIDB < 0)
 					{m_DownColorIDB = m_CmnColors.Count-1;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.BOTTOM_2 ] = m_CmnColors[m_DownColorIDB].m_Color;	
			}
			
			m_DownColorText_2color2.text = m_DownColorIDB + ". " +  m_CmnColors[m_DownColorIDB].m_showName;
			matCtrl.Apply();
		}

		//--------------------------------------------------------------------------------------
		//
		//	アクセサリ
		//
		//--------------------------------------------------------------------------------------
		public void acc1ColorSetA()
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>() ;
			matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_1_1 ] = m_CmnColors[m_acc1IDA].m_Color;	
			m_acc1Text_1color.text = m_acc1IDA + ". " +  m_CmnColors[m_acc1IDA].m_showName;
			m_acc1Text_2color1.text = m_acc1IDA + ". " +  m_CmnColors[m_acc1IDA].m_showName;

			setColorNum_acc();

			matCtrl.Apply();
		}


		/// <summary>
		/// Wraps m_acc1IDA over m_CmnColors and updates ACCES_1_1 and both A labels.
		/// </summary>
		public void acc1ColorChangeA(bool isAdd)
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>();

			if(isAdd)
			{
				m_acc1IDA++;

				if(m_acc1IDA > (m_CmnColors.Count -1))
 					{m_acc1IDA = 0;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_1_1 ] = m_CmnColors[m_acc1IDA].m_Color;	
			}
			else
			{
				m_acc1IDA--;

				if(m_acc1IDA < 0)
 					{m_acc1IDA = m_CmnColors.Count-1;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_1_1 ] = m_CmnColors[m_acc1IDA].m_Color;	
			}
			
			m_acc1Text_1color.text = m_acc1IDA + ". " +  m_CmnColors[m_acc1IDA].m_showName;
			m_acc1Text_2color1.text = m_acc1IDA + ". " +  m_CmnColors[m_acc1IDA].m_showName;
			matCtrl.Apply();
		}

		/// <summary>
		/// Sets ACCES_1_2 from m_acc1IDB and writes only the second two-color label.
		/// </summary>
		public void acc1ColorSetB()
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>() ;
			matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_1_2 ] = m_CmnColors[m_acc1IDB].m_Color;	
			m_acc1Text_2color2.text = m_acc1IDB + ". " +  m_CmnColors[m_acc1IDB].m_showName;

			setColorNum_acc();
			matCtrl.Apply();
		}


		/// <summary>
		/// Wraps m_acc1IDB over m_CmnColors, then picks the panels again and applies.
		/// </summary>
		public void acc1ColorChangeB(bool isAdd)
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>();

			if(isAdd)
			{
				m_acc1IDB++;

				if(m_acc1IDB > (m_CmnColors.Count -1))
 					{m_acc1IDB = 0;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_1_2 ] = m_CmnColors[m_acc1IDB].m_Color;	
			}
			else
			{
				m_acc1IDB--;

				if(m_acc1IDB < 0)
 					{m_acc1IDB = m_CmnColors.Count-1;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_1_2 ] = m_CmnColors[m_acc1IDB].m_Color;	
			}
			
			m_acc1Text_2color2.text = m_acc1IDB + ". " +  m_CmnColors[m_acc1IDB].m_showName;

			setColorNum_acc();
			matCtrl.Apply();
		}
		/// <summary>
		/// Same as acc1ColorSetA for ACCES_2_1. Apply runs before the panel switch here, which
		/// makes no difference, since setColorNum_acc only toggles UI objects.
		/// </summary>
		public void acc2ColorSetA()
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>() ;
			matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_2_1 ] = m_CmnColors[m_acc2IDA].m_Color;	
			m_acc2Text_1color.text = m_acc2IDA + ". " +  m_CmnColors[m_acc2IDA].m_showName;
			m_acc2Text_2color1.text = m_acc2IDA + ". " +  m_CmnColors[m_acc2IDA].m_showName;

			matCtrl.Apply();
			setColorNum_acc();
		}


		/// <summary>
		/// Wraps m_acc2IDA over m_CmnColors and updates ACCES_2_1 and both A labels.
		/// </summary>
		public void acc2ColorChangeA(bool isAdd)
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>();

			if(isAdd)
			{
				m_acc2IDA++;

				if(m_acc2IDA > (m_CmnColors.Count -1))
 					{m_acc2IDA = 0;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_2_1 ] = m_CmnColors[m_acc2IDA].m_Color;	
			}
			else
			{
				m_acc2IDA--;

				if(m_acc2IDA < 0)
 					{m_acc2IDA = m_CmnColors.Count-1;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_2_1 ] = m_CmnColors[m_acc2IDA].m_Color;	
			}
			
			m_acc2Text_1color.text = m_acc2IDA + ". " +  m_CmnColors[m_acc2IDA].m_showName;
			m_acc2Text_2color1.text = m_acc2IDA + ". " +  m_CmnColors[m_acc2IDA].m_showName;

			setColorNum_acc();
			matCtrl.Apply();
		}

		/// <summary>
		/// Sets ACCES_2_2 from m_acc2IDB and writes only the second two-color label.
		/// </summary>
		public void acc2ColorSetB()
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>() ;
			matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_2_2 ] = m_CmnColors[m_acc2IDB].m_Color;	
			m_acc2Text_2color2.text = m_acc2IDB + ". " +  m_CmnColors[m_acc2IDB].m_showName;
			matCtrl.Apply();

			setColorNum_acc();
		}


		/// <summary>
		/// Wraps m_acc2IDB over m_CmnColors, then picks the panels again and applies.
		/// </summary>
		public void acc2ColorChangeB(bool isAdd)
		{
 			AvatarMatCtrl matCtrl = m_CustomChr.GetComponentInChildren<AvatarMatCtrl>();

			if(isAdd)
			{
				m_acc2IDB++;

				if(m_acc2IDB > (m_CmnColors.Count -1))
 					{m_acc2IDB = 0;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_2_2 ] = m_CmnColors[m_acc2IDB].m_Color;	
			}
			else
			{
				m_acc2IDB--;

				if(m_acc2IDB < 0)
 					{m_acc2IDB = m_CmnColors.Count-1;}

				matCtrl.ColorData[ AvatarMatCtrl.eColorKind.ACCES_2_2 ] = m_CmnColors[m_acc2IDB].m_Color;	
			}
			
			m_acc2Text_2color2.text = m_acc2IDB + ". " +  m_CmnColors[m_acc2IDB].m_showName;

			setColorNum_acc();
			matCtrl.Apply();
		}
	}
}
