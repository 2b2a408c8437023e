/*
 * Each frame checks whether the currently chosen hair, first accessory or second accessory (picked
 * by m_checkType) for the current gender has an empty part name. If it does, the left and right
 * buttons are disabled and the window, arrows and text switch to the unused colors; otherwise the
 * defaults are restored. When the chosen index is past the end of the list, the frame returns
 * early and the widgets keep their previous state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    /// <summary>
    /// menu_CustomizeUI_skinheadChecker
    /// </summary>
    public class menu_CustomizeUI_skinheadChecker : MonoBehaviour
    {

        public menu_CustomizeUI_Root m_root;
         public Button m_R_button;
         public Button m_L_button;
         public Image m_window;
         public Image m_ArrowR;
         public Image m_ArrowL;
         public Text m_text;

         public Color WindowDefColor;
         public Color WindownoUseColor;
         public Color ArrowDefColor;
         public Color ArrownoUseColor;
         public Color TextDefColor;
         public Color TextnoUseColor;

         public enum checkType
         {
             head,
             acc1,
             acc2,
         }
         public checkType m_checkType;
    
    
        /// <summary>
        /// Update
        /// </summary>
        void Update()
        {

            // A local despite its m_ prefix; it starts false each frame, so the default look
            // returns once a named part is chosen.
            bool m_noFlag = false;
            //髪の毛
            if (m_checkType == checkType.head)
            {
                //男
                if (m_root.m_isMale == true)
                {
                    //配列の数をこえないように
                    if (m_root.m_Hairs_M.Count < m_root.m_HairID + 1) return;

                    // The Count < ID + 1 check before this line rejects any ID at or past the end;
                    // for example, ID 3 with Count 3 gives 3 < 4 and returns before indexing.
                    if (m_root.m_Hairs_M[m_root.m_HairID].m_partsName == string.Empty )
                    {
                        m_noFlag = true;
                    }
                }
                else
                {
                    //配列の数をこえないように
                    if (m_root.m_Hairs_F.Count < m_root.m_HairID + 1) return;

                    if (m_root.m_Hairs_F[m_root.m_HairID].m_partsName == string.Empty)
                    {
                        m_noFlag = true;
                    }
                }
            }
            else if (m_checkType == checkType.acc1)
            {
                //男
                if (m_root.m_isMale == true)
                {
                    //配列の数をこえないように
                    if (m_root.m_Accs_M.Count < m_root.m_acc1ID + 1) return;

                    if (m_root.m_Accs_M[m_root.m_acc1ID].m_partsName == string.Empty)
                    {
                        m_noFlag = true;
                    }
                }
                else
                {
                    //配列の数をこえないように
                    if (m_root.m_Accs_F.Count < m_root.m_acc1ID + 1) return;

                    if (m_root.m_Accs_F[m_root.m_acc1ID].m_partsName == string.Empty)
                    {
                        m_noFlag = true;
                    }
                }
            }
            else
            {
                //男
                if (m_root.m_isMale == true)
                {
                    //配列の数をこえないように
                    if (m_root.m_Accs_M.Count < m_root.m_acc2ID + 1) return;

                    // The final branch covers every check type other than head and acc1, using
                    // m_acc2ID against the accessory lists.
                    if (m_root.m_Accs_M[m_root.m_acc2ID].m_partsName == string.Empty)
                    {
                        m_noFlag = true;
                    }
                }
                else
                {
                    //配列の数をこえないように
                     if (m_root.m_Accs_F.Count < m_root.m_acc2ID + 1) return;

                    if (m_root.m_Accs_F[m_root.m_acc2ID].m_partsName == string.Empty)
                    {
                        m_noFlag = true;
                    }
                }
            }

            if(m_noFlag == true)
            {
                // Disabling the Button component stops it from handling clicks while it stays
                // visible; the colors mark the unused state.
                m_R_button.enabled = false;
                m_L_button.enabled = false;
                m_window.color = WindownoUseColor;
                m_ArrowR.color = ArrownoUseColor;
                m_ArrowL.color = ArrownoUseColor;
                m_text.color = TextnoUseColor;
            }
            else
            {
                m_R_button.enabled = true;
                m_L_button.enabled = true;
                m_window.color = WindowDefColor;
                m_ArrowR.color = ArrowDefColor;
                m_ArrowL.color = ArrowDefColor;
                m_text.color = TextDefColor;
            }
        }
    }
}
