namespace App.CrossPlatformInput
{
	using UnityEngine;

	/// <summary>
	/// The camera touch pad (after Standard Assets' TouchPad): its control style and tuning values,
	/// which the option sliders (CtrlTouchPad) and CamChange edit.
	/// </summary>
	public class TouchPad : MonoBehaviour
	{
		public enum ControlStyle { Absolute, Relative, Swipe }

		public ControlStyle controlStyle = ControlStyle.Absolute;
		public float XRate = 1f, YRate = 1f, Xsensitivity = 1f, Ysensitivity = 1f, XMax = 1f, YMax = 1f;
	}
}
