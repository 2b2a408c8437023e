/*
 * Throws the currently selected Bim. Init sets NO_CONTROL, resets the no-damage timer and calls
 * CalcBimThrow for non-homing types. START picks the voice and motion, then either throws and goes
 * to END or cancels and goes to CLOSE. END and CLOSE wait for AnimEndCheck, and END still honours
 * cancel input. CancelGranade is the shared cancel path.
 */
using UnityEngine;

namespace App
{
    public class AnimTHROW : AnimBase
    {
        public override AnimBase.eANIMNO getAnimNo() { return AnimBase.eANIMNO.THROW; }

        enum STEP
        {
            START = 0,
            END,
            CLOSE
        }

        /// <summary>
        /// Bim type read in START; CancelGranade uses it to choose the homing or normal cancel
        /// motion.
        /// </summary>
        private BimDefine.eBimType m_BimType    = BimDefine.eBimType.NONE;

        public override void Init()
        {
            base.Init();

            m_BimType   = BimDefine.eBimType.NONE;

            Owner.SET_ACTION_ANMF((uint)ChrDefine.eAnimF_Action.IDLE);
            Utility.orFLAG( ref Owner.m_PrgF, (uint)ChrDefine.ePrgF.NO_CONTROL );

            Owner.SET_NDMGTIMER(0.0f);

            BimParam curBimParam = OwnerChr.GetBimCtrl.GetCurrentBimParam();

            // A null param or a homing type skips CalcBimThrow.
            if (curBimParam != null && curBimParam.EBimType != BimDefine.eBimType.HOMING)
            {
                OwnerChr.CalcBimThrow();
            }
        }

        public override void Exec()
        {
            ChrBehaviour    mChrBehaviour   = Owner.Behaviour as ChrBehaviour;

            base.Exec();

            switch( (STEP)AnimStep ){
                case STEP.START:
                {
                    bool bThrow         = true;
                    BimParam curBimParam = null;

                    // Offline and locally owned characters read the current Bim param, while a
                    // remote copy reads it through its current index.
                    if (!Owner.IsOnline())
                        curBimParam = OwnerChr.GetBimCtrl.GetCurrentBimParam();
                    else if (Owner.IsMine())
                        curBimParam = OwnerChr.GetBimCtrl.GetCurrentBimParam();
                    else
                        curBimParam = OwnerChr.GetBimCtrl.GetCurrentBimParamFromCurrentIndex();

                    if (curBimParam != null)
                    {
                        m_BimType = curBimParam.EBimType;

						if (m_BimType == BimDefine.eBimType.HOMING)
						{
							// A homing throw needs a lock-on target; without one, nothing is
							// thrown and the step goes to CLOSE.
							if (OwnerChr.HomingLockonTarget.Target != null)
							{
								Owner.ReqVoice("PB_0006");
								this.MotionPlay("throw_homing");
							}
							else
							{
								bThrow = false;
							}
						}
						else
						{
							if (m_BimType != BimDefine.eBimType.FIXING)
							{
								// A tilt of -30 or lower picks PB_0003, otherwise PB_0000; FIXING
								// types get no voice.
								float rot   = Owner.Anmt.GetFloat(ChrDefine.APROP.TiltAngle);
								if( rot <= -30.0f ){
									Owner.ReqVoice("PB_0003");
								}else{
									Owner.ReqVoice("PB_0000");
								}
							}

							this.MotionPlay("throw");
						}
						
						// isThrow false cancels the throw even after a motion and voice have
						// started.
						if (!curBimParam.isThrow)
						{
							bThrow = false;
						}

						Owner.Anmt.SetFloat(ChrDefine.APROP.Turn, 0.0f);
                    }
                    else
                    {
                        bThrow  = false;
                    }

                    // When not throwing, the step goes to CLOSE and CancelGranade(true) is called,
                    // which acts only if NO_CONTROL is still set.
                    if( !bThrow ){
                        NextStep((int)STEP.CLOSE);
                        CancelGranade(true);
                    }else{
                        OwnerChr.ThrowGranade();
                        Owner.ReqSound("BimThrow");
                        NextStep(AnimStep+1);
                        // Cancel input on the throw frame overrides the move to END with CLOSE and
                        // plays the cancel motion at once.
                        if( CancelGranade( mChrBehaviour.m_Cancel ) ){ break; }
                    }
                }
                break;
                
                case STEP.END:
                    {
                        if( CancelGranade( mChrBehaviour.m_Cancel ) ){ break; }
                        AnimEndCheck();
                    }
                    break;

                case STEP.CLOSE:
                    {
                        AnimEndCheck();
                    }
                    break;
            }
        }

        bool CancelGranade( bool isCancel )
        {
            // Acts only when cancel is requested while NO_CONTROL is set. It returns true so that
            // callers skip the rest of their step.
            if( isCancel && Utility.tstFLAG(OwnerChr.m_PrgF,(uint)ChrDefine.ePrgF.NO_CONTROL )){
                OwnerChr.CancelGranade();

                if (m_BimType == BimDefine.eBimType.HOMING)
                {
                    OwnerChr.SetActiveBimDummy(true, true);
                }

                Utility.orFLAG(ref Owner.m_PrgF, (uint)ChrDefine.ePrgF.CANCEL);

                Utility.setFLAG( ref Owner.m_AnmF,   (uint)ChrDefine.eAnimF_Action.TALKING_POSSIBLE);
                Utility.orFLAG(  ref Owner.m_NotF,   (uint)ChrDefine.eAnimNotF.DISABLE_JUMP );

				if (m_BimType == BimDefine.eBimType.HOMING)
				{
					this.MotionPlay("ThrowCancel_homing");
				}
				else
				{
					this.MotionPlay("ThrowCancel");
				}
				
				NextStep((int)STEP.CLOSE);
                return true;
            }
            return false;
        }

    }

}
