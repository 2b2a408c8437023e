/*
 * Dodge roll. Init marks evade movement and escape, sets the NUTCRACKER landing type, charges
 * stamina for "chr_dodge" and switches to a crouch push capsule. START turns the character toward
 * the move input and plays the motion, sound and voice once. WAIT holds until the animation time
 * reaches escapeNDmgDelay and then starts a no-damage timer. LOOP waits for the motion through
 * AnimEndCheck.
 */
using UnityEngine;

namespace App
{
	//==============================================================================
	public class AnimESCAPE : AnimBase
	{
		//============================================================================
		enum STEP
		{
			START = 0,
			WAIT,
			LOOP,
		}
		
		//==============================================================================
		public override eANIMNO getAnimNo()
		{
			return eANIMNO.ESCAPE;
		}
		
		//==============================================================================
		public override void Init()
		{
			base.Init();
			
			Owner.SET_ACTION_ANMF( ChrDefine.eANMF.NO_WAIT_LOOP | ChrDefine.eANMF.NO_WAIT_TRANSITION | ChrDefine.eANMF.NO_WAIT_UPDATE );
			Owner.m_ChrF.orFLAG( ChrDefine.eCHRF.EVADE_MOVE );
			Owner.m_NotF.orFLAG( ChrDefine.eNOTF.ESCAPE );
			Owner.CHRCTRL_SET_TAKEONTYPE( (int)ChrDefine.eTAKEON.NUTCRACKER );
			Owner.SetupStaminaFromAction( "chr_dodge", 1.0f );
			OwnerChr.SetCrouchPushCalsule();
		}
		
		//==============================================================================
		public override void Exec()
		{	
			base.Exec();
			
			// Runs every frame before the switch, so the roll can turn into a fall if the
			// character leaves the ground.
			Owner.UpdateFallStart();
			switch( (STEP)AnimStep )
			{
			case STEP.START:
				Vector3 move = Owner.Behaviour.m_Move;
				// Input of 0.1 or less keeps the current facing. Atan2(x, z) gives the yaw from
				// +Z; for example, a move of (1, 0, 0) gives 90°, which faces +X.
				if ( move.magnitude > 0.1f )
				{
					float angle = Mathf.Atan2( move.x, move.z );
					Owner.transform.rotation = Quaternion.AngleAxis( angle * Mathf.Rad2Deg, Vector3.up );
				}

				MotionPlay( "EmergencyAvoidance",0,0.25f,1.0f );
				Owner.StartNearAttack();
				Owner.ReqSound( "Escape", true );
				Owner.ReqVoice( "PB_0025", true );
				NextStep( AnimStep + 1 );
				break;
			case STEP.WAIT:
				// The no-damage window opens only after the delay. It is set once, because the
				// step moves on in the same frame.
				if( mAnimTime >= Owner.GetBattleParam().escapeNDmgDelay )
				{
					Owner.SET_NDMGTIMER( Owner.GetBattleParam().escapeNDmgTime );
					NextStep( AnimStep + 1 );
				}
				break;
			case STEP.LOOP:
				// Each frame in LOOP leaves the end of the roll to AnimEndCheck.
				AnimEndCheck();
				break;	
			}			
		}		
	}
}
