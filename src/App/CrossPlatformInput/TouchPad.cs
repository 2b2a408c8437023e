namespace App.CrossPlatformInput
{
	using UnityEngine;
	using UnityEngine.EventSystems;

	/// <summary>
	/// A touch pad (after Standard Assets' TouchPad): its control style and tuning values, which the
	/// option sliders (CtrlTouchPad) and CamChange edit. While a pointer drags on it, it sets its two
	/// axes of the battle's CrsInputManager from the drag (the direction from the press point, times
	/// the sensitivity, up to the max) and its push on the move pad's MoveCrouchCheck; lifted, both go to 0.
	/// </summary>
	public class TouchPad : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		public enum ControlStyle { Absolute, Relative, Swipe }

		public ControlStyle controlStyle = ControlStyle.Absolute;
		public float XRate = 1f, YRate = 1f, Xsensitivity = 1f, Ysensitivity = 1f, XMax = 1f, YMax = 1f;
		/// <summary>The axes it sets, as the prefab names them.</summary>
		public string horizontalAxisName, verticalAxisName;

		private Vector2 m_Center;

		public void OnPointerDown(PointerEventData data)
		{
			m_Center = data.pressPosition;
		}

		public void OnDrag(PointerEventData data)
		{
			Vector2 delta = (data.position - m_Center).normalized;
			if (controlStyle == ControlStyle.Swipe)
			{
				m_Center = data.position;
			}
			UpdateAxes(Mathf.Clamp(delta.x * Xsensitivity * XRate, -XMax, XMax), Mathf.Clamp(delta.y * Ysensitivity * YRate, -YMax, YMax));
		}

		public void OnPointerUp(PointerEventData data)
		{
			UpdateAxes(0f, 0f);
		}

		private void UpdateAxes(float x, float y)
		{
			if (null != LocalSystem<CrsInputManager>.Instance)
			{
				LocalSystem<CrsInputManager>.Instance.SetAxis(horizontalAxisName, x);
				LocalSystem<CrsInputManager>.Instance.SetAxis(verticalAxisName, y);
			}
			foreach (MoveCrouchCheck crouch in GetComponents<MoveCrouchCheck>())
			{
				crouch.m_MovePow = new Vector2(x, y).magnitude;
			}
		}
	}
}
