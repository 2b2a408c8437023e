using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;
using App.Scene;

namespace App
{
	/// <summary>
	/// What the costume menus on UI_Canvas_Avatar share (AvatarMenu, NavAvatarMenu, CombineMenu): the part tabs
	/// (top / bottom / accessory), the list of the costumes of one part (a row: name, level, CP and the marks the
	/// menu sets), input on or off and the slide-in. A menu says what a tab and a tap do and which marks a row
	/// shows, and which costumes it lists when not the player's own.
	/// </summary>
	public abstract class CostumeListMenuBase : MonoBehaviour
	{
		protected const string LAYOUT = "UI_Layout_Avatar";

		protected UIPartsRoot m_UIPartsRoot = null;
		protected Home m_HomeScene = null;
		protected ListView m_ListView = null;
		/// <summary>The part the list shows.</summary>
		protected ChrDefine.ePart m_CurrentPart = ChrDefine.ePart.NON;
		GameObject m_ListItemPref = null;
		Animator m_MenuAnm = null;
		bool m_IsMenuIn = false;
		readonly Dictionary<ListItem, CostumeData> m_Items = new Dictionary<ListItem, CostumeData>();

		/// <summary>The name of the list view.</summary>
		protected abstract string ListViewName { get; }

		/// <summary>The tab of this part was turned on.</summary>
		protected abstract void OnSelectTab(ChrDefine.ePart part);

		/// <summary>A tap on the row of this costume.</summary>
		protected abstract void OnSelectCostume(CostumeData data);

		/// <summary>The marks of a row (worn, locked, picked).</summary>
		protected abstract void updateMarks(ListItem item, CostumeData data);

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

		protected virtual void Awake()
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
				toggle.onValueChanged.AddListener(b => { if (b) { OnSelectTab(part); } });
			}
		}

		/// <summary>Makes the list view in the menu's scroll view.</summary>
		public void CreateListView()
		{
			if (null != m_ListView) { return; }
			GameObject scroll = m_UIPartsRoot.FindChildGameObject(LAYOUT + "/Tab_Anim/ScrollView_All/ScrollView");
			if (null == scroll) { return; }
			m_ListView = LVUtil.InitListView<ListView>(ListViewBase.Direction.Vertical, scroll.transform, ListViewName, m_ListItemPref);
			m_ListView.SetInitializeItemCallback(OnItemDataChanged);
			m_ListView.SetItemDataChangedCallback(OnItemDataChanged);
			m_ListView.SetPointerClickCallback(OnItemClick);
		}

		/// <summary>The costumes of this part that the list shows (null: none): the player's owned ones.</summary>
		protected virtual List<CostumeData> GetCostumes(ChrDefine.ePart part)
		{
			UDCostume costume = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>();
			return null != costume ? costume.GetCostumeData(part) : null;
		}

		/// <summary>Lists the costumes of this part, scrolled to the top.</summary>
		protected void listCostumes(ChrDefine.ePart part)
		{
			m_CurrentPart = part;
			if (null == m_ListView) { return; }
			m_ListView.RemoveItemDataAll();
			m_ListView.RemoveItemAll();
			m_Items.Clear();
			foreach (CostumeData data in GetCostumes(part) ?? new List<CostumeData>())
			{
				if (null != data) { m_ListView.AddItemData<ListItemData>("item" + data.costumeId, data); }
			}
			m_ListView.RepositionItem();
			m_ListView.ScrollPosition = new Vector2(0f, 1f);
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

		/// <summary>A row shows its costume.</summary>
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

		object OnItemClick(GameObject target, object[] cbParams)
		{
			ListItem item = cbParams[0] as ListItem;
			CostumeData data;
			if (null == item || !m_Items.TryGetValue(item, out data)) { return null; }
			OnSelectCostume(data);
			return null;
		}

		/// <summary>Every listed row shows its costume again (after a pick changed the marks).</summary>
		protected void updateItems()
		{
			foreach (var pair in m_Items) { updateItem(pair.Key, pair.Value); }
		}

		void updateItem(ListItem item, CostumeData data)
		{
			ListViewUtility.LVUtil_setListItemLabel(item, "Fade/Text_Name", nameOf(data));
			ListViewUtility.LVUtil_setListItemLabel(item, "Fade/Lv/Text_LvNum", data.level.ToString());
			ListViewUtility.LVUtil_setListItemLabel(item, "Fade/CP/Text_CPNum", data.cp.ToString());
			updateMarks(item, data);
		}

		/// <summary>Shows or hides a mark of a row (a child of the row at this path).</summary>
		protected static void setMark(ListItem item, string path, bool isOn)
		{
			Transform mark = item.transform.Find(path);
			if (null != mark) { mark.gameObject.SetActive(isOn); }
		}

		protected static string nameOf(CostumeData data)
		{
			return null != data.m_MstAvatar ? data.m_MstAvatar.avatarName : data.masterId;
		}
	}
}
