/*
 * Carries one character's state between Photon clients. On the owning client, game code calls the
 * Send methods, which pack values from CharacterCore, ChrBehaviour and ChrStatus into object
 * arrays or plain fields. OnPhotonSerializeView then writes them in a fixed order. On other
 * clients the same method reads them back in that order and unpacks each array into fields, which
 * the Get methods and the animation properties hand to local code. The animator-state array
 * refreshes only on every fifth write, or sooner when the action number changes.
 */
using UnityEngine;

namespace App
{
	public class NetChara : Photon.MonoBehaviour, IPunObservable
	{
		// characterBehaviour
		private object[] m_ChrBehaviour;

		public int m_ActionNo;
		public int m_OldActionNo;
		public bool	m_ChangeFlg;
		public ChrBehaviour	m_Chr;
		public Vector3 m_Move;
		public float m_Vertical;
		public Vector2 m_AimAxis;   // x = Horizontal, y = Vertical.
		public bool	m_Cancel;
		public int m_GimickId;
		public string m_GettingGoodsId;

		// chrstatus
		private object[] m_ChrStatus;

		public float m_Stamina;
		public bool m_EmptyTired;
		public int m_IndicationRank;
		public float m_Caution;
		
		// charactercore
		private object[] m_ChrCoreData;

		public float m_NDmgTimer;
		public bool m_IsHide;
		public bool m_IsInvisible;
		public int m_HomingTargetId;

		// flag
		private uint m_ChrF;
		private uint m_AnmF;
		private uint m_PrgF;
		private uint m_DmgF;

		// residenteffect
		private uint m_ResidentEftFlag;

		// skill
		private uint m_SkillFlag;

		// AnimatorStateInfo
		private AnimatorStateInfo m_AnimStateInfo;
		private object[] m_ChrAnmtStateInfo;
		/// <summary>
		/// Holds the snapshot that is actually being sent; on writes between refreshes it is copied
		/// back over m_ChrAnmtStateInfo.
		/// </summary>
		private object[] m_OldChrAnmtStateInfo;

		/// <summary>
		/// Sets how many writes share one animator-state snapshot: with 5, counter value 0
		/// refreshes it and values 1 to 4 resend it.
		/// </summary>
		private int animstateInfoSyncInterval = 5;
		private int serializeViewCallCnt = 0;
		private int m_FullPathHash;
		private float m_NormalizedTime;
		private float m_Speed;

		public int AnmtHash
		{
			get{ return m_FullPathHash; }
		}
		
		public float AnmtNormalize
		{
			get{ return m_NormalizedTime; }
		}
		
		public float AnmtSpeed 
		{
			get{ return m_Speed; }
		}

		public uint GetStateFlagChr()
		{
			return m_ChrF;
		}
		
		public uint GetStateFlagAnm()
		{
			return m_AnmF;
		}
		
		public uint GetStateFlagPrg()
		{
			return m_PrgF;
		}
		
		public uint GetStateFlagDmg()
		{
			return m_DmgF;
		}

		void Awake()
		{
			m_Chr = new ChrBehaviour();
			// Starting at -1 makes the first real action number differ from m_OldActionNo, which
			// forces an immediate animator-state refresh.
			m_ActionNo = -1;
			m_OldActionNo = m_ActionNo;
			m_AnimStateInfo = new AnimatorStateInfo();
		}

		// 送受データの定義
		public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			// The write and read branches must list the same values in the same order and types,
			// because the stream carries no names. Flags travel as int and are cast back to uint
			// on receipt, so their bits come through unchanged.
			if(stream.isWriting)
			{
				SyncAnimatorStateInfoCheck();
				stream.SendNext(m_ChrBehaviour);
				stream.SendNext(m_ChrStatus);
				stream.SendNext(m_ChrCoreData);
				stream.SendNext(m_NDmgTimer);
				stream.SendNext(m_ChrAnmtStateInfo);
				stream.SendNext(m_IsHide);
				stream.SendNext(m_IsInvisible);
				stream.SendNext(m_HomingTargetId);
				stream.SendNext((int)m_ResidentEftFlag);
				stream.SendNext((int)m_SkillFlag);
			}
			else
			{
				// A null array, sent while the owner has not yet filled it, passes the cast, and
				// the matching Receive method then leaves its fields unchanged.
				m_ChrBehaviour = (object[])stream.ReceiveNext();
				ReceiveNetChara(m_ChrBehaviour);
				m_ChrStatus = (object[])stream.ReceiveNext();
				ReceiveChrStatus(m_ChrStatus);
				m_ChrCoreData = (object[])stream.ReceiveNext();
				m_NDmgTimer = (float)stream.ReceiveNext();
				ReceiveDataPool(m_ChrCoreData);
				m_ChrAnmtStateInfo = (object[])stream.ReceiveNext();
				ReceiveAnmtStateInfo(m_ChrAnmtStateInfo);
				m_IsHide = (bool)stream.ReceiveNext();
				m_IsInvisible = (bool)stream.ReceiveNext();
				m_HomingTargetId = (int)stream.ReceiveNext();
				m_ResidentEftFlag = (uint)((int)stream.ReceiveNext());
				m_SkillFlag = (uint)((int)stream.ReceiveNext());
			}
		}

		// CharacterCoreがオーナーにデータを送る
		public void SendNetCharaCore(CharacterCore core)
		{
			if(core == null)
			{
				return;
			}

			// charactercore
			object[] core_Data 			= new object[7];
			// Index order here must match ReceiveDataPool. Updating m_ActionNo as well lets the
			// next write's change check see a new action.
			core_Data[0] 				= core.CurrentAnimNo;
			core_Data[1] 				= (int)core.m_ChrF;
			core_Data[2] 				= (int)core.m_AnmF;
			core_Data[3] 				= (int)core.m_PrgF;
			core_Data[4] 				= (int)core.m_DmgF;
			core_Data[5] 				= core.CurrentGimmickId;
			core_Data[6]				= core.GettingGoodsId;
			m_ChrCoreData 				= core_Data;
			m_ActionNo 					= (int)core.CurrentAnimNo;

			// This refreshes m_ChrAnmtStateInfo; SyncAnimatorStateInfoCheck later decides whether
			// that array or the older snapshot goes out.
			SendNetCharaAnimatorStateInfo(core);
		}

		// CharacterCoreがダミー
		private void ReceiveDataPool(object[] obj)
		{
			if(obj == null)
			{
				return;
			}

			// charactercore
			m_ActionNo 		= (int)obj[0];
			m_ChrF 			= (uint)((int)obj[1]);
			m_AnmF 			= (uint)((int)obj[2]);
			m_PrgF 			= (uint)((int)obj[3]);
			m_DmgF 			= (uint)((int)obj[4]);
			m_GimickId 		= (int)obj[5];
			m_GettingGoodsId= (string)obj[6];
		}

		// AnimatorStateInfo
		public void SendNetCharaAnimatorStateInfo(CharacterCore core)
		{
			// When this returns false the previous array is kept, so other clients keep the last
			// good animator state.
			if(core.GetCurrentAnmtStateInfo(ref m_AnimStateInfo, 0))
			{
				object[] animstate 	= new object[3];
				animstate[0]		= m_AnimStateInfo.fullPathHash;
				animstate[1] 		= m_AnimStateInfo.normalizedTime;
				animstate[2]		= m_AnimStateInfo.speed;
				m_ChrAnmtStateInfo  = animstate;
			}
		}

		private void ReceiveAnmtStateInfo(object[] data)
		{
			if(data == null)
			{
				return;
			}

			m_FullPathHash 	= (int)data[0];
			m_NormalizedTime= (float)data[1];
			m_Speed			= (float)data[2];
		}

		/// <summary>
		/// Picks the animator state for each write. A changed action number, or a counter at zero,
		/// takes the current array as the new snapshot; otherwise the current array is replaced by
		/// the old snapshot. Example with interval 5 and no action change: writes 0 and 5 send
		/// fresh data, and writes 1 to 4 repeat the data from write 0. An action change at write 2
		/// refreshes there, but the counter still runs on to 3.
		/// </summary>
		private void SyncAnimatorStateInfoCheck()
		{
			if(m_OldActionNo != m_ActionNo)
			{
				m_ChangeFlg		= true;
				m_OldActionNo	= m_ActionNo;
			}

			if(serializeViewCallCnt == 0 ||
			   m_ChangeFlg == true)
			{
				m_OldChrAnmtStateInfo = m_ChrAnmtStateInfo;
				m_ChangeFlg			  = false;
			}
			else
			{
				m_ChrAnmtStateInfo = m_OldChrAnmtStateInfo;
			}

			serializeViewCallCnt++;
			if(serializeViewCallCnt >= animstateInfoSyncInterval)
			{
				serializeViewCallCnt = 0;
			}
		}

		// ChrMotion
		public void SetActionNo(AnimBase.eANIMNO no)
		{
			m_ActionNo = (int)no;
		}

		// ChrBehaviour
		public void SendNetChara(ChrBehaviour chr)
		{
			// Keeps the caller's object, so later GetChrBehaviour calls write received input into
			// it.
			m_Chr		= chr;
			m_Move		= m_Chr.m_Move;
			m_Vertical	= m_Chr.m_Vertical;
			m_AimAxis	= new Vector2(m_Chr.m_AimCamHorizontal, m_Chr.m_AimCamVertical);
			m_Cancel	= m_Chr.m_Cancel;

			object[] objWrite= new object[4];
			objWrite[0]		 = m_Chr.m_Move;
			objWrite[1]		 = m_Chr.m_Vertical;
			objWrite[2]		 = m_AimAxis;
			objWrite[3]		 = m_Chr.m_Cancel;
			m_ChrBehaviour	 = objWrite;
		}

		public void ReceiveNetChara(object[] obj)
		{
			if(obj == null)
			{
				return;
			}

			m_Move		= (Vector3)obj[0];
			m_Vertical	= (float)obj[1];
			m_AimAxis	= (Vector2)obj[2];
			m_Cancel	= (bool)obj[3];
		}

		public ChrBehaviour GetChrBehaviour()
		{
			// Copies the last received input into the held ChrBehaviour and returns that object;
			// until a packet arrives, the values are the field defaults.
			m_Chr.m_AimCamHorizontal = m_AimAxis.x;
			m_Chr.m_AimCamVertical	 = m_AimAxis.y;
			m_Chr.m_Move			 = m_Move;
			m_Chr.m_Vertical		 = m_Vertical;
			m_Chr.m_Cancel			 = m_Cancel;

			return m_Chr;
		}

		// ChrStatus
		public void SendChrStatus(ChrStatus status)
		{
			if(status == null)
			{
				return;
			}

			object[] objWrite= new object[4];
			objWrite[0] 	= status.Stamina;
			objWrite[1] 	= status.EmptyTired;
			objWrite[2]		= status.IndicationRank;
			objWrite[3]		= status.Caution;
			m_ChrStatus		= objWrite;
		}

		public void ReceiveChrStatus(object[] obj)
		{
			if(obj == null)
			{
				return;
			}

			m_Stamina 		= (float)obj[0];
			m_EmptyTired	= (bool)obj[1];
			m_IndicationRank= (int)obj[2];
			m_Caution		= (float)obj[3];
		}

		public void SetChrStatus(ref ChrStatus status)
		{
			// Copies the last received status into the caller's ChrStatus. With nothing received
			// yet, these are the field defaults.
			status.Stamina  	= m_Stamina;
			status.EmptyTired 	= m_EmptyTired;
			status.IndicationRank= m_IndicationRank;
			status.Caution		= m_Caution;
		}

		// residenteffect
		public void SendResidentEftFlag(uint flag)
		{
			// Only stored here; the next write sends it as an int.
			m_ResidentEftFlag = flag;
		}

		public uint GetResidentEftFlag()
		{
			return m_ResidentEftFlag;
		}

		// chrcounter
		public void SendChrCounter(float NDmgTime)
		{
			m_NDmgTimer = NDmgTime;
		}

		public float GetChrCounter()
		{
			return m_NDmgTimer;
		}

		// ChrSkill
		public void SendSkillFlag(uint flag)
		{
			m_SkillFlag = flag;
		}

		public uint GetSkillFlag()
		{
			return m_SkillFlag;
		}
		
		// CharacterCore
		public AnimBase.eANIMNO GetAnimNo()
		{
			return (AnimBase.eANIMNO)m_ActionNo;
		}
		
		public int GetGimmickId()
		{
			return m_GimickId;
		}
		
		public string GetGettingGoodsId()
		{
			return m_GettingGoodsId;
		}
		
		// ChrModel
		public void SendHideFlag(bool flag)
		{
			m_IsHide = flag;
		}
		
		public bool GetIsHide()
		{
			return m_IsHide;
		}
		
		public void SendInvisibleFlag(bool flag)
		{
			m_IsInvisible = flag;
		}
		
		public bool GetIsInvisible()
		{
			return m_IsInvisible;
		}

		// Homingターゲットid
		public void SendHomingTargetId(int id)
		{
			m_HomingTargetId = id;
		}
		public int GetHomingTargetId()
		{
			return m_HomingTargetId;
		}
	};
};
