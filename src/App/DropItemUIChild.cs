/*
 * Keeps one UI icon positioned over a world point and forwards a pickup request for its item.
 * Awake caches the root's Image and this object's Animator. Each frame, LateUpdate moves m_Root to
 * the screen position of m_Target plus m_offset. getItem asks ItemManager for item m_itemID on
 * behalf of m_char, unless m_isClose is set.
 */
using UnityEngine;
using UnityEngine.UI;


namespace App
{
    public class DropItemUIChild : MonoBehaviour
    {
        private Camera m_MainCamera = null;              //playerのview
        public Camera m_TargetCamera = null;             //最終的に写す場所

        public int m_itemID;
        public int m_Level = -1;
        public int m_Num = -1;
        public CharacterCore m_char;

        public Vector3 m_Target;
        public RectTransform m_UITarget;
        public Vector3 m_offset;

        public RectTransform m_Root;
        public Image m_Icon;
        public Text m_Text;

        //消えるかどうかのフラグ---
        public bool m_isClose = false;

        //予備
        [System.NonSerialized]
        public string m_IconName = null;
        [System.NonSerialized]
        public Image m_RootImage = null;
        [System.NonSerialized]
        public Animator m_Anm = null;

        void getMainCamera()
        {
            m_MainCamera = Camera.main;
        }

        void Awake()
        {
            m_RootImage = m_Root.GetComponent<Image>();
            m_Anm = GetComponent<Animator>();
        }

        void Start()
        {
            //メインカメラをget
            getMainCamera();
        }

        public void getItem()
        {
            //取得できるかどうか
            if (m_isClose == false)
            {
                // Skipped once m_isClose is true, so a closing icon no longer hands out its item.
                LocalSystem<ItemManager>.Instance.GetItem(m_itemID, m_char);
            }
        }

        /// <summary>
        /// 位置補正
        /// </summary>
        void LateUpdate()
        {
            // LateUpdate runs after every Update, so the icon follows the camera's final position
            // for this frame; until a main camera exists, this only retries the lookup.
            if (m_MainCamera == null)
            {
                getMainCamera();
                return;
            }

            Vector3 t_ScreenPos = Vector3.zero;
            Vector2 t_ConvertScreenPos = Vector2.zero;

            t_ScreenPos = m_MainCamera.WorldToScreenPoint(m_Target + m_offset);

            t_ConvertScreenPos = Vector2.zero;
            // The point is expressed in m_UITarget's local space and written as m_Root's
            // localPosition, so the placement matches when m_Root's parent shares that space.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_UITarget, t_ScreenPos, m_TargetCamera, out t_ConvertScreenPos);
            m_Root.localPosition = new Vector3(t_ConvertScreenPos.x, t_ConvertScreenPos.y, 0.0f);
            return;
        }
    }
}
