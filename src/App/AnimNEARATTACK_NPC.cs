/*
 * Runs an NPC lunge attack through five steps. START plays Attack_start with two sounds. ATTACK
 * turns toward the target until that motion ends. STEP pushes the owner toward the target through
 * DeferredMoveVel. FALL waits until the TAKEON wait clears, then plays Attack_takeon. END finishes
 * through AnimEndCheck. m_TotalStepLength carries the distance covered across STEP frames and is
 * reset in Init.
 */
using UnityEngine;

namespace App
{
    public class AnimNEARATTACK_NPC : AnimBase
    {
        enum STEP
        {
            START = 0,
            ATTACK,
            STEP,
            FALL,
            END,
        }

        private float m_TotalStepLength = 0.0f;

        private NpcCharacter OwnerNpc;

        public override eANIMNO getAnimNo() { return eANIMNO.NEARATTACK; }

        public override void Init()
        {
            base.Init();
            m_TotalStepLength = 0.0f;

            OwnerNpc    = Owner as NpcCharacter;

            Owner.SET_ACTION_ANMF((uint)ChrDefine.eAnimF_Action.ATTACKING);
            Utility.orFLAG( ref Owner.m_No2F, (uint)ChrDefine.eAnim2F_Action.ONLY_ACTION );
            Owner.SET_NDMGTIMER(0.0f);
        }

        public override void Exec()
        {
            base.Exec();

            switch ((STEP)AnimStep)
            {
                case STEP.START:
                {
                    this.MotionPlay("Attack_start");
                    OwnerNpc.ReqSound("ComodoAttack");
                    OwnerNpc.ReqSound("ComodoShout");
                    OwnerNpc.StartComodoAttack();
                    NextStep(AnimStep+1);
                }
                break;

                case STEP.ATTACK:
                    {
						if (null != OwnerNpc)
						{
							CharacterCore targetCore = OwnerNpc.AttackTarget.Target;

							if (targetCore != null)
							{
								float currentAngle  = Owner.Rotation.eulerAngles.y;

								Vector3 dirToTarget = targetCore.Position - Owner.Position;
								float targetAngle   = Mathf.Atan2(dirToTarget.x, dirToTarget.z) * Mathf.Rad2Deg;

								float angleVelocity = 0.0f;
								// Uses the same yaw tracking as the player punch, but with a 0.1 s
								// smooth time, so each frame moves less of the way toward the
								// target.
								float newAngle      = Mathf.SmoothDampAngle(currentAngle, targetAngle, ref angleVelocity, 0.1f);

								Owner.Rotation = Quaternion.Euler(0.0f, newAngle, 0.0f);
							}
						}

                        if (IsAnimEnd())
                        {
                            MotionPlay("Attack_up_fall",0,0.0f);
                            NextStep((int)STEP.STEP);
                        }
                    }
                    break;

                case STEP.STEP:
                    {
                        CharacterCore targetCore    = OwnerNpc.AttackTarget.Target;

                        if (null != OwnerNpc && targetCore != null && OwnerNpc.SpStatus.StepLength > 0.0001f)
                        {
                            Vector3 v3Dist      = targetCore.Position - Owner.Position;
                            Vector3 v3DistNml   = v3Dist.normalized;

                            // Distance grows at three times StepLength per second, so the lunge
                            // lasts about a third of a second whatever StepLength is. For example,
                            // StepLength 2 with DeltaTime 0.02 adds 0.12 per frame, which covers
                            // the distance in about 17 frames.
                            m_TotalStepLength   += OwnerNpc.SpStatus.StepLength * Owner.DeltaTime * 3.0f;

                            // The covered fraction is eased. The velocity is the unit direction
                            // times 3 × StepLength times the eased value, so speed rises and then
                            // falls over the lunge.
                            float tRate = Utility.Ease.EaseInOut.Get(m_TotalStepLength / OwnerNpc.SpStatus.StepLength);
                            OwnerNpc.DeferredMoveVel    = v3DistNml * OwnerNpc.SpStatus.StepLength * 3.0f * tRate;
                        }

                        // Leaves STEP when the distance is covered, when StepLength is effectively
                        // zero, or when there is no target. In each of these cases the motion
                        // moves on to the landing.
                        if (m_TotalStepLength >= OwnerNpc.SpStatus.StepLength || OwnerNpc.SpStatus.StepLength <= 0.0001f || targetCore == null)
                        {
                            NextStep((int)STEP.FALL);
                        }
                    }
                    break;

                case STEP.FALL:
                    {
                        // Stays in FALL for as long as the owner reports a TAKEON wait.
                        if (!Owner.IsAnmWait(ChrDefine.eAnmWait.TAKEON))
                        {
                            MotionPlay("Attack_takeon",0,0.15f);
                            NextStep((int)STEP.END);
                        }
                    }
                    break;

                case STEP.END:
                    {
                        AnimEndCheck();
                    }
                    break;
            }
        }
    }

}
