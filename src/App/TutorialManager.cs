using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlavan;
using App.WebAPI;

namespace App
{
	public static class TutorialDefine
	{
		/// <summary>Tutorial ids (tutorial_id of the server).</summary>
		public enum Kind
		{
			BATTLE_FIRST = 1,
			HOME_COS_CHANGE,
			HOME_COS_COMB,
			HOME_BTLALONE,
			HOME_BTLTRAINING,
		}

		/// <summary>Text category of the tutorial windows.</summary>
		public const int TEXT_CATEGORY = 9100;
	}

	/// <summary>
	/// Which tutorials the player has cleared (the server's unachieved list, then each clear
	/// reported with API_TutorialUnitClear), and the tutorial message windows.
	/// </summary>
	public class TutorialManager : SingletonGO<TutorialManager>
	{
		HashSet<int> m_Unachieved;		// null until loaded: nothing counts as cleared
		readonly HashSet<int> m_Cleared = new HashSet<int>();
		DialogBase m_Window;

		/// <summary>Fetches the ids not yet achieved (API_GetUnachievedTutorial).</summary>
		public EnhancedEnumerator Load()
		{
			var api = new API_GetUnachievedTutorial((info, code, result) =>
			{
				m_Unachieved = new HashSet<int>(null != result && null != result.dataList ? result.dataList : new int[0]);
			}, null);
			return api.CallCoroutine(false);
		}

		public bool CheckCleared(TutorialDefine.Kind kind)
		{
			int id = (int)kind;
			return m_Cleared.Contains(id) || (null != m_Unachieved && !m_Unachieved.Contains(id));
		}

		/// <summary>Reports the clear once; ends with true when it is cleared.</summary>
		public EnhancedEnumerator TutorialClear(TutorialDefine.Kind kind)
		{
			return tutorialClear((int)kind).AsEnhanced();
		}
		IEnumerator tutorialClear(int id)
		{
			if (!CheckCleared((TutorialDefine.Kind)id))
			{
				var api = new API_TutorialUnitClear(id, (info, code, result) =>
				{
					m_Cleared.Add(id);
					if (null != m_Unachieved) m_Unachieved.Remove(id);
				}, null);
				var co = api.CallCoroutine(false);
				while (co.MoveNext()) yield return co.Current;
			}
			yield return new EndEnumerator(CheckCleared((TutorialDefine.Kind)id));
		}

		/// <summary>Shows the tutorial text (category 9100) with an OK button; ends when it is closed.</summary>
		public EnhancedEnumerator CallTutorialWindow(string textId, Transform parent)
		{
			DestroyTutorialObj();
			AppDebug.DebugLog.PrintNC("Tutorial window: {0}", textId);
			m_Window = CmnDialogUtil.CreateOneButtonWithTextId(TutorialDefine.TEXT_CATEGORY, textId, CmnDialogUtil.LabelType.OK, "OK", null);
			if (null != parent) m_Window.transform.SetParent(parent, false);
			return waitWindow(m_Window).AsEnhanced();
		}
		IEnumerator waitWindow(DialogBase window)
		{
			while (null != window && DialogBase.Status.Destroyed != window.NowStatus) yield return null;
			yield return new EndEnumerator(null);
		}

		public void DestroyTutorialObj()
		{
			if (null != m_Window)
			{
				SingletonGO<UIManager>.GetInstance().DestroyDialog(m_Window);
			}
			m_Window = null;
		}
	}
}
