namespace App.CrossPlatformInput
{
	using UnityEngine;

	/// <summary>
	/// An on-screen button (after Standard Assets' ButtonHandler): presses and releases the virtual
	/// button Name of the battle's CrsInputManager as the pointer goes down and up on it.
	/// </summary>
	public class ButtonHandler : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler
	{
		public string Name;

		public void SetDownState()
		{
			if (null != LocalSystem<CrsInputManager>.Instance)
			{
				LocalSystem<CrsInputManager>.Instance.SetButtonDown(Name);
			}
		}

		public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
		{
			SetDownState();
		}
		public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
		{
			SetUpState();
		}
		public void SetUpState()
		{
			if (null != LocalSystem<CrsInputManager>.Instance)
			{
				LocalSystem<CrsInputManager>.Instance.SetButtonUp(Name);
			}
		}
	}
}
