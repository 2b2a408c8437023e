using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;

namespace App.Scene
{
	/// <summary>
	/// The loading indicator over every scene: a small one (S) while a menu loads, a full-screen one (L)
	/// between scenes, with a progress count fed by AddProgressTotal/EndProgress and a tip shown.
	/// </summary>
	[SLua.DoNotToLua]
	public class NowLoading : LocalSystem<NowLoading>
	{
		private static int s_ProgressTotal = 0;
		private static int s_ProgressEnd = 0;

		private GameObject m_LoadingS = null;
		private GameObject m_LoadingL = null;
		private Text m_ProgressText = null;

		/// <summary>Set by a guest in a battle room while it waits for the host.</summary>
		public bool IsWaitHost { get; set; }

		protected override void Awake()
		{
			base.Awake();
			if (Instance != this) { return; }
			DontDestroyOnLoad(gameObject);
			if (null == GetComponent<Canvas>()) { gameObject.AddComponent<Canvas>().sortingOrder = short.MaxValue - 1; }
			m_LoadingS = createPart("Loading_S", "Now Loading");
			m_LoadingL = createPart("Loading_L", "Now Loading");
			m_ProgressText = m_LoadingL.GetComponent<Text>();

			// The tips of the long loading: TipsManager holds the view, StartLoadingL starts them and EndLoading ends them.
			var tips = new GameObject("Tips");
			tips.transform.SetParent(m_LoadingL.transform, false);
			var view = tips.AddComponent<TipsView>();
			view.SetTexts(createText(tips.transform, "Text_Title"), createText(tips.transform, "Text_Message"));
			tips.SetActive(false);
			if (null != TipsManager.Instance) { TipsManager.Instance.SetTipsView(view); }
		}

		private static Text createText(Transform parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go.AddComponent<Text>();
		}

		private GameObject createPart(string name, string text)
		{
			var go = new GameObject(name);
			go.transform.SetParent(transform, false);
			go.AddComponent<Text>().text = text;
			go.SetActive(false);
			return go;
		}

		public void StartLoadingS()
		{
			m_LoadingL.SetActive(false);
			m_LoadingS.SetActive(true);
		}

		public void StartLoadingL()
		{
			m_LoadingS.SetActive(false);
			m_LoadingL.SetActive(true);
			updateProgress();
			TipsManager.StartTips();
		}

		public void EndLoading()
		{
			m_LoadingS.SetActive(false);
			m_LoadingL.SetActive(false);
			TipsManager.EndTips();
			IsWaitHost = false;
			s_ProgressTotal = s_ProgressEnd = 0;
		}

		public bool IsActive()
		{
			return m_LoadingS.activeSelf || m_LoadingL.activeSelf;
		}

		void Update()
		{
			if (m_LoadingL.activeSelf) { updateProgress(); }
		}

		private void updateProgress()
		{
			string text = IsWaitHost ? "Waiting for host" : "Now Loading";
			if (0 < s_ProgressTotal) { text += string.Format(" {0}/{1}", s_ProgressEnd, s_ProgressTotal); }
			m_ProgressText.text = text;
		}

		/// <summary>Adds steps to the progress total at once; the returned coroutine does nothing more.</summary>
		public static EnhancedEnumerator AddProgressTotal(int count)
		{
			s_ProgressTotal += count;
			return EnhancedEnumerator.NOP();
		}

		public static void EndProgress(int count)
		{
			s_ProgressEnd = Mathf.Min(s_ProgressEnd + count, s_ProgressTotal);
		}

		/// <summary>Ends steps when the coroutine runs (its place in a serializer), not when it is made.</summary>
		public static EnhancedEnumerator EndProgressDelay(int count)
		{
			return _endProgressDelay(count).AsEnhanced();
		}

		private static IEnumerator _endProgressDelay(int count)
		{
			EndProgress(count);
			yield break;
		}
	}
}
