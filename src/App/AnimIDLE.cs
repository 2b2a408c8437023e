/*
 * Idle state: Init marks the character standing, allows turning, clears the stiffness watch and
 * recovers the damage animation flags. Exec advances once to LOOP, where the Animator's Turn
 * parameter is eased toward 0 on each frame with a 0.1 s damp time.
 */
using UnityEngine;

namespace App
{
	//=========================================================================
	/// <summary>
	/// アイドル
	/// </summary>
	public class AnimIDLE : AnimBase
	{
		//..............................................

		public override eANIMNO getAnimNo() { return eANIMNO.IDLE; }

		//..............................................

		public override void Init()
		{
			base.Init();

			Utility.setFLAG( ref Owner.m_AnmF, ChrDefine.ANIM_F.STAND );

			Utility.clrFLAG( ref Owner.m_NotF, ChrDefine.NOT_F.NO_TURN );

			Owner.CHRWAIT_SET_STIFFWATCH( ChrDefine.eSTIFF.NONE );

			// ダメージアニメフラグの解除
			Owner.AnmDamageRecover( true );
		}

		//..............................................

		enum STEP
		{
			START = 0,
			LOOP,
		}

		//..............................................

		public override void Exec()
		{
			base.Exec();

			switch( (STEP)AnimStep )
			{
				case STEP.START:
				{
					NextStep();
				}
				break;

				case STEP.LOOP:
				{
					Owner.Anmt.SetFloat( ChrDefine.APROP.Turn, 0.0f, 0.1f, Time.deltaTime );
				}
				break;
			}
		}
	}
}
