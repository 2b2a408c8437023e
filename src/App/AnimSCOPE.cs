/*
 * Runs an aiming mode for throwing a homing Bim. Init enters the battle action, zeroes the look
 * angles, resets rotation assist, turns the character toward its aim target or the camera forward,
 * and sets stamina for the current state. Exec zeroes Turn and Moving and re-evaluates walk or
 * stop stamina every frame. It then runs START (create a grenade, deactivate the Bim dummy),
 * STARTEND (wait for the motion or horizontal aim input, or cancel), LOOP (yaw from aim input),
 * CLOSE (cancel motion, release lock-ons) and END.
 */
using UnityEngine;


namespace App
{
    public class AnimSCOPE : AnimBase
    {
        enum STEP
        {
            START    = 0,
            STARTEND = 1,
            LOOP     = 2,
            CLOSE    = 3,
            END      = 4,
        }

        enum eState
        {
            STOP = 0,
            WALK,
        }

        /// <summary>
        /// Yaw accumulated from aim input since Init. mCurrentLookAngle copies it, and
        /// mOldLookAngle holds last frame's value, so only the change is applied each frame.
        /// </summary>
        private float           m_LookAngle;
        private float           mCurrentLookAngle;
        private float           mOldLookAngle;
        private ChrBehaviour    mChrBahav;
        /// <summary>
        /// Last walk or stop state; SetState reapplies stamina only when this changes or on init.
        /// </summary>
        private eState          m_PrevState;

        public override eANIMNO getAnimNo() { return eANIMNO.SCOPE; }

        public override void Init()
        {
            base.Init();

            Owner.SET_ACTION_ANMF((uint)ChrDefine.eAnimF_Action.BATTLE);
            mChrBahav = Owner.Behaviour as ChrBehaviour;

            mCurrentLookAngle   = 0.0f;
            m_LookAngle         = 0.0f;
            mOldLookAngle       = 0.0f;

            m_PrevState = eState.STOP;

            Owner.SET_NDMGTIMER(0.0f);
            OwnerChr.ResetTargetRotAssistCount();
            OwnerChr.ReqAimCamInit();

            LookAtAimDir(mChrBahav);
            UpdateState(mChrBahav, true);
        }

        public override void Exec()
        {
            base.Exec();

            Owner.Anmt.SetFloat(ChrDefine.APROP.Turn,0.0f);
            Owner.Anmt.SetFloat(ChrDefine.APROP.Moving, 0.0f);
            UpdateState(mChrBahav);

            switch( (STEP)AnimStep )
            {
                case STEP.START:
                    {
                        Utility.orFLAG( ref Owner.m_PrgF, (uint)ChrDefine.ePrgF.NO_CONTROL);
                        OwnerChr.CreateGranade();
                        OwnerChr.SetActiveBimDummy(false, true);

						MotionPlay("Throw_Start_homing");

                        NextStep(AnimStep+1);
                    }
                    break;

                case STEP.STARTEND:
                    {
                        if (IsCancel())
                        {
                            Utility.orFLAG(ref Owner.m_PrgF, (uint)ChrDefine.ePrgF.CANCEL);
 
                            NextStep((int)STEP.CLOSE);
                        }
                        else if (IsAnimEnd() || mChrBahav.m_AimCamHorizontal != 0.0f)
                        {
                            NextStep(AnimStep+1);
                        }
                    }
                    break;

                case STEP.LOOP:
                {
                    UpdateAimDir();
                }
                break;

                case STEP.CLOSE:
                    {
                        Utility.setFLAG( ref Owner.m_AnmF,   (uint)ChrDefine.eAnimF_Action.TALKING_POSSIBLE);
                        Utility.orFLAG(  ref Owner.m_NotF,   (uint)ChrDefine.eAnimNotF.DISABLE_JUMP );

						MotionPlay("ThrowCancel_homing");

                        OwnerChr.ReleaseHomingLockon();
                        OwnerChr.ReleaseSpotLockon();

                        OwnerChr.SetActiveBimDummy(true, true);

                        NextStep(AnimStep+1);
                    }
                    break;

                case STEP.END:
                    {
                        // Jump is re-enabled and the Bim closed only on a frame with forward
                        // input; otherwise END just waits on AnimEndCheck.
                        if (mChrBahav.m_ForwardAmount != 0.0f)
                        {
                            OwnerChr.CloseBim();
                            Utility.clrFLAG( ref Owner.m_NotF, (uint)ChrDefine.eAnimNotF.DISABLE_JUMP );
                        }
                   
                        AnimEndCheck();
                    }
                    break;
            }
        }
        private bool IsCancel()
        {
            // A cancel comes either from the behaviour's cancel input or from the character no
            // longer being in battle.
            return mChrBahav.m_Cancel || !OwnerChr.IsBattle();
        }

        private void UpdateAimDir()
        {
            if (IsCancel())
            {
                Utility.orFLAG(ref Owner.m_PrgF, (uint)ChrDefine.ePrgF.CANCEL);

                NextStep((int)STEP.CLOSE);
                return;
            }

            // Turn is set before the ownership check, so remote copies still animate turning even
            // though they skip the yaw update below.
            Owner.Anmt.SetFloat(ChrDefine.APROP.Turn, mChrBahav.m_TurnAmount, 0.1f,Time.deltaTime);


            if (Owner.IsOnline() && !Owner.IsMine())
            {
                return;
            }

            // This frame's yaw step is aim input times AimHSpeed; for example, input 0.5 with
            // AimHSpeed 4 adds 2 degrees to m_LookAngle.
            float invertY = mChrBahav.m_AimCamHorizontal * OwnerChr.AimHSpeed;

            if (Mathf.Abs(invertY) > 0.0001f)
            {
                OwnerChr.ForcePerfectTargetRotAssistEnd();
            }

            m_LookAngle += invertY;
            mCurrentLookAngle = m_LookAngle;

            // mCurrentLookAngle equals m_LookAngle and mOldLookAngle holds last frame's value, so
            // difAngle always equals invertY.
            float difAngle = mCurrentLookAngle - mOldLookAngle;

            OwnerChr.transform.Rotate(0, difAngle, 0);

            mOldLookAngle = mCurrentLookAngle;

            if (Mathf.Abs(difAngle) > 0.0001f)
            {
                OwnerChr.ReqTargetRotAssistCancel();
            }
        }

        /// <summary>
        /// Turns the local main character toward its aim once, at aim start. It returns early for
        /// remote copies, for characters that are not the main character, and when there is no main
        /// camera.
        /// </summary>
        private void LookAtAimDir(ChrBehaviour behav)
        {
            if (Owner.IsOnline() && !Owner.IsMine())
            {
                return;
            }
            
            if (!LocalSystem<CharacterManager>.Instance.IsMainChr(Owner.gameObject))
            {
                return;
            }

            if (null == Camera.main)
            {
                return;
            }

            CharacterCore targetCore = OwnerChr.AimTarget.Target;

            // With a target and camera assist enabled, the character yaws to face the target and
            // the camera tilt is aimed at it. Otherwise the character aligns with the behaviour's
            // camera forward, and perfect assist is ended.
            if (targetCore != null && Zenlavan.SingletonGO<ConfigManager>.Instance.IsCamAssist())
            {
                OwnerChr.PerfectAimTarget.SetTarget(targetCore);

                Vector3 pl2eEnemy = targetCore.transform.position - OwnerChr.transform.position;
                pl2eEnemy.Normalize();
                
                float yAxisChrAng = Utility.CalcYAxisTargetAng(OwnerChr.transform.forward, pl2eEnemy);

                OwnerChr.transform.Rotate(0, yAxisChrAng, 0);

                if (LocalSystem<CharacterManager>.Instance.IsMainChr(Owner.gameObject)) // マイキャラ以外反映しない
                {
                    Vector3 pl2eEnemy_y0 = targetCore.transform.position - OwnerChr.transform.position;
                    pl2eEnemy_y0.y = 0;

                    // The flattened offset to the enemy is rotated by the yaw between the target
                    // direction and the camera forward. The tilt aim line starts from that rotated
                    // point.
                    float yAxisCamChrAng = Utility.CalcYAxisTargetAng(pl2eEnemy, Camera.main.transform.forward);

                    Quaternion q    = Quaternion.AngleAxis(yAxisCamChrAng, Vector3.up);
                    Vector3 fwdCorr = q * pl2eEnemy_y0;

                    Vector3 tStartPos   = OwnerChr.transform.position + fwdCorr;
                    Vector3 tEndPos     = tStartPos;
                    tEndPos.y   = targetCore.GetBoneTransform(HumanBodyBones.Head).position.y + targetCore.Height;

                    // The blend grows with horizontal distance and is capped at 1. For example, an
                    // enemy 3 units away with AimCorrectTiltDist 6 gives 0.5, halfway between the
                    // flat start and the raised end.
                    float   tilt_blend  = Mathf.Min(pl2eEnemy_y0.magnitude / OwnerChr.AimCorrectTiltDist, 1.0f);

                    Vector3 tPos    = Vector3.Lerp(tStartPos, tEndPos, tilt_blend);
                    LocalSystem<CameraManager>.Instance.SetCameraTiltAngle((tPos - Camera.main.transform.position));
                }
            }
            else
            {
                float yAxisChrAng =  Utility.CalcYAxisTargetAng(OwnerChr.transform.forward, behav.m_CamForward);
                OwnerChr.transform.Rotate(0, yAxisChrAng, 0);
                OwnerChr.ForcePerfectTargetRotAssistEnd();
            }
        }

        // 状態更新
        private void UpdateState(ChrBehaviour behav, bool bInit = false)
        {
            if (Mathf.Abs(behav.m_ForwardAmount) > 0.0001f || Mathf.Abs(behav.m_TurnAmount) > 0.0001f )
            {
                SetState(eState.WALK, bInit);
            }
            else
            {
                SetState(eState.STOP, bInit);
            }
        }

        private void SetState(eState state, bool bInit = false)
        {
            // bInit forces the stamina setup in Init even when the state matches the STOP value
            // assigned just before.
            if (bInit || state != m_PrevState)
            {
                m_PrevState = state;

                // 状態によってスタミナ変更
                switch (state)
                {
                    case eState.STOP: Owner.SetupStaminaFromAction("chr_aim"); break;
                    case eState.WALK: Owner.SetupStaminaFromAction("chr_aim_walk"); break;
                }
            }
        }
    }
}
