using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// Shows the next tip (title, message) from TipsManager while loading; hidden by EndTips.
	/// </summary>
	public class TipsView : MonoBehaviour
	{
		[SerializeField] Text m_Title;
		[SerializeField] Text m_Message;

		/// <summary>The texts it shows the tip in (the loading screen's, which builds it).</summary>
		public void SetTexts(Text title, Text message)
		{
			m_Title = title;
			m_Message = message;
		}

		public void StartTips()
		{
			var tips = null != TipsManager.Instance ? TipsManager.Instance.GetTips() : null;
			if (null == tips) return;
			if (null != m_Title) m_Title.text = tips.title;
			if (null != m_Message) m_Message.text = tips.message;
			gameObject.SetActive(true);
		}

		public void EndTips()
		{
			gameObject.SetActive(false);
		}
	}
}
