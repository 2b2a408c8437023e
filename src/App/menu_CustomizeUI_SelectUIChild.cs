/*
 * One customization button in a group. On enable it labels itself with its index and the name of
 * the matching part from the root's male or female list. On press it clears its siblings'
 * selection through the parent control, marks itself selected, and switches between the one-color
 * and two-color panels for tops and bottoms. It then writes the part name and kind into a fixed
 * slot of the character model's part requests and asks the model to apply them. Update copies the
 * selection flag into the animator every frame, so a flag set by a press or cleared by the
 * parent's Reset shows on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    /// <summary>
	/// menu_CustomizeUI_SelectUIChild
	/// </summary>
    public class menu_CustomizeUI_SelectUIChild : MonoBehaviour
    {
        //子の役割
        public enum buttonType
        {
            face,           //コスチュームパーツ(顔)変更ボタン
            hair,           //コスチュームパーツ(髪)変更ボタン
            top,            //コスチュームパーツ(上半身)変更ボタン
            bottom,         //コスチュームパーツ(下半身)変更ボタン
            acc1,           //コスチュームパーツ(ANM1仮)変更ボタン
            acc2,           //コスチュームパーツ(ANM2仮)変更ボタン
            /// <summary>
            /// none matches no switch case, so a none button gets no label in OnEnable and skips
            /// SetupPartsRequest when pressed.
            /// </summary>
            none,           // なし.
        };
        public Animator m_selfAnimator;  //親に持たせているアニメーター
        public bool m_isSelect;          //選択されているかのフラグ
        public menu_CustomizeUI_Root m_root;
        public menu_CustomizeUI_SelectUICtrl m_parent;
        /// <summary>
        /// Index into whichever root part list matches m_buttonType and the current gender; also
        /// printed as the label number, so 3 with a part named X shows as "3. X".
        /// </summary>
        public int m_No;        //子供の配列No
        // キャラクタ名表示用.
        public Text m_text;
        public buttonType m_buttonType;

        /// <summary>
		/// オブジェクトが有効化された際無条件で実行
		/// </summary>
        private void OnEnable()
        {
            // A selected child replays Normal when it is enabled again; Update then sets IsSelect
            // on the next frame.
            if (m_isSelect == true)
            {
                m_selfAnimator.Play("Normal");
            }

            // The gender flag picks between the _M and _F lists, so m_No must be within range of
            // the list for the gender active at enable time; the label is only written here, so it
            // stays as it was until the object is enabled again.
            if (m_root.m_isMale == true)
            {
                switch (m_buttonType)
                {
                    case buttonType.face:
                        m_text.text = m_No + ". " + m_root.m_Faces_M[m_No].m_showName; // テキスト指定.
                        break;
                    case buttonType.hair:
                        m_text.text = m_No + ". " + m_root.m_Hairs_M[m_No].m_showName; // テキスト指定.
                        break;
                    case buttonType.top:
                        m_text.text = m_No + ". " + m_root.m_Top_M[m_No].m_showName; // テキスト指定.
                        break;
                    case buttonType.bottom:
                        m_text.text = m_No + ". " + m_root.m_Down_M[m_No].m_showName; // テキスト指定.
                        break;
                    case buttonType.acc1:
                        m_text.text = m_No + ". " + m_root.m_Accs_M[m_No].m_showName; // テキスト指定.
                        break;
                    // acc1 and acc2 buttons read the same accessory list; only the request slot
                    // they fill in isPress differs.
                    case buttonType.acc2:
                        m_text.text = m_No + ". " + m_root.m_Accs_M[m_No].m_showName; // テキスト指定.
                        break;
                }
            }
            else
            {
                switch (m_buttonType)
                {
                    case buttonType.face:
                        m_text.text = m_No + ". " + m_root.m_Faces_F[m_No].m_showName; // テキスト指定.
                        break;
                    case buttonType.hair:
                        m_text.text = m_No + ". " + m_root.m_Hairs_F[m_No].m_showName; // テキスト指定.
                        break;
                    case buttonType.top:
                        m_text.text = m_No + ". " + m_root.m_Top_F[m_No].m_showName; // テキスト指定.
                        break;
                    case buttonType.bottom:
                        m_text.text = m_No + ". " + m_root.m_Down_F[m_No].m_showName; // テキスト指定.
                        break;
                    case buttonType.acc1:
                        m_text.text = m_No + ". " + m_root.m_Accs_F[m_No].m_showName; // テキスト指定.
                        break;
                    case buttonType.acc2:
                        m_text.text = m_No + ". " + m_root.m_Accs_F[m_No].m_showName; // テキスト指定.
                        break;
                }
            }
        }

        /// <summary>
		/// キャラクター変更が押された場合
		/// </summary>
        public void isPress()
        {

            //ここ消すとバグる！！
            m_parent.Reset();

            //中身が変わった際にアニメーターを再生
            m_selfAnimator.Play("Pressed");
            // Set after the parent's Reset, which clears every child including this one; in the
            // reverse order nothing would stay selected.
            m_isSelect = true;

            //色の部分だかれ毎回判定をかける
            if (m_buttonType == buttonType.top)         //TOP
            {
                // A top whose entry has use2Color shows the two-color panel and hides the
                // one-color panel, otherwise the reverse, so exactly one of the pair is active
                // afterwards.
                if (m_root.m_isMale == true)
                {
                    if (m_root.m_Top_M[m_No].use2Color == true)
                    {
                        m_root.topObj1Color.SetActive(false);
                        m_root.topObj2Color.SetActive(true);
                    }
                    else
                    {
                        m_root.topObj1Color.SetActive(true);
                        m_root.topObj2Color.SetActive(false);
                    }
                }
                else
                {
                    if (m_root.m_Top_F[m_No].use2Color == true)
                    {
                        m_root.topObj1Color.SetActive(false);
                        m_root.topObj2Color.SetActive(true);
                    }
                    else
                    {
                        m_root.topObj1Color.SetActive(true);
                        m_root.topObj2Color.SetActive(false);
                    }
                }
            }
            else if (m_buttonType == buttonType.bottom) //bottom
            {
                // Same panel switch as for tops, driven by the bottom entry's use2Color flag.
                if (m_root.m_isMale == true)
                {
                    if (m_root.m_Down_M[m_No].use2Color == true)
                    {
                        m_root.bottomObj1Color.SetActive(false);
                        m_root.bottomObj2Color.SetActive(true);
                    }
                    else
                    {
                        m_root.bottomObj1Color.SetActive(true);
                        m_root.bottomObj2Color.SetActive(false);
                    }
                }
                else
                {
                    if (m_root.m_Down_F[m_No].use2Color == true)
                    {
                        m_root.bottomObj1Color.SetActive(false);
                        m_root.bottomObj2Color.SetActive(true);
                    }
                    else
                    {
                        m_root.bottomObj1Color.SetActive(true);
                        m_root.bottomObj2Color.SetActive(false);
                    }
                }
            }

            // Looked up on every press rather than cached, so it follows whatever character
            // currently sits under m_CustomChr.
            ChrModelCtrl l_ctrl = m_root.m_CustomChr.GetComponentInChildren<ChrModelCtrl>();
            
            if (m_root.m_isMale == true)
            {
                switch (m_buttonType)
                {
                    case buttonType.face:
                        // Slot layout of RequestParts used by both gender branches: 0 acc1, 1
                        // acc2, 2 bottom, 3 face, 4 hair, 5 top.
                        l_ctrl.RequestParts[3].m_Name = m_root.m_Faces_M[m_No].m_partsName;
                        l_ctrl.RequestParts[3].m_Kind = ChrDefine.ePart.FAC;
                        break;
                    case buttonType.hair:
                        l_ctrl.RequestParts[4].m_Name = m_root.m_Hairs_M[m_No].m_partsName;
                        l_ctrl.RequestParts[4].m_Kind = ChrDefine.ePart.HAR;
                        break;
                    case buttonType.top:
                        l_ctrl.RequestParts[5].m_Name = m_root.m_Top_M[m_No].m_partsName;
                        l_ctrl.RequestParts[5].m_Kind = ChrDefine.ePart.TOP;

                        // Only top and bottom presses write the chosen index back to the root
                        // (m_topPartsID and m_bottomPartsID); face, hair and accessory IDs are not
                        // changed here.
                        m_root.m_topPartsID = m_No;
                        break;
                    case buttonType.bottom:
                        l_ctrl.RequestParts[2].m_Name = m_root.m_Down_M[m_No].m_partsName;
                        l_ctrl.RequestParts[2].m_Kind = ChrDefine.ePart.BTM;

                        m_root.m_bottomPartsID = m_No;
                        break;
                    case buttonType.acc1:
                        l_ctrl.RequestParts[0].m_Name = m_root.m_Accs_M[m_No].m_partsName;
                        l_ctrl.RequestParts[0].m_Kind = ChrDefine.ePart.ACC;
                        break;
                    case buttonType.acc2:
                        l_ctrl.RequestParts[1].m_Name = m_root.m_Accs_M[m_No].m_partsName;
                        l_ctrl.RequestParts[1].m_Kind = ChrDefine.ePart.ACC;
                        break;
                }
            }
            else
            {
                switch (m_buttonType)
                {
                    case buttonType.face:
                        l_ctrl.RequestParts[3].m_Name = m_root.m_Faces_F[m_No].m_partsName;
                        l_ctrl.RequestParts[3].m_Kind = ChrDefine.ePart.FAC;
                        break;
                    case buttonType.hair:
                        l_ctrl.RequestParts[4].m_Name = m_root.m_Hairs_F[m_No].m_partsName;
                        l_ctrl.RequestParts[4].m_Kind = ChrDefine.ePart.HAR;
                        break;
                    case buttonType.top:
                        l_ctrl.RequestParts[5].m_Name = m_root.m_Top_F[m_No].m_partsName;
                        l_ctrl.RequestParts[5].m_Kind = ChrDefine.ePart.TOP;

                        m_root.m_topPartsID = m_No;
                        break;
                    case buttonType.bottom:
                        l_ctrl.RequestParts[2].m_Name = m_root.m_Down_F[m_No].m_partsName;
                        l_ctrl.RequestParts[2].m_Kind = ChrDefine.ePart.BTM;

                        m_root.m_bottomPartsID = m_No;
                        break;
                    case buttonType.acc1:
                        l_ctrl.RequestParts[0].m_Name = m_root.m_Accs_F[m_No].m_partsName;
                        l_ctrl.RequestParts[0].m_Kind = ChrDefine.ePart.ACC;
                        break;
                    case buttonType.acc2:
                        l_ctrl.RequestParts[1].m_Name = m_root.m_Accs_F[m_No].m_partsName;
                        l_ctrl.RequestParts[1].m_Kind = ChrDefine.ePart.ACC;
                        break;
                }
            }

            // A none button changes no slot and skips the rebuild; every other type applies all
            // current requests through SetupPartsRequest.
            if (m_buttonType != menu_CustomizeUI_SelectUIChild.buttonType.none) {
                l_ctrl.SetupPartsRequest();
            }
        }

        /// <summary>
		/// 選択状態をアニメーターに反映する
		/// </summary>
        private void Update()
        {
            // Written every frame so the animator follows m_isSelect however it was changed,
            // including by the parent's Reset.
            if (m_isSelect == true)
            {
                m_selfAnimator.SetBool("IsSelect", true);
            }
            else
            {
                m_selfAnimator.SetBool("IsSelect", false);
            }
        }
    }
}
