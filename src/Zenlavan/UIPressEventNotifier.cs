/*
 * Turns pointer down and up on this object into press notifications for the target; pointer down
 * also makes this object the EventSystem's selected object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenlavan
{
    /// <summary>
    /// UIPointerEvent受け取り用
    /// </summary>
    [DisallowMultipleComponent]
    public class UIPressEventNotifier : UIEventNotifier, IPointerDownHandler, IPointerUpHandler
    {
        //=====================================================
        public virtual void OnPointerDown(PointerEventData evData)
        {
            // Because selection comes first, a select handler on this object, such as
            // UISelectEventNotifier, is notified before the press is.
            EventSystem.current.SetSelectedGameObject(gameObject, evData);
            NotifyOnPointerDown();
        }

        public virtual void OnPointerUp(PointerEventData evData)
        {
            NotifyOnPointerUp();
        }

        /// <summary>
        /// Maps a press flag to down or up without changing the selection.
        /// </summary>
        protected virtual void OnPress(bool ispress)
        {
            if (ispress)
                NotifyOnPointerDown();
            else
                NotifyOnPointerUp();
        }
    }   // public class UIPressEventNotifier
}
