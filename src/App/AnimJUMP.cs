/*
 * Starts a jump. Init sets the jump flags, stamina cost and voice. Exec picks a take-off motion
 * from the Animator's IsBattle, Moving and LegLR values and waits for that motion to end. Only
 * then does it issue the jump input, and from there on it feeds vertical velocity into the Jump
 * parameter. m_jumpType records the chosen take-off so JUMPSTART checks the matching motion.
 */
using UnityEngine;

namespace App
{
	//=========================================================================
	/// <summary>
	/// ジャンプ
	/// </summary>
	public class AnimJUMP : AnimBase
	{
		//..............................................

		public override eANIMNO getAnimNo() { return eANIMNO.JUMP; }

		//..............................................

		public override void Init()
		{
			base.Init();
			
			m_jumpType	= 0;

			Utility.setFLAG( ref Owner.m_AnmF, ChrDefine.ANIM_F.JUMP );

			Utility.orFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.LANDING );
			
			// ジャンプのスタミナ計算
			Owner.SetupStaminaFromAction( "chr_jump", Owner.ParamCurrent.JumpStaminaRate );
			
			Owner.ReqVoice( "PB_0025", isMineOnly:true );
		}
		
		//..............................................
		
		enum STEP
		{
			START = 0,
			JUMPSTART,
			LOOP,
		}
		
		//..............................................
		private int m_jumpType;
		
		//..............................................
		
		public override void Exec()
		{
			base.Exec ();
			
			// Runs on every frame in all steps, before the step switch.
			Owner.UpdateFallStart();
			
			switch( (STEP)AnimStep )
			{
				case STEP.START:
				{
					Owner.Anmt.SetFloat( ChrDefine.APROP.Jump, 10.0f );
					
					// Read once; the same value decides both the crouch and the standing branches
					// below.
					float moving = Owner.Anmt.GetFloat( ChrDefine.APROP.Moving );
					
					Owner.ReqSound( "Jump", true );		// ジャンプ開始音
					// Battle with Moving under 0.01 picks a crouch take-off, and the inner moving
					// > 0 picks the run variant only for 0 < Moving < 0.01; e.g. 0.005 gives type
					// 3 and exactly 0 gives type 0.
					if( Owner.Anmt.GetBool( ChrDefine.APROP.IsBattle ) && Owner.Anmt.GetFloat( ChrDefine.APROP.Moving ) < 0.01f )
					{
						if( moving > 0.0f )
						{
							MotionPlay( "Crouch_run_jump_start", 0, 0.1f );
							m_jumpType	= 3;
						}
						else
						{
							MotionPlay( "Crouch_jump_start", 0, 0.1f );
							m_jumpType	= 0;
						}
					}
					else if( moving == 0.0f )
					{
						// Outside that case, exactly 0 gives the standing take-off; otherwise
						// LegLR below 0 picks jump_run_start and any other value the _L variant.
						MotionPlay( "jump_start", 0, 0.15f );
						m_jumpType	= 1;
					}
					else if( Owner.Anmt.GetFloat( ChrDefine.APROP.LegLR ) < 0 )
					{
						MotionPlay( "jump_run_start", 0, 0.1f );
						m_jumpType	= 2;
					}
					else
					{
						MotionPlay( "jump_run_start_L", 0, 0.1f );
						m_jumpType	= 4;
					}

					NextStep();
					break;
				}
				case STEP.JUMPSTART:
				{
					bool isJumpStart	= false;
					// Each type must be checked against the motion name START played for it; no
					// branch matches while the motion still runs, so the step waits.
					if( m_jumpType == 0 && Owner.IsMotionEnd( "Crouch_jump_start", 0 ) )
					{
						isJumpStart	= true;
					}
					else if( m_jumpType == 3 && Owner.IsMotionEnd( "Crouch_run_jump_start", 0 ) )
					{
						isJumpStart	= true;
					}
					else if( m_jumpType == 1 && Owner.IsMotionEnd( "jump_start", 0 ) )
					{
						isJumpStart	= true;
					}
					else if( m_jumpType == 2 && Owner.IsMotionEnd( "jump_run_start", 0 ) )
					{
						isJumpStart	= true;
					}
					else if( m_jumpType == 4 && Owner.IsMotionEnd( "jump_run_start_L", 0 ) )
					{
						isJumpStart	= true;
					}

					if( isJumpStart )
					{
						// The jump input is issued only after the take-off motion has ended.
						Owner.InputJump(true);
						NextStep();
						
						// 取り付け
						Owner.CHRCTRL_SET_TAKEONTYPE( (int)ChrDefine.TAKEON_TYPE.FREE );
					}
					break;
				}
				case STEP.LOOP:
				{
					// From here on the Jump parameter tracks vertical velocity instead of the 10
					// set at the start.
					Owner.Anmt.SetFloat( ChrDefine.APROP.Jump, Owner.MoveVelocity.y );
					break;
				}
			}
		}
	}
}
