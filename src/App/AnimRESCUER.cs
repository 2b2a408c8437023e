/*
 * Drives a character rescuing another. CHECK confirms that the rescue target accepts this
 * character. REVISION calls RevisionRescuer each frame until it returns true. RESCUER runs
 * ExecRescuer each frame until cancel input arrives or the target stops accepting. Any failed
 * check requests IDLE, and Destroy calls CancelRescuer as well.
 */
using UnityEngine;

namespace App
{
    public class AnimRESCUER : AnimBase
    {
        enum STEP
        {
            CHECK = 0,
            REVISION,
            RESCUER,
        }

        private ChrBehaviour    mChrBehaviour;

        public override eANIMNO getAnimNo() { return eANIMNO.RESCUER; }

        public override void Init()
        {
            base.Init();

            // Jumping stays disabled until CHECK succeeds.
            Utility.orFLAG( ref Owner.m_NotF, (uint)ChrDefine.eAnimNotF.DISABLE_JUMP );

            Owner.SET_ACTION_ANMF((uint)ChrDefine.eAnimF_Action.IDLE);
            Owner.Anmt.SetFloat(ChrDefine.APROP.Turn, 0.0f);
            Owner.Anmt.SetFloat(ChrDefine.APROP.Moving, 0.0f);

            Owner.SET_NDMGTIMER(0.0f);
            mChrBehaviour   = Owner.Behaviour as ChrBehaviour;

            Owner.SetupStaminaFromAction("chr_rescuer");
        }

        public override void Exec()
        {
            base.Exec();

            switch ((STEP)AnimStep)
            {
                case STEP.CHECK:
                    // The same null and IsRescuerOK test is repeated in REVISION and RESCUER, so
                    // the target is rechecked every frame.
                    if (OwnerChr.RescuerTarget != null && OwnerChr.RescuerTarget.IsRescuerOK(OwnerChr))
                    {
                        Utility.clrFLAG( ref Owner.m_NotF, (uint)ChrDefine.eAnimNotF.DISABLE_JUMP );

                        // A crouching character keeps its current motion; only a standing one
                        // switches to HumanoidWalk_Goods.
                        if (!Owner.IsCrouch()){ MotionPlay("HumanoidWalk_Goods"); }
                        NextStep(this.AnimStep+1);
                    }
                    else
                    {
                        Owner.AnimReq(AnimBase.eANIMNO.IDLE);
                    }
                    break;

                case STEP.REVISION:
                    {
                        // Moving is forced to 0.7 every frame while crouched, even though Init
                        // zeroed it.
                        if (Owner.IsCrouch()){ Owner.Anmt.SetFloat(ChrDefine.APROP.Moving, 0.7f); }

                        if (OwnerChr.RescuerTarget != null && OwnerChr.RescuerTarget.IsRescuerOK(OwnerChr))
                        {
                            if(OwnerChr.RevisionRescuer()){ NextStep(this.AnimStep+1); }
                        }
                        else
                        {
                            Owner.AnimReq(AnimBase.eANIMNO.IDLE);
                        }
                    }
                    break;

                case STEP.RESCUER:
                    {
                        // ExecRescuer runs before the cancel test, so the frame that cancels still
                        // performs one rescue update.
                        OwnerChr.ExecRescuer();

                        // キャンセルかもしくはbuddyがフォロー状態でなければキャンセル.
                        if (mChrBehaviour.m_Cancel || OwnerChr.RescuerTarget == null || !OwnerChr.RescuerTarget.IsRescuerOK(OwnerChr))
                        {
                            OwnerChr.CancelRescuer();
                            Owner.AnimReq(AnimBase.eANIMNO.IDLE);
                        }
                    }
                    break;
            }
        }

        public override void Destroy()
        {
            OwnerChr.CancelRescuer();
        }
    }

}
