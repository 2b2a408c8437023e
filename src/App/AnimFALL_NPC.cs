/*
 * Plays the falling-attack motion for a character. Init sets FALLING as the action flag and blocks
 * jumping. Each Exec frame first calls UpdateFallStart. START then plays the motion once, and LOOP
 * idles until another animation is requested.
 */
using UnityEngine;

namespace App
{
    public class AnimFALL_NPC : AnimBase
    {
        enum STEP
        {
            START = 0,
            LOOP,
        }

        public override eANIMNO getAnimNo() { return eANIMNO.FALL; }

        public override void Init()
        {
            base.Init();

            Utility.setFLAG( ref Owner.m_AnmF,	(uint)ChrDefine.eAnimF_Action.FALLING );
            Utility.orFLAG( ref Owner.m_NotF,	(uint)ChrDefine.eAnimNotF.DISABLE_JUMP );
        }

        public override void Exec()
        {
            base.Exec();
            // Runs every frame in both steps, before the step switch.
            Owner.UpdateFallStart();

            switch ((STEP)AnimStep)
            {
                case STEP.START:
                    {
                        this.MotionPlay("Attack_up_fall");
                        NextStep(AnimStep+1);
                        // PRESS_DOWN is selected as the landing type right after the fall motion
                        // starts.
                        Owner.CHRCTRL_SET_TAKEONTYPE((int)ChrDefine.eTakeonAnmType.PRESS_DOWN);
                    }
                    break;
                case STEP.LOOP:
                    {
                    }
                    break;
            }
        }
    }

}
