/*
 * Front damage reaction. Init sets MOTION_REQ and INVINCIBLE and starts the damage stiffness
 * watch. The first Exec plays yarare_s and turns the character to m_DmgDir. END requests
 * AnimReqName, which is IDLE from Setup unless changed, once the STIFFDMG wait clears.
 */
using UnityEngine;

namespace App {
  /// <summary>
  /// 前面ダメージモーション
  /// </summary>
  public class AnimDAMAGE_CMN_S : AnimBase {
    private enum STEP {
      START = 0,
      END,
    }

    public override eANIMNO getAnimNo() {
      return eANIMNO.DAMAGE_CMN_S;
    }

    public override void Init() {
      base.Init();
      Utility.setFLAG(ref Owner.m_AnmF, (ChrDefine.ANMF.MOTION_REQ | ChrDefine.ANMF.INVINCIBLE));
      Owner.CHRWAIT_SET_STIFFWATCH(ChrDefine.eSTIFF.DMG);
    }

    public override void Exec() {
      base.Exec();
      switch ((STEP)AnimStep) {
        case STEP.START:
          MotionPlay("yarare_s");
          // 攻撃方向に向く
          Owner.LookAngle(Owner.m_DmgDir);
          NextStep((int)(AnimStep + 1));
          break;
        case STEP.END:
          if (false == Owner.IsAnmWait(ChrDefine.eAnmWait.STIFFDMG)) {
            Owner.AnimReq(AnimReqName, 0f, false);
          }
          break;
      }
    }
  }
}
