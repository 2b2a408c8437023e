/*
 * Holds the Animator and texts that ShowPointCtrl fills, and on Start plays the animation state
 * named by m_string when it is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class ShowPointCtrlChild : MonoBehaviour
    {
        public Animator m_Animator;
        public Text m_text;
        public Text m_subText;

        public string m_string = string.Empty;

        void Start()
        {
            if (m_string != string.Empty)
            {
                // 演出
                m_Animator.Play(m_string);
            }
        }


        public void DeleteObj()
        {

        }

    }
}
