/*
 * A selectable button in a group. Pressing it clears every sibling through the parent control,
 * plays Pressed and marks it selected, and Update copies the flag into the animator each frame.
 * When m_CustomizeSelf is set, the flag is also copied into the UI root's m_isCustomize every
 * frame, so that root flag follows this button's selection.
 */
using UnityEngine;


namespace App
{
    /// <summary>
	/// menu_SelectUIChild
	/// </summary>
    public class menu_SelectUIChild : MonoBehaviour
    {
        public Animator m_selfAnimator;  //親に持たせているアニメーター
        public bool m_isSelect;          //選択されているかのフラグ
        public string m_TemplateName;     //IDのNO
        public menu_SelectUICtrl m_parent;

        public menu_UIRootCtrl m_root;
        public int m_No;        //子供の配列No

        public bool m_CustomizeSelf;    //カスタマイズからコールされた場合

        /// <summary>
		/// オブジェクトが有効化された際無条件で実行
		/// </summary>
        private void OnEnable()
        {
            if (m_isSelect == true)
            {
                m_selfAnimator.Play("Normal");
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
            // Set after Reset, which clears this child too; in the reverse order nothing would
            // stay selected.
            m_isSelect = true;       
        }

        /// <summary>
		/// 選択状態をアニメーターに反映する
		/// </summary>
        private void Update()
        {
            //tポーズ挙動の切り替え
            if (m_isSelect == true)
            {
                m_selfAnimator.SetBool("IsSelect", true);

                //カスタマイズの場合はTポーズにしない
                if (m_CustomizeSelf == true) m_root.m_isCustomize = true;
            }
            else
            {
                m_selfAnimator.SetBool("IsSelect", false);

                if (m_CustomizeSelf == true) m_root.m_isCustomize = false;
            }
        }
    }
}
