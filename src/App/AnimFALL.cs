/*
 * Plain fall. START plays "jump_fall" once and sets the FALL landing type. After that, every LOOP
 * frame feeds the vertical velocity into the animator's Jump float, so the pose follows rising and
 * sinking. UpdateFallStart runs every frame in both steps.
 */
using UnityEngine;

namespace App
{
	//==============================================================================
	public class AnimFALL : AnimBase
	{
		//============================================================================
		enum STEP
		{
			START = 0,
			LOOP,
		}
		
		//==============================================================================
		public override eANIMNO getAnimNo()
		{
			return eANIMNO.FALL;
		}
		
		//==============================================================================
		public override void Init()
		{
			base.Init();
			
			Owner.m_AnmF.setFLAG( ChrDefine.eANMF.FALL );
			// The ESCAPE bit is added with orFLAG, so other notify bits are kept.
			Owner.m_NotF.orFLAG( ChrDefine.eNOTF.ESCAPE );
		}
		
		//==============================================================================
		public override void Exec()
		{	
			base.Exec();
			
			Owner.UpdateFallStart();
			switch( (STEP)AnimStep )
			{
			case STEP.START:
				MotionPlay( "jump_fall", 0, 0.2f, 1.0f );
				NextStep( AnimStep + 1 );
				// The landing type is set on the first Exec, not in Init.
				Owner.CHRCTRL_SET_TAKEONTYPE( (int)ChrDefine.eTAKEON.FALL );
				break;
			case STEP.LOOP:
				// Positive values while rising and negative while dropping; the value is updated
				// each frame for as long as LOOP lasts.
				Owner.Anmt.SetFloat( ChrDefine.APROP.Jump, Owner.MoveVelocity.y );
				break;
			}			
		}		
	}
}
