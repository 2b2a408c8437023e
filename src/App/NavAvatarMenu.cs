using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;
using App.Scene;

namespace App
{
	/// <summary>
	/// The navigator's costume menu (UI_Canvas_Avatar under NavAvatarMain): a list of the navigator's costumes of
	/// one part (tabs top / bottom / accessory); a tap on a costume puts it on (an accessory worn is taken off
	/// again). The changes are kept here; NavAvatarMain sends them on leaving.
	/// </summary>
	public class NavAvatarMenu : MonoBehaviour
	{
		const string LAYOUT = "UI_Layout_Avatar";

		UIPartsRoot m_UIPartsRoot = null;
		Home m_HomeScene = null;
		GameObject m_ListItemPref = null;
		ListView m_ListView = null;
		Animator m_MenuAnm = null;
		bool m_IsMenuIn = false;
		CharacterNav m_Chr = null;
		ChrDefine.ePart m_CurrentPart = ChrDefine.ePart.NON;
		int m_SelectCostumeId = -1;
		Text m_StatusName = null;
		readonly Dictionary<ListItem, CostumeData> m_Items = new Dictionary<ListItem, CostumeData>();

		/// <summary>The worn costume of each part: (int)ChrDefine.ePart -> costumeId, as chosen here.</summary>
		public Dictionary<int, int> m_EquipCostumeDic = new Dictionary<int, int>();
		/// <summary>The worn costumes when the menu opened.</summary>
		public Dictionary<int, int> m_BaseEquipCostumeDic = new Dictionary<int, int>();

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

		/// <summary>The navigator's model on the Home stage (HomeModel/NavPos).</summary>
		public CharacterNav GetChrNav()
		{
			if (null == m_Chr)
			{
				GameObject pos = GameObject.Find("HomeModel/NavPos");
				if (null != pos) { m_Chr = pos.GetComponentInChildren<CharacterNav>(); }
			}
			return m_Chr;
		}

		void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();
			m_MenuAnm = m_UIPartsRoot.FindComponent<Animator>(LAYOUT);
			addTab("Button_UP", ChrDefine.ePart.TOP);
			addTab("Button_Down", ChrDefine.ePart.BTM);
			addTab("Button_Item", ChrDefine.ePart.ACC);
			m_StatusName = m_UIPartsRoot.FindComponent<Text>(LAYOUT + "/Status/Text_Name");
		}

		void addTab(string name, ChrDefine.ePart part)
		{
			Toggle toggle = m_UIPartsRoot.FindComponent<Toggle>(LAYOUT + "/Tab_List/" + name);
			if (null != toggle)
			{
				toggle.onValueChanged.AddListener(b => { if (b) { SetupPart(part); } });
			}
		}

		/// <summary>Reads the navigator's worn costumes (the base to compare with on leaving).</summary>
		void Start()
		{
			StartCoroutine(readEquip());
		}

		IEnumerator readEquip()
		{
			var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)(E_UD_UPDATE.FLG_NAV_EQUIP | E_UD_UPDATE.FLG_NAV_COSTUME)).GetEnumerator();
			while (serializer.MoveNext()) { yield return serializer.Current; }
			m_EquipCostumeDic.Clear();
			m_BaseEquipCostumeDic.Clear();
			UDNavEquip equip = SingletonGO<UserDataManager>.Instance.GetData<UDNavEquip>();
			if (null != equip)
			{
				foreach (CostumeData data in equip.GetNavEquipData())
				{
					m_EquipCostumeDic[(int)partOf(data)] = data.costumeId;
					m_BaseEquipCostumeDic[(int)partOf(data)] = data.costumeId;
				}
			}
			GetChrNav();
			ChrDefine.ePart part = m_CurrentPart;
			m_CurrentPart = ChrDefine.ePart.NON;
			if (ChrDefine.ePart.NON != part) { SetupPart(part); }
		}

		/// <summary>Shows the tops.</summary>
		public void SetupTop()
		{
			SetupPart(ChrDefine.ePart.TOP);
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
			m_ListView = LVUtil.InitListView<ListView>(ListViewBase.Direction.Vertical, scroll.transform, "NavAvatarListView", m_ListItemPref);
			m_ListView.SetInitializeItemCallback(OnInitializeItem);
			m_ListView.SetItemDataChangedCallback(OnItemDataChanged);
			m_ListView.SetPointerClickCallback(OnItemClick);
		}

		/// <summary>Lists the owned costumes of this part.</summary>
		public void SetupPart(ChrDefine.ePart part)
		{
			m_CurrentPart = part;
			m_SelectCostumeId = -1;
			setStatus(null);
			if (null == m_ListView) { return; }
			m_ListView.RemoveItemDataAll();
			m_ListView.RemoveItemAll();
			m_Items.Clear();
			UDNavCostume costume = SingletonGO<UserDataManager>.Instance.GetData<UDNavCostume>();
			if (null != costume)
			{
				foreach (CostumeData data in costume.GetNavCostumeData(part) ?? new List<CostumeData>())
				{
					if (null != data) { m_ListView.AddItemData<ListItemData>("item" + data.costumeId, data); }
				}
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

		object OnInitializeItem(GameObject target, object[] cbParams)
		{
			return OnItemDataChanged(target, cbParams);
		}

		/// <summary>A row shows its costume: name, level, CP, the worn and lock marks.</summary>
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
			ListViewUtility.LVUtil_setListItemLabel(item, "Fade/Text_Name", null != data.m_MstAvatar ? data.m_MstAvatar.avatarName : data.masterId);
			ListViewUtility.LVUtil_setListItemLabel(item, "Fade/Lv/Text_LvNum", data.level.ToString());
			ListViewUtility.LVUtil_setListItemLabel(item, "Fade/CP/Text_CPNum", data.cp.ToString());
			int equipId;
			bool isEquip = m_EquipCostumeDic.TryGetValue((int)partOf(data), out equipId) && equipId == data.costumeId;
			Transform mark = item.transform.Find("Fade/Icon_E");
			if (null != mark) { mark.gameObject.SetActive(isEquip); }
		}

		/// <summary>A tap on a row selects and wears the costume; a worn accessory is taken off.</summary>
		object OnItemClick(GameObject target, object[] cbParams)
		{
			ListItem item = cbParams[0] as ListItem;
			CostumeData data;
			if (null == item || !m_Items.TryGetValue(item, out data)) { return null; }
			SoundPlayer.OK();
			m_SelectCostumeId = data.costumeId;
			int part = (int)partOf(data);
			int equipId;
			if (m_EquipCostumeDic.TryGetValue(part, out equipId) && equipId == data.costumeId)
			{
				// Only an accessory can be left off; a top or bottom is always worn.
				if (ChrDefine.ePart.ACC == partOf(data)) { m_EquipCostumeDic.Remove(part); }
			}
			else
			{
				m_EquipCostumeDic[part] = data.costumeId;
			}
			foreach (var pair in m_Items) { updateItem(pair.Key, pair.Value); }
			setStatus(data);
			return null;
		}

		void setStatus(CostumeData data)
		{
			if (null != m_StatusName) { m_StatusName.text = null == data ? string.Empty : (null != data.m_MstAvatar ? data.m_MstAvatar.avatarName : data.masterId); }
		}
	}
}
