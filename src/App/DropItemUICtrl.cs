/*
 * Each frame, dropped items and then field items within display range of the main character are
 * mapped, in list order, onto a fixed pool of UI slots, filling slots from index 0 onward. The
 * pool size caps how many items are shown, and further in-range items are skipped. Each filled
 * slot gets the item's position, a background colour that depends on whether the item is a BIM, an
 * icon and a count text. Slots past the last filled one play a close animation and are deactivated
 * once it ends. The main character and its two BIM controllers are looked up lazily and fetched
 * again every two seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace App
{
	public class DropItemUICtrl : MonoBehaviour
	{
		/// <summary>
		/// Slots are filled from index 0 each frame, so a given item can move to a different slot
		/// when an earlier item enters or leaves range.
		/// </summary>
		public List<DropItemUIChild> m_Children = new List<DropItemUIChild>() ; 
		private CharacterCore m_MainChr = null ;
		public Vector3 m_offset = new Vector3() ;
		public Color m_materialColor = new Color() ;
		public Color m_bimColor = new Color() ;
		private BimCtrl m_bimCtrl = null ;
		private BimSkillCtrl m_BimSkillCtrl = null ;
		/// <summary>
		/// If MainCharacter is null, the previously cached references are kept, including a null
		/// m_MainChr, which makes Update retry next frame.
		/// </summary>
		private void getMainChr() {
			GameObject mainChr = LocalSystem<CharacterManager>.Instance.MainCharacter;
			if( null != mainChr ){
				m_MainChr = mainChr.GetComponent<CharacterCore>();
				m_bimCtrl = mainChr.GetComponent<Character>().GetBimCtrl;
				m_BimSkillCtrl = mainChr.GetComponent<Character>().GetBimSkillCtrl;
			}
		}
		void Awake()
		{
			foreach( var child in m_Children )
			{
				// Update sets m_RootImage.color on every filled slot, so each slot's m_Root needs
				// an Image.
				child.m_RootImage = child.m_Root.GetComponent<Image>() ;   
			}
		}
		
		void Update()
		{
			if( null == LocalSystem<ItemManager>.Instance ){
				return ;
			}
			// Fetching and then returning means the rest of Update can assume m_MainChr is set.
			if( null == m_MainChr ){
				getMainChr();
				return ;
			}
			// まだ収集出来ないようだったらタイマー関知でメインチャレをいちから取り出す
			m_reGetTimer -= Time.deltaTime;
			// When the timer expires, the references are refetched and that frame's slot update is
			// skipped, so one frame in about every two seconds leaves the slots untouched.
			if( m_reGetTimer < 0.0f ){
				getMainChr();
				m_reGetTimer = RE_GET_TIME;
				return ;
			}
			// num is the next free slot. index counts every entry of the drop list and then the
			// field list, including null and out-of-range entries, so it is a combined position
			// across both lists.
			int num = 0 ;
			int index = 0 ;
			for( int i = 0; i < LocalSystem<ItemManager>.Instance.DropItemList.Count; i++ )
			{
				var item = LocalSystem<ItemManager>.Instance.DropItemList[i] ;
				if( item != null )
				{
					if( num < m_Children.Count )
					{
						if( item.JudgeDispUIRange( m_MainChr ) == true )
						{
							var chd = m_Children[num] ;
							// A slot still closing from an earlier frame is turned off and then
							// back on below, and its flag is cleared, so the close loop at the end
							// does not disable it.
							if( chd.m_isClose ){
								chd.gameObject.SetActive(false) ;
								chd.m_isClose = false ;
							}
							if( false == chd.gameObject.activeSelf ){
								chd.gameObject.SetActive(true) ;
							}
							if( chd.m_Target != item.transform.position ){
								chd.m_Target = item.transform.position ;
							}
							ItemManager.eItemType type = LocalSystem<ItemManager>.Instance.GetItemTypeFromId( item.ItemId );
							if( type == ItemManager.eItemType.BIM ){
								chd.m_RootImage.color = m_bimColor ;
								BimParam bimParam = m_bimCtrl.GetBimParam( item.ItemId );
								// An icon is only requested when the slot has no sprite or the
								// name has changed, so the sprite manager is not asked every
								// frame.
								if( ( null == chd.m_Icon.sprite ) || ( false == bimParam.uiSpriteName.Equals(chd.m_IconName) ) ){
									chd.m_IconName = bimParam.uiSpriteName ;
									LocalSystem<InGameSpriteManager>.Instance.ReqApplyBimIcon( chd.m_Icon, bimParam.uiSpriteName ) ;
								}
								if( chd.m_Text != null ){
									// Dropped BIM items show only the count. The level is still
									// stored so that a change of level also rewrites the text.
									if( ( chd.m_Level != bimParam.bimLevel ) || ( chd.m_Num != item.CurrentItemNum ) ){
										chd.m_Level = bimParam.bimLevel ;
										chd.m_Num = item.CurrentItemNum ;
										chd.m_Text.text = string.Format( "    <size=18>x</size>{0}", chd.m_Num );
									}
								}
							} else {
								chd.m_RootImage.color = m_materialColor ;
								string iconName = string.Empty ;
								var param = LocalSystem<ItemManager>.Instance.GetItemParam( item.ItemId ) ;
								if( null != param ){
									iconName = param.UISpriteName ;
									// For a cartridge, the icon comes from the BIM id that the
									// skill controller creates for that cartridge type, or from
									// the type's default id when that is empty. If no BimParam is
									// found, the item's own UISpriteName is kept.
									if( param.EItemType == ItemManager.eItemType.CARTRIDGE ){
										BimDefine.eBimType eBimType = BimDefine.GetBimTypeFromCartridge( param.index ) ;
										string bimId = m_BimSkillCtrl.GetCreateBimId( eBimType ) ;
										if( string.IsNullOrEmpty( bimId ) ){
											bimId = BimDefine.GetDefaultBimIdFromType( eBimType ) ;
										}
										BimParam bimParam = m_bimCtrl.GetBimParam( bimId ) ;
										if( null != bimParam ){
											iconName = bimParam.cartridgeSpriteName ;
										}
									}
									if( ( null == chd.m_Icon.sprite ) || ( false == iconName.Equals(chd.m_IconName) ) ){
										chd.m_IconName = iconName ;
										LocalSystem<InGameSpriteManager>.Instance.ReqApplyItemIcon( chd.m_Icon, iconName ) ;
									}
								}
								if( ( chd.m_Text != null ) && ( chd.m_Num != item.CurrentItemNum ) ){
									// -1 marks the slot as holding a non-BIM item, so a BIM item
									// that later takes the slot with the same count still gets its
									// text rewritten unless its level is also -1.
									chd.m_Level = -1 ;
									chd.m_Num = item.CurrentItemNum ;
									chd.m_Text.text = string.Format( "    <size=18>x</size>{0}", item.CurrentItemNum );
								}
							}
							// The slot stores the combined index, not the item id.
							chd.m_itemID = index ;
							chd.m_char = m_MainChr ;
							num++ ;
						}
					}
				}
				index++;
			}
			// 常設アイテム
			for( int i = 0; i < LocalSystem<ItemManager>.Instance.FieldItemList.Count; i++ )
			{
				var item2 = LocalSystem<ItemManager>.Instance.FieldItemList[i] ;
				if( (item2 != null) && (num < m_Children.Count) )
				{
					// The slot is read before the range check, but it is only claimed, by num++,
					// when the field item is in range.
					var ch = m_Children[num] ;
					if( item2.JudgeDispUIRange( m_MainChr ) == true ){
						if( ch.m_isClose ){
							ch.gameObject.SetActive(false) ;
							ch.m_isClose = false ;
						}
						if( false == ch.gameObject.activeSelf ){
							ch.gameObject.SetActive(true) ;
						}
						if( ch.m_Target != item2.transform.position ){
							ch.m_Target = item2.transform.position ;
						}
						ItemManager.eItemType type = LocalSystem<ItemManager>.Instance.GetItemTypeFromId( item2.ItemId );
						if( type == ItemManager.eItemType.BIM ){
							ch.m_RootImage.color = m_bimColor ;
							BimParam bimParam = m_bimCtrl.GetBimParam( item2.ItemId );
							if( ( null == ch.m_Icon.sprite ) || ( false == ch.m_IconName.Equals(bimParam.uiSpriteName) ) ){
								ch.m_IconName = bimParam.uiSpriteName ;
								LocalSystem<InGameSpriteManager>.Instance.ReqApplyBimIcon( ch.m_Icon, bimParam.uiSpriteName ) ;
							}
							if( ( ch.m_Level != bimParam.bimLevel ) || ( ch.m_Num != item2.CurrentItemNum ) ){
								ch.m_Level = bimParam.bimLevel ;
								ch.m_Num = item2.CurrentItemNum ;
								// Field BIM items also show their level: level 3 with count 2
								// gives "LV3   x2", with the LV and x markers in size 18.
								ch.m_Text.text = string.Format( "<size=18>LV</size>{0}   <size=18>x</size>{1}", bimParam.bimLevel, item2.CurrentItemNum );
							}
						} else {
							ch.m_RootImage.color = m_materialColor ;
							string iconName = string.Empty ;
							var param = LocalSystem<ItemManager>.Instance.GetItemParam( item2.ItemId ) ;
							if( null != param ){
								iconName = param.UISpriteName ;
								if( param.EItemType == ItemManager.eItemType.CARTRIDGE ){
									BimDefine.eBimType eBimType = BimDefine.GetBimTypeFromCartridge( param.index ) ;
									string bimId = m_BimSkillCtrl.GetCreateBimId( eBimType ) ;
									if( string.IsNullOrEmpty( bimId ) ){
										bimId = BimDefine.GetDefaultBimIdFromType( eBimType ) ;
									}
									BimParam bimParam = m_bimCtrl.GetBimParam( bimId ) ;
									if( null != bimParam ){
										iconName = bimParam.cartridgeSpriteName ;
									}
								}
								if( ( null == ch.m_Icon.sprite ) || ( false == ch.m_IconName.Equals(iconName) ) ){
									ch.m_IconName = iconName ;
									LocalSystem<InGameSpriteManager>.Instance.ReqApplyItemIcon( ch.m_Icon, iconName ) ;
								}
							}
							if( ch.m_Num != item2.CurrentItemNum ){
								ch.m_Level = -1 ;
								ch.m_Num = item2.CurrentItemNum ;
								ch.m_Text.text = string.Format( "    <size=18>x</size>{0}", item2.CurrentItemNum );
							}
						}
						ch.m_itemID = index ;
						ch.m_char = m_MainChr ;
						num++ ;
					}
				}
				index++;
			}
			// 使用していないアイコンをオフにして終了アニメを再生する
			for( int i = num; i < m_Children.Count; i++ )
			{
				// Slots from num upward were not filled this frame. On the first such frame the
				// close animation starts and the flag is set. On later frames the slot is disabled
				// once the animator is no longer in GetItem_close.
				var chd = m_Children[i] ;
				if( chd.gameObject.activeSelf == true )
				{
					var Anm = m_Children[i].m_Anm ; 
					if( m_Children[i].m_isClose == false ){
						Anm.Play("GetItem_close") ;
						m_Children[i].m_isClose = true ;
					} else {
						var state = Anm.GetCurrentAnimatorStateInfo(0) ;
						if( false == state.IsName("GetItem_close") ){
							// 終了アニメが終わったらアクティブを切る
							chd.gameObject.SetActive(false) ;
							m_Children[i].m_isClose = false ;
						}
					}
				}
			}
		}
		/// <summary>
		/// Starts at two seconds, so the first refetch happens about two seconds after the main
		/// character is first found.
		/// </summary>
		private float m_reGetTimer = RE_GET_TIME ;
		private const float RE_GET_TIME = 2.0f ;
	}
}
