/*
 * Reports selection and deselection of this object to the target through NotifyOnSelect.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenlavan
{
    /// <summary>
    /// UIのSelect状態を取得するためのクラス
    /// </summary>
    [DisallowMultipleComponent]
    public class UISelectEventNotifier : UIEventNotifier, ISelectHandler, IDeselectHandler
    {
        //=====================================================
        public virtual void OnSelect(BaseEventData evData)
        {
            NotifyOnSelect(true);
        }

        public virtual void OnDeselect(BaseEventData evData)
        {
            NotifyOnSelect(false);
        }

        /// <summary>
        /// Overload for callers that have only a flag; the interface methods above pass true and
        /// false.
        /// </summary>
        protected virtual void OnSelect(bool selected)
        {
            NotifyOnSelect(selected);
        }
    }   // public class UISelectEventNotifier
}
