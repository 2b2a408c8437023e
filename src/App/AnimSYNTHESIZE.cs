/*
 * Holds a character in place while it synthesizes. Init blocks jumping, marks the character idle
 * and able to talk, zeroes Turn and Moving, and fires the ON_COMBINE_START trigger. Exec waits in
 * LOOP until the behaviour reports cancel, then cancels synthesis and requests IDLE.
 */
using UnityEngine;

namespace App
{
    public class AnimSYNTHESIZE : AnimBase
    {
        enum STEP
        {
            START = 0,
            LOOP,
        }

        /// <summary>
        /// Cast in Init without a null check and read every LOOP frame for m_Cancel.
        /// </summary>
        private ChrBehaviour    mChrBehaviour;
        public override eANIMNO getAnimNo() { return eANIMNO.SYNTHESIZE; }

        public override void Init()
        {
            base.Init();

            Utility.orFLAG( ref Owner.m_NotF, (uint)ChrDefine.eAnimNotF.DISABLE_JUMP );

            Owner.SET_ACTION_ANMF((uint)(ChrDefine.eAnimF_Action.IDLE 
                                       | ChrDefine.eAnimF_Action.TALKING_POSSIBLE));

            Owner.Anmt.SetFloat(ChrDefine.APROP.Turn  , 0.0f);
            Owner.Anmt.SetFloat(ChrDefine.APROP.Moving, 0.0f);

            Owner.SET_NDMGTIMER(0.0f);
            mChrBehaviour   = Owner.Behaviour as ChrBehaviour;

            Owner.GetTriggerCtrl.SetTrg(SkillDefine.Trigger.ON_COMBINE_START);

        }

        public override void Exec()
        {
            base.Exec();
            switch ((STEP)AnimStep)
            {
                case STEP.START:
                    {
                        NextStep(AnimStep+1);
                    }
                    break;
                case STEP.LOOP:
                    {
                        if (mChrBehaviour.m_Cancel)
                        {
                            OwnerChr.GetSynthMatCtrl.CancelSynthesize();
                            Owner.AnimReq(AnimBase.eANIMNO.IDLE);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Synthesis is cancelled here as well as on cancel input, so after a cancel in LOOP both
        /// CancelSynthesize calls may run.
        /// </summary>
        public override void Destroy()
        {
            OwnerChr.GetSynthMatCtrl.CancelSynthesize();
        }

    }

}
