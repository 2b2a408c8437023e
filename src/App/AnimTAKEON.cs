/*
 * Plays a landing motion chosen from the animator's current Moving and IsBattle values, then waits
 * for it to end. Jumping stays blocked until forward input is seen in END.
 */
using UnityEngine;

namespace App
{
    public class AnimTAKEON : AnimBase
    {
        enum STEP
        {
            START = 0,
            END,
        }

        public override eANIMNO getAnimNo() { return eANIMNO.TAKEON; }

        public override void Init()
        {
            base.Init();
            Utility.orFLAG( ref Owner.m_NotF, (uint)ChrDefine.eAnimNotF.DISABLE_JUMP );
        }

        public override void Exec()
        {
            base.Exec();

            switch ((STEP)AnimStep)
            {
                case STEP.START:
                    // START runs for one frame: it sets the talking and rescue flags, chooses the
                    // motion, requests the Takeon1 sound and moves to END.
                    Utility.setFLAG( ref Owner.m_AnmF,    (uint)(ChrDefine.eAnimF_Action.TALKING_POSSIBLE
                                                                 | ChrDefine.eAnimF_Action.RESCUE_POSSIBLE));

                    {
                        float   mov     = Owner.Anmt.GetFloat(ChrDefine.APROP.Moving);
                        bool    bBattle = Owner.Anmt.GetBool(ChrDefine.APROP.IsBattle);
                        // The motion depends on Moving and IsBattle. In battle with Moving below
                        // 0.01, it is Crouch_jump_takeon. Below 0.6, it is takeon outside battle
                        // or a run landing in battle. At 0.6 and above, it is always a run
                        // landing. For example, Moving 0.3 plays takeon outside battle and a run
                        // landing in battle.
                        if (bBattle && mov < 0.01f)
                        {
                            this.MotionPlay("Crouch_jump_takeon", 0, 0.0f);
                        }
                        else if (mov < 0.6f )
                        {
                            if (bBattle)
                            {
                                // The run landing is run_takeon when layer 0 is currently in
                                // jump_run_fall and run_takeon_L otherwise. It passes 0.1 as the
                                // last argument instead of 0.0.
                                if (Owner.Anmt.GetCurrentAnimatorStateInfo(0).IsName("jump_run_fall"))
                                    this.MotionPlay("run_takeon", 0, 0.1f);
                                else
                                    this.MotionPlay("run_takeon_L", 0, 0.1f);                                    
                            }else
                            {
                                this.MotionPlay("takeon", 0, 0.0f);                                    
                            }
                        }
                        else
                        {
                            if (Owner.Anmt.GetCurrentAnimatorStateInfo(0).IsName("jump_run_fall"))
                                this.MotionPlay("run_takeon", 0, 0.1f);
                            else
                                this.MotionPlay("run_takeon_L", 0, 0.1f);
                        }
                    }
                    
                    Owner.ReqSound("Takeon1");
                    NextStep(AnimStep+1);
                    break;

                case STEP.END:
                    {
                        // ShiftLeft,ShiftRightを考慮.
                        if (Owner.Behaviour.m_ForwardAmount != 0.0f)
                        {
                            Utility.clrFLAG( ref Owner.m_NotF, (uint)ChrDefine.eAnimNotF.DISABLE_JUMP );
                        }
                        AnimEndCheck();
                    }
                    break;
            }
        }
    }
}
