/*
 * Runs a character's aiming state as a step machine. Init resets the aim angles, turns the
 * character toward its aim target or the camera, and sets up stamina. Each Exec first re-evaluates
 * walk or stop stamina, then advances START → STARTEND → LOOP → CLOSE → END. START calls
 * CreateGranade and plays Throw_Start. STARTEND waits for that motion or for any move or aim input
 * before switching to the Aim loop. LOOP yaws the character from the horizontal aim stick. A
 * cancel in STARTEND or LOOP jumps to CLOSE, which plays ThrowCancel, and END hands off through
 * AnimEndCheck once that motion finishes.
 */
using UnityEngine;

namespace App {
  /// <summary>
  /// 照準アニメ
  /// </summary>
  public class AnimAIM : AnimBase {
    private enum STEP {
      START = 0,
      STARTEND,
      LOOP,
      CLOSE,
      END
    }

    private enum eState {
      STOP,
      WALK,
    }

    /// <summary>
    /// Yaw gathered from stick input since Init. Only its change per frame is applied to the
    /// transform, so its absolute value never drives the rotation directly.
    /// </summary>
    private float m_LookAngle = 0f;
    private float mCurrentLookAngle = 0f;
    /// <summary>
    /// Holds the previous LOOP frame's mCurrentLookAngle; the difference from it is the yaw applied
    /// this frame.
    /// </summary>
    private float mOldLookAngle = 0f;

    private ChrBehaviour mChrBahav;

    /// <summary>
    /// The last state handed to stamina setup, so stamina is reconfigured only when STOP and WALK
    /// swap.
    /// </summary>
    private eState m_PrevState;

    public override eANIMNO getAnimNo() {
      return eANIMNO.AIM;
    }

    public override void Init() {
      base.Init();
      Owner.SET_ACTION_ANMF(eACTION_ANMF.PAD);
      Utility.orFLAG(ref Owner.m_ChrF, ChrDefine.CHRF.REQ_AIM_CAM_INIT);
      mChrBahav = Owner.Behaviour as ChrBehaviour;
      mCurrentLookAngle = 0f;
      m_LookAngle = 0f;
      mOldLookAngle = 0f;
      m_PrevState = eState.STOP;
      Owner.SET_NDMGTIMER(0f);
      OwnerChr.ResetTargetRotAssistCount();
      OwnerChr.ReqAimCamInit();
      LookAtAimDir(mChrBahav);
      // bInit forces stamina setup. Without it, a character standing still would match the STOP
      // just stored in m_PrevState and get no stamina setup at all.
      UpdateState(mChrBahav, true);
    }

    public override void Exec() {
      base.Exec();

      // Runs before the step switch on every frame, so stamina follows walking or stopping in
      // every step, including CLOSE and END.
      UpdateState(mChrBahav);

      switch ((STEP)AnimStep) {
        case STEP.START:
          Utility.orFLAG(ref Owner.m_PrgF, ChrDefine.PRGF.GRANADE_CREATE);
          OwnerChr.CreateGranade();
          MotionPlay("Throw_Start");
          Owner.Anmt.SetFloat(ChrDefine.APROP.Turn, 0);
          NextStep((int)(AnimStep + 1));
          break;
        case STEP.STARTEND:
          // Cancel is tested first, so a cancel on the same frame as input or motion end goes to
          // CLOSE without ever entering the loop. Otherwise any forward, turn or horizontal aim
          // input cuts Throw_Start short and starts the Aim loop.
          if (true == IsCancel()) {
            // キャンセルされたらこっち
            Utility.orFLAG(ref Owner.m_PrgF, ChrDefine.PRGF.THROW_CANCEL);
            NextStep((int)STEP.CLOSE);
          } else if (true == IsAnimEnd() || 0f != mChrBahav.m_ForwardAmount || 0f != mChrBahav.m_TurnAmount || 0f != mChrBahav.m_AimCamHorizontal) { // 移動でもループモーションへ移行する
            // 終了したらループへ
            Owner.ReqSound("BimSwitch");
            MotionPlay("Aim");
            NextStep((int)(AnimStep + 1));
          }
          break;
        case STEP.LOOP:
          // UpdateAimDir may itself move the step to CLOSE; the aim timer is still counted on that
          // frame.
          UpdateAimDir();
          OwnerChr.UpdateAimTimerCount();
          break;
        case STEP.CLOSE:
          Utility.setFLAG(ref Owner.m_AnmF, ChrDefine.ANMF.MOTION_REQ);
          Utility.orFLAG(ref Owner.m_NotF, ChrDefine.NOTF.OPEN_CLOSE_AIM);
          MotionPlay("ThrowCancel");
          Owner.ReqSound("BimSwitch");
          NextStep((int)(AnimStep + 1));
          break;
        case STEP.END:
          // Only forward movement calls CloseBim and clears OPEN_CLOSE_AIM here. Either way,
          // AnimEndCheck then requests AnimReqName once ThrowCancel ends.
          if (0f != mChrBahav.m_ForwardAmount) {
            OwnerChr.CloseBim();
            Utility.clrFLAG(ref Owner.m_NotF, ChrDefine.NOTF.OPEN_CLOSE_AIM);
          }
          AnimEndCheck();
          break;
      }
    }

    /// <summary>
    /// True when the behaviour reports a cancel, the character is out of battle, or the aim timer
    /// has reached its limit; any one of these ends aiming.
    /// </summary>
    private bool IsCancel() {
      return mChrBahav.m_Cancel || (false == OwnerChr.IsBattle() || OwnerChr.IsAimTimerCountLimit());
    }

    /// <summary>
    /// エイム中のキャラ自身の向きの更新
    /// </summary>
    private void UpdateAimDir() {
      if (IsCancel()) {
        Utility.orFLAG(ref Owner.m_PrgF, ChrDefine.PRGF.THROW_CANCEL);
        NextStep((int)STEP.CLOSE);
        return;
      }

      // The Turn parameter is damped over 0.1 s. It is set before the ownership check, so online
      // characters that are not the local one still get the Turn value.
      Owner.Anmt.SetFloat(ChrDefine.APROP.Turn, mChrBahav.m_TurnAmount, 0.1f, Time.deltaTime);

      // オンライン対戦時、自キャラでない場合は何もしない
      if (Owner.IsOnline()) {
        if (false == Owner.IsMine()) {
          return;
        }
      }

      // スティック値の取得
      float rStickX = mChrBahav.m_AimCamHorizontal;  // 左右

      // エイム時の入力感度係数
      rStickX = rStickX * OwnerChr.AimHSpeed;

      // Stick input beyond the 0.0001 dead threshold ends the forced target rotation assist.
      if (Mathf.Abs(rStickX) > 0.0001f) {
        OwnerChr.ForcePerfectTargetRotAssistEnd();
      }
      // 向けたい角度からキャラが向くベクトルのローテーションを取得
      m_LookAngle = m_LookAngle + rStickX;
      // 前回向いていた方向も取得しておく（後で使います）
      mCurrentLookAngle = m_LookAngle;

      // 前回から変わっていれば
      float diffAngle = mCurrentLookAngle - mOldLookAngle;
      // キャラの向いているベクトルを取得したベクトルに合わせる。
      OwnerChr.transform.Rotate(0.0f, diffAngle, 0.0f);

      // 今回向いた方向の情報を次回に渡す。
      mOldLookAngle = mCurrentLookAngle;

      // mOldLookAngle holds last frame's m_LookAngle, so diffAngle equals this frame's scaled
      // stick value. For example, stick 0.5 with AimHSpeed 4 moves m_LookAngle from 10 to 12 and
      // yaws the character 2 degrees, and any such change requests a target rotation assist
      // cancel.
      if (Mathf.Abs(diffAngle) > 0.0001f) {
        OwnerChr.ReqTargetRotAssistCancel();
      }
    }

    /// <summary>
    /// エイム開始時にキャラをエイム方向に向かせる処理
    /// </summary>
    /// <param name="behav"></param>
    private void LookAtAimDir(ChrBehaviour behav) {
      // オンライン対戦時、自キャラでない場合は何もしない
      if (Owner.IsOnline()) {
        if (false == Owner.IsMine()) {
          return;
        }
      }

      // メインキャラのみ
      if (false == LocalSystem<CharacterManager>.Instance.IsMainChr(Owner.gameObject)) {
        return;
      }

      // With no main camera, neither the target turn nor the camera-forward turn happens.
      if (null == Camera.main) {
        return;
      }

      CharacterCore target = OwnerChr.AimTarget.Target;
      // With a target and camera assist on, the character yaws toward the target and the camera
      // tilt is computed. Otherwise it yaws to the behaviour's camera forward.
      if (null != target && Zenlavan.SingletonGO<ConfigManager>.Instance.IsCamAssist()) {
        // ターゲットを設定
        OwnerChr.PerfectAimTarget.SetTarget(target);

        // カメラを向ける
        Vector3 chrToLook = target.transform.position - OwnerChr.transform.position;
        chrToLook.Normalize();

        // ターゲット方向に対してキャラ自身を方向付ける
        float rotAngle = Utility.CalcYAxisTargetAng(OwnerChr.transform.forward, chrToLook);
        OwnerChr.transform.Rotate(0f, rotAngle, 0f);

        // ロックオンカメラのx,z用処理
        if (LocalSystem<CharacterManager>.Instance.IsMainChr(Owner.gameObject)) {
          // targetPos is the offset to the target flattened to y = 0. It is rotated about world up
          // by the angle CalcYAxisTargetAng gives between the target direction and the camera
          // forward, then added to the character's position to get centerPosition.
          Vector3 targetPos = target.transform.position - OwnerChr.transform.position;
          targetPos.y = 0;

          // キャラの向いている方向とキャラからターゲットへの方向の差分角度
          float angleDiff = Utility.CalcYAxisTargetAng(chrToLook, Camera.main.transform.forward);

          // ターゲット方向に対してよっている方向を回転軸上の座標へ向ける
          Quaternion targetRotation = Quaternion.AngleAxis(angleDiff, Vector3.up);
          Vector3 rotTargetPos = targetRotation * targetPos;

          // 回転軸の座標をワールド座標で取った時のキャラの位置と同じ点
          Vector3 centerPosition = OwnerChr.transform.position + rotTargetPos;

          // よるべき座標
          Vector3 lookPos = centerPosition;

          // アニメーションフレーム上でのタゲ位置補正への対応
          Transform tBoneTraget = target.GetBoneTransform(HumanBodyBones.Head);
          // lookPos keeps centerPosition's x and z but takes the head bone height plus
          // target.Height. Without a head bone it stays equal to centerPosition.
          if (null != tBoneTraget) {
            lookPos.y = tBoneTraget.position.y + target.Height;
          }

          // 補正率の計算
          float rate = Mathf.Min(targetPos.magnitude / OwnerChr.AimCorrectTiltDist, 1f);
          // カメラの移動先座標を計算
          Vector3 nextCameraPos = Vector3.Lerp(centerPosition, lookPos, rate);

          // rate = min(flat distance / AimCorrectTiltDist, 1). A target 5 away with
          // AimCorrectTiltDist 10 gives 0.5, so the tilt aims halfway between centerPosition and
          // lookPos; at 10 or farther it aims at lookPos. The tilt is passed as a vector from the
          // camera.
          LocalSystem<CameraManager>.Instance.SetCameraTiltAngle(nextCameraPos - Camera.main.transform.position);

        }
      } else {
        // 通常のカメラ向き
        float rotAngle = Utility.CalcYAxisTargetAng(OwnerChr.transform.forward, behav.m_CamForward);
        OwnerChr.transform.Rotate(0f, rotAngle, 0f);
        // With no target or no camera assist, any forced target rotation assist is ended.
        OwnerChr.ForcePerfectTargetRotAssistEnd();
      }
    }

    /// <summary>
    /// ステートの更新
    /// </summary>
    private void UpdateState(ChrBehaviour behav, bool bInit = false) {
      // Only forward and turn amounts count as walking, so horizontal aim input alone keeps the
      // STOP stamina setup.
      if (Mathf.Abs(behav.m_ForwardAmount) > 0.0001f || Mathf.Abs(behav.m_TurnAmount) > 0.0001f) {
        SetState(eState.WALK, bInit);
      } else {
        SetState(eState.STOP, bInit);
      }
    }

    /// <summary>
    /// ステートの設定
    /// </summary>
    /// <param name="state"></param>
    private void SetState(eState state, bool bInit = false) {
      // Stamina is set up only when the state changes or when Init forces it, so it is not
      // restarted every frame.
      if (bInit || state != m_PrevState) {
        m_PrevState = state;
        // スタミナ処理
        switch (state) {
          case eState.STOP: Owner.SetupStaminaFromAction("chr_aim", 1.0f); break;
          case eState.WALK: Owner.SetupStaminaFromAction("chr_aim_walk", 1.0f); break;
        }
      }
    }
  }
}
