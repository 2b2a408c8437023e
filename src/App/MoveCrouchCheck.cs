using UnityEngine;
using App.CrossPlatformInput;

namespace App
{
	/// <summary>
	/// The move pad's crouch: pushing the pad fully (m_MovePow at least m_CrouchPow) for m_CrouchTime
	/// seconds switches crouching on or off (m_isOn), through the virtual button "Crouch".
	/// </summary>
	public class MoveCrouchCheck : MonoBehaviour
	{
		public bool useCrouch = true;
		public float m_CrouchPow = 1.0f;
		public float m_CrouchTime = 0.5f;

		/// <summary>The pad's push, 0..1, set by the pad.</summary>
		public float m_MovePow;
		/// <summary>Seconds the pad has been pushed fully.</summary>
		public float m_PressTime;
		/// <summary>Crouching now.</summary>
		public bool m_isOn { get; private set; }

		private void Update()
		{
			if (!useCrouch || m_MovePow < m_CrouchPow)
			{
				m_PressTime = 0f;
				return;
			}
			m_PressTime += Time.deltaTime;
			if (m_PressTime >= m_CrouchTime)
			{
				m_PressTime = 0f;
				Change();
			}
		}

		/// <summary>Switches crouching over.</summary>
		public void Change()
		{
			m_isOn = !m_isOn;
			if (null != LocalSystem<CrsInputManager>.Instance)
			{
				LocalSystem<CrsInputManager>.Instance.SetButtonDown("Crouch");
				LocalSystem<CrsInputManager>.Instance.SetButtonUp("Crouch");
			}
		}
	}
}
