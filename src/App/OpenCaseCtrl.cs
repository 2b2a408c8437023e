using UnityEngine;

namespace App
{
	/// <summary>
	/// One case model of the open demo: its animator plays the opening, and m_NowRare is the rarity that the
	/// opening's sound events (AnimationEventSountCtrl_RareBranch) read.
	/// </summary>
	public class OpenCaseCtrl : MonoBehaviour
	{
		/// <summary>The case models, as MstCase.modelDisp numbers them.</summary>
		public enum CaseType
		{
			NONE = 0,
			WOOD = 1,
			IRON = 2,
			SILVER = 3,
			GOLD = 4,
		}

		/// <summary>The rarity the opening is showing.</summary>
		public int m_NowRare = 0;

		/// <summary>Seconds the opening animation lasts.</summary>
		public float m_OpenTime = 2.0f;

		Animator m_Animator = null;

		void Awake()
		{
			m_Animator = GetComponentInChildren<Animator>(true);
		}

		/// <summary>Plays the opening for this rarity and waits until it has run.</summary>
		public System.Collections.IEnumerator PlayOpen(int rare)
		{
			m_NowRare = rare;
			if (null != m_Animator)
			{
				m_Animator.ResetTrigger("Open");
				m_Animator.SetTrigger("Open");
			}
			yield return new WaitForSeconds(m_OpenTime);
		}
	}
}
