/*
 * Damage reaction with an IDLE follow-up. Init sets INVINCIBLE and WAKEUP_EFF_REQ and chooses
 * IDLE. The first Exec plays jump_takeonDmg with the Takeon2 sound, and END calls AnimEndCheck
 * each frame until that motion ends.
 */
using UnityEngine;

namespace App {
  /// <summary>
  /// 乗っ取られてるダメージ
  /// </summary>
  public class AnimDAMAGE_CMN_TAKEON : AnimBase {
    private enum STEP {
      START = 0,
      END,
    }

    public override eANIMNO getAnimNo() {
      return eANIMNO.DAMAGE_CMN_TAKEON;
    }

    public override void Init() {
      base.Init();
      Utility.setFLAG(ref Owner.m_AnmF, (ChrDefine.ANMF.INVINCIBLE | ChrDefine.ANMF.WAKEUP_EFF_REQ)); // 無敵と起動演出リクエストを立てる
      AnimReqName = AnimBase.eANIMNO.IDLE;
    }

    public override void Exec() {
      base.Exec();
      switch ((STEP)AnimStep) {
        case STEP.START:
          MotionPlay("jump_takeonDmg");
          Owner.ReqSound("Takeon2");
          NextStep((int)(AnimStep + 1));
          break;
        case STEP.END:
          AnimEndCheck();
          break;
      }
    }
  }
}
