/*
 * Drags an on-screen stick knob within a limited range and snaps it back on release. A pointer
 * press records the screen position and pointer id. Each drag then moves the knob's anchored
 * position by the offset from that press. A release, or the loss of the tracked touch, restores
 * the start position cached in Start. The axis flags are computed from axesToUse on each enable,
 * and no axis value is written anywhere here, so the knob's position is the only output.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace App.CrossPlatformInput
{
    public class SubJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        public enum AxisOption
        {
            Both, // Use both
            OnlyHorizontal, // Only horizontal
            OnlyVertical // Only vertical
        }

        /// <summary>
        /// Read only in OnEnable, so a change takes effect the next time the component is enabled.
        /// </summary>
        public AxisOption axesToUse = AxisOption.Both;
        public bool UseCircleMove;


        /// <summary>
        /// Maximum offset in canvas units along each used axis, and also the circle radius when
        /// UseCircleMove is set.
        /// </summary>
        public int MovementRange = 100;


        private Vector3 m_StartPos;
        /// <summary>
        /// Screen position where the current press began; drag offsets are measured from here, not
        /// from the knob.
        /// </summary>
        private Vector3 m_PressPos;

        private bool m_UseX; // Toggle for using the x axis
        private bool m_UseY; // Toggle for using the Y axis

        /// <summary>
        /// Scratch value filled by GetTouch; only its found-or-not result is used.
        /// </summary>
        Touch m_Touch = new Touch();
        private int m_PointerId = -1;
        RectTransform m_RectTrans;
        private bool m_IsPointerDown;

        //---------------------------------------------------------------------------------
        void OnEnable()
        {
            CreateVirtualAxes();
        }

        //---------------------------------------------------------------------------------
        // スタート
        void Start()
        {
            m_RectTrans = this.GetComponent<RectTransform>();
            m_StartPos = m_RectTrans.anchoredPosition3D;
        }

        //---------------------------------------------------------------------------------
        void Update()
        {
            // タッチ情報を解除する
            if (m_IsPointerDown)
            {
                // Input.touches is the only source searched, so a press whose id matches no
                // current touch is released on the next frame.
                if (!GetTouch(m_PointerId, ref m_Touch))
                {
                    ResetPointer();
                }
            }
        }

        //---------------------------------------------------------------------------------
        // タッチ情報取得
        bool GetTouch(int id, ref Touch oTouch)
        {
            for (int loop = 0; loop < Input.touches.Length; loop++)
            {
                Touch touch = Input.touches[loop];
                if (touch.fingerId == id)
                {
                    oTouch = touch;
                    return true;
                }
            }
            return false;
        }
        //---------------------------------------------------------------------------------
        // Sets which axes are used
        void CreateVirtualAxes()
        {
          // set axes to use
          m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
          m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);
        }

        //---------------------------------------------------------------------------------
        // ドラック処理
        public void OnDrag(PointerEventData data)
        {
            if (!m_IsPointerDown)
            {
                return;
            }
            Vector3 pos = Vector3.zero;
            if (m_UseX)
            {
                // The cast truncates toward zero, so a 12.7 unit drag moves the knob 12 units.
                int delta = (int)(data.position.x - m_PressPos.x);
                delta = Mathf.Clamp(delta, -MovementRange, MovementRange);
                pos.x = delta;
            }

            if (m_UseY)
            {
                int delta = (int)(data.position.y - m_PressPos.y);
                delta = Mathf.Clamp(delta, -MovementRange, MovementRange);
                pos.y = delta;
            }

            // 円の範囲で制限させる
            if (UseCircleMove)
            {
                // Example with MovementRange 100: a drag of (150, 80) clamps per axis to (100,
                // 80). Its magnitude is about 128, so it is scaled back onto the circle at about
                // (78.1, 62.5).
                if (pos.magnitude > MovementRange)
                {
                    Vector3 normal = pos.normalized;
                    pos = normal * MovementRange;
                }
            }

            // pos.z is always zero, so depth stays at the start value.
            m_RectTrans.anchoredPosition3D = new Vector3(m_StartPos.x + pos.x, m_StartPos.y + pos.y, m_StartPos.z + pos.z);
        }

        //---------------------------------------------------------------------------------
        // Reset to Pointer information
        void ResetPointer()
        {
            m_RectTrans.anchoredPosition3D = m_StartPos;
            m_IsPointerDown = false;
        }

        //---------------------------------------------------------------------------------
        // 離されたとき
        public void OnPointerUp(PointerEventData data)
        {
            ResetPointer();
        }

        //---------------------------------------------------------------------------------
        // 押されたとき
        public void OnPointerDown(PointerEventData data)
        {
            // OnDrag ignores every event until this sets m_IsPointerDown.
            m_PressPos = data.pressPosition;
            m_PointerId = data.pointerId;
            m_IsPointerDown = true;
        }
    }
}
