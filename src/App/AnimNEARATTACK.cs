/*
 * Plays a player character's punch. Init flags the owner as attacking and action-only, resets the
 * no-damage timer and sets stamina from chr_near_attack. START starts the punch. END then turns
 * the owner toward its attack target each frame until AnimEndCheck ends the animation.
 */
using UnityEngine;

namespace App
{
    public class AnimNEARATTACK : AnimBase
    {
        enum STEP
        {
            START = 0,
            END,
        }

        public override eANIMNO getAnimNo() { return eANIMNO.NEARATTACK; }

        public override void Init()
        {
            base.Init();

            Owner.SET_ACTION_ANMF((uint)ChrDefine.eAnimF_Action.ATTACKING);
            Utility.orFLAG( ref Owner.m_No2F, (uint)ChrDefine.eAnim2F_Action.ONLY_ACTION );
            Owner.SET_NDMGTIMER(0.0f);

            Owner.SetupStaminaFromAction("chr_near_attack");
        }

        public override void Exec()
        {
            base.Exec();

            switch ((STEP)AnimStep)
            {
                case STEP.START:
                {
                    MotionPlay("punch");
                    Owner.StartNearAttack();
                    NextStep(AnimStep+1);
                }
                break;

                case STEP.END:
                    {
                        if (null != OwnerChr)
                        {
                            CharacterCore targetCore = OwnerChr.AttackTarget.Target;

                            if (targetCore != null)
                            {
                                // Atan2(x, z) gives the target's yaw in degrees measured from +Z;
                                // for example, an offset of (1, 0, 1) gives 45. SmoothDampAngle
                                // starts from zero velocity every frame, because the velocity is
                                // not kept between frames, and it uses a short 0.01 s smooth time.
                                float currentAngle = Owner.Rotation.eulerAngles.y;

                                Vector3 dirToTarget = targetCore.Position - Owner.Position;
                                float targetAngle   = Mathf.Atan2(dirToTarget.x, dirToTarget.z) * Mathf.Rad2Deg;

                                float angleVelocity = 0.0f;
                                float newAngle      = Mathf.SmoothDampAngle(currentAngle, targetAngle, ref angleVelocity, 0.01f);

                                Owner.Rotation = Quaternion.Euler(0.0f, newAngle, 0.0f);
                            }
                        }

                        AnimEndCheck();
                    }
                    break;
            }
        }
    }

}
