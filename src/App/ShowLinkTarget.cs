/*
 * Each frame decides whether a link marker is shown and applies it through the Animator's isShow
 * bool or, without an Animator, by toggling the m_self objects. The marker shows only when the
 * target is active and the m_toRange image shows the radar's NearClear icon. With m_useRange on,
 * it also needs the distance to exceed m_showRange. Awake caches the image that Update compares.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class ShowLinkTarget : MonoBehaviour
    {
        public GameObject m_target;
        public GameObject[] m_self;
        public bool m_useRange = false;
        public Transform m_fromRange;
        public Transform m_toRange;
        public float m_showRange;

        public Animator m_Anm;

        public NameDPUICtrl m_rank;
        public ShowRadarTargets m_radar;

        private float range = 0;

        private Image m_toRangeImage;

        private void Awake()
        {
            if ( null != m_toRange)
            {
                // Cached once so Update does not look up the Image every frame.
                m_toRangeImage = m_toRange.GetComponent<Image>();
            }

        }

        private void Update()
        {
            bool flag = false;
            // activeSelf reads only the target's own flag and ignores inactive parents.
            if (m_target.activeSelf)
            {
                flag = true;
            }
            else
            {
                if (null != m_Anm)
                {
                    m_Anm.SetBool("isShow", false);
                }
            }

            // ターゲットのスプライトの映りが濃くないなら
            if (m_toRangeImage.sprite != m_radar.TargetIcon_NearClear)
            {
                // Any other sprite hides the marker, even if the target is active.
                flag = false;
            }
            // ターゲット遠い距離にいる場合は表示＿
            else if (m_useRange && flag)
            {
                range = Mathf.Abs(Vector3.Distance(m_fromRange.position, m_toRange.position));

                // The marker shows when far and hides when near. With m_showRange 10, a distance
                // of 12 shows it, and 8 or exactly 10 hides it.
                if ( range > m_showRange)
                {
                    flag = true;
                }
                else
                {
                    flag = false; 
                }
            }

            // When an Animator is assigned, m_self is ignored.
            if (null != m_Anm )
            {
                if (flag)
                {
                    m_Anm.SetBool("isShow", true);
                }
                else
                {
                    m_Anm.SetBool("isShow", false);
                }
            }
            else
            {
                for (int i = 0; i < m_self.Length; i++)
                {
                    // SetActive is called only when the state differs.
                    if (flag)
                    {
                        // まだ見つかってない
                        if (!m_self[i].activeSelf)
                        {
                            m_self[i].SetActive(true);

                        }
                    }
                    else
                    {

                        if (m_self[i].activeSelf )
                        {
                            m_self[i].SetActive(false);
                        }

                    }

                }
            }
   
        }
    }
}
