/*
 * Crouch state. Init sets AUTO_CANCEL, switches the character to its crouch push capsule and fires
 * the ON_CROUCH trigger. Exec moves from START to LOOP on the first frame and then stays there,
 * playing no motion and requesting no other animation.
 */
using UnityEngine;

namespace App {
  /// <summary>
  /// しゃがみ
  /// </summary>
  public class AnimCROUCH : AnimBase {
    private enum STEP {
      START = 0,
      LOOP,
    }

    public override eANIMNO getAnimNo() {
      return eANIMNO.CROUCH;
    }

    public override void Init() {
      base.Init();
      Utility.setFLAG(ref Owner.m_AnmF, ChrDefine.ANMF.AUTO_CANCEL);
      // しゃがみプッシュ判定に
      OwnerChr.SetCrouchPushCalsule();
      Owner.GetTriggerCtrl.SetTrg(SkillDefine.Trigger.ON_CROUCH);
    }

    public override void Exec() {
      base.Exec();
      switch ((STEP)AnimStep) {
        case STEP.START:
          NextStep((int)(AnimStep + 1));
          break;
        case STEP.LOOP:
          break;
      }
    }
  }
}
