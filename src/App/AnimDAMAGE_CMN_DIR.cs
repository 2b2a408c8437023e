/*
 * Directional damage reaction. Init sets MOTION_REQ and INVINCIBLE and starts the damage stiffness
 * watch. The first Exec plays yarare_Dir, plays a voice only when the owner is not the local one,
 * and feeds the hit direction relative to the character's yaw into the animator. END requests
 * AnimReqName once the STIFFDMG wait clears.
 */
using UnityEngine;

namespace App {
  /// <summary>
  /// ダメージ各方向汎用
  /// </summary>
  public class AnimDAMAGE_CMN_DIR : AnimBase {
    private enum STEP {
      START = 0,
      END,
    }

    public override eANIMNO getAnimNo() {
      return eANIMNO.DAMAGE_CMN_DIR;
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
          MotionPlay("yarare_Dir");
          if (false == Owner.IsMine()) {
            Owner.ReqVoice("PB_0008", false);
          }
          // ダメージ方向のワークにダメージを受けた方向が入っている
          float dir = Owner.m_DmgDir - Owner.transform.eulerAngles.y;
          // Wraps negative results into the range up to 360: a hit direction of 30 with a
          // character yaw of 90 gives -60, stored as 300.
          if (dir < 0.0f) {
            dir = 360.0f + dir;
          }
          Owner.Anmt.SetFloat(ChrDefine.APROP.DamageDir, dir);
          NextStep((int)(AnimStep + 1));
          break;
        case STEP.END:
          //ダメージの硬直が終わっていたら遷移する。
          if (false == Owner.IsAnmWait(ChrDefine.eAnmWait.STIFFDMG)) {
            Owner.AnimReq(AnimReqName, 0f, false);
          }
          break;
      }
    }
  }
}
