/*
 * Forwards pointer, drag and select events from this GameObject to one target MonoBehaviour. Each
 * Notify method casts the target to the interface for that event group and calls it with this
 * GameObject as the source, so one target can tell several notifiers apart. If the target is null
 * or lacks the interface, the event is dropped.
 */
using UnityEngine;

namespace Zenlavan
{
    /// <summary>
    /// UIイベント通知クラス
    /// </summary>
    public abstract class UIEventNotifier : UIComponentBase
    {
        /// <summary>
        /// Set only by CallInitialize(target) and null until then.
        /// </summary>
        protected MonoBehaviour _notifyTarget;
        //=====================================================

        public void CallInitialize(MonoBehaviour target)
        {
            // The base initialization runs before the target is assigned, so anything it triggers
            // cannot notify yet.
            CallInitialize();
            _notifyTarget = target;
        }

        public void NotifyOnPointerEnter()
        {
            // Enter and exit go to IEventPointerCursor, down and up to IEventPointerPress, click
            // to IEventPointerClick, drag to IEventDrag and select to IEventSelect; a target may
            // implement any subset.
            var handler = _notifyTarget as IEventPointerCursor;
            if (handler != null)
                handler.OnPointerEnterHandler(gameObject);
        }   // NotifyOnPointerEnter()

        public void NotifyOnPointerExit()
        {
            var handler = _notifyTarget as IEventPointerCursor;
            if (handler != null)
                handler.OnPointerExitHandler(gameObject);
        }   // NotifyOnPointerExit()

        public void NotifyOnPointerDown()
        {
            var handler = _notifyTarget as IEventPointerPress;
            if (handler != null)
                handler.OnPointerDownHandler(gameObject);
        }   // NotifyOnPointerDown()

        public void NotifyOnPointerUp()
        {
            var handler = _notifyTarget as IEventPointerPress;
            if (handler != null)
                handler.OnPointerUpHandler(gameObject);
        }   // NotifyOnPointerUp()

        public void NotifyOnPointerClick()
        {
            var handler = _notifyTarget as IEventPointerClick;
            if (handler != null)
                handler.OnPointerClickHandler(gameObject);
        }   // NotifyOnPointerClick()
        
        public void NotifyOnDragStart()
        {
            var handler = _notifyTarget as IEventDrag;
            if (handler != null)
                handler.OnDragStartHandler(gameObject);
        }   // NotifyOnDragStart()

        public void NotifyOnDrag(Vector2 delta)
        {
            var handler = _notifyTarget as IEventDrag;
            if (handler != null)
                handler.OnDragHandler(gameObject, delta);
        }   // NotifyOnDrag()

        public void NotifyOnDragEnd()
        {
            var handler = _notifyTarget as IEventDrag;
            if (handler != null)
                handler.OnDragEndHandler(gameObject);
        }   // NotifyOnDragEnd()

        public void NotifyOnSelect(bool selected)
        {
            var handler = _notifyTarget as IEventSelect;
            if (handler != null)
                handler.OnSelectHandler(gameObject, selected);
        }   // NotifyOnSelect()
    }   // public abstract class UIEventNotifier
}
