/*
 * Ends an airborne hit by lying face up. On the first Exec it ends the fall, plays "yarare_l" with
 * a 0.2 blend and the "Down" sound, then waits in END through AnimEndCheck. The follow-up set in
 * Init is DOWN_CMN_AOMUKE.
 */
using UnityEngine;

namespace App
{
	//==============================================================================
	public class AnimDAMAGE_CMN_UKI_DOWN : AnimBase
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
			return eANIMNO.DAMAGE_CMN_UKI_DOWN;
		}
		
		//==============================================================================
		public override void Init()
		{
			base.Init();
			
			Owner.m_AnmF.setFLAG( ChrDefine.eANMF.NO_WAIT_TRANSITION | ChrDefine.eANMF.NO_WAIT_LOOP );
			
			AnimReqName = eANIMNO.DOWN_CMN_AOMUKE;
		}
		
		//==============================================================================
		public override void Exec()
		{	
			base.Exec();
			
			switch( (STEP)AnimStep )
			{
			case STEP.START:
				// The fall is closed before the motion starts, and only once, because START is
				// left in the same frame.
				Owner.UpdateFallEnd();
				MotionPlay( "yarare_l", 0, 0.2f, 1.0f );
				Owner.ReqSound( "Down", true );
				NextStep( AnimStep + 1 );
				break;
			case STEP.END:
				// Called every frame while in END until the motion is judged finished.
				AnimEndCheck();
				break;	
			}			
		}	
	}
}
