using UnityEngine;

namespace App
{
	/// <summary>
	/// One control layout: the windows it hides and shows, its pads and which gestures it uses.
	/// </summary>
	public class UITypePram : MonoBehaviour
	{
		public GameObject[] hideWindows = new GameObject[0];
		public GameObject[] showWindows = new GameObject[0];
		public GameObject CamPad;
		public GameObject JoyPad;
		public bool m_useFlicJump;
		public bool m_useTapCrouch;
		public bool m_useMoveCrouchEnd;
		public bool m_useJoyPadJump;
		public bool m_useJoyPadCrouch;
	}
}
