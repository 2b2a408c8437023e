/*
 * Turns a Unity pointer click on this object into NotifyOnPointerClick for the target set through
 * CallInitialize.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenlavan
{
    /// <summary>
    /// UIPointerClickEvent受け取り用
    /// </summary>
    [DisallowMultipleComponent]
    public class UIClickEventNotifier : UIEventNotifier, IPointerClickHandler
    {
        //=====================================================
        public virtual void OnPointerClick(PointerEventData evData)
        {
            NotifyOnPointerClick();
        }

        /// <summary>
        /// Sends the same notification without event data, for code that signals a click directly.
        /// </summary>
        protected virtual void OnClick()
        {
            NotifyOnPointerClick();
        }
    }   // public class UIClickEventNotifier
}
