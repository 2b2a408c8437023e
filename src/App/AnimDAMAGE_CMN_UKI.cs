/*
 * Keeps an airborne damaged character falling until it lands. Init sets the FALL animation flag
 * and the DEAD_DEFAULT landing type. Exec calls UpdateFallStart every frame and only moves START
 * to WAIT_TAKEON, so another animation request has to end this state.
 */
using UnityEngine;

namespace App
{
	//==============================================================================
	public class AnimDAMAGE_CMN_UKI : AnimBase
	{
		//============================================================================
		enum STEP
		{
			START = 0,
			WAIT_TAKEON,
		}
		
		//==============================================================================
		public override eANIMNO getAnimNo()
		{
			return eANIMNO.DAMAGE_CMN_UKI;
		}
		
		//==============================================================================
		public override void Init()
		{
			base.Init();
			
			Owner.m_AnmF.setFLAG( ChrDefine.eANMF.NO_WAIT_TRANSITION | ChrDefine.eANMF.FALL );
			// The landing type is passed as an int, so the enum value is cast here.
			Owner.CHRCTRL_SET_TAKEONTYPE( (int)ChrDefine.eTAKEON.DEAD_DEFAULT );
		}
		
		//==============================================================================
		public override void Exec()
		{	
			base.Exec();
			
			// Runs before the switch, so the fall update happens in both steps, including the
			// first frame.
			Owner.UpdateFallStart();
			switch( (STEP)AnimStep )
			{
			case STEP.START:
				NextStep( AnimStep + 1 );
				break;
			// An empty step on purpose: the state sits here for as long as the fall lasts.
			case STEP.WAIT_TAKEON:
				break;
			}
		}		
	}
}
