/*
 * Lets the animated object report that its state has ended by calling the parent controller's End,
 * which hides the skill banner root.
 */
using UnityEngine;


namespace App
{
    public class SkillUseUIChild : MonoBehaviour
    {
        [SerializeField] // 親オブジェクトのクラス
        public SkillUseUICtrl m_Parent;

        //---------------------------------------------------------------------------------
        // Stateの終了合図
        public void EndPlay()
        {
            m_Parent.End();
        }
    }
}
