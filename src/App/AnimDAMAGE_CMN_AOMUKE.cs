/*
 * Damage reaction for landing face up. Init sets INVINCIBLE and WAKEUP_EFF_REQ and chooses
 * DOWN_CMN_AOMUKE as the follow-up. The first Exec plays yarare_l with the Down sound, and later
 * frames call AnimEndCheck until that motion ends.
 */
using UnityEngine;

namespace App {
  /// <summary>
  /// 仰向け
  /// </summary>
  public class AnimDAMAGE_CMN_AOMUKE : AnimBase {
    private enum STEP {
      START = 0,
      END,
    }

    public override eANIMNO getAnimNo() {
      return eANIMNO.DAMAGE_CMN_AOMUKE;
    }

    public override void Init() {
      base.Init();
      Utility.setFLAG(ref Owner.m_AnmF, (ChrDefine.ANMF.INVINCIBLE | ChrDefine.ANMF.WAKEUP_EFF_REQ)); // 無敵と起動演出リクエストを立てる
      AnimReqName = AnimBase.eANIMNO.DOWN_CMN_AOMUKE;
    }

    public override void Exec() {
      base.Exec();
      switch ((STEP)AnimStep) {
        case STEP.START:
          MotionPlay("yarare_l");
          Owner.ReqSound("Down");
          NextStep((int)(AnimStep + 1));
          break;
        case STEP.END:
          AnimEndCheck();
          break;
      }
    }
  }
}
