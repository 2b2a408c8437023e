/*
 * Climb-over for a GimmickClimbOver. The character first slides onto the gimmick's position and
 * turns to its facing over RevisionTime. It then plays the start, up, top, fall and landing
 * motions in order, moving only its height during the up phase toward a ledge height found by a
 * downward raycast. Every Exec first checks CurrentGimmick and requests FALL if it is gone.
 * m_Gimmick is taken in START, so the later steps rely on START having run.
 */
using UnityEngine;
using AppDebug;

namespace App
{
	public class AnimGMK_CLIMB_OVER : AnimBase
	{
		/// <summary>
		/// Length of the downward ray used to find the ledge height.
		/// </summary>
		private const float CHECK_DOWN = 2.0f;
		private const float CHECK_FORWARD = 1.0f;

		enum STEP
		{
			START = 0,
			REVISION,
			CLIMB_START,
			CLIMB_UP,
			CLIMB_TOP,
			CLIMB_FALL,
			CLIMB_TAKEON,
			END,
		};

		/// <summary>
		/// Cast from CurrentGimmick in InitCorrect; it is null from Init until START runs.
		/// </summary>
		private GimmickClimbOver m_Gimmick = null;

		/// <summary>
		/// m_BasePos is captured when the up motion starts, m_TargetPos holds the landing point,
		/// and m_TargetTime counts seconds of the up phase, capped at StepMoveTime.
		/// </summary>
		private Vector3 m_BasePos = Vector3.zero;
		private Vector3 m_TargetPos = Vector3.zero;
		private float m_TargetTime = 0.0f;

		/// <summary>
		/// Alignment state: the start position, the signed total turn in degrees, the turn already
		/// applied, and the seconds elapsed.
		/// </summary>
		private Vector3 m_InitPos = Vector3.zero;
		private float m_OldAngle = 0;
		private float m_ResultAngle = 0;
		private float m_RivisionTimeCount = 0.0f;


		//==============================================================================
		public override eANIMNO getAnimNo()
		{
			return eANIMNO.GMK_CLIMB_OVER;
		}

		//==============================================================================
		public override void Init()
		{
			base.Init();

			m_Gimmick = null;
			
			m_BasePos = Vector3.zero;
			m_TargetPos = Vector3.zero;
			m_TargetTime = 0.0f;
			
			m_InitPos = Vector3.zero;
			m_OldAngle = 0;
			m_ResultAngle = 0;
			m_RivisionTimeCount = 0.0f;

			Owner.SET_ACTION_ANMF( ChrDefine.eANMF.NO_WAIT_TRANSITION | ChrDefine.eANMF.NO_WAIT_SYSTEM );
			
			// These bits block movement and other gimmick use for the whole climb; the CLIMB_TOP
			// step clears some of them.
			Owner.m_NotF.orFLAG( ChrDefine.eNOTF.USING | ChrDefine.eNOTF.USING_GIMMCK | ChrDefine.eNOTF.BLOCK_USING_GIMMCK | ChrDefine.eNOTF.NO_MOVE );
			// The push capsule is turned off so that collision pushing does not fight the scripted
			// position changes.
			Owner.PushCapsuleOff();
		}

		//==============================================================================
		public override void Exec()
		{	
			base.Exec();
			// Checked every frame, so losing the gimmick at any step ends the climb as a fall.
			if( null == Owner.CurrentGimmick )
			{	// ギミックが見つからないのでダメ
				Owner.AnimReq( eANIMNO.FALL, 0.0f, false );
				return;
			}

			switch( (STEP)AnimStep )
			{
			// ギミックに向かう
			case STEP.START:
				// InitCorrect has to run before UpdateCorrect, because it is what sets m_Gimmick.
				InitCorrect();
				MotionPlay( "HumanoidWalk_Revision", 0, 0.2f, 1.0f );
				NextStep( (int)STEP.REVISION );
				break;
			// 曲がれてない角度を修正
			case STEP.REVISION:
				if ( true == UpdateCorrect() )
				{
					// ギミック上昇開始
					MotionPlay( "climbOver_start", 0, 0.06f, 1.0f );
					// 目的地を設定
					m_TargetPos = Owner.Position;
					// The ray probe starts CheckFront ahead and StepHeight up. For example, with
					// Position (0, 0, 0), facing +Z, CheckFront 1 and StepHeight 1.5, the probe is
					// (0, 1.5, 1).
					m_TargetPos += Owner.transform.forward * m_Gimmick.CheckFront;
					m_TargetPos.y += m_Gimmick.StepHeight;

					RaycastHit hit;
					// If the Map layer is hit within 2 units, its height is used, for example y
					// 1.2. If nothing is hit, y stays at 1.5.
					if ( Physics.Raycast( m_TargetPos, Vector3.down, out hit, CHECK_DOWN, ObjectLayerMask.Map ) )
					{
						m_TargetPos = hit.point;
					}
					float fOldY = m_TargetPos.y;
					// X and Z are rebuilt from the current position, so only the height comes from
					// the raycast, for example (0, 1.2, 1).
					m_TargetPos = Owner.Position;
					m_TargetPos += Owner.transform.forward * m_Gimmick.CheckFront;
					m_TargetPos.y = fOldY;
					Owner.m_NotF.clrFLAG( ChrDefine.eNOTF.NO_GRAVITY );
					Owner.ReqVoice( "PB_0025", true );
					Owner.ReqSound( "ClimbOver", true );

					// The camera is reset only for the main character.
					if( LocalSystem<CharacterManager>.Instance.IsMainChr(Owner.gameObject) )
					{
						LocalSystem<CameraManager>.Instance.ResetCamera();
					}
					NextStep( (int)STEP.CLIMB_START );
				}
				break;
			// 上昇開始待ち
			case STEP.CLIMB_START:
				if( IsAnimEnd() )
				{
					MotionPlay( "climbOver_up", 0, 0.0f, 1.0f );
					NextStep( (int)STEP.CLIMB_UP );

					// The base is taken after alignment and the start motion, so the rise begins
					// from where the character really stands.
					m_BasePos = Owner.Position;
				}
				break;
			// 上昇中
			case STEP.CLIMB_UP:
                // UpdateMoveTarget is called every frame until both the rise and the up motion
                // have finished.
                if( true == UpdateMoveTarget() )
                {
					if( IsAnimEnd() )
					{
						MotionPlay( "climbOver_top", 0, 0.0f, 1.0f );
						NextStep( (int)STEP.CLIMB_TOP );
					}
				}
				break;
			// 上がりきったので到着
			case STEP.CLIMB_TOP:
				if( IsAnimEnd() )
				{
					MotionPlay( "climbOver_fall", 0, 0.0f, 1.0f );
					// This releases the using and block bits before the fall. USING_GIMMCK and
					// NO_MOVE stay set here.
					Owner.m_NotF.clrFLAG( ChrDefine.eNOTF.USING | ChrDefine.eNOTF.NEAR_WIRE_USABLE | ChrDefine.eNOTF.BLOCK_USING_GIMMCK );
					Owner.GravityScale = 1.35f;
					NextStep( (int)STEP.CLIMB_FALL );
				}
				break;
			// 落下中
			case STEP.CLIMB_FALL:
				// Waits until the TAKEON animation wait flag clears, then plays the landing
				// motion.
				if( false == Owner.IsAnmWait( ChrDefine.eAnmWait.TAKEON ) )
				{
					MotionPlay( "climbOver_takeon", 0, 0.2f, 1.0f );
					NextStep( (int)STEP.END );
				}
				break;
			case STEP.END:
				AnimEndCheck();
				break;	
			}		
		}

		/// <summary>
		/// Only Y is interpolated, and X and Z keep their current values. For example, with
		/// StepMoveTime 0.5, after 0.25 s the height is halfway between the base and the target.
		/// Min keeps the ratio at 1 or below, so the last frame lands exactly on the target height.
		/// </summary>
		private bool UpdateMoveTarget()
		{
			Vector3 vPos = Owner.Position;
			m_TargetTime = Mathf.Min( m_TargetTime + Time.deltaTime, m_Gimmick.StepMoveTime );
			vPos.y = Vector3.Lerp( m_BasePos, m_TargetPos, m_TargetTime / m_Gimmick.StepMoveTime ).y;
			Owner.Position = vPos;

			if( m_TargetTime >= m_Gimmick.StepMoveTime - 0.0001f )
			{
				return true;
			}

			return false;
		}

		//==============================================================================
		private void InitCorrect()
		{
			// An "as" cast, so m_Gimmick ends up null if the current gimmick is a different type.
			m_Gimmick = Owner.CurrentGimmick as GimmickClimbOver;

			m_InitPos = Owner.Position;

			// Vector3.Angle has no sign (0 to 180), so the sign comes from the XZ cross product.
			// With owner +Z and gimmick +X, isRight is -1, the angle stays +90, and rotating +Z by
			// +90 about Y gives +X.
			m_ResultAngle = Vector3.Angle(Owner.transform.forward, m_Gimmick.transform.forward);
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
				// At the end the character snaps exactly to the gimmick's pose, and the counter is
				// reset for any later use.
				Owner.Position = m_Gimmick.transform.position;
				Owner.Rotation = m_Gimmick.transform.rotation;
				m_RivisionTimeCount = 0.0f;
				return true;
			}
			
			return false;
		}
	}
}
