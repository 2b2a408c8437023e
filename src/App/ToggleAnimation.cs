using UnityEngine;

namespace App
{
	/// <summary>
	/// A panel opened and closed by a toggle; m_AcriveCheck is the object that is active while it is open.
	/// </summary>
	public class ToggleAnimation : MonoBehaviour
	{
		public GameObject m_AcriveCheck;
		public string m_OpenAnm = "Open";
		public string m_CloseAnm = "Close";

		/// <summary>Opens the panel when closed, else closes it.</summary>
		public void Toggle()
		{
			if (null != m_AcriveCheck && m_AcriveCheck.activeSelf)
			{
				CloseOnly();
			}
			else
			{
				OpenOnly();
			}
		}

		/// <summary>Opens the panel.</summary>
		public void OpenOnly()
		{
			Play(m_OpenAnm, true);
		}

		/// <summary>Closes the panel (nothing when it is closed).</summary>
		public void CloseOnly()
		{
			Play(m_CloseAnm, false);
		}

		private void Play(string anmName, bool open)
		{
			if (null != m_AcriveCheck)
			{
				m_AcriveCheck.SetActive(open);
			}
			Animator anm = GetComponent<Animator>();
			if (null != anm)
			{
				anm.Play(anmName, 0, 0f);
			}
		}
	}
}
