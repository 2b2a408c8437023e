using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// The winner showcase after a battle: picks the winner from the result lines and plays the win animation.
	/// </summary>
	public class WinController : MonoBehaviour
	{
		public string m_WinAnmName = "Win";
		private Animator m_Animator;
		private bool m_IsPlay = false;
		private int m_WinnerId = -1;

		/// <summary>The winner's character id (after SetupWinItemResultCharacter).</summary>
		public int WinnerId { get { return m_WinnerId; } }

		/// <summary>The win animation has played to its end (true when it never started).</summary>
		public bool IsAnmFinish
		{
			get
			{
				if (!m_IsPlay || null == m_Animator)
				{
					return true;
				}
				AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
				return !info.IsName(m_WinAnmName) || 1f <= info.normalizedTime;
			}
		}

		/// <summary>
		/// The winner: the line ranked first. Returns how many players share the first rank (0: no winner).
		/// </summary>
		public int SetupWinItemResultCharacter(List<BattleResultInfo> list)
		{
			m_WinnerId = -1;
			int winners = 0;
			if (null == list)
			{
				return 0;
			}
			foreach (BattleResultInfo info in list)
			{
				if (1 == info.rank)
				{
					if (0 == winners)
					{
						m_WinnerId = info.chrInfo.uniqueId;
					}
					winners++;
				}
			}
			return winners;
		}

		/// <summary>Starts the win animation.</summary>
		public void WinPlay()
		{
			m_Animator = GetComponentInChildren<Animator>();
			m_IsPlay = true;
			if (null != m_Animator)
			{
				m_Animator.Play(m_WinAnmName, 0, 0f);
			}
		}
	}
}
