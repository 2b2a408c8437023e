using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// A ScrollRect that tells whether it is being dragged.
	/// </summary>
	public class FixedScrollRect : ScrollRect
	{
		private bool m_IsDrag = false;

		public bool isDrag { get { return m_IsDrag; } }

		public override void OnBeginDrag(PointerEventData eventData)
		{
			base.OnBeginDrag(eventData);
			m_IsDrag = true;
		}

		public override void OnEndDrag(PointerEventData eventData)
		{
			base.OnEndDrag(eventData);
			m_IsDrag = false;
		}
	}
}
