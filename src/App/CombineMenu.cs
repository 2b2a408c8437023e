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
	public class CombineMenu : MonoBehaviour
	{
		const string LAYOUT = "UI_Layout_Avatar";

		UIPartsRoot m_UIPartsRoot = null;
		Home m_HomeScene = null;
		GameObject m_ListItemPref = null;
		ListView m_ListView = null;
		Animator m_MenuAnm = null;
		bool m_IsMenuIn = false;
		ChrDefine.ePart m_CurrentPart = ChrDefine.ePart.NON;
		readonly Dictionary<ListItem, CostumeData> m_Items = new Dictionary<ListItem, CostumeData>();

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

		/// <summary>The Home scene that opened the menu.</summary>
		public void SetHomeScene(Home home)
		{
			m_HomeScene = home;
		}

		/// <summary>The prefab of one list row (UI_Parts_AvatarItem).</summary>
		public void SetListItemPref(GameObject pref)
		{
			m_ListItemPref = pref;
		}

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

		void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();
			m_MenuAnm = m_UIPartsRoot.FindComponent<Animator>(LAYOUT);
			addTab("Button_UP", ChrDefine.ePart.TOP);
			addTab("Button_Down", ChrDefine.ePart.BTM);
			addTab("Button_Item", ChrDefine.ePart.ACC);
		}

		void addTab(string name, ChrDefine.ePart part)
		{
			Toggle toggle = m_UIPartsRoot.FindComponent<Toggle>(LAYOUT + "/Tab_List/" + name);
			if (null != toggle)
			{
				toggle.onValueChanged.AddListener(b => { if (b) { StartCoroutine(setupPart(part, false, null)); } });
			}
		}

		static ChrDefine.ePart partOf(CostumeData data)
		{
			ChrDefine.ePart part;
			return System.Enum.TryParse(data.part, true, out part) ? part : ChrDefine.ePart.NON;
		}

		/// <summary>Makes the list view in the menu's scroll view.</summary>
		public void CreateListView()
		{
			if (null != m_ListView) { return; }
			GameObject scroll = m_UIPartsRoot.FindChildGameObject(LAYOUT + "/Tab_Anim/ScrollView_All/ScrollView");
			if (null == scroll) { return; }
			m_ListView = LVUtil.InitListView<ListView>(ListViewBase.Direction.Vertical, scroll.transform, "CombineListView", m_ListItemPref);
			m_ListView.SetInitializeItemCallback(OnItemDataChanged);
			m_ListView.SetItemDataChangedCallback(OnItemDataChanged);
			m_ListView.SetPointerClickCallback(OnItemClick);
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
			if (null != m_ListView)
			{
				m_ListView.RemoveItemDataAll();
				m_ListView.RemoveItemAll();
				m_Items.Clear();
				UDCostume costume = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>();
				if (null != costume)
				{
					foreach (CostumeData data in costume.GetCostumeData(part) ?? new List<CostumeData>())
					{
						if (null != data) { m_ListView.AddItemData<ListItemData>("item" + data.costumeId, data); }
					}
				}
				m_ListView.RepositionItem();
				m_ListView.ScrollPosition = new Vector2(0f, 1f);
			}
			if (null != cbEnd) { cbEnd(); }
		}

		/// <summary>Input on or off for the menu's buttons and the list.</summary>
		public void SetInteractable(bool b)
		{
			if (null == m_UIPartsRoot) { return; }
			m_UIPartsRoot.ApplyComponentAction<Button>(comp => (comp as Button).interactable = b, false, true);
			m_UIPartsRoot.ApplyComponentAction<Toggle>(comp => (comp as Toggle).interactable = b, false, true);
			if (null != m_ListView) { m_ListView.InputDisabled = !b; }
		}

		/// <summary>The menu slides in.</summary>
		public void MenuIN()
		{
			SetInteractable(true);
			if (m_IsMenuIn) { return; }
			if (null != m_MenuAnm)
			{
				m_MenuAnm.ResetTrigger("Fade_IN");
				m_MenuAnm.SetTrigger("Fade_IN");
			}
			m_IsMenuIn = true;
		}

		object OnItemDataChanged(GameObject target, object[] cbParams)
		{
			ListItem item = cbParams[0] as ListItem;
			ListItemData itemData = cbParams[1] as ListItemData;
			CostumeData data = null != itemData ? itemData.ItemData as CostumeData : null;
			if (null == item || null == data) { return null; }
			m_Items[item] = data;
			updateItem(item, data);
			return null;
		}

		void updateItem(ListItem item, CostumeData data)
		{
			ListViewUtility.LVUtil_setListItemLabel(item, "Fade/Text_Name", nameOf(data));
			ListViewUtility.LVUtil_setListItemLabel(item, "Fade/Lv/Text_LvNum", data.level.ToString());
			ListViewUtility.LVUtil_setListItemLabel(item, "Fade/CP/Text_CPNum", data.cp.ToString());
			Transform mark = item.transform.Find("Fade/Icon_Base");
			if (null != mark) { mark.gameObject.SetActive(data.costumeId == m_BaseId); }
			mark = item.transform.Find("Fade/Icon_Select");
			if (null != mark) { mark.gameObject.SetActive(m_FeedIds.Contains(data.costumeId)); }
		}

		static string nameOf(CostumeData data)
		{
			return null != data.m_MstAvatar ? data.m_MstAvatar.avatarName : data.masterId;
		}

		/// <summary>The first tap picks the base; later taps pick or drop a feed; a tap on the base drops all picks.</summary>
		object OnItemClick(GameObject target, object[] cbParams)
		{
			ListItem item = cbParams[0] as ListItem;
			CostumeData data;
			if (null == item || !m_Items.TryGetValue(item, out data)) { return null; }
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
					return null;
				}
				m_FeedIds.Add(data.costumeId);
			}
			SoundPlayer.OK();
			foreach (var pair in m_Items) { updateItem(pair.Key, pair.Value); }
			updateCombineWindow();
			return null;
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
