/*
 * Death state that only sets animation flags in Init. Exec reads no step and just forwards to
 * base.Exec, so this class plays no motion and requests no follow-up itself.
 */
using UnityEngine;

namespace App
{
	//==============================================================================
	public class AnimDEAD : AnimBase
	{
		//============================================================================
		enum STEP
		{
			START = 0,
			DOWN,
			END,
		}
		
		//==============================================================================
		public override eANIMNO getAnimNo()
		{
			return eANIMNO.DEAD;
		}
		
		//==============================================================================
		public override void Init()
		{
			base.Init();
			
			// The same flag pair that DAMAGE_CMN_UTUBUSE uses: ANM_INVALID with
			// NO_WAIT_TRANSITION.
			Owner.m_AnmF.setFLAG( ChrDefine.eANMF.ANM_INVALID | ChrDefine.eANMF.NO_WAIT_TRANSITION );
		}
		
		//==============================================================================
		public override void Exec()
		{
			base.Exec();
		}
	}
}
