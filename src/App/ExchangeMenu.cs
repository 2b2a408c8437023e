/*
 * Runs a costume exchange menu on the home screen: it lists costumes from the server by part (top,
 * bottom, accessory), lets the player pick one, and trades recycle tickets for it. Awake binds the
 * UI parts and the three tab toggles. Turning a tab on runs SetupListView, which locks input,
 * calls the costume list API, filters the cached m_CostumeList by part and fills the list view.
 * The list view's callbacks keep one LoadInfo per ListItem in m_LoadInfo and stream each row's
 * icon from an asset bundle across frames. Clicking a row records m_SelectAvatarIndex and opens
 * the status window, whose button opens the ticket popup. Using a ticket calls the exchange API,
 * then refreshes user data, updates the ticket labels and shows a result message. SetHomeScene,
 * SetListItemPref and CreateListView must run before a tab is selected, and SetTicketParts and
 * SetupResultPop must run before SetTicketWindow and the popup buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Zenlavan;

namespace App
{
    /// <summary>
    /// MonoBehaviour that owns the exchange menu's list, status window, ticket popup and result
    /// popup, all found by path under this GameObject.
    /// </summary>
    public class ExchangeMenu : MonoBehaviour
    {
        /// <summary>
        /// ボタン操作可能判定
        /// </summary>
        public bool IsInteractable
        {
            // Changes only through SetInteractable, and only once m_UIPartsRoot exists.
            get { return m_IsInteractable; }
        }

        /// <summary>
        /// 下画面のシーン設定
        /// </summary>
        /// <param name="home"></param>
        public void SetHomeScene(Scene.Home home)
        {
            // SetupListView locks and unlocks this scene's input around each reload and does not
            // check it for null, so it must be set before a tab is selected.
            m_HomeScene = home;
        }

        /// <summary>
        /// アバター欠片選択で使用するPref取得
        /// </summary>
        /// <param name="pref"></param>
        public void SetListItemPref(GameObject pref)
        {
            // CreateListView returns without building the list while this prefab is unset.
            m_ListItemPref = pref;
        }

        /// <summary>
        /// チケットリスト取得
        /// </summary>
        /// <param name="go"></param>
        public void SetTicketParts( GameObject go )
        {
            // SetTicketWindow builds each ticket row from this object and returns early while it
            // is null.
            m_TicketParts = go;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Awake()
        {
            // The parts root is added at runtime, and every path lookup in this class goes through
            // it.
            m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();
            // Animation
            var anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Avatar");
            // Each lookup is null-checked, so a missing part leaves its field null and skips the
            // setup that needs it.
            if (null != anm)
            {
                m_MenuAnm = anm;
            }

            // Animation
            anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Avatar/Tab_Anim");
            if (null != anm)
            {
                m_TabAnm = anm;
            }

            // Tab Up
            var toggle = m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Avatar/Tab_List/Button_UP");
            if (null != toggle)
            {
                // The three tab handlers act only when their toggle turns on, so switching tabs
                // does not rebuild the list a second time for the toggle that turns off.
                toggle.onValueChanged.AddListener(OnToggleButtonTop);
            }

            // Tab Down
            toggle = m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Avatar/Tab_List/Button_Down");
            if (null != toggle)
            {
                toggle.onValueChanged.AddListener(OnToggleButtonBtm);
            }

            // Tab Accessory
            toggle = m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Avatar/Tab_List/Button_Item");
            if (null != toggle)
            {
                toggle.onValueChanged.AddListener(OnToggleButtonAcc);
            }

            // Status Window
            m_StatusWindow.m_Go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Avatar/Status");
            if (null != m_StatusWindow.m_Go)
            {
                m_StatusWindow.m_Title = m_UIPartsRoot.FindComponent<Text>("UI_Layout_Avatar/Status/Text_Name");
                m_StatusWindow.m_Content = m_UIPartsRoot.FindComponent<Text>("UI_Layout_Avatar/Status/Text");
                    
                // Button Y
                var btn_y = m_StatusWindow.m_Go.transform.Find("Button_Y");
                if (null != btn_y)
                {
                    // The Y button's own Button is kept so SetStatusWindowInfo can enable it from
                    // the ticket count. The Buttons found under it are wired to
                    // OnStatusWindowSelectButton.
                    m_StatusWindow.m_BtnY = btn_y.GetComponent<Button>();
                    var btns = btn_y.GetComponentsInChildren<Button>();
                    UIUtil.AddEventHandler(btns, OnStatusWindowSelectButton);

                    Text btn_text = m_UIPartsRoot.FindComponent<Text>("UI_Layout_Avatar/Status/Button_Y/Fade/Text");
                    if ( btn_text != null ) {
                        btn_text.text = "交換";
                    }
                }

            }

            // アニメーション設定
            anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_AvatarStatus_Child");
            if ( null != anm )
            {
                // Each trigger is reset and then set again, which clears any pending state of the
                // same trigger before it is fired.
                anm.ResetTrigger("Fade_IN");
                anm.SetTrigger("Fade_IN");
            }

            // アニメーション設定
            anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status");
            if (null != anm)
            {
                anm.ResetTrigger("Ticket");
                anm.SetTrigger("Ticket");
            }

            // 報酬部分非表示化
            GameObject go = m_UIPartsRoot.FindChildGameObject("UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status/Contract");
            if (go != null)
            {
                // The status panel shows the ticket count in place of the Contract block.
                go.SetActive(false);
            }

            // チケット表示化
            go = m_UIPartsRoot.FindChildGameObject("UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status/Ticket");
            if (go != null)
            {
                go.SetActive(true);
            }

            m_AvatarStatusTicketNum = m_UIPartsRoot.FindComponent<Text>("UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status/Ticket/Text_Num");
            if (m_AvatarStatusTicketNum != null)
            {
                // Shows the player's recycle ticket count at startup. ApiExchangeCostumeCBComplete
                // later overwrites it with the count the exchange API returns.
                var data = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
                if (data != null)
                {
                    m_AvatarStatusTicketNum.text = data.PlayerData.recycleTicket.ToString();
                }
            }

            // May find nothing if the home model is not in the scene yet. SetupListView retries
            // when either controller is still null.
            GetMainComponent();

            // The UISpriteList must be on this same GameObject. ItemDataChangedCallback uses it
            // for the rarity and gender sprites.
            m_UISpriteList = gameObject.GetComponent<UISpriteList>();

        }

        public void GetMainComponent()
        {

            // GameObject.Find matches only active objects, so an inactive or missing MainPos
            // leaves both controllers as they were.
            var mainPos = GameObject.Find("HomeModel/MainPos");
            if (mainPos != null)
            {
                m_MainChrModelCtrl = mainPos.GetComponentInChildren<ChrModelCtrl>();
                m_MainAvatarMatCtrl = mainPos.GetComponentInChildren<AvatarMatCtrl>();
            }

        }

        /// <summary>
        /// Listに登録されているアイテムのロード情報の初期化
        /// </summary>
        /// <param name="outInfo"></param>
        /// <param name="item"></param>
        public void SetupLoadInfo(out LoadInfo outInfo, ListItem item)
        {
            // The ListItem overload forwards its GameObject, so list rows and hand-made objects
            // are read the same way.
            SetupLoadInfo(out outInfo, item.gameObject);
        }

        /// <summary>
        /// 手動で生成した各オブジェクトのUI情報の取得
        /// </summary>
        /// <param name="outInfo"></param>
        /// <param name="go"></param>
        public void SetupLoadInfo(out LoadInfo outInfo, GameObject go)
        {
            // outInfo is always created, even on the early return. If Panel_Icon is missing,
            // m_Image, m_Toggle and m_Go stay null, and the click and data callbacks bail out on
            // those nulls.
            outInfo = new LoadInfo();

            // アバター情報
            var gc = go.transform.Find("Fade/Panel_Icon");
            if (null == gc)
            {
                return;
            }

            outInfo.m_Image = gc.GetComponent<Image>();
            outInfo.m_Toggle = go.GetComponent<Toggle>();
            // The cast makes the test use Unity's overloaded equality, so a destroyed sprite
            // counts as null. The first row's icon sprite becomes the placeholder that
            // ReleaseLoadInfo restores, and CreateListView clears it so a new view captures it
            // again.
            if (null == (UnityEngine.Object)m_DefaultSprite) {
                m_DefaultSprite = outInfo.m_Image.sprite;
            }

            gc = go.transform.Find("Fade/Icon_Rare");
            if (null != gc)
            {
                outInfo.m_Rare = gc.GetComponent<Image>();
            }

            gc = go.transform.Find("Fade/CP");
            if (null != gc)
            {
                // The CP and level labels from the shared row prefab are hidden in this list.
                gc.gameObject.SetActive(false);
            }

            gc = go.transform.Find("Fade/Lv");
            if (null != gc) {
                gc.gameObject.SetActive(false);
            }

            // チケット表示
            gc = go.transform.Find("Fade/Present/Text_TicketNum");
            if ( null != gc )
            {
                outInfo.m_Ticket = gc.GetComponent<Text>();
                // The ticket text's parent container is turned on so the exchange cost is visible
                // on each row.
                gc.transform.parent.gameObject.SetActive(true);
            }

            // 性別表示
            gc = go.transform.Find("Fade/Icon_Sex");
            if ( null != gc )
            {
                outInfo.m_GenderIcon = gc.GetComponent<Image>();
            }
            // m_Go is set only when Panel_Icon exists.
            outInfo.m_Go = go;
        }

        /// <summary>
        /// ボタン操作可能化
        /// </summary>
        /// <param name="b"></param>
        public void SetInteractable(bool b)
        {
            // Without the parts root, nothing changes, not even m_IsInteractable.
            if (null == m_UIPartsRoot) { return; }

            m_IsInteractable = b;

            // The same flag is pushed to every Button and every Toggle that ApplyComponentAction
            // reaches through the parts root.
            m_UIPartsRoot.ApplyComponentAction<Button>(comp => {
                (comp as Button).interactable = b;
            });

            m_UIPartsRoot.ApplyComponentAction<Toggle>(comp => {
                (comp as Toggle).interactable = b;
            });

        }

        public void MenuIN()
        {
            // Interactability is applied on every call, but m_IsMenuIn keeps the fade from
            // replaying. For example, two MenuIN calls in a row fire Fade_IN only once.
            SetInteractable(true);
            if (m_IsMenuIn) { return; }
            m_MenuAnm.ResetTrigger("Fade_IN");
            m_MenuAnm.SetTrigger("Fade_IN");
            m_IsMenuIn = true;
        }

        public void MenuOut()
        {
            SetInteractable(false);
            // Mirrors MenuIN: input is always turned off, and the Fade_Out animation plays only if
            // the menu is currently in.
            if (!m_IsMenuIn) { return; }
            m_MenuAnm.ResetTrigger("Fade_Out");
            m_MenuAnm.SetTrigger("Fade_Out");
            m_IsMenuIn = false;
        }

        /// <summary>
        /// タブアニメーションIN
        /// </summary>
        /// <param name="anm"></param>
        public void TabIN(TabAnm anm)
        {
            // The menu becomes interactable even when the tab is already in. Only the animation is
            // skipped in that case.
            SetInteractable(true);
            if (m_IsTabIn) { return; }
            // All five entry triggers are cleared first, so a trigger still pending from an
            // earlier call cannot play a second direction.
            m_TabAnm.ResetTrigger("Fade_IN");
            m_TabAnm.ResetTrigger("UP_IN");
            m_TabAnm.ResetTrigger("Down_IN");
            m_TabAnm.ResetTrigger("Left_IN");
            m_TabAnm.ResetTrigger("Right_IN");
            switch (anm)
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
            // The flag is set even for a value that matches no case, in which case no trigger
            // fires.
            m_IsTabIn = true;
        }

        /// <summary>
        /// タブアニメーションOUT
        /// </summary>
        /// <param name="anm"></param>
        public void TabOut(TabAnm anm)
        {
            // Like TabIN: all exit triggers are cleared, then only the requested one is set, and
            // m_IsTabIn makes repeated calls a no-op apart from the input lock.
            SetInteractable(false);
            if (!m_IsTabIn) { return; }
            m_TabAnm.ResetTrigger("Fade_Out");
            m_TabAnm.ResetTrigger("UP_Out");
            m_TabAnm.ResetTrigger("Down_Out");
            m_TabAnm.ResetTrigger("Left_Out");
            m_TabAnm.ResetTrigger("Right_Out");
            switch (anm)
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

        /// <summary>
        /// アバター欠片リスト作成
        /// </summary>
        public void CreateListView()
        {
            // Built only once. Later calls return early, as do calls made before SetListItemPref
            // or when the scroll view path is missing.
            if (null != m_ListView) { return; }
            if (null == m_ListItemPref) { return; }
            var view = m_UIPartsRoot.FindChildGameObject("UI_Layout_Avatar/Tab_Anim/ScrollView_All/ScrollView");
            if (null == view) { return; }
            // Cleared so SetupLoadInfo captures the placeholder sprite again from the first row of
            // the new view.
            m_DefaultSprite = null;
            var view_rt = view.transform as RectTransform;
            m_ListView = LVUtil.InitListView<ListView>(ListViewBase.Direction.Vertical, view_rt, "AvatarListView", m_ListItemPref);
        }

        /// <summary>
        /// Listの初期化、再構築
        /// </summary>
        private void OnToggleButtonTop(bool b)
        {
            if (b)
            {
                SetupTop();
            }
        }

        /// <summary>
        /// Listの初期化、再構築
        /// </summary>
        private void OnToggleButtonBtm(bool b)
        {
            if (b)
            {
                SetupBtm();
            }
        }

        /// <summary>
        /// Listの初期化、再構築
        /// </summary>
        private void OnToggleButtonAcc(bool b)
        {
            if (b)
            {
                SetupAcc();
            }
        }

        public void SetupTop()
        {
            // Selecting the tab that is already shown does nothing. UpdateList sets NONE first to
            // force a rebuild of the same tab.
            if (m_CurrentMenuList == MenuTypeList.TOP) { return; }
            m_CurrentMenuList = MenuTypeList.TOP;
            // The tab slides out now. cb_end slides it back in after SetupListView has refilled
            // the list.
            TabOut(TabAnm.DOWN);
            var cb_end = new Action(() =>
            {
                TabIN(TabAnm.DOWN);
            });

            // Clearing the selection means no row of the new list comes up checked in
            // ItemDataChangedCallback.
            m_SelectAvatarIndex = string.Empty;

            StartCoroutine(SetupListView(cb_end));

            // The status window belongs to the old selection, so it is hidden until a row of the
            // new list is clicked.
            m_StatusWindow.m_Go.SetActive(false);

        }

        public void SetupBtm()
        {
            if (m_CurrentMenuList == MenuTypeList.BTM) { return; }
            m_CurrentMenuList = MenuTypeList.BTM;
            TabOut(TabAnm.DOWN);
            var cb_end = new Action(() =>
            {
                TabIN(TabAnm.DOWN);
            });

            m_SelectAvatarIndex = string.Empty;

            StartCoroutine(SetupListView(cb_end));

            m_StatusWindow.m_Go.SetActive(false);

        }

        public void SetupAcc()
        {
            // Same steps as SetupTop and SetupBtm, for the accessory part.
            if (m_CurrentMenuList == MenuTypeList.ACC) { return; }
            m_CurrentMenuList = MenuTypeList.ACC;
            TabOut(TabAnm.DOWN);
            var cb_end = new Action(() =>
            {
                TabIN(TabAnm.DOWN);
            });

            m_SelectAvatarIndex = string.Empty;

            StartCoroutine(SetupListView(cb_end));

            m_StatusWindow.m_Go.SetActive(false);

        }

        private IEnumerator SetupListView(Action cbEnd)
        {
            // Without a list view, the coroutine stops here and cbEnd is never called.
            if (null == m_ListView) { yield break; }

            // The model controllers are looked up again in case they were missing when Awake ran.
            if (m_MainChrModelCtrl == null || m_MainAvatarMatCtrl == null)
            {
                GetMainComponent();
            }


            LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();


            // Home scene and menu input stay locked until the list is rebuilt, and both are
            // unlocked again further down.
            m_HomeScene.SetInteractable(false);
            SetInteractable(false);
            // Item data, rows and m_LoadInfo are all cleared together, so InitializeItemCallback
            // builds fresh info for every row and never hits its duplicate-key branch for a reused
            // row.
            m_ListView.RemoveItemDataAll();
            m_ListView.RemoveItemAll();
            m_LoadInfo.Clear();
            // The callbacks are registered again on each rebuild. Every row's data binding, click
            // handling and per-frame icon loading goes through them.
            m_ListView.SetInitializeItemCallback(InitializeItemCallback);
            m_ListView.SetPointerClickCallback(PointerClickCallback);
            m_ListView.SetItemDataChangedCallback(ItemDataChangedCallback);
            m_ListView.SetUpdateItemCallback(UpdateItemCallback);

            // ApiGetCostumeListCBComplete refills m_CostumeList. The API coroutine is stepped here
            // one frame at a time, so the filtering below runs after it has finished.
            App.WebAPI.API_GetCostumeList api = new App.WebAPI.API_GetCostumeList(ApiGetCostumeListCBComplete, ApiGetCostumeListCBError);
            var work = api.CallCoroutine(false);
            while (work.MoveNext())
            {
                yield return null;
            }

            List<AvatarParam> dataList = null;
            // With NONE, dataList stays null and the list is left empty.
            switch (m_CurrentMenuList)
            {
                    // Top
                case MenuTypeList.TOP:
                    dataList = GetAvaterListFromParts(ChrDefine.ePart.TOP);
                    break;

                // Btm
                case MenuTypeList.BTM:
                    dataList = GetAvaterListFromParts(ChrDefine.ePart.BTM);
                    break;

                // Accessory
                case MenuTypeList.ACC:
                    dataList = GetAvaterListFromParts(ChrDefine.ePart.ACC);
                    break;
            }

            if (dataList != null)
            {
                for (int i = 0; i < dataList.Count; ++i)
                {
                    AvatarParam data = dataList[i];

                    if( data == null ) continue;

                    // Keys use the index in the filtered list and skip null entries. For example,
                    // with a null at index 1 the keys are item0 and item2.
                    m_ListView.AddItemData<ListItemData>("item" + i, data);
                }
            }
            m_ListView.RepositionItem();
            // The scroll position is reset to (0, 1) on every rebuild, so a new tab does not keep
            // the old tab's scroll.
            m_ListView.ScrollPosition = new Vector2(0, 1);
            SetInteractable(true);
            m_HomeScene.SetInteractable(true);

            LocalSystem<Scene.NowLoading>.Instance.EndLoading();


            // The callback runs last, after input is unlocked and the loading screen is closed.
            if (cbEnd != null)
            {
                cbEnd();
            }
        }

        /// <summary>
        /// A linear filter over the cached server list. It keeps server order and returns an empty
        /// list, not null, when no costume has the part.
        /// </summary>
        private List<AvatarParam> GetAvaterListFromParts(ChrDefine.ePart part)
        {
            List<AvatarParam> getData = new List<AvatarParam>();

            for (int i = 0; i < m_CostumeList.Count; ++i)
            {
                if (m_CostumeList[i].EPart == part)
                {
                    getData.Add(m_CostumeList[i]);
                }
            }

            return getData;

        }
        /// <summary>
        /// Returns the first costume whose index equals id, or null if none does.
        /// SetResultPopContent relies on that null.
        /// </summary>
        private AvatarParam GetAvaterFromId(string id)
        {
            for (int i = 0; i < m_CostumeList.Count; ++i)
            {
                if (m_CostumeList[i].index == id)
                {
                    return m_CostumeList[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Listに登録されているアイテムの初期化
        /// </summary>
        /// <param name="target"></param>
        /// <param name="cbParams"></param>
        private object InitializeItemCallback(GameObject target, object[] cbParams)
        {
            // cbParams[0] is the row. A row that is not a ListItem is ignored.
            var item = cbParams[0] as ListItem;
            if (null == item) { return null; }
            // A row initialized twice is logged and keeps its existing info.
            if (m_LoadInfo.ContainsKey(item))
            {
                AppDebug.Debug.LogError("ContainsKey : {0}", item.name);
                return null;
            }

            LoadInfo info;
            SetupLoadInfo(out info, item);
            // From here on the row is looked up by its ListItem in every callback.
            m_LoadInfo[item] = info;

            return null;
        }

        /// <summary>
        /// リストのアイテムがクリックされた時
        /// </summary>
        /// <param name="target"></param>
        /// <param name="cbParams"></param>
        /// <returns></returns>
        private object PointerClickCallback(GameObject target, object[] cbParams)
        {
            var item = cbParams[0] as ListItem;
            var itemData = cbParams[1] as ListItemData;
            if (null == item || null == itemData) { return null; }
            // Clicks on rows with no LoadInfo, or with no Toggle, are ignored.
            if (!m_LoadInfo.ContainsKey(item)) { return null; }

            var info = m_LoadInfo[item];
            if (null == info.m_Toggle) { return null; }

            SelectItem(item);
            // The selection is stored by costume index, not by row, so a row reused for other data
            // can still show the right check in ItemDataChangedCallback.
            m_SelectAvatarIndex = info.m_Data.index;

            SetStatusWindowInfo(info.m_Data);

            return null;
        }

        /// <summary>
        /// Works like a radio group: only the clicked row is turned on, and rows with no Toggle are
        /// skipped.
        /// </summary>
        private void SelectItem(ListItem select)
        {
            foreach (var pair in m_LoadInfo)
            {
                if (null == pair.Value.m_Toggle)
                {
                    continue;
                }

                if (pair.Key == select)
                {
                    pair.Value.m_Toggle.isOn = true;
                }
                else
                {
                    pair.Value.m_Toggle.isOn = false;
                }
            }
        }

        /// <summary>
        /// The row goes back to the placeholder sprite. All three load markers are cleared, which
        /// makes UpdateItemCallback load the next requested icon from scratch.
        /// </summary>
        private void ReleaseLoadInfo(LoadInfo info)
        {
            info.m_Image.sprite = m_DefaultSprite;
            info.m_LoadedAB = null;
            info.m_LoadedIconName = null;
            info.m_ReqIconName = null;
        }

        /// <summary>
        /// Listの各アイテムに表示するデータを変更する時
        /// </summary>
        /// <param name="target"></param>
        /// <param name="cbParams"></param>
        /// <returns></returns>
        private object ItemDataChangedCallback(GameObject target, object[] cbParams)
        {
            var item = cbParams[0] as ListItem;
            var itemData = cbParams[1] as ListItemData;
            if (null == item || null == itemData) { return null; }
            if (!m_LoadInfo.ContainsKey(item)) { return null; }

            var info = m_LoadInfo[item];
            // A row without an icon Image cannot show data, so it is left unbound.
            if (null == info.m_Image) { return null; }

            AvatarParam data = itemData.ItemData as AvatarParam;
            if (data == null)
            {
                AppDebug.Debug.Log("Data not found");
                return null;
            }

            info.m_Data = data;

            // The icon is reset only when the requested name changes. A row bound again to a
            // costume with the same icon keeps the sprite it already has.
            var iconName = data.uiIconName;
            // ロードリクエスト
            if (info.m_ReqIconName != iconName)
            {
                ReleaseLoadInfo(info);
                // Setting the request is enough to start loading: UpdateItemCallback sees it
                // differs from m_LoadedIconName on the next update.
                info.m_ReqIconName = iconName;
            }
            
            // Rarity sprites are numbered from zero. For example, rarity 3 uses
            // UI_Parts_AvatarRarity_2.
            info.m_Rare.sprite = m_UISpriteList.Get("UI_Parts_AvatarRarity_" + (data.rarity - 1));
            // exchangeRt is the ticket cost, and SetStatusWindowInfo compares it with the player's
            // recycle tickets.
            info.m_Ticket.text = data.exchangeRt.ToString();
            // Sprite suffixes: BOTH is 1, MALE is 2, FEMALE is 3, and any other value falls back
            // to 0.
            switch (data.EGender)
            {
                case ChrDefine.eGender.BOTH:
                    info.m_GenderIcon.sprite = m_UISpriteList.Get("UI_Menu_Icon_Costume_1");
                    break;
                case ChrDefine.eGender.MALE:
                    info.m_GenderIcon.sprite = m_UISpriteList.Get("UI_Menu_Icon_Costume_2");
                    break;
                case ChrDefine.eGender.FEMALE:
                    info.m_GenderIcon.sprite = m_UISpriteList.Get("UI_Menu_Icon_Costume_3");
                    break;

                default:
                    info.m_GenderIcon.sprite = m_UISpriteList.Get("UI_Menu_Icon_Costume_0");
                    break;
            }

            // Rows are reused for different data, so the check is cleared first and set again only
            // when this costume is the one selected.
            info.m_Toggle.isOn = false;

            if ( !string.IsNullOrEmpty( m_SelectAvatarIndex ) && 
                m_SelectAvatarIndex == data.index )
            {
                info.m_Toggle.isOn = true;
            }

            return null;
        }

        /// <summary>
        /// 各アイテムの更新時
        /// </summary>
        /// <remarks>
        /// 汎用ローダ実行時はこちらに処理を記述したほうが一貫性はありそう
        /// </remarks>
        /// <param name="target"></param>
        /// <param name="cbParams"></param>
        /// <returns></returns>
        private object UpdateItemCallback(GameObject target, object[] cbParams)
        {
            var item = cbParams[0] as ListItem;
            if (null == item) { return null; }
            if (!m_LoadInfo.ContainsKey(item)) { return null; }

            var info = m_LoadInfo[item];

            // Load Procが動いていたら回す
            if (null != info.m_LoadProc)
            {
                if (info.m_LoadProc.MoveNext())
                {
                    return null;
                }
                info.m_LoadProc = null;
            }
            else
            {
                // No new load starts while the requested icon is already loaded or none is
                // requested. For example, request a with nothing loaded starts LoadIcon. After it
                // finishes, both names are a and the row stays idle.
                if (info.m_ReqIconName == info.m_LoadedIconName) { return null; }
                if (string.IsNullOrEmpty(info.m_ReqIconName)) { return null; }
                info.m_LoadProc = LoadIcon(info.m_ReqIconName, info).AsEnhanced();
            }

            return null;
        }

        /// <summary>
        /// アイコン読み込み
        /// </summary>
        /// <param name="iconName"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private IEnumerator LoadIcon(string iconName, LoadInfo info)
        {
            // The bundle path is built from the icon name, and the same name is used for the
            // texture asset inside the bundle.
            var path = "Textures/Icon/Avatar/" + iconName + ".assetbundle";
            var coroutine = ResourceLoader.LoadAssetBundlePPF(null, path);
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }
            var handle = coroutine.Current as AssetBundleHandleBase;
            // The load is dropped if the bundle did not load, or if the row asked for a different
            // icon during loading. A reused row therefore never receives a stale icon, and the new
            // request is picked up because m_LoadedIconName did not change.
            if (null == handle || iconName != info.m_ReqIconName) { yield break; }

            coroutine = handle.LoadAssetAsync<Texture2D>(iconName);
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }
            var asset = coroutine.Current as AssetBundleAssetObject;
            // The same check is repeated after the asset load, since the request can change during
            // either wait.
            if (null == asset || iconName != info.m_ReqIconName) { yield break; }

            var tex = asset.Asset as Texture2D;
            info.m_Image.sprite = Utility.CreateSpriteFromTex2D(tex);
            info.m_LoadedAB = handle;
            // Marking the name as loaded is what stops UpdateItemCallback from starting the load
            // again.
            info.m_LoadedIconName = iconName;
        }
        #region Avatar Status

        private void SetStatusWindowInfo(AvatarParam data)
        {
            // Nothing is shown unless both text fields were found in Awake and data is present.
            if (null == m_StatusWindow.m_Title || null == m_StatusWindow.m_Content) { return; }

            if ( data == null ) { return; }

            m_StatusWindow.m_Title.text = data.avatarName;
            m_StatusWindow.m_Content.text = data.avatarName;


            // 交換ボタン押せるか判定
            var plData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();

            // The button is enabled when the cost is no greater than the tickets held. For
            // example, a cost of 5 with 5 tickets enables it, and with 4 tickets disables it.
            if ( data.exchangeRt <= plData.PlayerData.recycleTicket )
            {
                m_StatusWindow.m_BtnY.interactable = true;
            }
            else
            {
                m_StatusWindow.m_BtnY.interactable = false;
            }

            m_StatusWindow.m_Go.SetActive(true);
        }

        /// <summary>
        /// Hides the status window and opens the popup in its TicketList state, where UseTicket
        /// runs from the ticket row's button.
        /// </summary>
        private object OnStatusWindowSelectButton(GameObject target, object[] cbParams)
        {
            m_StatusWindow.m_Go.SetActive(false);
            SetResultPopAnim( "TicketList" );

            m_ResultPopAnim.ResetTrigger("IN");
            m_ResultPopAnim.SetTrigger("IN");

            return null;
        }

        /// <summary>
        /// Binds the popup's animators, ticket scroll view, message text, icon and buttons. The
        /// status button and both popup buttons use m_ResultPopAnim from here, and SetTicketWindow
        /// needs m_TicketScrollView.
        /// </summary>
        public void SetupResultPop(GameObject go)
        {
            var tf = go.transform.Find("UI_Layout_POP_Default");
            if (tf != null)
            {
                m_ResultPopAnim = tf.GetComponent<Animator>();
            }

            tf = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character");
            if (tf != null)
            {
                m_ResultPopPartsAnim = tf.GetComponent<Animator>();
                // The popup starts in its ticket list state.
                SetResultPopAnim("TicketList");
            }

            tf = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/TicketList/Ticket/ScrollView_All/ScrollView");
            if (tf != null)
            {
                m_TicketScrollView = tf.gameObject;
            }

            tf = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/TicketList/Ticket");
            if (tf != null)
            {
                var anim = tf.GetComponent<Animator>();
                if ( anim != null )
                {
                    anim.ResetTrigger("Default");
                    anim.SetTrigger("Default");
                }
            }

            tf = go.transform.Find("UI_Layout_POP_Default/Window/Button_N");
            if (tf != null)
            {
                Button[] btns = tf.gameObject.GetComponentsInChildren<Button>();
                // Both the close button and the OK button only play the popup's Out animation.
                UIUtil.AddEventHandler(btns, OnResultPopCloseButton);
            }

            tf = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/AvatarIcon/Text");
            if (tf != null)
            {
                m_ResultPopContent = tf.GetComponent<Text>();
            }

            tf = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/AvatarIcon/Panel_Icon");
            if (tf != null)
            {
                m_ResultPopIcon = tf.GetComponent<Image>();
            }

            tf = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/AvatarIcon/Button_Y_Child");
            if (tf != null)
            {
                Button[] btns = tf.gameObject.GetComponentsInChildren<Button>();
                UIUtil.AddEventHandler(btns, OnResultPopOKButton);
            }
        }

        private object OnResultPopCloseButton(GameObject target, object[] cbParams)
        {
            m_ResultPopAnim.ResetTrigger("Out");
            m_ResultPopAnim.SetTrigger("Out");

            return null;
        }

        /// <summary>
        /// Does nothing when the popup's character animator was not found.
        /// </summary>
        private void SetResultPopAnim(string param)
        {
            if (m_ResultPopPartsAnim != null)
            {
                m_ResultPopPartsAnim.ResetTrigger(param);
                m_ResultPopPartsAnim.SetTrigger(param);
            }
        }

        private void SetResultPopContent()
        {
            // A result is shown only while a costume is selected and its index is still in
            // m_CostumeList.
            if (string.IsNullOrEmpty(m_SelectAvatarIndex)) { return; }
            var avaterParam = GetAvaterFromId(m_SelectAvatarIndex);

            if (avaterParam == null) { return; }

            // Each result gets a fresh LoadInfo that points at the popup icon, so LoadIcon can be
            // reused without touching any list row.
            m_ResultCostume = new LoadInfo();
            m_ResultCostume.m_Data = avaterParam;
            m_ResultCostume.m_ReqIconName = avaterParam.uiIconName;
            m_ResultCostume.m_Image = m_ResultPopIcon;

            // The icon loads in the background. The message below is set right away.
            StartCoroutine(LoadResultPopIcon());

            // m_UseTicketName comes from UseTicket, and the cost and name come from the selected
            // costume.
            m_ResultPopContent.text = m_UseTicketName + " を\n"
                                        + m_ResultCostume.m_Data.exchangeRt + " 枚使って\n"
                                        + m_ResultCostume.m_Data.avatarName + " を入手しました。\n"
                                        + "受け取りBOXに送られます。";

            // Switches the popup from the ticket list to the costume result.
            SetResultPopAnim("AvatarIcon");
        }

        private IEnumerator LoadResultPopIcon()
        {
            // LoadIcon checks its name against this LoadInfo's request, which nothing else
            // changes. The load therefore fails only when the bundle or texture is missing.
            m_ResultCostume.m_LoadProc = LoadIcon(m_ResultCostume.m_ReqIconName, m_ResultCostume).AsEnhanced();
            while ( m_ResultCostume.m_LoadProc.MoveNext() )
            {
                yield return m_ResultCostume.m_LoadProc.Current;
            }
        }


        private object OnResultPopOKButton(GameObject target, object[] cbParams)
        {
            m_ResultPopAnim.ResetTrigger("Out");
            m_ResultPopAnim.SetTrigger("Out");

            return null;
        }
        #endregion

        /// <summary>
        /// Setting NONE gets past the same-tab guard in SetupTop, SetupBtm and SetupAcc, so the
        /// current tab is rebuilt. With NONE current, nothing happens.
        /// </summary>
        private void UpdateList()
        {
            switch (m_CurrentMenuList)
            {
                // Top
                case MenuTypeList.TOP:
                    m_CurrentMenuList = MenuTypeList.NONE;
                    SetupTop();
                    break;
                
                // Btm
                case MenuTypeList.BTM:
                    m_CurrentMenuList = MenuTypeList.NONE;
                    SetupBtm();
                    break;

                // Accessory
                case MenuTypeList.ACC:
                    m_CurrentMenuList = MenuTypeList.NONE;
                    SetupAcc();
                    break;
            }
        }


        #region Tickets

        /// <summary>
        /// Returns early until SetTicketParts and SetupResultPop have supplied the row object and
        /// scroll view. Otherwise it creates the ticket list view and fills it again on each call.
        /// </summary>
        public void SetTicketWindow()
        {
            if (m_TicketParts == null) { return; }
            if ( m_TicketScrollView == null ) { return; }

            var view_rt = m_TicketScrollView.transform as RectTransform;
            m_TicketListView = LVUtil.InitListView<ListView>(ListViewBase.Direction.Vertical, view_rt, "TicketListView", m_TicketParts);

            m_TicketListView.RemoveItemDataAll();
            m_TicketListView.RemoveItemAll();

            m_TicketListView.SetInitializeItemCallback(TicketInitializeItemCallback);
            m_TicketListView.SetItemDataChangedCallback(TicketItemDataChangedCallback);

            // リサイクルチケット追加
            m_TicketListView.AddItemData<ListItemData>("recycleTicket", eTicketType.RECYCLE);

            m_TicketListView.RepositionItem();
            m_TicketListView.ScrollPosition = new Vector2(0, 1);
        }

        public void SetupTicket(out TicketInfo outInfo, GameObject go)
        {
            // As in SetupLoadInfo, outInfo always exists, but without Panel_Icon every field stays
            // null and TicketItemDataChangedCallback skips the row.
            outInfo = new TicketInfo();

            // チケット情報
            var gc = go.transform.Find("Panel_Icon");
            if (null == gc)
            {
                return;
            }

            outInfo.m_Image = gc.GetComponent<Image>();

            gc = go.transform.Find("Text_Num");
            if (null != gc)
            {
                outInfo.m_TicketNum = gc.GetComponent<Text>();
            }

            gc = go.transform.Find("Text_Title");
            if (null != gc)
            {
                outInfo.m_TicketTitle = gc.GetComponent<Text>();
            }

            gc = go.transform.Find("Text_Mess");
            if (null != gc)
            {
                outInfo.m_TicketContent = gc.GetComponent<Text>();
            }

            gc = go.transform.Find("Button_Y");
            if (null != gc)
            {
                outInfo.m_UseButton = gc.GetComponent<Button>();
            }
        }

        private object TicketInitializeItemCallback(GameObject target, object[] cbParams)
        {
            AppDebug.Debug.Log("TicketInitializeItemCallback");

            var item = cbParams[0] as ListItem;

            // A row seen again is logged, and its existing ticket info is kept.
            if ( m_TicketInfoDic.ContainsKey(item) )
            {
                AppDebug.Debug.LogError("ContainsKey : {0}", item.name);
                return null;
            }

            TicketInfo info;
            SetupTicket(out info, item.gameObject);
            m_TicketInfoDic[item] = info;

            return null;
        }

        public void SetTicketInfoParam(TicketInfo info)
        {
            // Only the recycle ticket has a case. Its count and texts are filled from the current
            // player data.
            switch (info.m_TicketType)
            {
                // リサイクルチケット
                case eTicketType.RECYCLE:
                    var data = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
                    if (data != null)
                    {
                        info.m_TicketNum.text = "X " + data.PlayerData.recycleTicket.ToString();
                    }
                    info.m_TicketTitle.text = "リサイクルチケット";
                    info.m_TicketContent.text = "リサイクルチケットです。";
                    break;
            }

            // SetTicketInfoParam runs on every data change and on each UpdateTicketInfo. The flag
            // keeps the use button from getting a second handler, which would run UseTicket twice
            // per click.
            if ( !info.m_IsBtnEventSet )
            {
                Button[] btns = new Button[] { info.m_UseButton };
                // The ticket type rides along as cbParams[0] to OnUseTicketButton.
                object[] param = new object[]{info.m_TicketType};
                UIUtil.AddEventHandler(btns, OnUseTicketButton, param);
                info.m_IsBtnEventSet = true;
            }
        }

        public object OnUseTicketButton(GameObject target, object[] cbParams)
        {
            // Unboxes the type passed when the handler was attached in SetTicketInfoParam.
            var type = (eTicketType)cbParams[0];
            
            UseTicket(type);

            return null;
        }

        private void UseTicket( eTicketType type )
        {
            // With no costume selected, the request is only logged: no loading screen opens and no
            // API call is made.
            if ( string.IsNullOrEmpty(m_SelectAvatarIndex) )
            {
                AppDebug.Debug.LogError("select avatar index is empty");
                return;
            }

            // This loading screen is closed in ApiExchangeCostumeCBComplete.
            LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();


            switch (type)
            {
                case eTicketType.RECYCLE:
                    // Stored for the result message built in SetResultPopContent.
                    m_UseTicketName = "リサイクルチケット";
                    // 交換処理
                    StartCoroutine(ExchangeCostume());
                    break;
            }
        }

        private void UpdateTicketInfo()
        {
            // Refreshes the count and texts of every ticket row after user data changes.
            foreach (var pair in m_TicketInfoDic)
            {
                SetTicketInfoParam(pair.Value);
            }
        }

        private object TicketPointerClickCallback(GameObject target, object[] cbParams)
        {
            var item = cbParams[0] as ListItem;
            var itemData = cbParams[1] as ListItemData;
            if (null == item || null == itemData) { return null; }

            // Unboxes the row's data as the ticket type, as TicketItemDataChangedCallback does.
            UseTicket((eTicketType)itemData.ItemData);

            return null;
        }

        private object TicketItemDataChangedCallback(GameObject target, object[] cbParams)
        {
            var item = cbParams[0] as ListItem;
            var itemData = cbParams[1] as ListItemData;
            if (null == item || null == itemData) { return null; }
            if (!m_TicketInfoDic.ContainsKey(item)) { return null; }

            var info = m_TicketInfoDic[item];
            if (null == info.m_Image) { return null; }

            // The type must be stored before SetTicketInfoParam, which chooses its texts by it.
            info.m_TicketType = (eTicketType)itemData.ItemData;

            SetTicketInfoParam(info);

            return null;
        }

        #endregion

        private IEnumerator UpdateUserData()
        {
            // Runs the user data manager's serializer for the Player flag to the end, passing each
            // step through to the caller.
            var work1 = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)(UserDataManager.ENEED_UPDATE.Player), false).GetEnumerator();
            while (work1.MoveNext())
            {
                yield return work1.Current;
            }

            // Runs after the refresh so the ticket rows show the updated recycle ticket count.
            UpdateTicketInfo();
        }

        #region API

        private void ApiGetCostumeListCBComplete(string result_info, int result_code, App.WebAPI.API_GetCostumeList.ResultList result)
        {
            // The cache is cleared first, so a null result leaves the list empty instead of stale.
            m_CostumeList.Clear();
            
            if (result == null)
            {
                AppDebug.Debug.LogWarning("CostumeList is null");
                return;
            }

            // Copies the server list in order. GetAvaterListFromParts and GetAvaterFromId read
            // only this cache.
            for (int i = 0; i < result.dataList.Length; ++i)
            {
                m_CostumeList.Add(result.dataList[i]);
            }
        }
        /// <summary>
        /// Returns no enumerator, so the API runs nothing extra on error.
        /// </summary>
        private Zenlavan.EnhancedEnumerator ApiGetCostumeListCBError(string result_info, int result_code)
        {
            return null;
        }

        public IEnumerator ExchangeCostume()
        {
            // The exchange targets the costume selected at the moment the coroutine starts.
            App.WebAPI.API_ExchangeCostume api = new App.WebAPI.API_ExchangeCostume(m_SelectAvatarIndex, ApiExchangeCostumeCBComplete, ApiExchangeCostumeCBError);
            var work = api.CallCoroutine(false);
            while (work.MoveNext())
            {
                yield return work.Current;
            }
        }

        private void ApiExchangeCostumeCBComplete(string result_info, int result_code, App.WebAPI.API_ExchangeCostume.ResultList result)
        {
            // Player and avatar data are both marked as needing an update before UpdateUserData
            // starts its refresh.
            SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)(UserDataManager.ENEED_UPDATE.Player));
            SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)(UserDataManager.ENEED_UPDATE.Avatar));

            StartCoroutine( UpdateUserData() );


            // The status label takes the ticket count from the exchange response right away,
            // without waiting for the data refresh.
            m_AvatarStatusTicketNum.text = result.dataList.recycleTicket.ToString();

            // Fills the result popup with the costume still selected and switches the popup to
            // that view.
            SetResultPopContent();


            LocalSystem<Scene.NowLoading>.Instance.EndLoading();
        }

        private Zenlavan.EnhancedEnumerator ApiExchangeCostumeCBError(string result_info, int result_code)
        {
            return null;
        }
        #endregion
        /// <summary>
        /// Each value chooses one pair of Animator triggers: for example, UP plays UP_IN or UP_Out,
        /// and FADE plays Fade_IN or Fade_Out.
        /// </summary>
        public enum TabAnm
        {
            FADE,
            UP,
            DOWN,
            LEFT,
            RIGHT,
        }

        /// <summary>
        /// アバター欠片情報
        /// </summary>
        [Serializable]
        public class LoadInfo
        {
            public AssetBundleHandleBase m_LoadedAB;
            /// <summary>
            /// Non-null while an icon load is running. UpdateItemCallback advances it and clears it
            /// when it finishes.
            /// </summary>
            public EnhancedEnumerator m_LoadProc;

            public Image m_Image;
            public Toggle m_Toggle;
            /// <summary>
            /// The icon the row should show. It differs from m_LoadedIconName while a load is
            /// pending or running.
            /// </summary>
            public string m_ReqIconName;
            public string m_LoadedIconName;

            public Image m_Rare;
            public Text m_Ticket;
            public Image m_GenderIcon;

            public GameObject m_Go;

            /// <summary>
            /// The costume bound to the row, set in ItemDataChangedCallback and read on click.
            /// </summary>
            public AvatarParam m_Data;
        }

        /// <summary>
        /// The status window's root and the parts found under it in Awake.
        /// </summary>
        private class StatusWindow
        {
            public GameObject m_Go;
            public Text m_Title;
            public Text m_Content;
            public Button m_BtnY;
        }

        //-----------------------------------------------------------------

        private enum MenuTypeList
        {
            /// <summary>
            /// The field's default, so the first tab selected always passes the same-tab guard.
            /// </summary>
            NONE = 0,

            TOP,
            BTM,
            ACC,
        }

        public enum eTicketType
        {
            RECYCLE = 0
        }

        public class TicketInfo
        {
            public AssetBundleHandleBase m_LoadedAB;
            public EnhancedEnumerator m_LoadProc;

            public Image m_Image;
            public string m_ReqIconName;
            public string m_LoadedIconName;
            public Text m_TicketNum;
            public Text m_TicketTitle;
            public Text m_TicketContent;
            public Button m_UseButton;
            public eTicketType m_TicketType;
            /// <summary>
            /// Set once the use button has its handler, so SetTicketInfoParam attaches it only
            /// once.
            /// </summary>
            public bool m_IsBtnEventSet;
        }

        //-----------------------------------------------------------------

        private UIPartsRoot m_UIPartsRoot;
        private bool m_IsInteractable;
        private Scene.Home m_HomeScene;
        private bool m_IsMenuIn;
        private bool m_IsTabIn;
        private Animator m_MenuAnm;
        private Animator m_TabAnm;
        private ListView m_ListView;
        private GameObject m_ListItemPref;

        /// <summary>
        /// An empty string means no costume is selected, and UseTicket and SetResultPopContent
        /// check for it.
        /// </summary>
        private string m_SelectAvatarIndex = string.Empty;
        private StatusWindow m_StatusWindow = new StatusWindow();

        /// <summary>
        /// The placeholder icon captured from the first row, restored by ReleaseLoadInfo.
        /// </summary>
        private Sprite m_DefaultSprite;

        private Animator m_ResultPopAnim;
        private Animator m_ResultPopPartsAnim;
        private Text m_ResultPopContent;
        private Image m_ResultPopIcon;
        /// <summary>
        /// The LoadInfo of the latest exchange result, used only by the result popup's icon load.
        /// </summary>
        private LoadInfo m_ResultCostume;

        /// <summary>
        /// The tab currently listed. The Setup methods compare with it, and SetupListView filters
        /// by it.
        /// </summary>
        private MenuTypeList m_CurrentMenuList;
        
        private ChrModelCtrl m_MainChrModelCtrl;
        private AvatarMatCtrl m_MainAvatarMatCtrl;
        /// <summary>
        /// One entry per list row, keyed by the reused ListItem, and cleared on each rebuild.
        /// </summary>
        private Dictionary<ListItem, LoadInfo> m_LoadInfo = new Dictionary<ListItem, LoadInfo>();

        private Text m_AvatarStatusTicketNum;

        private GameObject m_TicketParts;
        private GameObject m_TicketScrollView;
        private ListView m_TicketListView;
        /// <summary>
        /// One entry per ticket row. It is never cleared in the code shown, so UpdateTicketInfo
        /// refreshes every entry it holds.
        /// </summary>
        private Dictionary<ListItem, TicketInfo> m_TicketInfoDic = new Dictionary<ListItem, TicketInfo>();
        private string m_UseTicketName = string.Empty;

        private UISpriteList m_UISpriteList;

        /// <summary>
        /// Server costume list, refilled by each costume list API call and read by the filter and
        /// lookup helpers.
        /// </summary>
        private List<AvatarParam> m_CostumeList = new List<AvatarParam>();
    }
}
