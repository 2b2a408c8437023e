using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;

namespace App
{
	/// <summary>
	/// The common dialog: a window with a title, a message and up to two buttons (or the whole
	/// window as one button). A button calls back Action with its value, then closes the dialog
	/// unless it was set as an "NFinish" button. Its UI objects are made here when the prefab lacks them:
	/// Window/Title, Window/Message, Window/Button_C|Button_L|Button_R (each with a Text child).
	/// </summary>
	public class CmnDialogCtrl : DialogBase
	{
		Text m_Title;
		Text m_Message;
		Button m_BtnC, m_BtnL, m_BtnR, m_BtnWindow;

		protected override void initializeObject()
		{
			base.initializeObject();
			var window = child(transform, "Window");
			comp<Image>(window.gameObject);
			m_Title = comp<Text>(child(window, "Title").gameObject);
			m_Message = comp<Text>(child(window, "Message").gameObject);
			m_BtnC = makeButton(window, "Button_C");
			m_BtnL = makeButton(window, "Button_L");
			m_BtnR = makeButton(window, "Button_R");
		}

		static Transform child(Transform parent, string name)
		{
			var t = parent.Find(name);
			if (null == t)
			{
				t = new GameObject(name).AddComponent<RectTransform>();
				t.SetParent(parent, false);
			}
			return t;
		}

		static T comp<T>(GameObject go) where T : Component
		{
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		static Button makeButton(Transform parent, string name)
		{
			var t = child(parent, name);
			comp<Image>(t.gameObject);
			comp<Text>(child(t, "Text").gameObject);
			t.gameObject.SetActive(false);
			return comp<Button>(t.gameObject);
		}

		protected override IEnumerator startDisplayAnimation(float duration)
		{
			// shown only under a canvas
			if (null == GetComponentInParent<Canvas>())
			{
				gameObject.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			}
			yield return new EndEnumerator(null);
		}

		public void SetMessage(string title, string message)
		{
			m_Title.text = title ?? string.Empty;
			m_Title.gameObject.SetActive(!string.IsNullOrEmpty(title));
			m_Message.text = message ?? string.Empty;
		}

		public void SetOneButton(string text, object value) { setButton(m_BtnC, text, value, true); }
		public void SetOneButtonNFinish(string text, object value) { setButton(m_BtnC, text, value, false); }
		public void SetTwoButtonN(string text, object value) { setButton(m_BtnL, text, value, true); }
		public void SetTwoButtonNNFinish(string text, object value) { setButton(m_BtnL, text, value, false); }
		public void SetTwoButtonY(string text, object value) { setButton(m_BtnR, text, value, true); }

		/// <summary>The whole window answers a tap (message dialogs).</summary>
		public void SetWindowButton(object value)
		{
			var window = m_Message.transform.parent.gameObject;
			m_BtnWindow = comp<Button>(window);
			m_BtnWindow.onClick.RemoveAllListeners();
			m_BtnWindow.onClick.AddListener(() => onButton(value, true));
		}

		void setButton(Button btn, string text, object value, bool finish)
		{
			btn.gameObject.SetActive(true);
			btn.transform.Find("Text").GetComponent<Text>().text = text ?? string.Empty;
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(() => onButton(value, finish));
		}

		void onButton(object value, bool finish)
		{
			// no second answer once closing
			if (Status.Display < NowStatus) return;
			InvokeCallback(CallbackType.Action, null == value ? null : new object[] { value });
			if (finish) Finish();
		}
	}
}
