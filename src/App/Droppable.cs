/*
 * Acts as a chip slot that highlights while hovered, takes dropped chips and selects its panel on
 * click. Highlight values 1 and 0 go to SkillCustomize.SetPanelSelectAnimParam. On drop,
 * ReleaseChip decides whether the chip is placed; when it is, the dragged Draggable gets IsMoveEnd
 * so its own release does not remove the chip. The EventSystem sends the drop before the end of
 * drag, which makes this order hold.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace App {
    public class Droppable : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        private SkillCustomize m_SkillCutomize = null;
		/// <summary>
		/// Stays -1 until it is set from outside.
		/// </summary>
		private int m_UniqueId = -1;
        private int m_Type = 0;
        
        public void SetSkillCustomize(SkillCustomize sc) {
            m_SkillCutomize = sc;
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
		/// In power-set mode any hover highlights, dragging or not. Otherwise a highlight needs a
		/// drag by the pointer that owns the chip, an active Draggable, and a slot of type 0.
		/// </summary>
		public void OnPointerEnter(PointerEventData pointerEventData)
		{
            if (null == m_SkillCutomize) {
                return;
            }
            if (m_SkillCutomize.IsPowerSetMode) {
                m_SkillCutomize.SetPanelSelectAnimParam(m_UniqueId, 1);
                return;
            }
            if (!pointerEventData.dragging) {
                return;
            }
            if (m_SkillCutomize.PointerId != pointerEventData.pointerId) {
                return;
            }
            Draggable target = pointerEventData.pointerDrag.GetComponent<Draggable>();

            if (null == target || !target.IsActive) {
                return;
            }

            if (m_Type != 0) {
                return;
            }
            m_SkillCutomize.SetPanelSelectAnimParam(m_UniqueId, 1);
        }

        /// <summary>
        /// Unlike enter, exit does not check the dragged object, so a highlight is cleared even for
        /// an inactive Draggable.
        /// </summary>
        public void OnPointerExit(PointerEventData pointerEventData)
		{
            if (null == m_SkillCutomize) {
                return;
            }
            if (m_SkillCutomize.IsPowerSetMode) {
                m_SkillCutomize.SetPanelSelectAnimParam(m_UniqueId, 0);
                return;
            }
            if (!pointerEventData.dragging) {
                return;
            }
            if (m_SkillCutomize.PointerId != pointerEventData.pointerId) {
                return;
            }
            if (m_Type == 0) {
                m_SkillCutomize.SetPanelSelectAnimParam(m_UniqueId, 0);
            }
		}

		public void OnDrop(PointerEventData pointerEventData)
		{
            if (null == m_SkillCutomize) {
                return;
            }
            if (m_SkillCutomize.PointerId != pointerEventData.pointerId) {
                return;
            }
            // The highlight is cleared before the dragged object is checked, so a rejected drop
            // also clears it.
            if (m_Type == 0) {
                m_SkillCutomize.SetPanelSelectAnimParam(m_UniqueId, 0);
            }
            Draggable target = pointerEventData.pointerDrag.GetComponent<Draggable>();
			if(null == target || !target.IsActive) {
                return;
			}
            // A true result makes the Draggable's later ExecReleaseChip skip RemoveChip.
            bool isSetChip = m_SkillCutomize.ReleaseChip(target.UniqueId, m_UniqueId, target.Type, m_Type);
            if (isSetChip) {
                target.IsMoveEnd = true;
            }
        }

        public void OnPointerClick(PointerEventData pointerEventData)
        {
            if (null == m_SkillCutomize) {
                return;
            }
            // Any click count of one or more selects the panel by type and id.
            if (pointerEventData.clickCount > 0) {
                m_SkillCutomize.SelectPanel(m_Type, m_UniqueId);
            }
        }

	}
}
