/*
 * Lets the user pick up a skill chip by holding a press for HOLD_TIME seconds or by starting a
 * drag, and drop it again. Catching asks SkillCustomize for a visual copy that follows the
 * pointer, and writes the pointer id into SkillCustomize.PointerId, where -1 means no pointer
 * holds a chip, so only one pointer can carry a chip at a time. Release happens on pointer up when
 * no drag is running, or on end of drag. If no Droppable accepted the chip by setting IsMoveEnd,
 * the release removes the chip. LateUpdate undoes a press whose pointer-up never arrived.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace App {
    public class Draggable : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        private GameObject draggingObject = null;
        private RectTransform canvasRectTransform = null;

        /// <summary>
        /// Added to the screen position before projection; at (0,0) the copy sits right under the
        /// pointer.
        /// </summary>
        private Vector2 draggingOffset = new Vector2(0f, 0f);
        /// <summary>
        /// Seconds a press must be held before the chip is caught without any drag.
        /// </summary>
        public static readonly float HOLD_TIME = 0.3f;

        private SkillCustomize m_SkillCutomize = null;

        /// <summary>
        /// Droppable ignores drops and hover from a Draggable whose IsActive is false.
        /// </summary>
        private bool m_IsActive = false;
        /// <summary>
        /// Droppable sets this when SkillCustomize.ReleaseChip accepted the drop, so
        /// ExecReleaseChip keeps the chip instead of removing it.
        /// </summary>
        private bool m_IsMoveEnd = false;
        private int m_UniqueId = 0;
        private int m_Type = 0;

        private bool m_IsPointerDown = false;
        private bool m_IsCatchChip = false;
        private bool m_IsDrag = false;
        private float m_TapHoldTimer = 0f;
        /// <summary>
        /// The press event is kept so that Update can catch the chip once the hold time is reached,
        /// with no new event.
        /// </summary>
        private PointerEventData m_PointerEventData = null;

        public void SetSkillCustomize(SkillCustomize sc) {
            m_SkillCutomize = sc;
        }

        public bool IsActive
        {
            get { return m_IsActive; }
            set { m_IsActive = value; }
        }

        public bool IsMoveEnd
        {
            get { return m_IsMoveEnd; }
            set { m_IsMoveEnd = value; }
        }

        public int UniqueId
        {
            get { return m_UniqueId; }
            set { m_UniqueId = value; }
        }

        public int Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Clears all press and drag state and destroys the held copy. SkillCustomize.PointerId is
        /// left as it is.
        /// </summary>
        public void Init() {
            m_IsPointerDown = false;
            m_IsCatchChip = false;
            m_IsDrag = false;
            m_TapHoldTimer = 0f;
            m_PointerEventData = null;
            m_IsMoveEnd = false;
            if(null != draggingObject) {
                Destroy(draggingObject);
            }
        }

		/// <summary>
		/// A press is ignored while a chip is already held, while the chip tween is still running,
		/// while another pointer owns SkillCustomize.PointerId, or for pointer ids above zero.
		/// </summary>
		public void OnPointerDown(PointerEventData pointerEventData)
		{
            if (m_IsCatchChip) {
                return;
            }
            if (null == m_SkillCutomize) {
                return;
            }
            if (!m_SkillCutomize.IsChipTweenMoveEnd) {
                return;
            }
            if (m_SkillCutomize.PointerId != -1) {
                return;
            }
            if (pointerEventData.pointerId > 0) {
                return;
            }
            m_IsPointerDown = true;
            m_IsCatchChip = false;
            m_TapHoldTimer = 0f;
            m_PointerEventData = pointerEventData;
        }

        /// <summary>
        /// After a drag, OnEndDrag does the release, so here only a chip caught by holding is
        /// released.
        /// </summary>
        public void OnPointerUp(PointerEventData pointerEventData)
        {
            if(!m_IsPointerDown) {
                return;
            }
            if (pointerEventData.pointerId > 0) {
                return;
            }
            m_IsPointerDown = false;
            m_TapHoldTimer = 0f;
            m_PointerEventData = null;
            if (!m_IsDrag) {
                ExecReleaseChip(pointerEventData);
            }
        }

        /// <summary>
        /// For example, at 60 frames per second deltaTime is about 0.0167, so about 18 frames of
        /// holding reach 0.3 s. The copy is then placed under the pointer at once rather than on
        /// the next drag event.
        /// </summary>
        private void UpdateTapHoldTime() {
            if(m_IsPointerDown && !m_IsCatchChip) {
                m_TapHoldTimer += Time.deltaTime;
                if (m_TapHoldTimer >= HOLD_TIME && null != m_PointerEventData) {
                    m_TapHoldTimer = 0f;
                    ExecCatchChip(m_PointerEventData);
                    UpdateDraggingObjectPos(m_PointerEventData);
                }
            }
        }

        void Update()
        {
            UpdateTapHoldTime();
        }

        void LateUpdate() {
            CheckTouchConsistency();
        }

        /// <summary>
        /// A drag can catch the chip before the hold time passes. m_IsDrag is true only if the
        /// catch worked, and it decides whether OnPointerUp or OnEndDrag does the release.
        /// </summary>
        public void OnBeginDrag(PointerEventData pointerEventData)
        {
            if (null == m_SkillCutomize) {
                return;
            }
            if (!m_SkillCutomize.IsChipTweenMoveEnd) {
                return;
            }
            if (m_SkillCutomize.PointerId != -1) {
                return;
            }
            if (pointerEventData.pointerId > 0) {
                return;
            }
            ExecCatchChip(pointerEventData);
            m_IsDrag = m_IsCatchChip;
        }

        /// <summary>
        /// Any earlier copy is destroyed before a new one is requested. If CatchChip returns null,
        /// the method returns before PointerId is claimed, so nothing is held.
        /// </summary>
        private void ExecCatchChip(PointerEventData pointerEventData) {
            if (m_IsCatchChip) {
                return;
            }
            if (null == m_SkillCutomize) {
                return;
            }
            if (m_SkillCutomize.PointerId != -1) {
                return;
            }
            if (pointerEventData.pointerId > 0) {
                return;
            }
            if (null != draggingObject) {
                Destroy(draggingObject);
            }
            
            draggingObject = m_SkillCutomize.CatchChip(m_UniqueId, m_Type);
            if(null == draggingObject) {
                return;
            }
            // Parenting under SkillCustomize and moving to last sibling draws the copy above the
            // other children.
            draggingObject.transform.SetParent(m_SkillCutomize.transform);
            draggingObject.transform.SetAsLastSibling();
            draggingObject.transform.localScale = Vector3.one;
            
            CanvasGroup canvasGroup = draggingObject.AddComponent<CanvasGroup>();
            // Raycasts pass through the copy, so the Droppable under the pointer still gets enter,
            // exit and drop events.
            canvasGroup.blocksRaycasts = false;
            
            // The projection plane is this object's own RectTransform; the cast gives null if it
            // is not one.
            canvasRectTransform = transform as RectTransform;
			
            // Claiming the pointer id locks out every other pointer and Draggable until
            // ExecReleaseChip sets it back to -1.
            m_SkillCutomize.PointerId = pointerEventData.pointerId;
            m_IsMoveEnd = false;
            m_IsCatchChip = true;
        }

        /// <summary>
        /// Only the pointer that owns the chip moves the copy.
        /// </summary>
        public void OnDrag(PointerEventData pointerEventData)
        {
            if (null == m_SkillCutomize) {
                return;
            }
            if (m_SkillCutomize.PointerId != pointerEventData.pointerId) {
                return;
            }
            if (pointerEventData.pointerId > 0) {
                return;
            }
            
            UpdateDraggingObjectPos(pointerEventData);
        }
        
        public void OnEndDrag(PointerEventData pointerEventData)
        {
            if (null == m_SkillCutomize) {
                return;
            }
            if (m_SkillCutomize.PointerId != pointerEventData.pointerId) {
                return;
            }
            if (pointerEventData.pointerId > 0) {
                return;
            }
            m_IsDrag = false;
            ExecReleaseChip(pointerEventData);
		}

        /// <summary>
        /// The lock is freed first. A chip that was not accepted by a drop has its type 0 panel
        /// highlight cleared and is removed before the copy is destroyed.
        /// </summary>
        private void ExecReleaseChip(PointerEventData pointerEventData) {
            if (!m_IsCatchChip) {
                return;
            }
            if (null == m_SkillCutomize) {
                return;
            }
            if (m_SkillCutomize.PointerId != pointerEventData.pointerId) {
                return;
            }
            m_SkillCutomize.PointerId = -1;

            if(!m_IsMoveEnd) {
                if (m_Type == 0) {
                    m_SkillCutomize.SetPanelSelectAnimParam(m_UniqueId, 0);
                }
                m_SkillCutomize.RemoveChip(m_UniqueId, m_Type);
            }
            
            if (null != draggingObject) {
                Destroy(draggingObject);
            }
            m_IsMoveEnd = false;
            m_IsCatchChip = false;
        }

        private void UpdateDraggingObjectPos(PointerEventData pointerEventData) {
            
            if (null != draggingObject) {
                
                Vector3 globalMousePos = pointerEventData.position + draggingOffset;
                Camera camera = pointerEventData.pressEventCamera;
                Vector3 pos;
                // Maps the screen point onto the plane of canvasRectTransform using the press
                // camera, and aligns the copy's rotation with that plane.
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(canvasRectTransform, globalMousePos, camera, out pos)) {
                    // Mouse position in 3D-space
                    draggingObject.transform.position = pos;
                    draggingObject.transform.rotation = canvasRectTransform.rotation;
                }
            }
        }

        /// <summary>
        /// Recovers from a lost pointer-up. If the pointer is still marked down but no touches
        /// remain, the chip is removed and the state reset. With mouse-only input, touchCount is
        /// always 0, so the left button state is checked as well.
        /// </summary>
        private void CheckTouchConsistency() {
            // RemoveChip and Init run only while a press is still marked down.
            if (0 == Input.touchCount && !Input.GetMouseButton(0) && m_IsPointerDown) {
                m_SkillCutomize.RemoveChip(m_UniqueId, m_Type);
                Init();
            }
        }
    }
}
