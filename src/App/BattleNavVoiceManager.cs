using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// Plays the navigator's battle lines, one at a time: a request while a line plays waits its turn,
	/// and a line already waiting is not queued twice.
	/// </summary>
	public class BattleNavVoiceManager : LocalSystem<BattleNavVoiceManager>
	{
		/// <summary>Cue per line.</summary>
		private static readonly Dictionary<BattleNavVoice, string> CUE = new Dictionary<BattleNavVoice, string>
		{
			{ BattleNavVoice.Warning,		"PB_NAV_0001" },
			{ BattleNavVoice.PlayerReach,	"PB_NAV_0002" },
			{ BattleNavVoice.EnemyReach,	"PB_NAV_0003" },
		};

		/// <summary>Shortest time between two lines, in seconds.</summary>
		public float m_Interval = 3.0f;

		private Queue<BattleNavVoice> m_Queue = new Queue<BattleNavVoice>();
		private float m_Wait = 0f;

		/// <summary>Requests a line; isQueuing false drops it when another line is playing.</summary>
		public void ReqVoice(BattleNavVoice voice, bool isQueuing = true)
		{
			if (0f < m_Wait && !isQueuing)
			{
				return;
			}
			if (m_Queue.Contains(voice))
			{
				return;
			}
			m_Queue.Enqueue(voice);
		}

		private void Update()
		{
			if (0f < m_Wait)
			{
				m_Wait -= Time.deltaTime;
				return;
			}
			if (0 < m_Queue.Count)
			{
				SoundPlayer.Voice(CUE[m_Queue.Dequeue()]);
				m_Wait = m_Interval;
			}
		}
	}
}
