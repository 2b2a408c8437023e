/*
 * Represents one pickup on the battle field. It waits out a spawn delay, shows one of its child
 * objects, and lets a nearby character collect it. After that it waits a respawn delay and reloads
 * its data from ItemManager. SetInfo or SetInfoQuarterCard supplies the data. Start gathers the
 * children and unlocks Update, which each frame advances the spawn and respawn timers (only during
 * battle) and then syncs child visibility. The flags m_IsInitPop and m_IsRePop gate every pickup
 * check: GetItem and its helpers set m_IsRePop, and RePopItemUpdate clears it through ReSetInfo,
 * with both waits sharing m_Timer.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App
{
	public class FieldItem : MonoBehaviour
	{
		public FieldItem()
		{
		}


		/// <summary>
		/// フィールドアイテム ユニークID
		/// </summary>
		private string m_UniqueId = string.Empty;
		/// <summary>
		/// フィールドアイテム ユニークID参照
		/// </summary>
		public string	UniqueId{ get{ return m_UniqueId; } } 

		/// <summary>
		/// フィールドアイテム 配置ID
		/// </summary>
		private string m_PosId = string.Empty;
		/// <summary>
		/// フィールドアイテム 配置ID参照
		/// </summary>
		public string	PosId	{ get{ return m_PosId; } } 

		/// <summary>
		/// フィールドアイテム アイテムID
		/// </summary>
		private string m_ItemId = string.Empty;
		/// <summary>
		/// フィールドアイテム アイテムID参照
		/// </summary>
		public string ItemId { get{ return m_ItemId; } } 

		/// <summary>
		/// フィールドアイテム種別
		/// </summary>
		private ItemManager.eItemType m_ItemType;
		/// <summary>
		/// フィールドアイテム種別参照
		/// </summary>
		public ItemManager.eItemType ItemType { get{ return m_ItemType; } } 

		/// <summary>
		/// アイテム数
		/// </summary>
		private int m_ItemNum;
		/// <summary>
		/// アイテム数参照
		/// </summary>
		public int ItemNum { get{ return m_ItemNum; } } 
		/// <summary>
		/// アイテムの現在数
		/// </summary>
		private int m_CurrentItemNum;
		/// <summary>
		/// アイテムの現在数参照
		/// </summary>
		public int CurrentItemNum { get{ return m_CurrentItemNum; } } 

		/// <summary>
		/// フィールド初登場待ち時間
		/// </summary>
		private float m_InitPopTime;
		/// <summary>
		/// フィールド初登場待ち時間参照
		/// </summary>
		public float InitPopTime { get{ return m_InitPopTime; } } 

		/// <summary>
		/// フィールド再登場待ち時間
		/// </summary>
		private float m_RePopTime;
		/// <summary>
		/// フィールド再登場待ち時間参照
		/// </summary>
		public float RePopTime { get{ return m_RePopTime; } }

		/// <summary>
		/// 隠し状態
		/// </summary>
		private bool m_IsHidden;
		/// <summary>
		/// 隠し状態参照
		/// </summary>
		public bool IsHidden { get{ return m_IsHidden; } set { m_IsHidden = value; } }

		/// <summary>
		/// 発見状態
		/// </summary>
		private bool m_IsFound;
		/// <summary>
		/// 発見状態参照
		/// </summary>
		public bool IsFound { get{ return m_IsFound; } set { m_IsFound = value; } }

		/// <summary>
		/// 出現して無い状態
		/// </summary>
		[SerializeField] private bool m_IsInitPop = true;

		/// <summary>
		/// 初期化済み状態
		/// </summary>
		private bool m_IsSetInfo = false;

		/// <summary>
		/// 再出現待ち状態
		/// </summary>
		[SerializeField] private bool m_IsRePop = false;

		/// <summary>
		/// 入手エフェクト生成済み状態
		/// </summary>
		private bool m_IsGetEftEnd = false;
		/// <summary>
		/// 入手ポイント生成済み状態
		/// </summary>
		private bool m_IsGetPointEnd = false;

		/// <summary>
		/// 出現までのタイマー
		/// </summary>
		private float m_Timer;
		/// <summary>
		/// 描画状態
		/// </summary>
		private bool m_bVisible;
		/// <summary>
		/// 入手表示するオブジェクト
		/// </summary>
		private List<GameObject>	m_ItemObject = new List<GameObject>();

		/// <summary>
		/// サウンド制御
		/// </summary>
		private SoundCtrl m_SoundCtrl = null;



		/// <summary>
		/// 起動しているか.
		/// </summary>
		public bool	IsActive()
		{
			// Active only when neither the initial spawn wait nor the respawn wait is pending; the
			// pickup checks and ItemObjectUpdate both key off this state.
			return ( !m_IsInitPop && !m_IsRePop );
		}


		/// <summary>
		/// スタート
		/// </summary>
		void Start()
		{
			//子の取得
			Transform bim = this.transform.FindChild("Bim");
			// Children are appended in the order Bim, Material, HideMaterial, so
			// ItemObjectUpdate's indices 0, 1 and 2 map to them only when all three children
			// exist.
			if( bim != null )
			{
				m_ItemObject.Add( bim.gameObject );
			}
			Transform mat = this.transform.FindChild("Material");
			if( mat != null )
			{
				m_ItemObject.Add( mat.gameObject );
			}
			Transform hideMat = this.transform.FindChild("HideMaterial");
			if( hideMat != null )
			{
				m_ItemObject.Add( hideMat.gameObject );
			}

			// Setting this flag here rather than in SetInfo is what lets Update start running;
			// before Start the child list is still empty.
			m_IsSetInfo = true;

			// The sound component is added at runtime, so ReqSound returns an empty SoundPlayBack
			// for any call made before Start.
			m_SoundCtrl = this.gameObject.AddComponent<SoundCtrl>();
		}


		/// <summary>
		/// 情報設定
		/// </summary>
		public void SetInfo(string uniqueId, string posId, string itemId, int type, int num, float initPoptime, float rePopTime, Vector3 popPos, bool hidden)
		{
			m_UniqueId = uniqueId;
			m_PosId = posId;
			m_ItemId = itemId;
			m_ItemType = (ItemManager.eItemType)type;
			m_ItemNum = num;
			m_CurrentItemNum = num;
			m_InitPopTime = initPoptime;
			m_RePopTime = rePopTime;
			m_IsHidden = hidden;

			// A visible item counts as found at once; a hidden one keeps its current m_IsFound,
			// which is false on a fresh component.
			if( false == m_IsHidden ) m_IsFound = true;
			
			gameObject.name = m_UniqueId;
			this.transform.position = popPos;

			m_IsGetEftEnd = false;

			// Registers with ItemManager; SetInfoQuarterCard skips this step and leaves the item
			// id, counts and timers untouched.
			LocalSystem<ItemManager>.Instance.AddFieldItem(this);
		}


		/// <summary>
		/// 情報設定( クォーターカード用 )
		/// </summary>
		public void SetInfoQuarterCard( string uniqueId, ItemManager.eItemType type, Vector3 popPos )
		{
			m_UniqueId = uniqueId;
			m_ItemType = type;
			
			gameObject.name = m_UniqueId;
			this.transform.position = popPos;

			m_IsHidden = false;
			m_IsFound = true;

			m_IsGetEftEnd = false;

			// Clearing m_IsInitPop makes the card active immediately with no spawn delay;
			// m_IsRePop keeps its serialized value.
			m_IsInitPop = false; // 出現していない状態はクリアして有効化
		}


		/// <summary>
		/// 情報再設定
		/// </summary>
		public bool ReSetInfo()
		{
			// Returning true means "stay in respawn wait", because RePopItemUpdate stores the
			// result in m_IsRePop. On these early returns m_Timer is not reset, so the check
			// repeats every battle frame until data is available.
			if( LocalSystem<ItemManager>.Instance.IsPopNumMax( m_UniqueId ) ) return true;

			FieldItemParam param = LocalSystem<ItemManager>.Instance.GetFieldItemParam( m_UniqueId );
			if( null == param ) return true;

			m_PosId = param.popPosId;
			if( string.IsNullOrEmpty( m_PosId ) ) return true;

			m_ItemId = LocalSystem<ItemManager>.Instance.GetFieldItemContent( m_UniqueId );
			m_ItemType = LocalSystem<ItemManager>.Instance.GetItemTypeFromId( m_ItemId );

			m_ItemNum = param.num;
			m_CurrentItemNum = m_ItemNum;

			m_InitPopTime = LocalSystem<ItemManager>.Instance.GetFieldItemIntPopTime( m_UniqueId );
			m_RePopTime = LocalSystem<ItemManager>.Instance.GetFieldItemRePopTime( m_UniqueId );

			// The position comes from the newly chosen position id, so a respawned item can appear
			// at a different spot than before.
			this.transform.position = LocalSystem<ItemManager>.Instance.GetFieldItemPos( m_PosId );
			LocalSystem<ItemManager>.Instance.AddPopCount( m_PosId );

			// 隠し状態なら見つけていない状態でリセット
			if( m_IsHidden ) m_IsFound = false;

			// Resetting both guards lets the next pickup spawn its effect and award points again.
			m_IsGetEftEnd = false;
			m_IsGetPointEnd = false;

			return false;
		}


		/// <summary>
		/// 更新
		/// </summary>
		void Update ()
		{
			// Update does nothing until Start has run, because ItemObjectUpdate indexes into
			// m_ItemObject.
			if( false == m_IsSetInfo ) return;

			// Timers run before the visibility sync, so a spawn that completes this frame is shown
			// on the same frame.
			InitPopItemUpdate ();
			RePopItemUpdate();
			ItemObjectUpdate ();
		}


		/// <summary>
		/// 初期登場処理
		/// </summary>
		void InitPopItemUpdate()
		{
			//バトル中以外はスルー
			if( null == LocalSystem<GameFlowManager>.Instance || false == LocalSystem<GameFlowManager>.Instance.IsBattle() ) return;

			if( true == m_IsInitPop )
			{
				// The timer advances only during battle. For example, with m_InitPopTime 3.0 at 60
				// fps the item appears after about 180 battle frames.
				m_Timer += Time.deltaTime;
				if( m_Timer >= m_InitPopTime )
				{
					m_IsInitPop = false;
					m_Timer = 0.0f;

					//SE再生
					ReqSound( "ItemSpawn" );
				}
			}
		}

		/// <summary>
		/// 再登場処理
		/// </summary>
		void RePopItemUpdate()
		{
			if( null == LocalSystem<GameFlowManager>.Instance || false == LocalSystem<GameFlowManager>.Instance.IsBattle() ) return;

			if( true == m_IsRePop )
			{
				m_Timer += Time.deltaTime;
				if( m_Timer >= m_RePopTime )
				{
					// Reuses the same m_Timer as the initial wait; it is cleared only when
					// ReSetInfo succeeds.
					m_IsRePop = ReSetInfo();
					if( false == m_IsRePop )
					{
						m_Timer = 0.0f;

						//SE再生
						ReqSound( "ItemSpawn" );
					}
				}
			}
		}

		/// <summary>
		/// アイテムオブジェクト更新
		/// </summary>
		void ItemObjectUpdate()
		{
			if( true == IsActive() )
			{
				// An active but unfound item (hidden and not yet revealed) hides all three
				// children.
				if( false == m_IsFound )
				{
					if( m_ItemObject[0].activeSelf ) m_ItemObject[0].SetActive(false);
					if( m_ItemObject[1].activeSelf ) m_ItemObject[1].SetActive(false);
					if( m_ItemObject[2].activeSelf ) m_ItemObject[2].SetActive(false);
					return;
				}

				switch( m_ItemType )
				{
					// BIM
					case ItemManager.eItemType.BIM:
					// Any type not listed in the second group falls here and shows child 0 when
					// not hidden.
					default:
						if( false == m_IsHidden )
						{
							if( false == m_ItemObject[0].activeSelf ) m_ItemObject[0].SetActive(true);
							if( true == m_ItemObject[1].activeSelf ) m_ItemObject[1].SetActive(false);
							if( true == m_ItemObject[2].activeSelf ) m_ItemObject[2].SetActive(false);
						}
						else
						{
							if( true == m_ItemObject[0].activeSelf ) m_ItemObject[0].SetActive(false);
							if( true == m_ItemObject[1].activeSelf ) m_ItemObject[1].SetActive(false);
							if( false == m_ItemObject[2].activeSelf ) m_ItemObject[2].SetActive(true);
						}
						break;

					// パワーアップ
					case ItemManager.eItemType.POWER_UP:
					// カートリッジ
					case ItemManager.eItemType.CARTRIDGE:
					// 状態異常
					case ItemManager.eItemType.STATUS_AILMENT:
					// クォーターカード
					case ItemManager.eItemType.QUARTER_CARD:
						// These types show child 1 when visible; a hidden item in either group
						// shows child 2 instead.
						if( false == m_IsHidden )
						{
							if( true == m_ItemObject[0].activeSelf ) m_ItemObject[0].SetActive(false);
							if( false == m_ItemObject[1].activeSelf ) m_ItemObject[1].SetActive(true);
							if( true == m_ItemObject[2].activeSelf ) m_ItemObject[2].SetActive(false);
						}
						else
						{
							if( true == m_ItemObject[0].activeSelf ) m_ItemObject[0].SetActive(false);
							if( true == m_ItemObject[1].activeSelf ) m_ItemObject[1].SetActive(false);
							if( false == m_ItemObject[2].activeSelf ) m_ItemObject[2].SetActive(true);
						}
						break;
				}
			}
			else
			{
				// While waiting to spawn or respawn, every child is hidden.
				if( m_ItemObject[0].activeSelf ) m_ItemObject[0].SetActive(false);
				if( m_ItemObject[1].activeSelf ) m_ItemObject[1].SetActive(false);
				if( m_ItemObject[2].activeSelf ) m_ItemObject[2].SetActive(false);
			}
		}

		/// <summary>
		/// アイテム取得範囲内に入っているか
		/// </summary>
		public bool JudgeGetItemRange(CharacterCore chr)
		{
			// Items still waiting to spawn or respawn can never be picked up.
			if( true == m_IsRePop || true == m_IsInitPop ) return false;
			
			// 隠しアイテムの場合はスキル効果が有効でなければ取得できない
			if( m_IsHidden )
			{
				// Reveal is a side effect: a character with bit 0x0002 set in SklF marks the item
				// found, while any other character resets it to unfound. This means visibility
				// follows whichever character was checked last.
				if( Utility.tstFLAG( chr.ParamCurrent.SklF, 0x0002 ) )
				{
					m_IsFound = true;
				}
				else
				{
					m_IsFound = false;
					return false;
				}
			}

			Vector3 chrPos = chr.transform.position;
			// The character position is raised by 0.5 before measuring. For example, a character
			// at (0,0,0) and an item at (0,0.5,1.5) are exactly 1.5 apart, which counts as in
			// range.
			chrPos.y += 0.5f;
			if( Vector3.Distance( chrPos, this.transform.position ) <= 1.5f) // 取得範囲は1.5m以内
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// UI表示範囲内に入っているか
		/// </summary>
		public bool	JudgeDispUIRange( CharacterCore chr )
		{
			if( true == m_IsRePop || true == m_IsInitPop ) return false;
			if( false == m_IsFound ) return false;

			Vector3 chrPos = chr.transform.position;
			chrPos.y += 0.5f;
			// The item must also be seen by a camera; m_bVisible stays false until the first
			// OnBecameVisible call.
			if( Vector3.Distance( chrPos, this.transform.position ) <= 8.0f && m_bVisible) // UI描画範囲は8.0以内
			{
				return true;
			}

			return false;
		}



	#region アイテム取得時

		/// <summary>
		/// アイテム取得処理
		/// 取得したかを返す
		/// </summary>
		public bool GetItem( CharacterCore chrCore )
		{
			bool getFlag = false;
			// getFlag reports a completed material or card pickup. The BIM path leaves it false
			// even when the pouch was collected.
			if( m_IsRePop || m_IsInitPop ) return getFlag;

			// エフェクト生成
			CreateFieldItemGetEffect( m_ItemType );

			// ポイント生成
			if( false == m_IsGetPointEnd && chrCore.IsMine() )
			{
				// Points are awarded once per spawn and only for the local player's own character.
				m_IsGetPointEnd = true;

				Character myChr = chrCore as Character;
				if( null != myChr && m_ItemType != ItemManager.eItemType.QUARTER_CARD ) // クォーターカードはポイント出さない
				{
					myChr.scoreCtrl.AddGetItemPoint( transform.position );
				}
			}

			if( LocalSystem<GameFlowManager>.Instance.IsTutorial() )
			{
				// Tutorial counter is bumped on every call that reaches this point, including
				// repeated BIM pickups.
				LocalSystem<BattleTutorialManager>.Instance.RecoverItemCnt++;
			}
			Character chr = chrCore.GetComponent<Character>();
			switch( m_ItemType )
			{
				// BIM
				case ItemManager.eItemType.BIM:
					if( null != chr )
					{
						// CalcRemainBim yields how many won't be taken. For example, 10 on the
						// field with 3 remaining means 7 are taken and the item stays with 3; with
						// 0 remaining the whole stack is taken and respawn starts.
						int	remainNum	= chr.GetBimCtrl.CalcRemainBim( m_ItemId, m_CurrentItemNum );
						GetFieldItemBim( chr, m_ItemId, m_CurrentItemNum - remainNum, remainNum );
						chr.ReqSound( "GetPouch", true );
					}
					break;

				// パワーアップ
				case ItemManager.eItemType.POWER_UP:
				// カートリッジ
				case ItemManager.eItemType.CARTRIDGE:
				// 状態異常
				case ItemManager.eItemType.STATUS_AILMENT:
					if( null != chr )
					{
						// Grants the full m_ItemNum, not m_CurrentItemNum; GetFieldItemMat then
						// puts the item into respawn wait.
						GetFieldItemMat( chr, m_ItemId, m_ItemNum );
						getFlag = true;

						chr.BattleRecord.GetItemCount++;
						switch( m_ItemType )
						{
							case ItemManager.eItemType.POWER_UP:	chr.BattleRecord.GetPwItemCount++;		break;
							case ItemManager.eItemType.CARTRIDGE:	chr.BattleRecord.GetCtgItemCount++;		break;
						}

						chr.ReqSound( "ItemGet", true );
					}
					break;

				// クォーターカード
				case ItemManager.eItemType.QUARTER_CARD:
					if( null != chr )
					{
						getFlag = true;
						// A quarter card goes straight into respawn wait, so it disappears on the
						// next ItemObjectUpdate.
						m_IsRePop = true;
						
						chr.BattleRecord.GetQuarterCardCount++;

						chr.ReqSound( "ItemGet", true );
					}
					break;
			}
		
			return getFlag;
		}

		/// <summary>
		/// アイテム(BIM)取得
		/// </summary>
		void GetFieldItemBim(Character chr, string itemId, int getItemNum, int remainNum)
		{
			if( m_IsRePop || m_IsInitPop ) return;

			if( null != chr )
			{
				// The item stays on the field while any units remain, so a character whose pouch
				// fills up can leave the rest behind.
				if( remainNum <= 0 )
				{
					m_IsRePop = true;
				}
				else
				{
					m_CurrentItemNum = remainNum;
				}

				BimParam param = chr.GetBimCtrl.GetBimParam(itemId);
				if( null != param )
				{
					LocalSystem<PointMessageManager>.Instance.AddMassageItem( "pnt_msg_bim_get", param.bimName, getItemNum );
				}

				// Only the amount actually taken is added, matching the number shown in the point
				// message above.
				chr.GetBimCtrl.AddBim( itemId, getItemNum );
			}
		}

		/// <summary>
		/// アイテム(素材)取得
		/// </summary>
		void GetFieldItemMat(Character chr, string itemId, int getItemNum)
		{
			if( m_IsRePop || m_IsInitPop ) return;

			if( null != chr )
			{
				// Material items are consumed whole, so any pickup starts the respawn wait.
				m_IsRePop = true;

				chr.GetSynthMatCtrl.AddMaterial(itemId, getItemNum);

				BattleItemParam param = LocalSystem<ItemManager>.Instance.GetItemParam( itemId );
				if( null != param )
				{
					LocalSystem<PointMessageManager>.Instance.AddMassageItem( "pnt_msg_mat_get", param.ItemName, getItemNum );
				}

				// Fires the material-pickup skill trigger after the material is added.
				chr.GetTriggerCtrl.SetTrg( SkillDefine.Trigger.ON_GET_MATERIAL );
			}
		}

		/// <summary>
		/// クォーターカード取得
		/// </summary>
		void GetQuarterCard( Character chr )
		{
			if( m_IsRePop || m_IsInitPop ) return;

			if( null != chr )
			{
				m_IsRePop = true;
			}
		}

		/// <summary>
		/// フィールドアイテム取得エフェクト生成
		/// </summary>
		void CreateFieldItemGetEffect(ItemManager.eItemType type)
		{
			// The effect plays once per spawn even if GetItem is called again. SetInfo,
			// SetInfoQuarterCard and ReSetInfo reset this guard.
			if( m_IsGetEftEnd ) return;

			m_IsGetEftEnd = true;

			// 取得エフェクト参照
			switch( type )
			{
				// BIM
				case ItemManager.eItemType.BIM:
					LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("eft_FieldBimGet", transform);
				break;

				case ItemManager.eItemType.POWER_UP:
				case ItemManager.eItemType.CARTRIDGE:
				case ItemManager.eItemType.STATUS_AILMENT:
				case ItemManager.eItemType.QUARTER_CARD:
					LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("eft_FieldItemGet", transform);
				break;
				
			}
		}
	#endregion



		/// <summary>
		/// 描画されなくなったとき
		/// </summary>
		void	OnBecameInvisible()
		{
			// Feeds the m_bVisible check in JudgeDispUIRange.
			m_bVisible = false;
		}

		/// <summary>
		/// 描画されたとき
		/// </summary>
		void	OnBecameVisible()
		{
			m_bVisible = true;
		}


		/// <summary>
		/// SE再生要求
		/// </summary>
		public SoundPlayBack ReqSound( string index )
		{
			// Before Start there is no SoundCtrl, so an empty playback handle is returned instead.
			if( null == m_SoundCtrl ) return new SoundPlayBack();
			if( string.IsNullOrEmpty( index ) )
			{
				AppDebug.Debug.LogWarning( "ReqSound index is null" );
				return new SoundPlayBack();
			}

			return m_SoundCtrl.ReqSE( index );
		}
	
	}
	
}
