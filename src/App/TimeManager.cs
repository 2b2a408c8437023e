using UnityEngine;

namespace App
{
	/// <summary>
	/// The battle clock: set up with the battle's length, it runs while started and tells the time left.
	/// </summary>
	public class TimeManager : LocalSystem<TimeManager>
	{
		private float m_BattleTime = 0f;
		private float m_ElapsedTime = 0f;
		private bool m_IsRun = false;

		/// <summary>The clock was set up.</summary>
		public bool IsInit { get; private set; }
		public float BattleTime { get { return m_BattleTime; } }
		public float ElapsedTime { get { return m_ElapsedTime; } }
		/// <summary>Seconds left (0 when up).</summary>
		public float RemainTime { get { return Mathf.Max(0f, m_BattleTime - m_ElapsedTime); } }
		public bool IsTimeUp { get { return IsInit && m_ElapsedTime >= m_BattleTime; } }

		/// <summary>Sets the battle's length in seconds.</summary>
		public void Init(float battleTime)
		{
			m_BattleTime = battleTime;
			m_ElapsedTime = 0f;
			m_IsRun = false;
			IsInit = true;
		}

		public void StartTime()
		{
			m_IsRun = true;
		}

		public void StopTime()
		{
			m_IsRun = false;
		}

		private void Update()
		{
			if (m_IsRun)
			{
				m_ElapsedTime += Time.deltaTime;
			}
		}
	}
}
