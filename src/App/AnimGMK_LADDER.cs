/*
 * Ladder climbing driven by vertical input. Each rung step moves the character by Between in Y
 * over m_ClimbTime seconds, while scrubbing "ladder_loop" between times 0, L_TIME and 1.0, so one
 * half of the motion covers one rung. m_bLeft records which half the pose is at, and that picks
 * the next step. After the switch, every frame compares the height against the top or bottom end
 * points, clamps it, and requests the end animation. A lost gimmick or jump input ends the climb
 * as FALL.
 */
using UnityEngine;

namespace App
{
	//==============================================================================
	public class AnimGMK_LADDER : AnimBase
	{
		//============================================================================
		enum STEP
		{
			START = 0,
			IDLE,
			UP_L,
			UP_R,
			DOWN_L,
			DOWN_R,
			END,
		}
		
		/// <summary>
		/// Motion times: the first half of the loop runs from 0 to L_TIME and the second half from
		/// L_TIME to R_TIME.
		/// </summary>
		private const float L_TIME = 0.52f;
		private const float R_TIME = 1.0f;
		/// <summary>
		/// The top end sits UP_SUBDIST below the upper point, and the bottom end sits DOWN_SUBDIST
		/// above the lower point.
		/// </summary>
		private const float UP_SUBDIST = 1.42f;
		private const float DOWN_SUBDIST = 0.40f;
		private const string MOT_NAME = "ladder_loop";
		
		private GimmickLadder	m_Gimmick = null;
		/// <summary>
		/// Seconds per rung, scaled in Init. For example, 0.38 × a rate of 1.25 gives 0.475 s.
		/// </summary>
		private float			m_ClimbTime = 0.38f;
		private bool			m_bLeft = false;
		/// <summary>
		/// Rung counter: up steps add one and down steps subtract one.
		/// </summary>
		private int				m_StepCount = 0;
		private Vector3			m_CharaPos = Vector3.zero;
		private Vector3			m_ResultPos = Vector3.zero;
		private float			m_SumTime = 0.0f;
		
		private Vector3			m_UpEndPoint = Vector3.zero;
		private Vector3			m_DownEndPoint = Vector3.zero;
		
		//==============================================================================
		public override eANIMNO getAnimNo()
		{
			return eANIMNO.GMK_LADDER;
		}
		
		//==============================================================================
		public override void Init()
		{
			base.Init();
			
			m_Gimmick = null;
			m_ClimbTime = 0.38f * OwnerChr.ParamCurrent.MoveClimbTimeRate;
			m_bLeft = false;
			m_StepCount = 0;
			m_CharaPos = Vector3.zero;
			m_ResultPos = Vector3.zero;
			m_SumTime = 0.0f;
			
			m_UpEndPoint = Vector3.zero;
			m_DownEndPoint = Vector3.zero;
			
			Owner.SET_ACTION_ANMF( ChrDefine.eANMF.NO_WAIT_TRANSITION | ChrDefine.eANMF.NO_WAIT_INPUT );
			Owner.m_NotF.orFLAG( ChrDefine.eNOTF.USING_GIMMCK );
			Owner.PushCapsuleOff();
		}
		
		//==============================================================================
		public override void Exec()
		{	
			base.Exec();

			ChrBehaviour owner_ = Owner.Behaviour as ChrBehaviour;
			// Checked every frame, before any step runs.
			if( null == Owner.CurrentGimmick ||  owner_.m_Jump )
			{	// ギミックが見つからないのでダメ
				Owner.AnimReq( eANIMNO.FALL, 0.0f, false );
				return;
			}

			switch( (STEP)AnimStep )
			{
			case STEP.START:
				m_bLeft = false;
				// Poses the motion at time 0 while the step advances.
				MotionPlayTimeOfs( MOT_NAME, 0, 0, 0 );
				NextStep( AnimStep + 1 );
				
				m_Gimmick = Owner.CurrentGimmick as GimmickLadder;
				
				// A ladder without EndLadder cannot give end points, so an error is logged and the
				// character falls.
				if( null == m_Gimmick.EndLadder )
				{
					AppDebug.Debug.LogError( "Error EndLaddar Empty!!!" );
					Owner.AnimReq( eANIMNO.FALL, 0.0f, false );
					return;
				}

				// UpLadder means the climb starts at the bottom. For example, with the bottom at y
				// 0 and EndLadder at y 5, the top end is 3.58 and the bottom end is 0.4. Otherwise
				// the roles of the two points are swapped and counting starts at StepNum.
				if( m_Gimmick.UpLadder )
				{
					m_StepCount = 0;
					m_UpEndPoint = m_Gimmick.EndLadder.transform.position;
					m_UpEndPoint.y -= UP_SUBDIST;
					
					m_DownEndPoint = m_Gimmick.transform.position;
					m_DownEndPoint.y += DOWN_SUBDIST;
				}
				else
				{
					m_StepCount = m_Gimmick.StepNum;
					m_UpEndPoint = m_Gimmick.transform.position;
					m_UpEndPoint.y -= UP_SUBDIST;
					
					m_DownEndPoint = m_Gimmick.EndLadder.transform.position;
					m_DownEndPoint.y += DOWN_SUBDIST;
				}
				break;

			case STEP.IDLE:
				// Resets the timer every idle frame, so each step starts from 0.
				m_SumTime = 0.0f;
				// Zero input keeps the character idle, holding the last pose.
				if( owner_.m_Vertical > 0 )
				{
					m_CharaPos = Owner.Position;
					m_ResultPos = new Vector3( m_CharaPos.x, m_CharaPos.y+m_Gimmick.Between, m_CharaPos.z );
					if( m_bLeft )
					{
						MotionPlayTimeOfs( MOT_NAME, 0, L_TIME, 0 );
						NextStep( (int)STEP.UP_R );
					}
					else
					{
						MotionPlayTimeOfs( MOT_NAME, 0, 0f, 0 );
						NextStep( (int)STEP.UP_L );
					}
				}
				else if( owner_.m_Vertical < 0 )
				{
					m_CharaPos = Owner.Position;
					m_ResultPos = new Vector3( m_CharaPos.x, m_CharaPos.y-m_Gimmick.Between, m_CharaPos.z );
					if( m_bLeft )
					{
						MotionPlayTimeOfs( MOT_NAME, 0, L_TIME, 0 );
						NextStep( (int)STEP.DOWN_L );
					}
					else
					{
						MotionPlayTimeOfs( MOT_NAME, 0, 1.0f, 0 );
						NextStep( (int)STEP.DOWN_R );
					}
				}
				break;
			
			case STEP.UP_L:
				m_SumTime += Time.deltaTime;
				// An overshoot snaps to the exact rung height, so frame-time overrun never builds
				// up drift. The pose half then flips to the left.
				if( m_SumTime > m_ClimbTime )
				{
					m_SumTime = m_ClimbTime;
					NextStep( (int)STEP.IDLE );
					m_bLeft = true;
					m_StepCount++;
					Owner.Position = m_ResultPos;
					Owner.ReqSound( "Laddar", true );
					MotionPlayTimeOfs( MOT_NAME, 0, L_TIME, 0 );
				}	
				else
				{
					Owner.Position = Vector3.Lerp( m_CharaPos, m_ResultPos, m_SumTime / m_ClimbTime );
					// Maps 0 to m_ClimbTime onto motion time 0 to L_TIME.
					MotionPlayTimeOfs( MOT_NAME, 0, m_SumTime * ( L_TIME / m_ClimbTime ), 0 );
				}
				break;
				
			case STEP.UP_R:
				m_SumTime += Time.deltaTime;
				if( m_SumTime > m_ClimbTime )
				{
					m_SumTime = m_ClimbTime;
					NextStep( (int)STEP.IDLE );
					m_bLeft = false;
					m_StepCount++;
					Owner.Position = m_ResultPos;
					Owner.ReqSound( "Laddar", true );
					MotionPlayTimeOfs( MOT_NAME, 0, 1.0f, 0 );
				}	
				else
				{
					Owner.Position = Vector3.Lerp( m_CharaPos, m_ResultPos, m_SumTime / m_ClimbTime );
					// Maps onto L_TIME to 1.0. For example, at half time: 0.5 × 0.48 + 0.52 =
					// 0.76.
					MotionPlayTimeOfs( MOT_NAME, 0, m_SumTime * ( R_TIME-L_TIME ) / m_ClimbTime + L_TIME, 0 );
				}
				break;
				
			case STEP.DOWN_L:
				m_SumTime += Time.deltaTime;
				if( m_SumTime > m_ClimbTime )
				{
					m_SumTime = m_ClimbTime;
					NextStep( (int)STEP.IDLE );
					m_bLeft = false;
					m_StepCount--;
					Owner.Position = m_ResultPos;
					Owner.ReqSound( "Laddar", true );
					MotionPlayTimeOfs( MOT_NAME, 0, 1.0f, 0 );
				}	
				else
				{
					float time = m_SumTime / m_ClimbTime;
					Owner.Position = Vector3.Lerp( m_CharaPos, m_ResultPos, time );
					// Plays the first half backward from L_TIME to 0, and Repeat keeps the value
					// within [0, 1).
					MotionPlayTimeOfs( MOT_NAME, 0, Mathf.Repeat( Mathf.Lerp( L_TIME, 0, time ), 1.0f ), 0 );
				}
				break;
				
			case STEP.DOWN_R:
				m_SumTime += Time.deltaTime;
				if( m_SumTime > m_ClimbTime )
				{
					m_SumTime = m_ClimbTime;
					NextStep( (int)STEP.IDLE );
					m_bLeft = true;
					m_StepCount--;
					Owner.Position = m_ResultPos;
					Owner.ReqSound( "Laddar", true );
					MotionPlayTimeOfs( MOT_NAME, 0, L_TIME, 0 );
				}	
				else
				{
					float time = m_SumTime / m_ClimbTime;
					Owner.Position = Vector3.Lerp( m_CharaPos, m_ResultPos, time );
					// Plays the second half backward, from 1.0 down to L_TIME.
					MotionPlayTimeOfs( MOT_NAME, 0, Mathf.Lerp( R_TIME, L_TIME, time ), 0 );
				}
				break;
				
			case STEP.END:
				break;
			}
			
			// The end checks run every frame, including IDLE and mid-step, but only in the
			// direction currently held. For example, at y 3.6 with a top end of 3.58, the height
			// is clamped to 3.58 and TOPEND is requested.
			if( owner_.m_Vertical > 0.0001f )
			{
				Vector3 pos = Owner.Position;
				if( m_UpEndPoint.y < pos.y  )
				{
					pos.y = m_UpEndPoint.y;
					Owner.Position = pos;
					Owner.AnimReq( eANIMNO.GMK_LADDER_TOPEND, 0.0f, false );
					NextStep( (int)STEP.END );
					return;
				}
			}else if( owner_.m_Vertical < -0.0001f )
			{
				Vector3 pos = Owner.Position;
				// Going below the bottom end clamps the height up to it and requests BOTTOMEND.
				if( m_DownEndPoint.y > pos.y  )
				{
					pos.y = m_DownEndPoint.y;
					Owner.Position = pos;
					Owner.AnimReq( eANIMNO.GMK_LADDER_BOTTOMEND, 0.0f, false );
					NextStep( (int)STEP.END );
					return;
				}
			}
		}
	}
}
