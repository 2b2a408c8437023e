/*
 * Toggles a TouchPad between Absolute and Swipe control styles; any style other than Absolute
 * becomes Absolute.
 */
namespace App.CrossPlatformInput
{
	using UnityEngine;
	
	public class CamChange : MonoBehaviour
	{
		public TouchPad m_Pad;
		
		public void ChangeCamCtrl()
		{
			if (m_Pad.controlStyle == TouchPad.ControlStyle.Absolute)
			{
				m_Pad.controlStyle = TouchPad.ControlStyle.Swipe; 
			}
			else
			{
				m_Pad.controlStyle = TouchPad.ControlStyle.Absolute;
			}
		}
	}
}
