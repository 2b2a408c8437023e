/*
 * Shows a sponsor detail popup. Awake adds a UIPartsRoot, caches the animators, texts and icon
 * image found by child path, hooks the close buttons, reads the MstCase master table and hides the
 * object. PopIn resolves the sponsor's case, activates the object, fills the texts and icon from
 * the sponsor and case, and triggers the IN animation. PopOut triggers Out and, through a
 * coroutine serializer, later runs the stored out callback and deactivates the object. Icon
 * sprites are loaded from asset bundles, cached per icon name, and m_CurrentIconName decides
 * whether a load that finishes late may still change the image.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace App
{
	public class SponsorDetailPop : MonoBehaviour
	{
		/// <summary>
		/// Pairs a loaded asset bundle handle with the sprite built from its texture; one entry is
		/// cached per icon name.
		/// </summary>
		public class LoadIconInfo
		{
			public Zenlavan.AssetBundleHandleBase m_LoadedAB;
			public Sprite m_Sprite;
		}
		
		private Zenlavan.UIPartsRoot m_UIPartsRoot = null;

		private bool m_IsInteractable = false;
		public bool IsInteractable { get { return m_IsInteractable; } }
		
		private Zenlavan.SceneBase m_ParentScene = null;
		public void SetParentScene( Zenlavan.SceneBase scene ) { m_ParentScene = scene; }
		
		private Animator        m_PopAnim = null;
		private Animator 		m_PopUse5StarAnim = null;

		private Text 			m_PopName = null;
		private Image 			m_PopIcon = null;
		private Text			m_PopTC = null;
		private Text 			m_PopUnitNum = null;
		private Text			m_PopSRUnitNum = null;
		private Text 			m_PopRUnitNum = null;
		
		private Text			m_PopDescription = null;

		/// <summary>
		/// Sprite the icon Image had at Awake; shown while a load is pending and whenever icons are
		/// hidden.
		/// </summary>
		private Sprite			m_DefaultSprite = null;
		
		private MstCase 					m_MstCase = null;
		/// <summary>
		/// Icon cache keyed by icon name; this class never removes entries, so each stored bundle
		/// handle stays referenced for the popup's lifetime.
		/// </summary>
		private Dictionary<string, LoadIconInfo> m_LoadIconInfoDic = new Dictionary<string, LoadIconInfo>();
		/// <summary>
		/// Name the icon Image should currently show, or null when icons are hidden; LoadIcon
		/// compares against it before applying a finished sprite.
		/// </summary>
		private string m_CurrentIconName = null;

		/// <summary>
		/// The display flags are read in SetInfoSponsorDetailPop, so a change takes effect on the
		/// next PopIn.
		/// </summary>
		private bool m_IsIconDisp = true;
		public void SetIconDisp( bool b ){ m_IsIconDisp = b; }
		private bool m_IsNameDisp = true;
		public void SetNameDisp( bool b ){ m_IsNameDisp = b; }
		private bool m_IsDescriptionDisp = true;
		public void SetDescriptionDisp( bool b ){ m_IsDescriptionDisp = b; }


		/// <summary>
		/// Stored by PopIn and run by PopOut's last serializer step, just before the object is
		/// deactivated.
		/// </summary>
		private Action m_OutAct = null;

		/// <summary>
		/// Each lookup is null-checked, so a missing child leaves its field null and later updates
		/// to it are skipped; the popup starts inactive until PopIn.
		/// </summary>
		void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<Zenlavan.UIPartsRoot>();

			{
				Animator anim = m_UIPartsRoot.FindComponent<Animator>( "UI_Layout_POP_Sponsor" );
				if( anim != null ){ m_PopAnim = anim; }
				
				GameObject obj = m_UIPartsRoot.FindChildGameObject( "UI_Layout_POP_Sponsor/Window/Sponsor/Button_N" );
				if( obj != null )
				{
					Button[] button = obj.GetComponentsInChildren<Button>();
					UIUtil.AddEventHandler( button, new Zenlavan.UIManager.EventCallback( OnPopCloseButton ) );
				}
				
				anim = m_UIPartsRoot.FindComponent<Animator>( "UI_Layout_POP_Sponsor/Window/Sponsor/Supplies" );
				if( anim != null ){ m_PopUse5StarAnim = anim.GetComponent<Animator>(); }
				Text text = m_UIPartsRoot.FindComponent<Text>( "UI_Layout_POP_Sponsor/Window/Sponsor/Supplies/Text_Sponsor" );
				if( text != null ){ m_PopName = text; }
				Image icon = m_UIPartsRoot.FindComponent<Image>( "UI_Layout_POP_Sponsor/Window/Sponsor/Supplies/Icon_Sponsor" );
				if( icon != null )
				{
					m_PopIcon = icon;
					m_DefaultSprite = icon.sprite;
				}

				text = m_UIPartsRoot.FindComponent<Text>( "UI_Layout_POP_Sponsor/Window/Sponsor/Supplies/Cost/Text_Num" );
				if( text != null ){ m_PopTC = text; }
				text = m_UIPartsRoot.FindComponent<Text>( "UI_Layout_POP_Sponsor/Window/Sponsor/Supplies/Unit_All/Unit/Text_Unit_Num" );
				if( text != null ){ m_PopUnitNum = text; }
				text = m_UIPartsRoot.FindComponent<Text>( "UI_Layout_POP_Sponsor/Window/Sponsor/Supplies/Unit_All/SR_Unit/Text_SR_Unit_Num" );
				if( text != null ){ m_PopSRUnitNum = text; }
				text = m_UIPartsRoot.FindComponent<Text>( "UI_Layout_POP_Sponsor/Window/Sponsor/Supplies/Unit_All/R_Unit/Text_R_Unit_Num" );
				if( text != null ){ m_PopRUnitNum = text; }

				text = m_UIPartsRoot.FindComponent<Text>( "UI_Layout_POP_Sponsor/Window/Sponsor/Supplies/Text_Description" );
				if( text != null ){ m_PopDescription = text; }
			}
			
			// PopIn uses this table without checking it, so Awake must have run before PopIn is
			// called.
			m_MstCase = Zenlavan.Singleton<Zenlavan.MasterDataManager>.Instance.GetAccessObject<MstCase>( null );

			gameObject.SetActive( false );
		}

		/// <summary>
		/// When sponsorInfo is null or its caseId has no CaseInfo, nothing happens: the object
		/// stays as it was and outAct is not stored. inAct runs before the content is filled.
		/// </summary>
		public void PopIn( SponsorInfo sponsorInfo, Action inAct = null, Action outAct = null )
		{
			if( sponsorInfo == null )
			{
				return;
			}

			CaseInfo caseInfo = m_MstCase.GetCaseInfo( sponsorInfo.caseId );
			if( caseInfo == null )
			{
				return;
			}

			gameObject.SetActive( true );

			if( inAct != null ) { inAct(); }
			m_OutAct      = outAct;
			// Buttons are re-enabled here because OnPopCloseButton disabled them on the previous
			// close.
			SetInteractable( true );

			SetInfoSponsorDetailPop( sponsorInfo, caseInfo );

			InAnim();
		}
		/// <summary>
		/// Without the main animator this returns early, so the object is not hidden and m_OutAct
		/// is not run.
		/// </summary>
		public void PopOut()
		{
			if( m_PopAnim == null ) { return; }

			OutAnim();
			// Steps: wait one frame after the Out trigger, then a While step whose predicate
			// returns true while IsMenuOut is false and null once it is true, then a step that
			// runs m_OutAct, disables the buttons and deactivates the object.
			Zenlavan.CoroutineExtensions.AsStart( Zenlavan.CoroutineManager.BeginSerializer()
			                                         .Add( Zenlavan.CoroutineManager.WaitForFrames( 1 ) )
			                                         .Add( Zenlavan.CoroutineManager.While( () =>
			                                                                              {
				if( IsMenuOut() ){ return null; }
				return true;
			} ) )
			                                         .Add( Zenlavan.CoroutineManager.Function( () =>
			                                                                                 {
				if( m_OutAct != null ){ m_OutAct(); }
				SetInteractable( false );
				gameObject.SetActive( false );
				return null;
			} ) )
			                                         ,"PopOut" );
		}
		/// <summary>
		/// Checks layer 0 only: false while the current state is named Out, true for any other
		/// state, including the state before the transition into Out begins.
		/// </summary>
		public bool IsMenuOut()
		{
			if( m_PopAnim.GetCurrentAnimatorStateInfo(0).IsName("Out") ) { return false; }
			return true;
		}
		
		/// <summary>
		/// The m_IsInteractable guard means repeated clicks during the close animation start only
		/// one PopOut.
		/// </summary>
		public object OnPopCloseButton( GameObject target, object[] cbParams )
		{
			if( !m_IsInteractable ){ return null; }
			SetInteractable( false );
			SoundPlayer.CANCEL();
			PopOut();
			return null;
		}
		
		private void SetInfoSponsorDetailPop( SponsorInfo sponsorInfo, CaseInfo caseInfo )
		{
			if( sponsorInfo == null || caseInfo == null)
			{
                PopOut();
				return;
			}

			if( m_PopName != null )
			{
				if( m_IsNameDisp )
				{
					m_PopName.text = sponsorInfo.sponsorName;
				} else
				{
					m_PopName.text = Utility.GetText( 2300, "UnknownName" );
				}
			}

			if( m_PopIcon != null )
			{
				if( m_IsIconDisp )
				{
					SetIcon( m_PopIcon, sponsorInfo );
					
				} else
				{
					// Clearing the wanted name keeps a load still in flight from replacing the
					// default sprite, since LoadIcon never runs with a null or empty name.
					m_CurrentIconName = null;
					m_PopIcon.sprite = m_DefaultSprite;
				}
			}

			// Shows the money range as min～max; for example, minGetMoney 100 and maxGetMoney 500
			// give 100～500.
			if( m_PopTC != null ) { m_PopTC.text = string.Format( "{0}～{1}", caseInfo.minGetMoney, caseInfo.maxGetMoney ); }
			if( m_PopUnitNum != null ) { m_PopUnitNum.text = caseInfo.getNum.ToString(); }

			if (m_PopUse5StarAnim != null)
			{
				// When r5Get is above zero, use5Star is set and the count is written. At zero or
				// below, only the bool is cleared and the SR text keeps its previous value.
				if (caseInfo.r5Get > 0)
				{
					m_PopUse5StarAnim.SetBool("use5Star", true);

					if (m_PopSRUnitNum != null) { m_PopSRUnitNum.text = caseInfo.r5Get.ToString(); }

				}
				else
				{
					m_PopUse5StarAnim.SetBool("use5Star", false);
				}
			}

			if (m_PopRUnitNum != null) { m_PopRUnitNum.text = caseInfo.r34Get.ToString(); }

			if( m_PopDescription != null )
			{
				if( m_IsDescriptionDisp )
				{
					m_PopDescription.text = sponsorInfo.introduction;
					
				} else
				{
					m_PopDescription.text = string.Empty;
				}
			}
		}

		/// <summary>
		/// Records the wanted name first, then uses the cached sprite, or shows the default sprite
		/// and starts a load.
		/// </summary>
		private void SetIcon(Image icon, SponsorInfo info)
		{
			m_CurrentIconName = info.iconName;
			if (!m_LoadIconInfoDic.ContainsKey(info.iconName))
			{
				if (m_DefaultSprite != null)
				{
					icon.sprite = m_DefaultSprite;
				}
				this.LoadIcon(icon, info.iconName);				
			}
			else
			{
				icon.sprite = m_LoadIconInfoDic[info.iconName].m_Sprite;
			}
		}

		private void LoadIcon(Image icon, string iconName)
		{
			if (icon == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(iconName))
			{
				return;
			}

			// Created for each call and filled as the steps complete; it reaches the cache only
			// after a sprite has been built.
			LoadIconInfo iconInfo = new LoadIconInfo();

			// Loads the bundle at textures/icon/sponsor/<name>.assetbundle, then the Texture2D
			// named after the icon from it. A result of the wrong type, a null texture or a
			// destroyed Image makes the step return a Break object.
			Zenlavan.CoroutineExtensions.AsStart(Zenlavan.CoroutineManager.BeginSerializer()
				.Add(Zenlavan.CoroutineManager.Coroutine(() => { return Zenlavan.ResourceLoader.LoadAssetBundlePPF("textures/icon/sponsor/" + iconName + ".assetbundle"); }
														, handle => { if (handle is Zenlavan.AssetBundleHandleBase)
																		{
																			iconInfo.m_LoadedAB = handle as Zenlavan.AssetBundleHandleBase;
																			return null;
																		}
																		return new Zenlavan.CoroutineManager.Break(); }))
				.Add(Zenlavan.CoroutineManager.Coroutine(() => { return iconInfo.m_LoadedAB.LoadAssetAsync<Texture2D>(iconName); }
														, asset => { if (asset is Zenlavan.AssetBundleAssetObject)
																	 {
																		Texture2D tex = (asset as Zenlavan.AssetBundleAssetObject).Asset as Texture2D;

																		if (null == tex)
																		{
																			return new Zenlavan.CoroutineManager.Break();
																		}

																		if (null == icon)
																		{
																			return new Zenlavan.CoroutineManager.Break();
																		}

																		Sprite sprite = Utility.CreateSpriteFromTex2D(tex);
																		// Applies the sprite only if this icon is still the
																		// one wanted. If A and then B are requested, a late
																		// A result is cached but not shown.
																		if (iconName == m_CurrentIconName)
																		{
																			icon.sprite = sprite;
																		}

																		// When two loads for the same name overlap, the
																		// first to finish is cached; the later sprite and
																		// handle are not stored.
																		if (!m_LoadIconInfoDic.ContainsKey(iconName))
																		{
																			iconInfo.m_Sprite = sprite;
																			m_LoadIconInfoDic.Add(iconName, iconInfo); 
																		}
																		
																		return null;
																	 }
																	 return new Zenlavan.CoroutineManager.Break(); })),
																	 "LoadIcon");
		}


		// 開閉アニメーション操作
		private void InAnim()
		{ 
			// Both triggers are reset before IN is set, so a pending Out from an earlier close
			// cannot fire after it.
			if( m_PopAnim != null )
			{
				m_PopAnim.ResetTrigger( "Out" );
				m_PopAnim.ResetTrigger( "IN" );
				m_PopAnim.SetTrigger( "IN" );
			}
		}
		
		// 閉じるアニメーション操作
		private void OutAnim()
		{
			if( m_PopAnim != null )
			{
				m_PopAnim.ResetTrigger( "IN" );
				m_PopAnim.ResetTrigger( "Out" );
				m_PopAnim.SetTrigger( "Out" );
			}
		}
		/// <summary>
		/// Returns without touching the flag if Awake has not run; otherwise it passes b to the
		/// Button components through UIPartsRoot.ApplyComponentAction.
		/// </summary>
		public void SetInteractable( bool b )
		{
			if( null == m_UIPartsRoot ){ return; }
			m_IsInteractable = b;
			m_UIPartsRoot.ApplyComponentAction<Button>( ( Behaviour comp ) => { ( comp as Button ).interactable = b; } );
		}
	}
}
