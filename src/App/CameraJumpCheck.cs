/*
 * Tells a tap on a camera touch area apart from a camera drag and turns taps into button presses.
 * onButton records the camera rotation and starts measuring, Update adds press time and rotation
 * change, and goButton then presses m_HandlerName or, in tap mode, starts AutoLockCheck or presses
 * ResetCamLook while m_PressWait from the last release is still running. offButton clears the
 * measurement one frame later.
 */
namespace App
{
	using UnityEngine;
	using System.Collections;
	using App.CrossPlatformInput;
	using UnityEngine.UI;

	public class CameraJumpCheck : MonoBehaviour
	{
		public bool useJump = false;
		public bool useAutoLockOn_PressType = false;
		public bool useAutoLockOn_TapType = false;
	
		public bool m_AotoLockOnOFF = false;
		
		bool m_MoveCheck = false;
		public float m_MovePow = 0.0f;
		public float m_PressTime = 0.0f;
		float m_PressWait = 0.0f;
		public float m_doubleTapWait = 0.0f;
			
		Camera m_Camera;
		float m_oldRoty = 0.0f;
		float m_oldRotx = 0.0f;

		public string m_HandlerName;
		public Image normalImage;
		public Image newImage; 

		/// <summary>
		/// Does nothing until Update has found a camera, or when no mode is enabled.
		/// </summary>
		public void onButton()
		{
			if(m_Camera == null)
			{
				return; 
			}
		
			if(useJump == false && useAutoLockOn_TapType == false && useAutoLockOn_PressType == false)
			{
				return; 
			}
	
			m_MovePow = 0;
			m_PressTime = 0;
			m_oldRoty = m_Camera.transform.rotation.eulerAngles.y;
			m_oldRotx = m_Camera.transform.rotation.eulerAngles.x;
			m_MoveCheck = true;
		}

		public void offButton()
		{
			StartCoroutine("_offButton");
		}


		/// <summary>
		/// The double-tap window starts at once, but the measurement is cleared only after a frame,
		/// so code later in the release frame still reads m_MovePow and m_PressTime.
		/// </summary>
		IEnumerator _offButton()
		{
			m_PressWait = m_doubleTapWait;
			yield return 0;

			m_MoveCheck = false;
			m_MovePow = 0;
			m_PressTime = 0.0f;
		}

		public void goButton()
		{
			if (useAutoLockOn_TapType)
			{
				// A tap here means under 0.25 s with under 5 units of camera movement.
				if (m_MovePow < 5.0f && m_PressTime < 0.25f)//短く注視
				{
					if (m_PressWait != 0.0f)//トグルキャンセル
					{
						LocalSystem<CrsInputManager>.Instance.SetButtonDown ("ResetCamLook");
						LocalSystem<CrsInputManager>.Instance.SetButtonUp ("ResetCamLook");
					}
					else if (m_AotoLockOnOFF == false)
					{
						StartCoroutine ("AutoLockCheck");
					}
				}
				return;
			}
			
			if (useAutoLockOn_PressType)
			{
				return;
			}

			if(useJump == false )
			{
				return; 
			}

			// A jump tap must be shorter, under 0.2 s.
			if (m_MovePow < 5.0f && m_PressTime < 0.2f)
			{
				LocalSystem<CrsInputManager>.Instance.SetButtonDown(m_HandlerName);
				LocalSystem<CrsInputManager>.Instance.SetButtonUp(m_HandlerName);
			}
		}

		void Update()
		{
			if( useJump == false && useAutoLockOn_TapType == false && useAutoLockOn_PressType == false)
			{
				return; 
			}
	
			if (!m_Camera)
			{
				m_Camera = Camera.main;
			}
			if (null == m_Camera)
			{
				return; 
			}
	
			if(m_MoveCheck)
			{
				m_PressTime += Time.deltaTime;
				// Adds each frame's yaw and pitch change in degrees times deltaTime * 60; at 60
				// fps a 2-degree turn in one frame adds 2.
				m_MovePow += Mathf.Abs(m_Camera.transform.rotation.eulerAngles.y - m_oldRoty) * Time.deltaTime * 60.0f;
				m_MovePow += Mathf.Abs(m_Camera.transform.rotation.eulerAngles.x - m_oldRotx) * Time.deltaTime * 60.0f;
				m_oldRoty = m_Camera.transform.rotation.eulerAngles.y;
				m_oldRotx = m_Camera.transform.rotation.eulerAngles.x;
			}
	
			// Counts the double-tap window down and clamps it at zero.
			if (m_PressWait <= 0.0f)
				m_PressWait = 0.0f;
			else
				m_PressWait -= Time.deltaTime;

			if (useAutoLockOn_PressType)
			{
				// A press held over 0.2 s with under 30 units of movement swaps in newImage.
				if (m_PressTime > 0.2f && m_MovePow < 30.0f)
				{
					if (newImage.enabled == false)
					{
						newImage.enabled = true;
					}
					if (normalImage.enabled == true)
					{
						normalImage.enabled = false;
					}
				}
				else
				{
					if(newImage.enabled == true)
					{
						newImage.enabled = false;
					}
					if (normalImage.enabled == false)
					{
						normalImage.enabled = true;
					}
				}
			}
		}
	}
}
