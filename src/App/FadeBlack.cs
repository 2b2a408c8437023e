using UnityEngine;

namespace App
{
	/// <summary>
	/// Full-screen black cover: StartFade darkens it, EndFade clears it, each over FadeTime seconds.
	/// </summary>
	public class FadeBlack : LocalSystem<FadeBlack>
	{
		public float FadeTime = 0.2f;
		CanvasGroup m_Group;
		float m_Target;

		public float Alpha { get { return null != m_Group ? m_Group.alpha : 0f; } }

		protected override void Awake()
		{
			base.Awake();
			// An existing CanvasGroup is reused. The cover starts clear and lets input through.
			m_Group = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();
			m_Group.alpha = 0f;
			m_Group.blocksRaycasts = false;
		}

		/// <summary>
		/// Input is blocked as soon as darkening starts. Update releases it only when alpha is back
		/// at 0.
		/// </summary>
		public void StartFade() { m_Target = 1f; m_Group.blocksRaycasts = true; }

		public void EndFade() { m_Target = 0f; }

		void Update()
		{
			// This is the per-frame step, so a full 0 to 1 takes FadeTime seconds (0.2 s at 60 fps
			// is about 0.083 per frame). A FadeTime of 0 or less jumps at once.
			float step = 0f < FadeTime ? Time.deltaTime / FadeTime : 1f;
			m_Group.alpha = Mathf.MoveTowards(m_Group.alpha, m_Target, step);
			if (0f >= m_Group.alpha) m_Group.blocksRaycasts = false;
		}
	}
}
