using UnityEngine;

namespace App
{
	/// <summary>
	/// A broken piece that fades out and then hides itself.
	/// </summary>
	public class BreakObjFadeCtrl : MonoBehaviour
	{
		/// <summary>Seconds until the piece hides.</summary>
		public float m_FadeTime = 1.0f;
		private float m_Time = -1f;

		/// <summary>Starts the fade again from the beginning.</summary>
		public void reSet()
		{
			gameObject.SetActive(true);
			m_Time = 0f;
		}

		private void Update()
		{
			if (m_Time < 0f)
			{
				return;
			}
			m_Time += Time.deltaTime;
			if (m_Time >= m_FadeTime)
			{
				m_Time = -1f;
				gameObject.SetActive(false);
			}
		}
	}
}
