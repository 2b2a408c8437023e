/*
 * Face-down counterpart of DOWN_CMN_AOMUKE, named as the follow-up by DAMAGE_CMN_TAKEON_DEAD and
 * DAMAGE_CMN_UTUBUSE. Init sets the no-wait flags and a DOWN stiffness watch. Exec only moves
 * START to END, and END does nothing.
 */
using UnityEngine;

namespace App
{
	//==============================================================================
	public class AnimDOWN_CMN_UTUBUSE : AnimBase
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
			return eANIMNO.DOWN_CMN_UTUBUSE;
		}
		
		//==============================================================================
		public override void Init()
		{
			base.Init();
			
			Owner.m_AnmF.setFLAG( ChrDefine.eANMF.NO_WAIT_TRANSITION | ChrDefine.eANMF.NO_WAIT_LOOP );
			// The stiffness watch is started in Init, before the first Exec frame.
			Owner.CHRWAIT_SET_STIFFWATCH( ChrDefine.eSTIFF.DOWN );
		}
		
		//==============================================================================
		public override void Exec()
		{	
			base.Exec();
			
			switch( (STEP)AnimStep )
			{
			case STEP.START:
				NextStep( AnimStep + 1 );
				break;
			case STEP.END:
				// Leaving the state is up to code outside this class.
				break;	
			}			
		}	
	}
}
