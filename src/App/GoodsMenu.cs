/*
 * Runs a property menu with user, nav and item tabs that share one vertical list view. Checking a
 * tab records the new menu type, plays the tab-out animation, and starts a coroutine. That
 * coroutine clears the list, fetches user data, adds one entry per costume and then plays the
 * tab-in animation. Icons load lazily per list item: the list view's callbacks give each item a
 * LoadInfo, record the icon its data needs, and on each update step an asset bundle load until the
 * sprite is set. CreateListView needs SetListItemPref first, and tab switches fill nothing until
 * the list view exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Zenlavan;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Text;
using Debug = AppDebug.Debug;

namespace App
{
	public class GoodsMenu : MonoBehaviour
	{
		enum MenuTypeList
		{
			NONE,
			USER,
			NAV,
			ITEM,
		}
	 
		public enum TabAnm
		{
			FADE,
			UP,
			DOWN,
			LEFT,
			RIGHT,
		};

		public bool IsInteractable { get { return this.m_IsInteractable; } }

		/// <summary>使っているもの</summary>
		class LoadInfo 
		{
			public AssetBundleHandleBase m_LoadedAB; // ロード済み
			public EnhancedEnumerator m_LoadProc;             // ロード中
			public Image m_Image;
			public string m_Category;
			/// <summary>
			/// m_ReqIconName is the icon the item's data wants, m_LoadedIconName is the icon the
			/// sprite shows, and a new load starts only when the two differ.
			/// </summary>
			public string m_ReqIconName;
			public string m_LoadedIconName;
		}

		/// <summary>使っているもの</summary>
		private UIPartsRoot m_UIPartsRoot;
		private Animator m_MenuAnm;
		private Animator m_TabAnm;
		/// <summary>使っているもの</summary>
		private bool m_IsInteractable = false;

		private bool m_IsMenuIn = false;
		private bool m_IsTabIn = false;

		private ListView    m_ListView;

		private App.Scene.Home  m_HomeScene;
		/// <summary>使っているもの</summary>
		private GameObject      m_ListItemPref;

		/// <summary>使っているもの</summary>
		private MenuTypeList    m_CurrentMenuList = MenuTypeList.NONE;
		
		/// <summary>所持品表示の情報</summary>
		private Dictionary<ListItem, LoadInfo>  m_LoadInfo = new Dictionary<ListItem, LoadInfo>();

		public void SetHomeScene(App.Scene.Home home)
		{
			m_HomeScene = home;
		}

		public void SetListItemPref(GameObject pref)
		{
			m_ListItemPref = pref;
		}

		void Awake()
		{
			this.m_UIPartsRoot = base.gameObject.AddComponent<UIPartsRoot>();
			
			{
				Animator anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Property");
				if(null != anm)
				{
					this.m_MenuAnm = anm;
				}
			}
			{
				Animator anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Property/Tab_Anim");
				if(null != anm)
				{
					this.m_TabAnm = anm;
				}
			}


			// タブ
			{
				Toggle b = m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Property/Tab_List/Button_User");
				if (null != b) {
					b.onValueChanged.AddListener (OnToggleButtonUser);
				}
			}
			
			{
				Toggle b = m_UIPartsRoot.FindComponent<Toggle> ("UI_Layout_Property/Tab_List/Button_Nav");
				if (null != b) {
					b.onValueChanged.AddListener (OnToggleButtonNav);
				}
			}

			{
				Toggle b = m_UIPartsRoot.FindComponent<Toggle> ("UI_Layout_Property/Tab_List/Button_Item");
				if (null != b) {
					b.onValueChanged.AddListener (OnToggleButtonItem);
				}
			}
		}
		
		// ボタン類のインタラクト可否を制御します
		public void SetInteractable(bool b)
		{
			if (null == m_UIPartsRoot)
			{
				return;
			}

			// Cached for IsInteractable. The state is applied to every Button and Toggle below
			// this object, inactive ones included.
			m_IsInteractable = b;
			// ボタン
			m_UIPartsRoot.ApplyComponentAction<Button>(
											(Behaviour comp) => {
												(comp as Button).interactable = b;
											},
											withCache : false,
											includeInactive : true);
			
			// トグル
			m_UIPartsRoot.ApplyComponentAction<Toggle>(
											(Behaviour comp) => {
												(comp as Toggle).interactable = b;
											},
											withCache : false,
											includeInactive : true);

			
		}

		public void MenuIN()
		{
			// Interaction is enabled even when the menu is already in; only the animation is
			// skipped on a repeat call.
			SetInteractable(true);
			if(m_IsMenuIn)
			{
				return;
			}
			m_MenuAnm.ResetTrigger("Fade_IN");
			m_MenuAnm.SetTrigger("Fade_IN");
			m_IsMenuIn = true;
		}
		public void MenuOut()
		{
			SetInteractable(false);
			if(!m_IsMenuIn)
			{
				return;
			}
			m_MenuAnm.ResetTrigger("Fade_Out");
			m_MenuAnm.SetTrigger("Fade_Out");
			m_IsMenuIn = false;
		}

		
		public void TabIN(TabAnm anm)
		{
			SetInteractable(true);
			if(m_IsTabIn)
			{
				return;
			}
			// All five entry triggers are reset before one is set, so a trigger left from an
			// earlier call cannot queue a second transition.
			m_TabAnm.ResetTrigger("Fade_IN");
			m_TabAnm.ResetTrigger("UP_IN");
			m_TabAnm.ResetTrigger("Down_IN");
			m_TabAnm.ResetTrigger("Left_IN");
			m_TabAnm.ResetTrigger("Right_IN");
			switch(anm)
			{
				case TabAnm.FADE:
					m_TabAnm.SetTrigger("Fade_IN");
					break;
				case TabAnm.UP:
					m_TabAnm.SetTrigger("UP_IN");
					break;
				case TabAnm.DOWN:
					m_TabAnm.SetTrigger("Down_IN");
					break;
				case TabAnm.LEFT:
					m_TabAnm.SetTrigger("Left_IN");
					break;
				case TabAnm.RIGHT:
					m_TabAnm.SetTrigger("Right_IN");
					break;
				}
			m_IsTabIn = true;
		}
		public void TabOut(TabAnm anm)
		{
			// Disables interaction for the transition, and TabIN enables it again.
			SetInteractable(false);
			if(!m_IsTabIn)
			{
				return;
			}
			m_TabAnm.ResetTrigger("Fade_Out");
			m_TabAnm.ResetTrigger("UP_Out");
			m_TabAnm.ResetTrigger("Down_Out");
			m_TabAnm.ResetTrigger("Left_Out");
			m_TabAnm.ResetTrigger("Right_Out");
			switch(anm)
			{
			case TabAnm.FADE:
				m_TabAnm.SetTrigger("Fade_Out");
				break;
			case TabAnm.UP:
				m_TabAnm.SetTrigger("UP_Out");
				break;
			case TabAnm.DOWN:
				m_TabAnm.SetTrigger("Down_Out");
				break;
			case TabAnm.LEFT:
				m_TabAnm.SetTrigger("Left_Out");
				break;
			case TabAnm.RIGHT:
				m_TabAnm.SetTrigger("Right_Out");
				break;
			}
			m_IsTabIn = false;
		}


		/// <summary>一覧情報のクリエイト</summary>
		public void CreateListView()
		{
			// Builds the list once, and only after the item prefab is set and the ScrollView node
			// exists; otherwise it returns without building.
			if(null != m_ListView) {
				return;
			}
			if(null == m_ListItemPref) {
				return;
			}

			GameObject go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Property/Tab_Anim/ScrollView_All/ScrollView");
			if(null == go) {
				return;
			}
			
			RectTransform parent    = go.transform as RectTransform;
			m_ListView = LVUtil.InitListView<ListView>(ListViewBase.Direction.Vertical, parent, "InventoryListView", m_ListItemPref);
		}
		
		// タブボタン類の処理 ---->
		private void OnToggleButtonUser(bool b) {
			// Toggles fire on both check and uncheck, and only the newly checked tab sets up its
			// list.
			if (b) {
				SetupUser();
			}
		}
		
		private void OnToggleButtonNav(bool b) {
			if (b) {
				SetupNav();
			}
		}
		
		private void OnToggleButtonItem(bool b) {
			if (b) {
				SetupItem();
			}
		}


		/// <summary>Setup中心の処理</summary>
		public void SetupUser() {
			// Selecting the tab already shown does nothing, so the list is not rebuilt and no
			// animation plays.
			if (this.m_CurrentMenuList == MenuTypeList.USER) {
				return;
			}
			this.m_CurrentMenuList = MenuTypeList.USER;
			TabOut(TabAnm.DOWN);
			
			// The tab slides back in only after SetupListView finishes. If the list view was never
			// created, the coroutine ends early and the tab stays out.
			Action cbEndTabOut = () =>
			{
				TabIN(TabAnm.DOWN);
			};
			StartCoroutine (SetupListView(cbEndTabOut));
		}

		/// <summary>Setup中心の処理</summary>
		public void SetupNav() {
			if (this.m_CurrentMenuList == MenuTypeList.NAV) {
				return;
			}
			this.m_CurrentMenuList = MenuTypeList.NAV;
			TabOut(TabAnm.DOWN);
			
			Action cbEndTabOut = () =>
			{
				TabIN(TabAnm.DOWN);
			};
			StartCoroutine (SetupListView(cbEndTabOut));
		}

		/// <summary>Setup中心の処理</summary>
		public void SetupItem() {
			if (this.m_CurrentMenuList == MenuTypeList.ITEM) {
				return;
			}
			this.m_CurrentMenuList = MenuTypeList.ITEM;
			TabOut(TabAnm.DOWN);
			
			Action cbEndTabOut = () =>
			{
				TabIN(TabAnm.DOWN);
			};
			StartCoroutine (SetupListView(cbEndTabOut));
		}
		
		private IEnumerator SetupListView(Action cbEnd)
		{
			if(null == m_ListView) {
				yield break;
			}
			// Shows the loading indicator and blocks input on the home scene and this menu while
			// the list is rebuilt. The steps below must reach EndLoading to restore them.
			LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();

			m_HomeScene.SetInteractable(false);
			SetInteractable(false);

			// Clears items, item data and every LoadInfo, so icon state from the previous tab
			// cannot attach to new entries.
			m_ListView.RemoveItemDataAll();
			m_ListView.RemoveItemAll();
			m_LoadInfo.Clear();
			
			m_ListView.SetInitializeItemCallback(InitializeItemCallback);
			m_ListView.SetPointerClickCallback(PointerClickCallback);
			m_ListView.SetItemDataChangedCallback(ItemDataChangedCallback);
			m_ListView.SetUpdateItemCallback(UpdateItemCallback);

			EnhancedEnumerator coroutine;

			// Runs the user data request to completion, passing each yielded value on, before the
			// costume lists are read.
			coroutine = SingletonGO<UserDataManager>.Instance.GetDataSerializer(576u, false).GetEnumerator();
			
			while (coroutine.MoveNext())
			{
				yield return coroutine.Current;
			}
			
			switch(m_CurrentMenuList)
			{
				case MenuTypeList.USER:
				{
					{
						CostumeData[] dataList = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>().GetCostumeList();
						if (null != dataList)
						{
							for (int i = 0; i < dataList.Length; ++i)
							{
								CostumeData data = dataList[i];
								// Each entry is keyed "item" plus the costume id, so id 12 gives
								// "item12".
								m_ListView.AddItemData<ListItemData>("item" + data.costumeId, data);
							}
						}
					}
				}
				break;
			case MenuTypeList.NAV:
				{
					{
						CostumeData[] dataList = SingletonGO<UserDataManager>.Instance.GetData<UDNavCostume>().GetNavCostumeList();
						if (null != dataList)
						{
							for (int i = 0; i < dataList.Length; ++i)
							{
								CostumeData data = dataList[i];
								m_ListView.AddItemData<ListItemData>("item" + data.costumeId, data);
							}
						}
					}
				}
				break;

			// The item tab adds no entries, so it shows an empty list.
			case MenuTypeList.ITEM:
				break;
			}
			m_ListView.RepositionItem();
			m_ListView.ScrollPosition = new Vector2(0,1);
			SetInteractable(true);
			m_HomeScene.SetInteractable(true);
			LocalSystem<Scene.NowLoading>.Instance.EndLoading();

			if (null != cbEnd)
			{
				cbEnd();
			}
		}
		
		// ---- Callback系 ---->
		private System.Object InitializeItemCallback(GameObject target, object[] cbParams)
		{
			// Runs as the list view creates an item and registers a LoadInfo holding the
			// Fade/Panel_Icon image. An item already registered, or one without that child, is
			// logged and skipped.
			ListItem item = (cbParams[0] as ListItem) as ListItem;
			if (null == item)
			{
				return null;
			}
			if (m_LoadInfo.ContainsKey(item))
			{
				Debug.LogError("ContainsKey : {0}", item.name);
				return null;
			}
			LoadInfo info = new LoadInfo();

			{
				Transform trans = item.transform.Find("Fade/Panel_Icon");
				if(null == trans)
				{
					Debug.LogError("Image Trans not found : {0}", item.name);
					return null;
				}
				Image img = trans.GetComponent<Image>();
				
				info.m_Image    = img;
				m_LoadInfo[item] = info;
			}
		
			return null;
		}

		private System.Object PointerClickCallback(GameObject target, object[] cbParams)
		{
			ListItem item = (cbParams[0] as ListItem) as ListItem;
			ListItemData data = (cbParams[1] as ListItemData) as ListItemData;
			if (null == item || null == data) {
				return null;
			}
			
			return null;
		}
		
		private void ReleaseLoadInfo(LoadInfo info)
		{
			info.m_Image.sprite = null;
			info.m_LoadedAB     = null;
			info.m_LoadedIconName  = null;
			info.m_ReqIconName  = null;
		}
		
		private System.Object ItemDataChangedCallback(GameObject target, object[] cbParams)
		{
			ListItem item = (cbParams[0] as ListItem) as ListItem;
			ListItemData data = (cbParams[1] as ListItemData) as ListItemData;
			if (null == item || null == data) {
				return null;
			}
			if(false == m_LoadInfo.ContainsKey(item))
			{
				return null;
			}
			LoadInfo info = m_LoadInfo[item];
			if(null == info.m_Image)
			{
				return null;
			}
			
			string reqIconName = null;

			// 表示するアイコンを見つける
			CostumeData iData = data.ItemData as CostumeData;
			// Only costume data with an avatar master record has an icon. Any other data leaves
			// the item's current state unchanged.
			if(null == iData || null == iData.m_MstAvatar)
			{
				Debug.Log("Data not found");
				return null;
			}
			reqIconName = iData.m_MstAvatar.uiIconName;
			info.m_Category = "Avatar";
			
			// When the item now needs a different icon, the old sprite and names are cleared so
			// UpdateItemCallback starts a fresh load. The same icon keeps the loaded sprite.
			if(info.m_ReqIconName != reqIconName)
			{
				ReleaseLoadInfo(info);
				info.m_ReqIconName = reqIconName;
			}
			
			return null;
		}
		
		private System.Object UpdateItemCallback(GameObject target, object[] cbParams)
		{
			ListItem item = (cbParams[0] as ListItem) as ListItem;
			if (null == item) {
				return null;
			}
			if(false == m_LoadInfo.ContainsKey(item))
			{
				return null;
			}
			LoadInfo info = m_LoadInfo[item];
			
			// Advances an active load one step per update call and clears it when it finishes.
			// With no load running, a new one starts only when the requested name is not empty and
			// differs from the loaded one. For example, after a load is dropped because the
			// request changed, the names still differ, so the next call starts loading the new
			// icon.
			if(null != info.m_LoadProc)
			{
				if(true == info.m_LoadProc.MoveNext()){
					return null;
				}
				
				info.m_LoadProc = null;
			}
			else
			{
				if(info.m_ReqIconName == info.m_LoadedIconName)
				{
					return null;
				}
				if(string.IsNullOrEmpty(info.m_ReqIconName))
				{
					return null;
				}
				
				info.m_LoadProc = LoadIcon(info.m_Category, info.m_ReqIconName, info).AsEnhanced();
				
				return null;
			}

			return null;
		}
		
		private IEnumerator LoadIcon(string category, string iconName, LoadInfo info)
		{
			if(string.IsNullOrEmpty(category) ||
			   string.IsNullOrEmpty(iconName))
			{
				yield break;
			}
			
			// Builds the bundle path from category and icon name, so category Avatar and icon a01
			// give Textures/Icon/Avatar/a01.assetbundle.
			var sb = new StringBuilder();
			sb.Append ("Textures/Icon/");
			sb.Append (category);
			sb.Append ("/");
			sb.Append (iconName);
			sb.Append (".assetbundle");
			
			var co = ResourceLoader.LoadAssetBundlePPF(null, sb.ToString());
			while (co.MoveNext())
			{
				yield return co.Current;
			}
			
			AssetBundleHandleBase ab = co.Current as AssetBundleHandleBase;
			if(null == ab)
			{
				yield break;
			}
			// The item may have received new data while the bundle loaded. If its requested icon
			// changed, this result is dropped.
			if(iconName != info.m_ReqIconName)
			{
				yield break;
			}
			
			co = ab.LoadAssetAsync<Texture2D>(iconName);
			while (co.MoveNext())
				yield return co.Current;
			
			AssetBundleAssetObject asset = co.Current as AssetBundleAssetObject;
			if(null == asset)
			{	
				yield break;
			}
			// Checked again after the texture load for the same reason; only then are the sprite,
			// bundle and loaded name written.
			if(iconName != info.m_ReqIconName)
			{
				yield break;
			}
			
			Texture2D tex = asset.Asset as Texture2D;
			info.m_Image.sprite = Utility.CreateSpriteFromTex2D(tex);
			info.m_LoadedAB     = ab;
			info.m_LoadedIconName  = iconName;

			yield break;
		}



	}
}
