/*
 * Plays the wakeUp_utsubuse wake-up motion with NO_DAMAGE set as the action flag. START starts the
 * motion with 0.0 as its last argument. END calls AnimEndCheck each frame and ignores its result.
 */
using UnityEngine;

namespace App
{
    public class AnimWAKEUP_CMN_UTUBUSE : AnimBase
    {
        enum STEP
        {
            START = 0,
            END,
        }

        public override eANIMNO getAnimNo() { return eANIMNO.WAKEUP_CMN_UTUBUSE; }

        public override void Init()
        {
            base.Init();

            Utility.setFLAG( ref Owner.m_AnmF,	(uint)ChrDefine.eAnimF_Action.NO_DAMAGE );
        }

        public override void Exec()
        {
            base.Exec();

            switch ((STEP)AnimStep)
            {
                case STEP.START:
                    {
                        this.MotionPlay("wakeUp_utsubuse", 0, 0.0f);
                        NextStep(AnimStep+1);
                    }
                    break;
                case STEP.END:
                    {
                        if(AnimEndCheck()){}
                    }
                    break;
            }
        }
    }

}
