using UnityEngine;

namespace Zenlavan
{
	// Targets that UIEventNotifier forwards pointer, drag and select events to; go is the sender.

	public interface IEventPointerCursor
	{
		void OnPointerEnterHandler(GameObject go);
		void OnPointerExitHandler(GameObject go);
	}

	public interface IEventPointerPress
	{
		void OnPointerDownHandler(GameObject go);
		void OnPointerUpHandler(GameObject go);
	}

	public interface IEventPointerClick
	{
		void OnPointerClickHandler(GameObject go);
	}

	public interface IEventDrag
	{
		void OnDragStartHandler(GameObject go);
		void OnDragHandler(GameObject go, Vector2 delta);
		void OnDragEndHandler(GameObject go);
	}

	public interface IEventSelect
	{
		void OnSelectHandler(GameObject go, bool selected);
	}
}
