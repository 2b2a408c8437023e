/*
 * Base class for character animation states. Setup binds the owning CharacterCore, resets timing,
 * step and motion fields, runs the subclass Init, and then calls NetSetChara. Each frame, Update
 * calls Exec, which in the base only adds Owner.DeltaTime to AnimTime and AnimStepTime. Subclasses
 * switch on AnimStep and advance with NextStep. They play motions through MotionPlay, which
 * records the state name and layer for IsAnimEnd, and they leave through AnimEndCheck to
 * AnimReqName.
 */
using System;
using UnityEngine;

namespace App {
  [Serializable]
  public abstract class AnimBase {
    public CharacterCore Owner = null;
    /// <summary>
    /// Null when the owner is not a Character, because Setup uses an as-cast.
    /// </summary>
    public Character OwnerChr = null;
    public float mAnimTime = 0f;
    public int mAnimStep = 0;
    public float mAnimStepTime = 0f;
    public int mLayer = 0;
    public float mAnimEndTime = -1.0f;
    public AnimBase.eANIMNO mAnimReqName = eANIMNO.IDLE;
    /// <summary>
    /// Extra blend time added to every MotionPlay and MotionPlayChild call. Only Setup clears it,
    /// so a value set through HokanTime lasts for the rest of the state.
    /// </summary>
    private float mHokanTime = 0.0f;
    private string mStateName = null;

    protected AnimBase() {
    }

    public float AnimTime {
      get { return this.mAnimTime; }
      set { this.mAnimTime = value; }
    }

    public int AnimStep {
      get { return this.mAnimStep; }
      set { this.mAnimStep = value; }
    }

    public float AnimStepTime {
      get { return this.mAnimStepTime; }
      set { this.mAnimStepTime = value; }
    }

    public AnimBase.eANIMNO AnimReqName {
      get { return this.mAnimReqName; }
      set { this.mAnimReqName = value; }
    }

    public float AnimEndTime {
      get { return this.mAnimEndTime; }
      set { this.mAnimEndTime = value; }
    }

    /// <summary>
    /// 補間時間リセット
    /// </summary>
    /// <param name="time"></param>
    public float HokanTime {
      set { mHokanTime = value; }
    }

    /// <summary>
    /// 再生しているステート名
    /// </summary>
    public string StateName {
      get { return mStateName; }
    }

    public void Setup(CharacterCore owner) {
      Owner = owner;
      OwnerChr = Owner as Character;
      this.mAnimTime = 0.0f;
      this.mAnimStep = 0;
      this.mAnimStepTime = 0.0f;
      this.mAnimEndTime = -1f;
      this.mLayer = 0;
      // Reset to IDLE before Init, so a subclass Init can choose another follow-up animation;
      // otherwise the state returns to IDLE.
      this.mAnimReqName = AnimBase.eANIMNO.IDLE;
      mHokanTime = 0.0f;
      mStateName = null;
      // Init runs only after Owner and the fields are set, because subclass Init methods read
      // Owner and OwnerChr and may set AnimReqName.
      Init();
      Owner.NetSetChara();
    }

    public void Update() {
      this.Exec();
    }

    public virtual AnimBase.eANIMNO getAnimNo() {
      return AnimBase.eANIMNO.NONE;
    }

    public virtual void Init() {
      if (Owner != null && Owner.Anmt != null) {
        Owner.Anmt.speed = 1.0f;
      }
    }

    public virtual void Exec() {
      this.AnimTime += Owner.DeltaTime;
      this.AnimStepTime += Owner.DeltaTime;
    }

    public virtual void Destroy() {
    }

    public void NextStep(int step) {
      this.mAnimStep = step;
      // Step time restarts at zero on every step change, even a jump to the same step.
      this.mAnimStepTime = 0.0f;
    }

    /// <summary>Moves on to the following step.</summary>
    public void NextStep() {
      NextStep(this.mAnimStep + 1);
    }

    public enum eANIMNO {
      /// <summary>
      /// NONE disables the hand-off in AnimEndCheck; NUM is the count of real entries, 0 to 40.
      /// </summary>
      NONE = -1,
      IDLE = 0,
      DEAD = 1,
      JUMP = 2,
      FALL = 3,
      TAKEON = 4,
      MOVE_NORMAL = 5,
      CROUCH = 6,
      MOVE_CROUCH = 7,
      DOWN_CMN_AOMUKE = 8,
      DOWN_CMN_UTUBUSE = 9,
      WAKEUP_CMN_AOMUKE = 10,
      WAKEUP_CMN_UTUBUSE = 11,
      DAMAGE_CMN_UKI = 12,
      DAMAGE_CMN_UKI_DOWN = 13,
      DAMAGE_CMN_BUTT = 14,
      DAMAGE_CMN_KIRI = 15,
      DAMAGE_CMN_S = 16,
      DAMAGE_CMN_S_BACK = 17,
      DAMAGE_CMN_DIR = 18,
      DAMAGE_CMN_AOMUKE = 19,
      DAMAGE_CMN_UTUBUSE = 20,
      DAMAGE_CMN_STAN = 21,
      DAMAGE_CMN_TAKEON = 22,
      DAMAGE_CMN_TAKEON_DEAD = 23,
      GMK_LADDER_START = 24,
      GMK_LADDER = 25,
      GMK_LADDER_TOPEND = 26,
      GMK_LADDER_BOTTOMEND = 27,
      GMK_LADDER_DOWNSTART = 28,
      GMK_CLIMB_UP = 29,
      GMK_CLIMB_OVER = 30,
      AIM = 31,
      SCOPE = 32,
      THROW = 33,
      NEARTHROW = 34,
      LADER = 35,
      NEARATTACK = 36,
      GOODS_GET_READY = 37,
      SYNTHESIZE = 38,
      RESCUER = 39,
      ESCAPE = 40,
      NUM = 41,
    }

    /// <summary>
    /// Returns true and asks the owner for AnimReqName once the recorded motion has ended. Returns
    /// false while it still plays or when AnimReqName is NONE.
    /// </summary>
    public virtual bool AnimEndCheck() {
      if (IsAnimEnd() && AnimReqName != eANIMNO.NONE) {
        Owner.AnimReq(AnimReqName, 0f, false);
        return true;
      }
      return false;
    }

    public bool IsAnimEnd() {
      // 終端チェック
      return Owner.IsMotionEnd(mStateName, mLayer);
    }

    public void MotionPlay(string name, int layer = 0, float hokanTime = 0.2f, float speed = 1.0f) {
      // The blend time passed is mHokanTime plus the argument: with HokanTime 0.1 and the default
      // 0.2, the owner receives 0.3.
      Owner.MotionPlay(name, layer, mHokanTime + hokanTime, speed);
      mStateName = name;
      mLayer = layer;
    }
    public void MotionPlayTimeOfs(string name, int layer = 0, float time = 0f, float speed = 1.0f) {
      Owner.MotionPlayTimeOfs(name, layer, time, speed);
      mStateName = name;
      mLayer = layer;
    }

    public void MotionPlayChild(string name, CharacterCore child, float hokanTime = 0, int layer = 0) {
      // Leaves mStateName and mLayer unchanged, so IsAnimEnd keeps tracking the owner's own
      // motion.
      Owner.MotionPlayChild(name, child, mHokanTime + hokanTime, layer, -1);
    }
  }
}
