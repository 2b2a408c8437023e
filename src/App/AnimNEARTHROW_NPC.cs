/*
 * Runs an NPC's close-range grenade throw as a three-step state machine, advanced by one Exec call
 * per frame. START plays the Attack motion and moves on. ATTACK turns the owner toward its attack
 * target each frame and throws once the motion passes 40% of its normalized time, then jumps to
 * END. END feeds the behaviour's turn amount into the animator until AnimEndCheck sees the motion
 * finish.
 */
using UnityEngine;



namespace App
{
/// <summary>
/// NPC近距離グレネード投擲
/// </summary>
public class AnimNEARTHROW_NPC : AnimBase 
{
	private enum STEP : int {
		START,
		ATTACK,
		END
	};

	private NpcCharacter OwnerNpc;
	
	/// <summary>
	/// モーション番号取得
	/// </summary>
	public override AnimBase.eANIMNO getAnimNo() { 
		return eANIMNO.NEARTHROW;
	}
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public override void Init()  {
		
		base.Init();
		OwnerNpc = Owner as NpcCharacter;

		//アクションＡＮＭ：無し
		Owner.SET_ACTION_ANMF( (uint)CharacterInfo.eAnmIndex.NONE );

		//	ダメージ判定フラグを落とす
		Utility.orFLAG( ref Owner.m_PrgF, CharacterInfo.FLAG_PRG.NOT_DAMAGE );
		Owner.SET_NDMGTIMER( 0.0f );
	}
	
	
	/// <summary>
	/// 実行処理
	/// </summary>
	public override void Exec()  {
		
		base.Exec();
		
		switch((STEP)AnimStep) {
			case STEP.START:
				MotionPlay("Attack",0);
				NextStep(AnimStep+1);
				break;
			case STEP.ATTACK:
				
				// ターゲット方向をむく
				if(null != OwnerNpc)
				{
					CharacterCore attackTarget = OwnerNpc.AttackTarget.Target;
					if(attackTarget != null)
					{
						Quaternion myRotBase = Owner.Rotation;
						float myRotY = myRotBase.eulerAngles.y;
						
						Vector3 d = attackTarget.Position - Owner.Position;
						float toRotY = Mathf.Atan2(d.x , d.z) * Mathf.Rad2Deg;
						
						float velocity = 0.0f;
						// Velocity is reset to zero on every call, so each frame moves only part
						// of the way toward the target yaw, using a 0.1 s smoothing time, instead
						// of snapping to it.
						float deff = Mathf.SmoothDampAngle(myRotY, toRotY, ref velocity, 0.1f);
						Owner.Rotation = Quaternion.Euler(0f, deff, 0f);
					}
				}
				
				float wTimef = Owner.GetCurrentAnmStateNormTime(CharacterInfo.ANMLAYER_DEF);
				// The throw fires only once, because the step changes to END on the same frame.
				if(wTimef > 0.4f) {
					OwnerNpc.ThrowGranade();
					NextStep((int)STEP.END);
				}
				break;
				
			case STEP.END:
				Owner.Anmt.SetFloat(ChrDefine.APROP.Turn, Owner.Behaviour.m_TurnAmount,0.1f,Time.deltaTime);
				AnimEndCheck();
				break;
		}
	}
	
}// class AnimNEARTHROW_NPC
}// namespace App
