/*
 * Crouched movement state. Init sets the move and crouch flags, lets movement drive position and
 * switches to the crouch push capsule. Exec raises the ON_MOVE skill trigger on every frame, and
 * after one START frame it damps the Animator's Turn parameter toward the behaviour's turn amount.
 */
using UnityEngine;

namespace App
{
	//=========================================================================
	/// <summary>
	/// 移動しゃがみ状態
	/// </summary>
	public class AnimMOVE_CROUCH : AnimBase
	{
		//..............................................

		public override eANIMNO getAnimNo() { return eANIMNO.MOVE_CROUCH; }

		//..............................................

		public override void Init()
		{
			base.Init();

			Utility.setFLAG( ref Owner.m_AnmF, ChrDefine.ANIM_F.MOVE|ChrDefine.ANIM_F.CROUCH );
			Utility.orFLAG( ref Owner.m_ChrF, ChrDefine.FLAG_CHR.LOCATION );			// 移動値を位置に反映させる
			
			OwnerChr.SetCrouchPushCalsule();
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
			
			//トリガーチェック用にTrrigerCtrlをチェックするように変更
			this.Owner.GetTriggerCtrl.SetTrg(SkillDefine.Trigger.ON_MOVE);

			switch( (STEP)AnimStep )
			{
				case STEP.START:
				{
					NextStep();
				}
				break;

				case STEP.LOOP:
				{
					Owner.Anmt.SetFloat( ChrDefine.APROP.Turn, Owner.Behaviour.m_TurnAmount, 0.1f, Time.deltaTime );
				}
				break;
			}
		}
	}
}
