/*
 * Runs the death animation for an NPC owner. Init marks the owner with the DEAD and DIE action
 * flags and requests the DEAD think state. Exec then plays the death motion once, with a sound
 * that depends on the NPC type, and steps past END.
 */
using UnityEngine;

namespace App
{
    public class AnimDEAD_NPC : AnimBase
    {
        enum STEP
        {
            START = 0,
            END,
        }

        /// <summary>
        /// Set in Init by casting Owner to NpcCharacter, and used without a null check in Init and
        /// Exec, so the owner must be an NpcCharacter.
        /// </summary>
        private NpcCharacter OwnerNpc;

        public override eANIMNO getAnimNo() { return eANIMNO.DEAD; }

        public override void Init()
        {
            base.Init();
            OwnerNpc    = Owner as NpcCharacter;

            Utility.setFLAG( ref Owner.m_AnmF,	(uint)( ChrDefine.eAnimF_Action.DEAD 
                                                      | ChrDefine.eAnimF_Action.DIE ) );
            OwnerNpc.ReqThinkState  = NpcCharacter.eThinkState.DEAD;
        }

        public override void Exec()
        {
            base.Exec();

            switch ((STEP)AnimStep)
            {
                case STEP.START:
                    {
                        // Sound.
                        switch( OwnerNpc.NpcType ){
                            // Only COMODO requests a death sound; WALKER, DRONE and any other type
                            // play the motion silently.
                            case NpcDefine.eType.COMODO:    OwnerNpc.ReqSound("ComodoDead"); break;
                            case NpcDefine.eType.WALKER:    break;
                            case NpcDefine.eType.DRONE:     break;
                        }

                        this.MotionPlay("Death");
                        NextStep(AnimStep+1);
                    }
                    break;
                case STEP.END:
                    {
                        // MEMO : 死亡時のSE鳴らした後すぐにApplyStateでDestroyしているので暫定対応.
                        //        適切なところでDestroyをしない限り解消不能.
                        NextStep(AnimStep+1);
                    }
                    break;
            }
        }
    }
}
