using UnityEngine;

namespace App
{
	/// <summary>
	/// Shakes the camera: count swings within range over duration seconds, after timeOfs seconds.
	/// </summary>
	public class CameraShake : MonoBehaviour
	{
		private float m_Duration;
		private int m_Count;
		private Vector3 m_Range;
		private float m_Time = -1f;
		private Vector3 m_Offset = Vector3.zero;

		private void Start()
		{
			if (null != LocalSystem<CameraManager>.Instance)
			{
				LocalSystem<CameraManager>.Instance.SetCameraShaker(this);
			}
		}

		/// <summary>Starts a shake.</summary>
		public void ShakeInit(float duration, int count, Vector3 range, float timeOfs)
		{
			// Floors keep the division by m_Duration finite and give at least one swing.
			m_Duration = Mathf.Max(0.0001f, duration);
			m_Count = Mathf.Max(1, count);
			m_Range = range;
			// A negative start time delays the shake. timeOfs 0.5 starts the swings after 0.5 s.
			m_Time = -timeOfs;
		}

		private void LateUpdate()
		{
			// Undo last frame's offset first so the shake never builds up in localPosition and
			// other moves of the transform are kept.
			transform.localPosition -= m_Offset;
			m_Offset = Vector3.zero;
			if (m_Time < -0.5f * float.MaxValue || m_Time > m_Duration)
			{
				return;
			}
			m_Time += Time.deltaTime;
			if (m_Time < 0f || m_Time > m_Duration)
			{
				return;
			}
			float rate = m_Time / m_Duration;
			// Count full sine swings over the duration, fading linearly to zero. E.g. count 3:
			// rate 0.5 is mid-swing with half amplitude.
			float swing = Mathf.Sin(rate * m_Count * Mathf.PI * 2f) * (1f - rate);
			m_Offset = m_Range * swing;
			transform.localPosition += m_Offset;
		}
	}
}
