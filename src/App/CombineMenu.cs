using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;
using App.Scene;
using App.WebAPI;

namespace App
{
	/// <summary>
	/// The costume combine menu (UI_Canvas_Avatar under CombineMain): the owned costumes of one part (tabs top /
	/// bottom / accessory; the picks stay over a tab change); the first tap picks the base costume, further taps pick the costumes fed to it (not
	/// a worn or locked one). The combine button asks in the pop window, sends CombineCostume and shows the
	/// base's new level, experience and CP in the result pop-up.
	/// </summary>
	public class CombineMenu : CostumeListMenuBase
	{
		int m_BaseId = -1;
		readonly List<int> m_FeedIds = new List<int>();

		GameObject m_CombineWindow = null;
		Text m_BaseText = null;
		Text m_FeedText = null;
		GameObject m_PopGo = null;
		Text m_PopText = null;
		GameObject m_ResultPopGo = null;
		Text m_ResultText = null;
		API_CombineCostume.ResultList m_Result = null;

		protected override string ListViewName { get { return "CombineListView"; } }

		/// <summary>The confirmation pop-up (UI_Canvas_POP_Character): Button_Y combines, Button_N closes.</summary>
		public void SetPopWindow(GameObject go)
		{
			m_PopGo = go;
			var root = go.AddComponent<UIPartsRoot>();
			m_PopText = root.FindComponent<Text>("UI_Layout_POP_Character/Window/Text");
			GameObject button = root.FindChildGameObject("UI_Layout_POP_Character/Window/Button_Y");
			if (null != button) { button.GetComponent<Button>(); UIUtil.AddEventHandler(button, OnPopYes); }
			button = root.FindChildGameObject("UI_Layout_POP_Character/Window/Button_N");
			if (null != button) { button.GetComponent<Button>(); UIUtil.AddEventHandler(button, OnPopNo); }
			go.SetActive(false);
		}

		/// <summary>The result pop-up (UI_Canvas_POP_Child_Character): Button_Y closes it.</summary>
		public void SetResultPop(GameObject go)
		{
			m_ResultPopGo = go;
			var root = go.AddComponent<UIPartsRoot>();
			m_ResultText = root.FindComponent<Text>("UI_Layout_POP_Child_Character/Window/Text");
			GameObject button = root.FindChildGameObject("UI_Layout_POP_Child_Character/Window/Button_Y");
			if (null != button) { button.GetComponent<Button>(); UIUtil.AddEventHandler(button, OnResultClose); }
			go.SetActive(false);
		}

		/// <summary>The combine window of the menu: the base and feed texts and the combine button.</summary>
		public void SetCombineWindow()
		{
			m_CombineWindow = m_UIPartsRoot.FindChildGameObject(LAYOUT + "/Combine");
			if (null == m_CombineWindow) { return; }
			m_CombineWindow.SetActive(true);
			m_BaseText = m_UIPartsRoot.FindComponent<Text>(LAYOUT + "/Combine/Text_Base");
			m_FeedText = m_UIPartsRoot.FindComponent<Text>(LAYOUT + "/Combine/Text_Feed");
			GameObject button = m_UIPartsRoot.FindChildGameObject(LAYOUT + "/Combine/Button_Combine");
			if (null != button) { button.GetComponent<Button>(); UIUtil.AddEventHandler(button, OnCombineButton); }
			updateCombineWindow();
		}

		/// <summary>A tab change lists that part; the picks stay.</summary>
		protected override void OnSelectTab(ChrDefine.ePart part)
		{
			StartCoroutine(setupPart(part, false, null));
		}

		/// <summary>Shows the tops, then calls cbEnd.</summary>
		public void SetupTop(System.Action cbEnd)
		{
			StartCoroutine(setupPart(ChrDefine.ePart.TOP, true, cbEnd));
		}

		/// <summary>Reads the owned costumes and lists those of this part; with isReset the picks are dropped (a tab change keeps them).</summary>
		IEnumerator setupPart(ChrDefine.ePart part, bool isReset, System.Action cbEnd)
		{
			m_CurrentPart = part;
			if (isReset)
			{
				m_BaseId = -1;
				m_FeedIds.Clear();
			}
			updateCombineWindow();
			var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)(UserDataManager.Type.EQUIP | UserDataManager.Type.COSTUME)).GetEnumerator();
			while (serializer.MoveNext()) { yield return serializer.Current; }
			listCostumes(part);
			if (null != cbEnd) { cbEnd(); }
		}

		/// <summary>A row's base and feed marks.</summary>
		protected override void updateMarks(ListItem item, CostumeData data)
		{
			setMark(item, "Fade/Icon_Base", data.costumeId == m_BaseId);
			setMark(item, "Fade/Icon_Select", m_FeedIds.Contains(data.costumeId));
		}

		/// <summary>The first tap picks the base; later taps pick or drop a feed; a tap on the base drops all picks.</summary>
		protected override void OnSelectCostume(CostumeData data)
		{
			if (m_BaseId < 0)
			{
				m_BaseId = data.costumeId;
			}
			else if (m_BaseId == data.costumeId)
			{
				m_BaseId = -1;
				m_FeedIds.Clear();
			}
			else if (m_FeedIds.Contains(data.costumeId))
			{
				m_FeedIds.Remove(data.costumeId);
			}
			else
			{
				// A worn or locked costume is not fed.
				if (0 != data.equip || AvatarMenu.LOCK_STATUS == data.status)
				{
					SoundPlayer.CANCEL();
					return;
				}
				m_FeedIds.Add(data.costumeId);
			}
			SoundPlayer.OK();
			updateItems();
			updateCombineWindow();
		}

		void updateCombineWindow()
		{
			UDCostume costume = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>();
			CostumeData baseData = null != costume && 0 <= m_BaseId ? costume.GetCostumeFromCostumeId(m_BaseId) : null;
			if (null != m_BaseText) { m_BaseText.text = null != baseData ? nameOf(baseData) + " Lv" + baseData.level : string.Empty; }
			if (null != m_FeedText) { m_FeedText.text = m_FeedIds.Count.ToString(); }
		}

		object OnCombineButton(GameObject target, object[] cbParams)
		{
			if (m_BaseId < 0 || 0 == m_FeedIds.Count || null == m_PopGo)
			{
				SoundPlayer.CANCEL();
				return null;
			}
			SoundPlayer.OK();
			if (null != m_PopText) { m_PopText.text = Utility.GetText(2200, "ConfirmCombine"); }
			m_PopGo.SetActive(true);
			SetInteractable(false);
			if (null != m_HomeScene) { m_HomeScene.SetInteractable(false); }
			return null;
		}

		object OnPopNo(GameObject target, object[] cbParams)
		{
			SoundPlayer.CANCEL();
			closePop(m_PopGo);
			return null;
		}

		object OnPopYes(GameObject target, object[] cbParams)
		{
			SoundPlayer.OK();
			m_PopGo.SetActive(false);
			StartCoroutine(combine());
			return null;
		}

		void closePop(GameObject go)
		{
			if (null != go) { go.SetActive(false); }
			SetInteractable(true);
			if (null != m_HomeScene) { m_HomeScene.SetInteractable(true); }
		}

		/// <summary>Sends CombineCostume (base id, feed ids joined by "*"), reads the costumes again and shows the result.</summary>
		IEnumerator combine()
		{
			var feeds = new StringBuilder();
			foreach (int id in m_FeedIds)
			{
				if (0 < feeds.Length) { feeds.Append("*"); }
				feeds.Append(id);
			}
			m_Result = null;
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			var api = new API_CombineCostume(m_BaseId, feeds.ToString(),
				(info, code, result) =>
				{
					m_Result = result;
					SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)(UserDataManager.Type.COSTUME | UserDataManager.Type.PLAYER));
				},
				(info, code) => null);
			var coroutine = api.CallCoroutine(false);
			while (coroutine.MoveNext()) { yield return coroutine.Current; }
			var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)(UserDataManager.Type.COSTUME | UserDataManager.Type.PLAYER), false).GetEnumerator();
			while (serializer.MoveNext()) { yield return serializer.Current; }
			LocalSystem<NowLoading>.Instance.EndLoading();

			if (null == m_Result || null == m_ResultPopGo)
			{
				closePop(null);
				yield break;
			}
			if (null != m_ResultText)
			{
				m_ResultText.text = string.Format("Lv {0}  EXP {1}  CP {2}", m_Result.level, m_Result.exp, m_Result.cp);
			}
			m_ResultPopGo.SetActive(true);
		}

		object OnResultClose(GameObject target, object[] cbParams)
		{
			SoundPlayer.OK();
			closePop(m_ResultPopGo);
			StartCoroutine(setupPart(m_CurrentPart, true, null));
			return null;
		}
	}
}
