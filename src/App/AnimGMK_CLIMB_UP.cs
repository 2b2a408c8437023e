/*
 * Climb-up onto a GimmickClimbUp. It aligns to the gimmick over RevisionTime the same way the
 * climb-over does, then plays the jump start motion and moves the whole position to a target in
 * front. That target's height comes from a downward raycast, and its distance ahead comes from
 * StepMoveFront. After the move it plays the jump end motion, releases gravity and blocking, and
 * waits for landing before clearing USING. Every Exec requests FALL if CurrentGimmick is gone.
 */
using UnityEngine;

namespace App
{
	//==============================================================================
	public class AnimGMK_CLIMB_UP : AnimBase
	{
		/// <summary>
		/// The ray is cast 2 units down from a probe that is 1 unit ahead (CHECK_FORWARD).
		/// </summary>
		private const float CHECK_DOWN = 2.0f; 
		private const float CHECK_FORWARD = 1.0f; 
		//============================================================================
		enum STEP
		{
			START = 0, 
			REVISION,
			JUMP_START,
			JUMP_MOVE, 
			JUMP_END,
			CLIMB_FALL,
			END,
		}
		
		/// <summary>
		/// Set in InitCorrect with an "as" cast, and null until START runs.
		/// </summary>
		private GimmickClimbUp m_Gimmick = null;
		
		/// <summary>
		/// m_BasePos is captured when the move motion starts, and m_TargetTime counts seconds
		/// toward StepMoveTime.
		/// </summary>
		private Vector3 m_BasePos = Vector3.zero;
		private Vector3 m_TargetPos = Vector3.zero;
		private float m_TargetTime = 0f;
		
		/// <summary>
		/// Alignment state: the start position, the turn applied so far, the signed total turn, and
		/// the elapsed seconds.
		/// </summary>
		private Vector3 m_InitPos = Vector3.zero; 
		private float m_OldAngle = 0f;
		private float m_ResultAngle = 0f;
		private float m_RivisionTimeCount = 0f;
		
		
		//==============================================================================
		public override eANIMNO getAnimNo()
		{
			return eANIMNO.GMK_CLIMB_UP;
		}
		
		//==============================================================================
		public override void Init()
		{
			base.Init();
			
			m_Gimmick = null;
			
			m_BasePos = Vector3.zero;
			m_TargetPos = Vector3.zero;
			m_TargetTime = 0f;
			
			m_InitPos = Vector3.zero;
			m_OldAngle = 0f;
			m_ResultAngle = 0f;
			m_RivisionTimeCount = 0f;
			
			Owner.SET_ACTION_ANMF( ChrDefine.eANMF.NO_WAIT_TRANSITION | ChrDefine.eANMF.NO_WAIT_SYSTEM );
			
			// Movement and other gimmick use stay blocked until the later steps clear them.
			Owner.m_NotF.orFLAG( ChrDefine.eNOTF.USING | ChrDefine.eNOTF.USING_GIMMCK | ChrDefine.eNOTF.BLOCK_USING_GIMMCK | ChrDefine.eNOTF.NO_MOVE );
			Owner.PushCapsuleOff();
		}
		
		//==============================================================================
		public override void Exec()
		{	
			base.Exec();
			// Checked before the switch on every frame, so any step can end as a fall.
			if( null == Owner.CurrentGimmick )
			{	// ギミックが見つからないのでダメ
				Owner.AnimReq( eANIMNO.FALL, 0.0f, false );
				return;
			}
			
			switch( (STEP)AnimStep )
			{
				// ギミックに向かう
			case STEP.START:
				// Must come before UpdateCorrect, since it sets m_Gimmick.
				InitCorrect();
				MotionPlay( "HumanoidWalk_Revision", 0, 0.2f, 1.0f );
				NextStep( (int)STEP.REVISION );
				break;
				// 曲がれてない角度を修正
			case STEP.REVISION:
				if ( true == UpdateCorrect() )
				{
					// アニメ再生
					MotionPlay( "JumpUpMeidum_start", 0, 0f, 1.0f );
					
					// The probe is CHECK_FORWARD ahead and StepHeight up. For example, from (0, 0,
					// 0) facing +Z with StepHeight 1, the probe is (0, 1, 1), and a hit at y 0.8
					// gives the height.
					m_TargetPos = Owner.Position;
					m_TargetPos += Owner.transform.forward * CHECK_FORWARD;
					m_TargetPos.y += m_Gimmick.StepHeight;
					
					RaycastHit hit;
					if ( Physics.Raycast( m_TargetPos, Vector3.down, out hit, CHECK_DOWN, ObjectLayerMask.Map ) )
					{
						m_TargetPos = hit.point;
					}
					float fOldY = m_TargetPos.y;
					// The horizontal target uses StepMoveFront, not the probe distance. With
					// StepMoveFront 1.5 the target becomes (0, 0.8, 1.5). On a miss the height
					// stays at the probe's.
					m_TargetPos = Owner.Position;
					m_TargetPos += Owner.transform.forward * m_Gimmick.StepMoveFront;
					m_TargetPos.y = fOldY;
					Owner.ReqVoice( "PB_0025", true );
					Owner.ReqSound( "ClimbUp", true );
					
					if( LocalSystem<CharacterManager>.Instance.IsMainChr(Owner.gameObject) )
					{
						LocalSystem<CameraManager>.Instance.ResetCamera();
					}
					NextStep( (int)STEP.JUMP_START );
				}
				break;
				// ジャンプスタート待ち
			case STEP.JUMP_START:
				if( IsAnimEnd() )
				{
					MotionPlay( "JumpUpMeidum_move", 0, 0f, 1.0f );
					NextStep( (int)STEP.JUMP_MOVE );
					
					// The base is captured after the start motion ends, so the lerp starts from
					// the real position.
					m_BasePos = Owner.Position;
				}
				break;
				// ジャンプ中
			case STEP.JUMP_MOVE:
				// Unlike the climb-over, this waits only for the move to finish and not for the
				// motion to end.
				if( true == UpdateMoveTarget() )
				{
					MotionPlay( "JumpUpMeidum_end", 0, 0f, 1.0f );
					// Gravity is released here, so the character can settle onto the ledge.
					Owner.m_NotF.clrFLAG( ChrDefine.eNOTF.NEAR_WIRE_USABLE | ChrDefine.eNOTF.BLOCK_USING_GIMMCK | ChrDefine.eNOTF.NO_GRAVITY );
					NextStep( (int)STEP.CLIMB_FALL );
				}
				break;
				// 落下中
			case STEP.CLIMB_FALL:
				// USING is kept until the TAKEON wait flag clears, that is, until the landing has
				// been handled.
				if( false == Owner.IsAnmWait( ChrDefine.eAnmWait.TAKEON ) )
				{
					Owner.m_NotF.clrFLAG( ChrDefine.eNOTF.USING );
					NextStep( (int)STEP.END );
				}
				break;
			case STEP.END:
				AnimEndCheck();
				break;	
			}		
		}
		
		/// <summary>
		/// Interpolates the whole position. For example, with StepMoveTime 0.4, after 0.1 s the
		/// character is a quarter of the way there. Min keeps the ratio at 1 or below, and the
		/// final frame snaps exactly to m_TargetPos.
		/// </summary>
		private bool UpdateMoveTarget()
		{
			m_TargetTime = Mathf.Min( m_TargetTime + Time.deltaTime, m_Gimmick.StepMoveTime );
			Owner.Position = Vector3.Lerp( m_BasePos, m_TargetPos, m_TargetTime / m_Gimmick.StepMoveTime );
			
			if( m_TargetTime >= m_Gimmick.StepMoveTime - 0.0001f )
			{
				Owner.Position = m_TargetPos;
				return true;
			}
			
			return false;
		}
		
		//==============================================================================
		private void InitCorrect()
		{
			m_Gimmick = Owner.CurrentGimmick as GimmickClimbUp;
			
			m_InitPos = Owner.Position;
			
			m_ResultAngle = Vector3.Angle(Owner.transform.forward, m_Gimmick.transform.forward);
			// The sign comes from the XZ cross product, because Vector3.Angle returns 0 to 180. A
			// value of zero or more makes the turn negative.
			float isRight = Owner.transform.forward.x * m_Gimmick.transform.forward.z - m_Gimmick.transform.forward.x * Owner.transform.forward.z;
			if( 0.0f <= isRight )
			{
				m_ResultAngle *= -1.0f;
			}
			
			m_RivisionTimeCount = 0.0f;
			m_OldAngle = 0.0f;
		}
		
		//==============================================================================
		private bool UpdateCorrect()
		{
			float fTime = m_Gimmick.RevisionTime;
			
			m_RivisionTimeCount += Time.deltaTime;
			if ( m_RivisionTimeCount > fTime )
			{
				m_RivisionTimeCount = fTime;
			}
			
			Owner.Position = Vector3.Lerp( m_InitPos, m_Gimmick.transform.position, m_RivisionTimeCount / fTime );
			
			float calc = Mathf.Lerp( 0, m_ResultAngle, m_RivisionTimeCount / fTime );
			float set = calc - m_OldAngle;
			
			Owner.transform.Rotate( 0, set ,0 );
			m_OldAngle = calc;
			
			if ( m_RivisionTimeCount >= fTime )
			{
				// The final snap removes any leftover lerp error and copies the gimmick's rotation
				// exactly.
				Owner.Position = m_Gimmick.transform.position;

				Owner.Rotation = m_Gimmick.transform.rotation;
				m_RivisionTimeCount = 0.0f;
				return true;
			}
			
			return false;
		}
	}
}
