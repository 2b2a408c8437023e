/*
 * Turns the jamming, flash and gravity effect displays on or off each frame to match three public
 * flags. Each branch acts only when the flag and the display disagree, so setting a flag
 * repeatedly costs nothing extra. The jamming state also toggles a camera filter, which is found
 * on the main camera the first time jamming is shown.
 */
using UnityEngine;

namespace App
{
    public class SkillUICtrl : MonoBehaviour
    {
        public bool m_isJamming;    // ジャミング中
        public bool m_isFlash;      // フラッシュ中
        public bool m_isGravity;    // グラビティ中

        /// <summary>
        /// Found lazily by getJamming and then kept; it stays null if no main camera exists at that
        /// moment.
        /// </summary>
        private CameraFilterPack_TV_Artefact m_JammingFilter;   // ジャミング用カメラフィルタ

        public GameObject m_JammingUI;  // ジャミングUI
        public Animator m_FlashUI;      // フラッシュUI
        public GameObject m_GravityUI;  // グラビティUI

        //---------------------------------------------------------------------------------
        // 初期化
        void Awake()
        {
            // Clearing the flags here starts every effect hidden, whatever the serialized values
            // were.
            m_isJamming = false;
            m_isFlash = false;
            m_isGravity = false;
        }

        //---------------------------------------------------------------------------------
        // ジャミング用フィルタ取得
        private void getJamming()
        {
            if (Camera.main)
            {
                m_JammingFilter = Camera.main.gameObject.GetComponent<CameraFilterPack_TV_Artefact>();
            }
        }

        //---------------------------------------------------------------------------------
        // 更新
        void Update()
        {
            // ジャミング
            if (m_isJamming)
            {
                if (!m_JammingUI.activeSelf)
                {
                    m_JammingUI.SetActive(true);
                    if (null == m_JammingFilter)
                    {
                        getJamming();
                    }
                    m_JammingFilter.enabled = true;
                }
            }
            else if (m_JammingUI.activeSelf)
            {
                m_JammingUI.SetActive(false);
                // The filter is switched off together with the UI, so the camera effect ends when
                // jamming ends.
                m_JammingFilter.enabled = false;
            }

            // フラッシュ
            bool isShow = m_FlashUI.GetBool("Show");
            // The flash is shown through the Animator bool Show rather than by activating an
            // object.
            if (m_isFlash)
            {
                if (!isShow)
                {
                    m_FlashUI.SetBool("Show", true);
                }
            }
            else if (isShow)
            {
                m_FlashUI.SetBool("Show", false);
            }

            // グラビティ
            if (m_isGravity)
            {
                if (!m_GravityUI.activeSelf)
                {
                    m_GravityUI.SetActive(true);
                }
            }
            else if (m_GravityUI.activeSelf)
            {
                m_GravityUI.SetActive(false);
            }
        }
    }
}
