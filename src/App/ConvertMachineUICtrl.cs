/*
 * Drives the conversion gauge and the "cannot convert" tip for the main character. Start looks up
 * the gauge image, the percent text and the tip under this object, and clones twenty prediction
 * lines from a hidden template. Update then polls the main character each frame. While the
 * character is converting, UpdateGauge runs a small step machine: START fetches the machine
 * controller once and LOOP counts a timer down. When conversion stops, the gauge is hidden and the
 * step goes back to START. The tip is faded out through its end motion by the animEndCheck
 * coroutine, which deactivates it once the motion has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{

    public class ConvertMachineUICtrl : MonoBehaviour
    {

        /// <summary>
        /// Only START and LOOP do work in UpdateGauge; NONE and END leave the gauge untouched.
        /// </summary>
        public enum eStep
        {
                NONE = 0,
                START,
                LOOP,
                END,					
        }

        /// <summary>
        /// Update resets this to START whenever the character is not converting, so each new
        /// conversion fetches its machine and restarts the timer.
        /// </summary>
        private eStep    m_Step;
        Character m_MainChr;
        ConvertMachineCtrl m_ConvertMachineCtrl;
        GameObject m_ConvertUI;

        //ゲージ変化系
        Image m_GaugeFillAchievement;
        Text m_PercentText;

        List<RectTransform> m_GetDPLineList = new List<RectTransform>();
        GameObject m_DefaultGetDPLine;

        /// <summary>
        /// Time left in the current conversion cycle, counted down from ConvertNeedTime.
        /// </summary>
        float m_localTime;

        GameObject m_ConvertTipNG;
        Animator m_ConvertTipNGAnim;

        /// <summary>
        /// Set when the tip is shown here, so its end motion is played once rather than every
        /// frame.
        /// </summary>
        bool m_IsTipsActive;

			#region MonoBehaviour
			private void Start ()
        {
            // This may find no character yet; Update keeps retrying while m_MainChr is null.
            GetMainChr();

            {//変換Gauge
                Transform tran = transform.FindChild("ConvertingWindow");
                if (tran != null)
                {
                    m_ConvertUI = tran.gameObject;
                }

                if (m_ConvertUI != null)
                {

                    if (true)
                    {
                        Transform imageObj = m_ConvertUI.transform.FindChild("Gauge/FillRoot/FillFixed");
                        if (imageObj != null)
                        {
                            m_GaugeFillAchievement = imageObj.GetComponent<Image>();
                        }
                    }

                    if (true)
                    {
                        Transform imageObj = m_ConvertUI.transform.FindChild("Text/percentText");
                        if (imageObj != null)
                        {
                            m_PercentText = imageObj.GetComponent<Text>();
                        }
                    }

                    //獲得予測ラインの生成
                    if (true)
                    {
                        Transform imageObj = m_ConvertUI.transform.FindChild("Gauge/Line_tmeplate");
                        if (imageObj != null)
                        {
                            m_DefaultGetDPLine = imageObj.gameObject;
                            // Instantiate copies the active state, so clones made from this
                            // inactive template start inactive too and no line shows until code
                            // activates it.
                            m_DefaultGetDPLine.SetActive(false);
                            //prefabを２０個複製しとく
                            for (int i = 0; i < 20; i++)
                            {
                                GameObject t_GO = GameObject.Instantiate(m_DefaultGetDPLine);
                                // D2 pads the index to two digits, giving Line_00 to Line_19.
                                t_GO.name = "Line_" + string.Format("{0:D2}", i);
                                t_GO.transform.SetParent(m_DefaultGetDPLine.transform.parent);
                                t_GO.transform.localScale = new Vector3(0.46f, 0.54f, 1);
                                m_GetDPLineList.Add(t_GO.GetComponent<RectTransform>());
                            }
                        }
                    }

                }
            }

            {
                Transform tran = transform.FindChild("ConvertTipNG");
                if (tran)
                {
                    m_ConvertTipNG = tran.gameObject;
                }

                if (m_ConvertTipNG != null)
                {
                    m_ConvertTipNGAnim = m_ConvertTipNG.GetComponent<Animator>();
                }
            }

            m_Step = eStep.START;
        }

        void GetMainChr()
        {
            if( null == LocalSystem<CharacterManager>.Instance )
            {
                return;
            }
            GameObject playerChr = LocalSystem<CharacterManager>.Instance.MainCharacter;

            if (playerChr != null)
            {
                m_MainChr = playerChr.GetComponent<Character>();
            }
        }
			#endregion
        private void Update ()
        {
            //メインキャラがいないなら
            if (m_MainChr == null)
            {
                GetMainChr();
                return;
            }

            if (m_MainChr.IsConvertChip)
            {
                // Converting again while the tip is up: play its end motion and let animEndCheck
                // hide the tip after the motion completes.
                if(m_IsTipsActive)
                {
                    m_IsTipsActive = false;
                    m_ConvertTipNGAnim.Play("ConvertChipNG_end_mot");
                    // The coroutine is started by name, so this string must match the method's
                    // name.
                    StartCoroutine("animEndCheck");
                }
                UpdateGauge();
            }
            else
            {
                // Resetting to START here means a return to conversion re-runs the setup in
                // UpdateGauge instead of resuming the old timer.
                m_ConvertUI.SetActive(false);
                m_Step = eStep.START;

                // The tip appears when the character has a machine (an id other than -1) but has
                // not converted yet; otherwise a tip already shown is faded out.
                if(m_MainChr.ConvertMachineId != -1 && !m_MainChr.IsConverted)
                {
                    if(m_ConvertTipNG != null && !m_ConvertTipNG.activeSelf)
                    {
                        //TIPs表示
                        m_IsTipsActive = true;
                        m_ConvertTipNG.SetActive(true);
                    }
                }
                else if(m_IsTipsActive)
                {
                    m_IsTipsActive = false;
                    m_ConvertTipNGAnim.Play("ConvertChipNG_end_mot");
                    StartCoroutine("animEndCheck");
                }
            }
        }

			#region UpdateGauge
			void UpdateGauge()
        {
            switch (m_Step)
            {
                case eStep.NONE:
                    break;
                case eStep.START:
                    // Fetched once per conversion here and reused by every LOOP step.
                    m_ConvertMachineCtrl = LocalSystem<ReliefGoodsManager>.Instance.GetConvertMachineCtrl(m_MainChr.ConvertMachineId);
                    m_GaugeFillAchievement.fillAmount = 0.0f;
                    m_localTime = m_ConvertMachineCtrl.ConvertNeedTime;
                    m_ConvertUI.SetActive(true);
                    m_Step = eStep.LOOP;
                    break;
                case eStep.LOOP:
                    if (m_ConvertMachineCtrl != null)
                    {
                        // LChipConvTimeRate scales the countdown: at a rate of 2, a 3-second cycle
                        // empties in 1.5 seconds of real time.
                        m_localTime -= Time.deltaTime * m_MainChr.ParamCurrent.LChipConvTimeRate;
                        // When a cycle ends, the required points are ConvertNeedPoint scaled by
                        // LChipPerPtRate and rounded. If DataGauge is below them, the timer is
                        // held at 0, which keeps the gauge at 100%; otherwise a new cycle is added
                        // on top of the overshoot.
                        if (m_localTime < 0.0f)
                        {
                            //コストが足りていなかったら変換できない
                            if (m_MainChr.scoreCtrl.m_Info.DataGauge < Mathf.RoundToInt(m_ConvertMachineCtrl.ConvertNeedPoint * m_MainChr.ParamCurrent.LChipPerPtRate))
                            {
                                m_localTime = 0;
                            }
                            else
                            {
                                // Adding rather than assigning keeps the overshoot: with
                                // ConvertNeedTime 3 and the timer at -0.1, it becomes 2.9, so the
                                // next fill is (3 - 2.9) / 3, about 3%.
                                m_localTime += m_ConvertMachineCtrl.ConvertNeedTime;
                            }
                        }

                        // Fraction of the cycle done, from 0 at its start to 1 when the timer
                        // reaches 0.
                        float per = (m_ConvertMachineCtrl.ConvertNeedTime - m_localTime) / m_ConvertMachineCtrl.ConvertNeedTime;

                        m_GaugeFillAchievement.fillAmount = per;
                        // Shown as a whole percent, so 0.333 displays as 33.
                        m_PercentText.text = string.Empty + Mathf.RoundToInt(per * 100.0f);
                    }
                    break;
                case eStep.END:
                    break;
            }
        }
			#endregion

        #region Coroutine
			IEnumerator animEndCheck()
        {
            // Gives the Animator time to switch to the end motion that was just played; read at
            // once, the state info could still describe the previous state.
            yield return new WaitForSeconds(0.1f);

            while (true)
            {
                AnimatorStateInfo stateInfo = m_ConvertTipNGAnim.GetCurrentAnimatorStateInfo(0);

                // normalizedTime reaches 1 when the motion has played through once; until then
                // wait a frame and check again.
                if(stateInfo.normalizedTime < 1.0f)
                {
                    yield return null;
                }
                else
                {
                    m_ConvertTipNG.SetActive(false);
                    break;
                }
            }

        }
        #endregion
    }

}
