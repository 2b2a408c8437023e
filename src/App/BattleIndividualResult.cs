using UnityEngine;

namespace App
{
	/// <summary>
	/// The own result page of the result scene; its parts (points, case) ask it for the navigator's lines.
	/// </summary>
	public class BattleIndividualResult : MonoBehaviour
	{
		private SoundPlayBack? m_NavVoice = null;

		/// <summary>The navigator speaks the cue; a line still playing is stopped first.</summary>
		public void ReqNavVoice(string cueName)
		{
			if (null != m_NavVoice)
			{
				m_NavVoice.Value.Stop();
			}
			m_NavVoice = SoundPlayer.Voice(cueName);
		}
	}
}
