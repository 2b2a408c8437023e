/*
 * Drives an NPC's normal movement animation. Init allows jumping and withdrawing and turns on the
 * NPC slope effect. Exec fires the ON_MOVE skill trigger every frame, and from LOOP onward damps
 * the animator Turn parameter toward the behaviour's turn amount.
 */
using UnityEngine;

namespace App
{
    public class AnimMOVE_NORMAL_NPC : AnimBase
    {
        enum STEP
        {
            START = 0,
            LOOP,
        }

        public override eANIMNO getAnimNo() { return eANIMNO.MOVE_NORMAL; }

        public override void Init()
        {
            base.Init();

            Utility.setFLAG( ref Owner.m_AnmF,	(uint)(ChrDefine.eAnimF_Action.JUMPABLE 
                                                     | ChrDefine.eAnimF_Action.WITDRAWABLE) );
			Utility.orFLAG( ref Owner.m_ChrF,	(uint)ChrDefine.eAnimChrF.NPC_SLOPE_EFFECT );

        }

        public override void Exec()
        {
            base.Exec();

            // This cast has no null check, and LOOP reads m_TurnAmount from it, so the owner's
            // behaviour must be an NpcBehaviour.
            NpcBehaviour chrBehaviour   = Owner.Behaviour as NpcBehaviour;
        
            Owner.GetTriggerCtrl.SetTrg(SkillDefine.Trigger.ON_MOVE);

            switch ((STEP)AnimStep)
            {
                case STEP.START:
                    {
                        NextStep(AnimStep+1);
                    }
                    break;
                case STEP.LOOP:
                {
                    // While layer 0 is moving into Turn_L or Turn_R, Turn is damped toward 0
                    // instead of the turn amount. Both branches use a 0.1 s damp time.
                    if (Owner.Anmt.GetNextAnimatorStateInfo(0).IsName("Turn_L") || Owner.Anmt.GetNextAnimatorStateInfo(0).IsName("Turn_R"))
                    {
                        Owner.Anmt.SetFloat(ChrDefine.APROP.Turn, 0.0f, 0.1f, Time.deltaTime);
                    }
                    else
                    {
                        Owner.Anmt.SetFloat(ChrDefine.APROP.Turn, chrBehaviour.m_TurnAmount, 0.1f, Time.deltaTime);
                    }
                }
                break;
            }
        }
    }
}
