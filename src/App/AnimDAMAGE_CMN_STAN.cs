/*
 * Stun reaction. Init sets MOTION_REQ and INVINCIBLE and starts the damage stiffness watch. The
 * first Exec plays Idle from time 0 at speed 0, and END requests AnimReqName once the STIFFDMG
 * wait clears, without checking the motion's end.
 */
using UnityEngine;

namespace App {
  /// <summary>
  /// スタン
  /// </summary>
  public class AnimDAMAGE_CMN_STAN : AnimBase {
    private enum STEP {
      START = 0,
      END,
    }

    public override eANIMNO getAnimNo() {
      return eANIMNO.DAMAGE_CMN_STAN;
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
          MotionPlayTimeOfs("Idle", 0, 0f, 0f);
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
