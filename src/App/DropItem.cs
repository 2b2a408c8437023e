/*
 * A networked pickup lying in the field. Start registers it with ItemManager, and SetInfo then
 * gives it its ID, type and count. A client checks range with IsGetItemOK and calls GetItem, which
 * awards pickup points once on the owning client and asks the master client by RPC to grant the
 * item. The master grants beams or materials to the character and then either shrinks the
 * remaining count or calls DropItemKill, which removes the item on every client. The remaining
 * count and the taken and effect flags are synced through Photon serialization.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	public class DropItem : MonoBehaviour, IPunObservable
	{
		private int m_UniqueId;									// ID
		private string m_ItemId;								// ItemId
		/// <summary>
		/// A value of -1 means there is no dropping character; CheckDropChrLeave does nothing for
		/// negative IDs.
		/// </summary>
		private int m_DropChrId = -1;							// ドロップしたキャラのUniqueID
		private ItemManager.eItemType m_ItemType;				// アイテム種別
		private int m_ItemNum;									// アイテム数
		private bool m_bGet;									// アイテム獲得したか
		public int UniqueID { get { return m_UniqueId; } }
		public string ItemId  { get { return m_ItemId; } }
		/// <summary>
		/// Beam pickups read and shrink this count, which is synced, while material pickups use
		/// m_ItemNum.
		/// </summary>
		private int m_CurrentItemNum;				//	物理的なアイテム数（bim集約前の数）
		public int CurrentItemNum { get { return m_CurrentItemNum; } }			private PhotonView myPV = null;
		private bool m_bDropChrLeave = false;					// ドロップした本人が離れたか?
		/// <summary>
		/// The visibility flag is set by the renderer callbacks at the end of the class. It starts
		/// false, so JudgeDispUIRange fails until the item has been seen once.
		/// </summary>
		public bool IsDropChrLeave { get { return m_bDropChrLeave; } }			private bool m_bVisible = false;						// ビジビリティ(カメラ内か)
		private bool m_IsGetEftEnd;				// 回収エフェクトを発生させたか
		private bool m_IsGetPointEnd;			// ポイント獲得を行ったか
		private bool m_IsRelic;					// あとから出現したアイテムか

		private void Start()
		{
			// GetItem and DropItemKill send their RPCs through this cached view, so both need
			// Start to have run.
			myPV = PhotonView.Get(this);
			LocalSystem<ItemManager>.Instance.AddDropItem(this);
		}

		/// <summary>
		/// Both counts start at num. Only the effect flag is reset here; m_bGet and m_IsGetPointEnd
		/// keep their values.
		/// </summary>
		public void SetInfo(int uniqueId, string itemId, int num, int dropChrId, bool isRelic)
		{
			m_UniqueId = uniqueId;
			m_ItemId = itemId;
			m_ItemType = LocalSystem<ItemManager>.Instance.GetItemTypeFromId(itemId);
			m_ItemNum = num;
			m_CurrentItemNum = num;
			m_DropChrId = dropChrId;
            name = "DropItem_" + m_UniqueId;
			m_IsRelic = isRelic;
			m_IsGetEftEnd = false;
		}
		
		/// <summary>
		/// The writer sends three values and the reader casts them back in the same order, so a new
		/// synced field needs the same position on both sides.
		/// </summary>
		public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			if (stream.isWriting)
			{
				stream.SendNext(m_CurrentItemNum);
				stream.SendNext(m_bGet);
				stream.SendNext(m_IsGetEftEnd);
			}
			else
			{
				m_CurrentItemNum = (int)stream.ReceiveNext();
				m_bGet = (bool)stream.ReceiveNext();
				m_IsGetEftEnd = (bool)stream.ReceiveNext();
			}
		}

		/// <summary>
		/// The distance is measured in 3D from a point 0.5 above the character. For a character at
		/// the origin and an item at (1, 0.5, 1), the distance is about 1.41, which is within 1.5.
		/// </summary>
		public bool JudgeGetItemRange(CharacterCore chr)
		{
			if (m_bGet)
			{
				return false;
			}

			if (chr == null)
			{
				return false;
			}

			Vector3 vec = chr.transform.position;
			vec.y += 0.5f;
			if (Vector3.Distance(vec, transform.position) <= 1.5f)
			{
				return true;
			} 
			return false;
        }

		public bool JudgeDispUIRange(CharacterCore chr)
		{
			if (m_bGet)
			{
				return false;
			}

			Vector3 vec = chr.transform.position;
			vec.y += 0.5f;
			if (Vector3.Distance(vec, transform.position) <= 8.0f
				&& m_bVisible)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true only when a material request was sent; a beam request still returns false.
		/// Points are awarded once per item and only for a character this client owns. The pouch
		/// count goes up only when the picker is not the dropper, and the score goes up for relics
		/// or for other pickers.
		/// </summary>
		public bool GetItem(CharacterCore chrCore)
		{
			bool retFlg = false;
			if (m_bGet)
			{
				return retFlg;
			}
			if (!m_IsGetPointEnd && chrCore.IsMine())
			{
				m_IsGetPointEnd = true;
				// ポイント砲弾回収
				chrCore.ReqSound("GetPouch", true);
				if ( m_IsRelic
					|| chrCore.UniqueId != m_DropChrId )
				{
					if (chrCore.UniqueId != m_DropChrId)
					{
						chrCore.BattleRecord.GetPouchCount += 1;
					}

					Character chara = chrCore as Character;
					if (null != chara)
					{
						chara.scoreCtrl.AddGetBimPouchPoint(transform.position);
					}
				}
			}

			Character character = chrCore.GetComponent<Character>();
			switch(m_ItemType)
			{
			case ItemManager.eItemType.BIM:
				if (character != null)
				{
					// With 10 beams on the ground and a remaining value of 4, the client requests
					// 6. If nothing would be taken, no RPC is sent.
					int remainNum = character.GetBimCtrl.CalcRemainBim(m_ItemId, m_CurrentItemNum);
					if (m_CurrentItemNum == remainNum)
					{
						break;
					}

					myPV.RPC("GetDropItemBimRPC", PhotonTargets.MasterClient, chrCore.UniqueId, m_ItemId, m_CurrentItemNum - remainNum, remainNum);
				}
				break;
			case ItemManager.eItemType.POWER_UP:
			case ItemManager.eItemType.CARTRIDGE:
			case ItemManager.eItemType.STATUS_AILMENT:
				if (character != null)
				{
					myPV.RPC("GetDropItemMatRPC", PhotonTargets.MasterClient, chrCore.UniqueId, m_ItemId, m_ItemNum);

					retFlg = true;
				}
				break;
			}
			return retFlg;
		}

		/// <summary>
		/// Runs on the master. It clamps the request to the current count and recomputes the
		/// remainder, ignoring the sent remainNum. For 5 left and a request of 8, it grants 5 and
		/// removes the item. m_bGet stays set during the grant and is cleared again when some beams
		/// remain.
		/// </summary>
		[PunRPC]
		public void GetDropItemBimRPC(int chrId, string itemId, int getItemNum, int remainNum)
		{
			if (m_bGet)
			{
				return;
			}
			if (itemId != m_ItemId)
			{
				return;
			}
			if (getItemNum > m_CurrentItemNum)
			{
				getItemNum = m_CurrentItemNum;
			}
			if (getItemNum <= 0)
			{
				return;
			}
			remainNum = m_CurrentItemNum - getItemNum;

			CharacterCore character = LocalSystem<CharacterManager>.Instance.GetCharacter(chrId);
			if (character != null)
			{
				Character chara = character.GetComponent<Character>();
				if(chara != null)
				{
					m_bGet = true;
					chara.GetBimCtrl.AddBimCalledFromMasterClient(itemId, getItemNum);
					if (remainNum <= 0)
					{
						DropItemKill(true);
					}
					else
					{
						m_CurrentItemNum = remainNum;
						m_bGet = false;
					}
				}
			}
		}

		/// <summary>
		/// Materials are granted up to m_ItemNum, and the item is always removed after a successful
		/// grant.
		/// </summary>
		[PunRPC]
		public void GetDropItemMatRPC(int chrId, string itemId, int getItemNum)
		{
			if (m_bGet)
			{
				return;
			}
			if (itemId != m_ItemId)
			{
				return;
			}
			if (getItemNum > m_ItemNum)
			{
				getItemNum = m_ItemNum;
			}
			if (getItemNum <= 0)
			{
				return;
			}

			CharacterCore character = LocalSystem<CharacterManager>.Instance.GetCharacter(chrId);
			if (character != null)
			{
				Character chara = character.GetComponent<Character>();
				if (chara != null)
				{
					m_bGet = true;
					chara.GetSynthMatCtrl.AddMaterialCalledFromMasterClient(itemId, getItemNum);
					DropItemKill(true);
				}
			}
		}

        /// <summary>
        /// The synced flag limits the effect to one play. The effect is parented to the item's
        /// parent rather than to the item, so it outlives the destroyed item.
        /// </summary>
        private void CreateDropItemGetEffect()
        {
			if (m_IsGetEftEnd)
			{
				return;
			}
			m_IsGetEftEnd = true;

			switch(m_ItemType)
			{
			case ItemManager.eItemType.BIM:
				ParticleControl ctrl = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft(
					 "eft_FieldBimGet", transform.parent);
				 if (ctrl != null)
				 {
					 ctrl.gameObject.transform.position = transform.position;
				 }
				break;
			case ItemManager.eItemType.POWER_UP:
			case ItemManager.eItemType.CARTRIDGE:
			case ItemManager.eItemType.STATUS_AILMENT:
				ParticleControl ctrl2 = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft(
					 "eft_FieldItemGet", transform.parent);
				 if (ctrl2 != null)
				 {
					 ctrl2.gameObject.transform.position = transform.position;
				 }
				break;
			}
        }

		public void DropItemKill(bool isGet)
		{
			if (PUNUtil.IsOnline())
			{
				// AllBuffered also replays the removal for clients that join later.
				myPV.RPC("DropItemKillRPC",PhotonTargets.AllBuffered, isGet);
			}
			else
			{
				if ( isGet)
				{
					CreateDropItemGetEffect();
				}
				Destroy(this.gameObject);
				LocalSystem<ItemManager>.Instance.DropItemListRemove(UniqueID);
			}
		}
		
		/// <summary>
		/// The list entry is removed before the yield, so the item stops being found at once. The
		/// view ID is freed after destruction.
		/// </summary>
		[PunRPC]
		private IEnumerator DropItemKillRPC(bool isGet)
		{
			if ( isGet)
			{
				CreateDropItemGetEffect();
			}
			LocalSystem<ItemManager>.Instance.DropItemListRemove(UniqueID);
			yield return 0;
			// Destroyed only after the yield: a coroutine does not resume once its object is destroyed.
			Destroy( this.gameObject);
			PhotonNetwork.UnAllocateViewID(myPV.viewID);
		}

		/// <summary>
		/// Once the dropper steps out of pickup range, the flag is set and is never cleared again.
		/// </summary>
		public void CheckDropChrLeave(CharacterCore chr)
		{
			if (m_bDropChrLeave)
			{
				return;
			}
			if (m_DropChrId < 0)
			{
				return;
			}
			if (JudgeGetItemRange(chr))
			{
				return;
			}

			m_bDropChrLeave = true;
		}

		/// <summary>
		/// The dropper must first leave pickup range and then come back before taking its own drop;
		/// other characters only need to be within range.
		/// </summary>
		public bool IsGetItemOK(CharacterCore chr)
		{
			if (chr.UniqueId == m_DropChrId)
			{
				CheckDropChrLeave(chr);
				if (!m_bDropChrLeave)
				{
					return false;
				}
			}

			if (JudgeGetItemRange(chr))
			{
				return true;
			}
			return false;
		}
		
		private void OnBecameInvisible()
		{
			m_bVisible = false;
		}
		
		private void OnBecameVisible()
		{
			m_bVisible = true;
		}
	}
}
