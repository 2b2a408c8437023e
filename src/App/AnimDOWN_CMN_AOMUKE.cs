/*
 * Lying face up after being knocked down. Init sets the no-wait flags and starts a DOWN stiffness
 * watch. Exec moves from START to END on the first frame and then does nothing, so getting up
 * depends on code outside this class.
 */
using UnityEngine;

namespace App
{
	//==============================================================================
	public class AnimDOWN_CMN_AOMUKE : AnimBase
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
			return eANIMNO.DOWN_CMN_AOMUKE;
		}
		
		//==============================================================================
		public override void Init()
		{
			base.Init();
			
			Owner.m_AnmF.setFLAG( ChrDefine.eANMF.NO_WAIT_TRANSITION | ChrDefine.eANMF.NO_WAIT_LOOP );
			// The watch kind is DOWN, the same one DOWN_CMN_UTUBUSE uses for the face-down pose.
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
				// An idle step with no motion call, so whatever pose the previous animation left
				// stays in place.
				break;	
			}			
		}	
	}
}
