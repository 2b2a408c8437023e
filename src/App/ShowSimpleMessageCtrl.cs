using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// A one-line message on the battle screen (tutorial and practice hints), shown for a time or
	/// until hidden.
	/// </summary>
	public class ShowSimpleMessageCtrl : LocalSystem<ShowSimpleMessageCtrl>
	{
		public GameObject m_Window;
		public Text m_Text;
		private float m_Time = -1f;

		/// <summary>Shows the text; a time of 0 or less keeps it until HideMessage.</summary>
		public void ShowMessage(string message, float time = 0f)
		{
			if (null != m_Text)
			{
				m_Text.text = message;
			}
			if (null != m_Window)
			{
				m_Window.SetActive(true);
			}
			m_Time = 0f < time ? time : -1f;
			AppDebug.DebugLog.PrintNC("Message: {0}", message);
		}

		/// <summary>Shows the localised text textId of the category.</summary>
		public void ShowMessageWithTextId(int category, string textId, float time = 0f)
		{
			ShowMessage(Utility.GetText(category, textId), time);
		}

		public void HideMessage()
		{
			if (null != m_Window)
			{
				m_Window.SetActive(false);
			}
			m_Time = -1f;
		}

		private void Update()
		{
			if (m_Time < 0f)
			{
				return;
			}
			m_Time -= Time.deltaTime;
			if (m_Time <= 0f)
			{
				HideMessage();
			}
		}
	}
}
