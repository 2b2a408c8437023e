/*
 * Plays an NPC's take-on attack motion. START sets the EVENT animation flag, requests a sound that
 * depends on the NPC type and advances to END. Init sets NO_TAKEON in the owner's not-flags, and
 * END clears it only after the behaviour reports nonzero forward input.
 */
using UnityEngine;

namespace App
{
/// <summary>
/// NPCのTAKEON
/// </summary>
public class AnimTAKEON_NPC : AnimBase 
{
	private enum STEP : int {
		START,
		END
	};

	// NPCキャラクター
	private NpcCharacter OwnerNpc;

	/// <summary>
	/// モーション番号取得
	/// </summary>
	public override AnimBase.eANIMNO getAnimNo() { 
		return AnimBase.eANIMNO.TAKEON;
	}
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public override void Init()  {
		
		base.Init();
		OwnerNpc = Owner as NpcCharacter;

		//	通常キャンセル禁止 （これがオフだと滑る）
		Utility.orFLAG( ref Owner.m_NotF, CharacterInfo.FLAG_NOT.NO_TAKEON );
	}
	
	
	/// <summary>
	/// 実行処理
	/// </summary>
	public override void Exec()  {
		
		base.Exec();
		
		switch((STEP)AnimStep) {
			case STEP.START:
				Utility.setFLAG( ref Owner.m_AnmF, CharacterInfo.FLAG_ANM.EVENT );
				MotionPlay("Attack_takeon",0,0);
				// Only COMODO and WALKER request a sound; every other type plays the motion
				// silently.
				switch(OwnerNpc.NpcType)
				{
					case NpcDefine.eType.COMODO:
						OwnerNpc.ReqSound( "Takeon1", true );
						break;

					case NpcDefine.eType.WALKER:
						OwnerNpc.ReqSound( "DroneTakeon", true );
						break;
				}
				NextStep(AnimStep+1);
				break;
			case STEP.END:
				//キャンセル入力を受け付ける
				if(Owner.Behaviour.m_ForwardAmount != 0f)
				{
					Utility.clrFLAG( ref Owner.m_NotF,  CharacterInfo.FLAG_NOT.NO_TAKEON );
				}
				AnimEndCheck();
				break;
		}
	}
	
}// class AnimTAKEON_NPC
}// namespace App
