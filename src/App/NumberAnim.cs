using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// Counts the Text on this object from one number to another: waits delay seconds, then moves
	/// linearly over time seconds, writing string.Format(format, value) each frame.
	/// </summary>
	public class NumberAnim : MonoBehaviour
	{
		private Text m_Text;
		private int m_From;
		private int m_To;
		private float m_Time;
		private float m_Delay;
		private float m_Elapsed;
		private string m_Format = "{0}";
		private bool m_IsPlay;

		public void StartAnim(int from, int to, float time, float delay, string format)
		{
			m_From = from;
			m_To = to;
			m_Time = time;
			m_Delay = delay;
			m_Format = format;
			m_Elapsed = 0f;
			m_IsPlay = true;
			SetValue(from);
			Step(0f);
		}

		void Update()
		{
			Step(Time.deltaTime);
		}

		private void Step(float dt)
		{
			if (!m_IsPlay) return;
			m_Elapsed += dt;
			float t = m_Elapsed - m_Delay;
			if (0f > t) return;
			if (t >= m_Time)
			{
				m_IsPlay = false;
				SetValue(m_To);
				return;
			}
			SetValue(m_From + (int)((m_To - m_From) * (t / m_Time)));
		}

		private void SetValue(int value)
		{
			if (null == m_Text) m_Text = GetComponent<Text>();
			if (null != m_Text) m_Text.text = string.Format(m_Format, value);
		}
	}
}
