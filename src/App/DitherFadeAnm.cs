using UnityEngine;

namespace App
{
	/// <summary>
	/// Fades a character out by dithering: the rate (1 shown .. 0 gone) goes to DefFadeRate, or to
	/// the culling rate while IsForceFade (the camera is too close).
	/// </summary>
	public class DitherFadeAnm : MonoBehaviour
	{
		public float DefFadeRate = 1.0f;
		public bool IsForceFade = false;
		public float m_FadeSpeed = 4.0f;

		private float m_CullingRate = 1.0f;
		private float m_Rate = 1.0f;

		/// <summary>The rate now.</summary>
		public float Rate { get { return m_Rate; } }

		/// <summary>Sets the rate used while IsForceFade.</summary>
		public void ChangeCulling(float rate)
		{
			m_CullingRate = Mathf.Clamp01(rate);
		}

		private void Update()
		{
			float target = IsForceFade ? Mathf.Min(DefFadeRate, m_CullingRate) : DefFadeRate;
			m_Rate = Mathf.MoveTowards(m_Rate, target, m_FadeSpeed * Time.deltaTime);
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				r.enabled = 0f < m_Rate;
			}
		}
	}
}
