/*
 * Plays a close-range grenade throw. Init sets the idle action, sets NO_CONTROL and resets the
 * no-damage timer. START plays nearThrow and creates and throws the grenade in the same frame. END
 * keeps damping Turn toward the behaviour's turn amount until AnimEndCheck finishes.
 */
using UnityEngine;

namespace App
{
    public class AnimNEARTHROW : AnimBase
    {
        enum STEP
        {
            START = 0,
            END,
        }


        public override eANIMNO getAnimNo() { return eANIMNO.NEARTHROW; }

        public override void Init()
        {
            base.Init();

            Owner.SET_ACTION_ANMF((uint)ChrDefine.eAnimF_Action.IDLE);
            Utility.orFLAG( ref Owner.m_PrgF, (uint)ChrDefine.ePrgF.NO_CONTROL );
            Owner.SET_NDMGTIMER(0.0f);
        }

        public override void Exec()
        {
            base.Exec();

            switch( (STEP)AnimStep ){
                case STEP.START:
                {
                    MotionPlay("nearThrow");
                    OwnerChr.CreateGranade();
                    OwnerChr.NearThrowGranade();
                    NextStep(AnimStep+1);
                }
                break;

                case STEP.END:
                    {
                        Owner.Anmt.SetFloat(ChrDefine.APROP.Turn, Owner.Behaviour.m_TurnAmount, 0.1f,Time.deltaTime);

                        AnimEndCheck();
                    }
                    break;
            }
        }
    }

}
