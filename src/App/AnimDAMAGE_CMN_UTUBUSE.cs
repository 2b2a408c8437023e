/*
 * Plays "yarare_l" once and waits for it in END through AnimEndCheck, with DOWN_CMN_UTUBUSE (face
 * down) as the follow-up. Unlike UKI_DOWN it plays no sound, makes no fall call and sets
 * ANM_INVALID.
 */
using UnityEngine;

namespace App
{
	//==============================================================================
	public class AnimDAMAGE_CMN_UTUBUSE : AnimBase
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
			return eANIMNO.DAMAGE_CMN_UTUBUSE;
		}
		
		//==============================================================================
		public override void Init()
		{
			base.Init();
			
			// ANM_INVALID is set together with NO_WAIT_TRANSITION, and there is no NO_WAIT_LOOP
			// here.
			Owner.m_AnmF.setFLAG( ChrDefine.eANMF.ANM_INVALID | ChrDefine.eANMF.NO_WAIT_TRANSITION );
			
			AnimReqName = eANIMNO.DOWN_CMN_UTUBUSE;
		}
		
		//==============================================================================
		public override void Exec()
		{	
			base.Exec();
			
			switch( (STEP)AnimStep )
			{
			case STEP.START:
				MotionPlay( "yarare_l", 0, 0.2f, 1.0f );
				// Advancing right away keeps the motion from being replayed on each frame.
				NextStep( AnimStep + 1 );
				break;
			case STEP.END:
				AnimEndCheck();
				break;	
			}			
		}	
	}
}
