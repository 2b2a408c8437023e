/*
 * Plays a landing-while-dead motion once and then waits for it to finish, with DOWN_CMN_UTUBUSE
 * kept as the follow-up animation number. START plays the motion and the "Takeon2" sound on the
 * first Exec, and END checks each frame through AnimEndCheck.
 */
using UnityEngine;

namespace App
{
	//==============================================================================
	public class AnimDAMAGE_CMN_TAKEON_DEAD : AnimBase
	{
		//============================================================================
		enum STEP
		{
			START = 0,
			END,
		}
		
		//==============================================================================
		public override eANIMNO getAnimNo()
		{
			return eANIMNO.DAMAGE_CMN_TAKEON_DEAD;
		}
		
		//==============================================================================
		public override void Init()
		{
			base.Init();
			
			Owner.m_AnmF.setFLAG( ChrDefine.eANMF.NO_WAIT_TRANSITION | ChrDefine.eANMF.NO_WAIT_LOOP );
			Owner.m_NotF.setFLAG( ChrDefine.eNOTF.TAKEON_ANM_WAIT );
			
			// Set in Init so the follow-up number is already in place before the first Exec.
			AnimReqName = eANIMNO.DOWN_CMN_UTUBUSE;
		}
		
		//==============================================================================
		public override void Exec()
		{	
			base.Exec();
			
			switch( (STEP)AnimStep )
			{
			case STEP.START:
				MotionPlay( "jump_takeonDead", 0, 0.2f, 1.0f );
				Owner.ReqSound( "Takeon2", true );
				// Moving on at once keeps the motion and sound from restarting every frame.
				NextStep( AnimStep + 1 );
				break;
			case STEP.END:
				AnimEndCheck();
				break;	
			}			
		}	
	}
}
