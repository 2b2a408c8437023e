using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;
using App.Scene;

namespace App
{
	/// <summary>
	/// The player's costume menu (UI_Canvas_Avatar under AvatarMain): a list of the owned costumes of one part
	/// (tabs top / bottom / accessory); a tap on a costume wears it (an accessory worn is taken off again), the
	/// lock button locks the selected costume. The changes are kept here; AvatarMain sends them on leaving.
	/// </summary>
	public class AvatarMenu : MonoBehaviour
	{
		/// <summary>The lock status AvatarMain sends to LockCostume.</summary>
		public const int LOCK_STATUS = 3;

		const string LAYOUT = "UI_Layout_Avatar";

		UIPartsRoot m_UIPartsRoot = null;
		Home m_HomeScene = null;
		GameObject m_ListItemPref = null;
		ListView m_ListView = null;
		Animator m_MenuAnm = null;
		bool m_IsMenuIn = false;
		CharacterCreate m_Chr = null;
		ChrDefine.ePart m_CurrentPart = ChrDefine.ePart.NON;
		int m_SelectCostumeId = -1;
		Text m_StatusName = null;
		Text m_StatusLock = null;
		readonly Dictionary<ListItem, CostumeData> m_Items = new Dictionary<ListItem, CostumeData>();

		/// <summary>The worn costume of each part: (int)ChrDefine.ePart -> costumeId, as chosen here.</summary>
		public Dictionary<int, int> EquipCostumeDic { get; private set; }
		/// <summary>The worn costumes when the menu opened.</summary>
		public Dictionary<int, int> BaseEquipCostumeDic { get; private set; }
		/// <summary>The lock status of each owned costume: costumeId -> status, as chosen here.</summary>
		public Dictionary<int, int> CostumeLockDic { get; private set; }
		/// <summary>The lock statuses when the menu opened.</summary>
		public Dictionary<int, int> BaseCostumeLockDic { get; private set; }

		public AvatarMenu()
		{
			EquipCostumeDic = new Dictionary<int, int>();
			BaseEquipCostumeDic = new Dictionary<int, int>();
			CostumeLockDic = new Dictionary<int, int>();
			BaseCostumeLockDic = new Dictionary<int, int>();
		}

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

		/// <summary>The player's model on the Home stage (HomeModel/MainPos).</summary>
		public CharacterCreate GetChrCreate()
		{
			if (null == m_Chr)
			{
				GameObject pos = GameObject.Find("HomeModel/MainPos");
				if (null != pos) { m_Chr = pos.GetComponentInChildren<CharacterCreate>(); }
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
			GameObject go = m_UIPartsRoot.FindChildGameObject(LAYOUT + "/Status/Button_Lock");
			if (null != go)
			{
				go.GetComponent<Button>();
				UIUtil.AddEventHandler(go, OnLockButton);
			}
			m_StatusName = m_UIPartsRoot.FindComponent<Text>(LAYOUT + "/Status/Text_Name");
			m_StatusLock = m_UIPartsRoot.FindComponent<Text>(LAYOUT + "/Status/Button_Lock/Text");
		}

		void addTab(string name, ChrDefine.ePart part)
		{
			Toggle toggle = m_UIPartsRoot.FindComponent<Toggle>(LAYOUT + "/Tab_List/" + name);
			if (null != toggle)
			{
				toggle.onValueChanged.AddListener(b => { if (b) { SetupPart(part); } });
			}
		}

		void Start()
		{
			StartCoroutine(setup());
		}

		/// <summary>Reads the worn and owned costumes, then shows the tops.</summary>
		IEnumerator setup()
		{
			var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)(UserDataManager.Type.EQUIP | UserDataManager.Type.COSTUME)).GetEnumerator();
			while (serializer.MoveNext()) { yield return serializer.Current; }

			EquipCostumeDic.Clear();
			BaseEquipCostumeDic.Clear();
			CostumeLockDic.Clear();
			BaseCostumeLockDic.Clear();
			UDEquip equip = SingletonGO<UserDataManager>.Instance.GetData<UDEquip>();
			if (null != equip)
			{
				foreach (CostumeData data in equip.GetEquipData())
				{
					int part = (int)partOf(data);
					EquipCostumeDic[part] = data.costumeId;
					BaseEquipCostumeDic[part] = data.costumeId;
				}
			}
			UDCostume costume = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>();
			if (null != costume)
			{
				foreach (CostumeData data in costume.GetCostumeList())
				{
					CostumeLockDic[data.costumeId] = data.status;
					BaseCostumeLockDic[data.costumeId] = data.status;
				}
			}
			GetChrCreate();
			CreateListView();
			MenuIN();
			SetupPart(ChrDefine.ePart.TOP);
		}

		static ChrDefine.ePart partOf(CostumeData data)
		{
			ChrDefine.ePart part;
			return System.Enum.TryParse(data.part, true, out part) ? part : ChrDefine.ePart.NON;
		}

		void CreateListView()
		{
			if (null != m_ListView) { return; }
			GameObject scroll = m_UIPartsRoot.FindChildGameObject(LAYOUT + "/Tab_Anim/ScrollView_All/ScrollView");
			if (null == scroll) { return; }
			m_ListView = LVUtil.InitListView<ListView>(ListViewBase.Direction.Vertical, scroll.transform, "AvatarListView", m_ListItemPref);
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
			bool isEquip = EquipCostumeDic.TryGetValue((int)partOf(data), out equipId) && equipId == data.costumeId;
			Transform mark = item.transform.Find("Fade/Icon_E");
			if (null != mark) { mark.gameObject.SetActive(isEquip); }
			mark = item.transform.Find("Fade/Icon_Lock");
			if (null != mark) { mark.gameObject.SetActive(isLocked(data.costumeId)); }
		}

		bool isLocked(int costumeId)
		{
			int status;
			return CostumeLockDic.TryGetValue(costumeId, out status) && status == LOCK_STATUS;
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
			if (EquipCostumeDic.TryGetValue(part, out equipId) && equipId == data.costumeId)
			{
				// Only an accessory can be left off; a top or bottom is always worn.
				if (ChrDefine.ePart.ACC == partOf(data)) { EquipCostumeDic.Remove(part); }
			}
			else
			{
				EquipCostumeDic[part] = data.costumeId;
			}
			foreach (var pair in m_Items) { updateItem(pair.Key, pair.Value); }
			setStatus(data);
			return null;
		}

		/// <summary>Locks the selected costume, or takes a lock set here off again.</summary>
		object OnLockButton(GameObject target, object[] cbParams)
		{
			if (m_SelectCostumeId < 0 || !CostumeLockDic.ContainsKey(m_SelectCostumeId)) { return null; }
			SoundPlayer.OK();
			int baseStatus = BaseCostumeLockDic[m_SelectCostumeId];
			CostumeLockDic[m_SelectCostumeId] = isLocked(m_SelectCostumeId) ? (baseStatus == LOCK_STATUS ? 0 : baseStatus) : LOCK_STATUS;
			foreach (var pair in m_Items) { updateItem(pair.Key, pair.Value); }
			UDCostume costume = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>();
			setStatus(null != costume ? costume.GetCostumeFromCostumeId(m_SelectCostumeId) : null);
			return null;
		}

		void setStatus(CostumeData data)
		{
			if (null != m_StatusName) { m_StatusName.text = null == data ? string.Empty : (null != data.m_MstAvatar ? data.m_MstAvatar.avatarName : data.masterId); }
			if (null != m_StatusLock) { m_StatusLock.text = null == data ? string.Empty : (isLocked(data.costumeId) ? "LOCK" : "UNLOCK"); }
		}
	}
}
