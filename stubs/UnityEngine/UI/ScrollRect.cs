// Stand-in for Unity uGUI (ScrollRect): content moved by drags or by normalizedPosition against the viewport, with onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content, viewport;
		public Scrollbar horizontalScrollbar, verticalScrollbar;
		public bool horizontal = true, vertical = true;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public Vector2 velocity { get; set; }

		Vector2 m_DragStart;
		Vector3 m_ContentStart;

		RectTransform viewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

		// 0..1 per axis: how far the content is scrolled across the part that does not fit in the view
		// (x from the left edge, y from the bottom edge). The content is taken as a child of the view.
		public Vector2 normalizedPosition
		{
			get
			{
				var r = new Vector2();
				if (content == null) return r;
				Rect v = viewRect.rect, c = content.rect;
				Vector2 min = (Vector2)content.localPosition + c.min;
				float spareX = c.width - v.width, spareY = c.height - v.height;
				r.x = spareX > 0f ? (v.xMin - min.x) / spareX : 0f;
				r.y = spareY > 0f ? (v.yMin - min.y) / spareY : 0f;
				return r;
			}
			set
			{
				if (content == null) return;
				Rect v = viewRect.rect, c = content.rect;
				Vector3 pos = content.localPosition;
				Vector2 min = (Vector2)pos + c.min;
				pos.x += (v.xMin - value.x * Mathf.Max(0f, c.width - v.width)) - min.x;
				pos.y += (v.yMin - value.y * Mathf.Max(0f, c.height - v.height)) - min.y;
				SetContentPosition(pos);
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			m_DragStart = eventData.position;
			m_ContentStart = content != null ? content.localPosition : Vector3.zero;
		}

		// The content follows the pointer from where the drag began, along the enabled axes.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content == null) return;
			Vector2 d = eventData.position - m_DragStart;
			Vector3 pos = m_ContentStart;
			if (horizontal) pos.x += d.x;
			if (vertical) pos.y += d.y;
			SetContentPosition(pos);
		}

		public virtual void OnEndDrag(PointerEventData eventData) { }

		void SetContentPosition(Vector3 pos)
		{
			if (content.localPosition == pos) return;
			content.localPosition = pos;
			Vector2 n = normalizedPosition;
			if (horizontalScrollbar != null) horizontalScrollbar.value = n.x;
			if (verticalScrollbar != null) verticalScrollbar.value = n.y;
			onValueChanged.Invoke(n);
		}
	}
}
