/*
 * Builds and runs a shop screen whose listings come from one server shop-list call, then keeps a
 * live countdown until the shop contents change. Awake looks up fixed slot objects and tab toggles
 * once, and CreateListView starts the SetupListView coroutine. That coroutine clears m_ShopData,
 * calls the API (whose completion callback fills m_ShopData), downloads banner textures and then
 * fills each section's slots from the same m_ShopData. Update drives UpdateShopChange every frame,
 * and once a deadline passes it shows a dialog that sends the player home. Calls from the home and
 * shop scenes are expected before use, because the coroutine, dialogs and buy handlers dereference
 * m_HomeScene and m_MainScene.
 */
using UnityEngine;
using System.Collections;
using Zenlavan.WebAPI;
using System.Collections.Generic;
using System;
using App.WebAPI;
using Zenlavan;
using App.Scene;
using UnityEngine.UI;
using AppDebug;
using Debug = AppDebug.Debug;

namespace App
{
    /// <summary>
    /// MonoBehaviour on the shop layout root that owns the slot lists, the fetched shop data and
    /// the countdown state shared by the setup methods and Update.
    /// </summary>
    public class ShopMenu : MonoBehaviour
    {
        #region private property
        /// <summary>
        /// Created in Awake and used for every path lookup and for bulk enabling or disabling of
        /// buttons and toggles; SetInteractable does nothing while it is still null.
        /// </summary>
        private UIPartsRoot m_UIPartsRoot;
        /// <summary>
        /// Mirrors the last value passed to SetInteractable once the UI root exists; exposed
        /// read-only through IsInteractable.
        /// </summary>
        bool m_IsInteractable;
        Scene.ShopMain m_MainScene;
        Scene.Home m_HomeScene;
        /// <summary>
        /// Tracks whether the fade-in trigger was last fired, so MenuIN and MenuOut fire their
        /// animator triggers only on a real state change.
        /// </summary>
        bool m_IsMenuIn = false;
        private Animator m_MenuAnm;
        /// <summary>
        /// Row prefab set from outside through SetListItemPref; each setup method clones it into a
        /// slot, and with no prefab the slot is shown but left empty.
        /// </summary>
        private GameObject m_ListItemPref;
        /// <summary>
        /// Common prefix of the slot paths under the shop layout; the tab toggles in Awake use
        /// their own full paths instead.
        /// </summary>
        private string Path = "UI_Layout_Shop/Tab_All/";
        /// <summary>
        /// Each of these lists holds the fixed slots found in Awake, in path order, so element i
        /// shows entry i of the matching server array and slots beyond the array are hidden.
        /// </summary>
        private List<GameObject> m_UnitsGoList = new List<GameObject>();
        private List<GameObject> m_CaseGoList = new List<GameObject>();
        private List<GameObject> m_GemGoList = new List<GameObject>();
        private List<GameObject> m_TcGoList = new List<GameObject>();
        private List<GameObject> m_TicketGoList = new List<GameObject>();
        private List<GameObject> m_ItemGoList = new List<GameObject>();
        /// <summary>
        /// Tab toggles in the order Awake found them; SetMenuPage indexes this list with the Menu
        /// enum value, so the mapping holds when all four toggles were found.
        /// </summary>
        private List<Toggle> m_MenuToggles = new List<Toggle>();
        /// <summary>
        /// Result of the latest shop-list call; null before the first load, during a reload and
        /// after a failed call, and UpdateShopChange stops doing anything while it is null.
        /// </summary>
        private API_GetShopList.ResultList m_ShopData = null;
        /// <summary>
        /// Parent of the two m_ItemGoList slots; the pick-up section shows or hides it depending on
        /// whether the server sent pick-up entries.
        /// </summary>
        private GameObject m_ChoiceRootGo;
        /// <summary>
        /// Hidden template for one gacha banner group; SetupGachaSale clones it per group and keeps
        /// the template itself among its siblings.
        /// </summary>
        private GameObject m_GachaBaseGo;
        private TimeSpan m_RemainTime;	// 商品変更までの時間
        private TimeSpan m_CaseRemainTime;	// 特価品終了までの時間
        private DateTime m_CaseDateTime;	// 特価品終了
        /// <summary>
        /// バナー用動的テクスチャ
        /// </summary>
        private DLTextures m_DLTexture = new DLTextures();
        /// <summary>
        /// Set while SetupListView runs, so a second CreateListView or a re-entered coroutine
        /// returns at once instead of starting a parallel load.
        /// </summary>
        private bool m_IsInitList = false;
		/// <summary>
		/// Set when the shop-change dialog is shown, which stops Update from calling
		/// UpdateShopChange and so from opening the dialog again every frame.
		/// </summary>
		private bool m_IsStopUpdateUnit = false;
        #endregion
        #region public property
        /// <summary>
        /// 操作が可能な状態か
        /// </summary>
        public bool IsInteractable
        {
            // Reflects only what SetInteractable last set; it is not read back from the Button or
            // Toggle components.
            get { return m_IsInteractable; }
        }
        #endregion
        #region public method
        /// <summary>
        /// Values match the positions in m_MenuToggles, for example GACHA (1) selects the second
        /// toggle that Awake added.
        /// </summary>
        public enum Menu
        {
            UNIT_CASE = 0,
            GACHA,
            BBALL,
            TC_ITEM,
        }
        #endregion

        #region SubClass
        public enum TabAnm
        {
            FADE = 0,
            UP,
            DOWN,
            LEFT,
            RIGHT,
        }
        #endregion

        /// <summary>
        /// Needed before a list is built: the coroutine, the buy handlers and the countdown all
        /// call into this scene.
        /// </summary>
        public void SetMainScene(Scene.ShopMain main)
        {
            m_MainScene = main;
        }

        /// <summary>
        /// Needed before a list is built: loading, header, interaction and the return home all go
        /// through this scene.
        /// </summary>
        public void SetHomeScene(Scene.Home home)
        {
            m_HomeScene = home;
        }

        public void SetListItemPref(GameObject pref)
        {
            m_ListItemPref = pref;
        }

        //--------------------------------
        // Unity IF
        //--------------------------------
        void Awake()
        {
            //--- UI ---
            m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();

            // The animator is optional here, but MenuIN and MenuOut call it without a check, so
            // the layout is expected to contain it.
            Animator anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Shop");
            if (null != anm)
            {
                m_MenuAnm = anm;
            }


            // Every slot lookup below adds only what it finds, so a missing object makes its list
            // shorter and the setup methods simply show fewer entries.
            GameObject unitPoint = m_UIPartsRoot.FindChildGameObject(Path + "Choice/Group/Unit/List_Unit/Mask/Position/Point_01");
            if (null != unitPoint)
            {
                m_UnitsGoList.Add(unitPoint);
            }
            unitPoint = m_UIPartsRoot.FindChildGameObject(Path + "Choice/Group/Unit/List_Unit/Mask/Position/Point_02");
            if (null != unitPoint)
            {
                m_UnitsGoList.Add(unitPoint);
            }
            unitPoint = m_UIPartsRoot.FindChildGameObject(Path + "Choice/Group/Unit/List_Unit/Mask/Position/Point_03");
            if (null != unitPoint)
            {
                m_UnitsGoList.Add(unitPoint);
            }


            // Case slots sit in the same unit list, after the three unit positions.
            GameObject casePoint = m_UIPartsRoot.FindChildGameObject(Path + "Choice/Group/Unit/List_Unit/Point_04");
            if (null != casePoint)
            {
                m_CaseGoList.Add(casePoint);
            }
            casePoint = m_UIPartsRoot.FindChildGameObject(Path + "Choice/Group/Unit/List_Unit/Point_05");
            if (null != casePoint)
            {
                m_CaseGoList.Add(casePoint);
            }
            casePoint = m_UIPartsRoot.FindChildGameObject(Path + "Choice/Group/Unit/List_Unit/Point_06");
            if (null != casePoint)
            {
                m_CaseGoList.Add(casePoint);
            }
            //gachaBasePoint 非アクティブ
            m_GachaBaseGo = m_UIPartsRoot.FindChildGameObject(Path + "Avatar/Group/Banner");
            // The template stays inactive; only its clones are made visible in SetupGachaSale.
            m_GachaBaseGo.SetActive(false);

            GameObject gem1Point = m_UIPartsRoot.FindChildGameObject(Path + "Charges1/List_Choice/Point_01");
            if (null != gem1Point)
            {
                m_GemGoList.Add(gem1Point);
            }
            gem1Point = m_UIPartsRoot.FindChildGameObject(Path + "Charges1/List_Choice/Point_02");
            if (null != gem1Point)
            {
                m_GemGoList.Add(gem1Point);
            }
            gem1Point = m_UIPartsRoot.FindChildGameObject(Path + "Charges1/List_Choice/Point_03");
            if (null != gem1Point)
            {
                m_GemGoList.Add(gem1Point);
            }
            gem1Point = m_UIPartsRoot.FindChildGameObject(Path + "Charges1/List_Choice/Point_04");
            if (null != gem1Point)
            {
                m_GemGoList.Add(gem1Point);
            }
            gem1Point = m_UIPartsRoot.FindChildGameObject(Path + "Charges1/List_Choice/Point_05");
            if (null != gem1Point)
            {
                m_GemGoList.Add(gem1Point);
            }
            gem1Point = m_UIPartsRoot.FindChildGameObject(Path + "Charges1/List_Choice/Point_06");
            if (null != gem1Point)
            {
                m_GemGoList.Add(gem1Point);
            }
            GameObject tcPoint = m_UIPartsRoot.FindChildGameObject(Path + "Charges2/List_TC/Point_01");
            if (null != tcPoint)
            {
                m_TcGoList.Add(tcPoint);
            }
            tcPoint = m_UIPartsRoot.FindChildGameObject(Path + "Charges2/List_TC/Point_02");
            if (null != tcPoint)
            {
                m_TcGoList.Add(tcPoint);
            }
            tcPoint = m_UIPartsRoot.FindChildGameObject(Path + "Charges2/List_TC/Point_03");
            if (null != tcPoint)
            {
                m_TcGoList.Add(tcPoint);
            }
            GameObject ticketPoint = m_UIPartsRoot.FindChildGameObject(Path + "Charges2/List_Ticket/Point_01");
            if (null != ticketPoint)
            {
                m_TicketGoList.Add(ticketPoint);
            }
            ticketPoint = m_UIPartsRoot.FindChildGameObject(Path + "Charges2/List_Ticket/Point_02");
            if (null != ticketPoint)
            {
                m_TicketGoList.Add(ticketPoint);
            }
            ticketPoint = m_UIPartsRoot.FindChildGameObject(Path + "Charges2/List_Ticket/Point_03");
            if (null != ticketPoint)
            {
                m_TicketGoList.Add(ticketPoint);
            }

            // Shared parent of the pick-up slots below, toggled as a whole by SetupPickUpCaseSale.
            m_ChoiceRootGo = m_UIPartsRoot.FindChildGameObject(Path + "Choice/Group/Choice");

            GameObject itemPoint1 = m_UIPartsRoot.FindChildGameObject(Path + "Choice/Group/Choice/List_Choice/Point_01");
            if (null != itemPoint1)
            {
                m_ItemGoList.Add(itemPoint1);
            }

            GameObject itemPoint2 = m_UIPartsRoot.FindChildGameObject(Path + "Choice/Group/Choice/List_Choice/Point_02");
            if (null != itemPoint2)
            {
                m_ItemGoList.Add(itemPoint2);
            }

            // The four toggles are added in the same order as the Menu enum so that SetMenuPage
            // can index them by its value.
            Toggle unitCaseToggle = m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Shop/Tab_List/Button_Choice");
            if (null != unitCaseToggle)
            {
                m_MenuToggles.Add(unitCaseToggle);
            }
            Toggle gachaToggle = m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Shop/Tab_List/Button_Banner");
            if (null != gachaToggle)
            {
                m_MenuToggles.Add(gachaToggle);
            }
            Toggle bBallToggle = m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Shop/Tab_List/Button_Charges1");
            if (null != bBallToggle)
            {
                m_MenuToggles.Add(bBallToggle);
            }
            Toggle tcItemToggle = m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Shop/Tab_List/Button_Charges2");
            if (null != tcItemToggle)
            {
                m_MenuToggles.Add(tcItemToggle);
            }
        }
        /// <summary>
        /// Runs the countdown every frame until the shop-change dialog has been raised.
        /// </summary>
        void Update()
        {
			if( !m_IsStopUpdateUnit ) {
	            UpdateShopChange();
			}
        }
        /// <summary>
        /// Applies one flag to all Button and Toggle components reached through the UI root; calls
        /// made before Awake has created the root are ignored and do not change m_IsInteractable.
        /// </summary>
        public void SetInteractable(bool b)
        {
            if (null == m_UIPartsRoot)
            {
                return;
            }
            m_IsInteractable = b;

            m_UIPartsRoot.ApplyComponentAction<Button>(
                delegate (Behaviour comp)
                {
                    (comp as Button).interactable = b;
                }
            , false, true);

            m_UIPartsRoot.ApplyComponentAction<Toggle>(
                delegate (Behaviour comp)
                {
                    (comp as Toggle).interactable = b;
                }
            , false, true);
        }
        /// <summary>
        /// メニューを開く
        /// </summary>
        public void MenuIN()
        {
            // Input is enabled even when the menu is already in, so a later call can restore
            // interaction without replaying the animation.
            SetInteractable(true);

            // Repeated calls do not retrigger the fade-in.
            if (true == m_IsMenuIn)
            {
                return;
            }

            // Clearing the trigger first leaves only this one request pending on the animator.
            m_MenuAnm.ResetTrigger("Fade_IN");
            m_MenuAnm.SetTrigger("Fade_IN");

            m_IsMenuIn = true;
        }
        /// <summary>
        /// メニューを閉じる
        /// </summary>
        public void MenuOut()
        {
            // Input is cut before the early return, so closing an already closed menu still
            // disables the buttons.
            SetInteractable(false);

            if (false == m_IsMenuIn)
            {
                return;
            }

            // Turns off the highlight effects on pick-up rows before the fade-out starts.
            ClosePickUpCaseSale();

            m_MenuAnm.ResetTrigger("Fade_Out");
            m_MenuAnm.SetTrigger("Fade_Out");

            m_IsMenuIn = false;
        }

        /// <summary>
        /// リスト作成
        /// </summary>
        public void CreateListView()
        {
            // Without a row prefab nothing is built and the menu is left as it is.
            if (null == m_ListItemPref)
            {
                return;
            }
            // An open menu is faded out first, so the rebuild happens while it is hidden and the
            // coroutine's callback fades it back in.
            if (m_IsMenuIn)
            {
                MenuOut();
            }

            // If a load is already running, its own callback reopens the menu, so no second load
            // is started.
            if (m_IsInitList)
            {
                return;
            }

            // MenuIN runs only when SetupListView reaches its end; the failure path that returns
            // home never calls it.
            StartCoroutine(SetupListView(
            () =>
            {
                MenuIN();
            }
            ));
        }
        /// <summary>
        /// リストを再構築する
        /// </summary>
        public void ResetupList()
        {
            // Same path as CreateListView: fade out if needed, refetch the shop list and rebuild
            // every section.
            CreateListView();
        }

        /// <summary>
        /// Full rebuild sequence: lock, show loading, fetch, correct prices, register products,
        /// load banners, fill sections, then unlock and call cbEnd. The steps run in this order
        /// because each setup reads m_ShopData and the banner setup reads textures downloaded just
        /// before it.
        /// </summary>
        private IEnumerator SetupListView(System.Action cbEnd)
        {
            if (m_IsInitList)
            {
                yield break;
            }
            // Set before the first yield so calls made while this coroutine waits see a load in
            // progress.
            m_IsInitList = true;
			// The loading pose is played only on reloads; the first load instead ends with the
			// MenuShopLoadEnd state further down.
			if (null != m_HomeScene && m_MainScene.IsFirstLoadEnd) {
	            m_HomeScene.SetHomePCAnm(HomePCState.Load);
			}

            // The token check is stepped inline so it finishes before the shop request is sent.
            var coroutine = m_HomeScene.CheckTokenTimeOver().AsEnhanced();
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }

            LocalSystem<NowLoading>.Instance.StartLoadingS();

            m_HomeScene.HeaderInOut(false);
            // Cleared so that only a successful completion callback during this call can make it
            // non-null again.
            m_ShopData = null;
            m_HomeScene.SetInteractable(false);
            // Both the home UI and this menu are locked while the request and the rebuild run.
            SetInteractable(false);

            // ApiShopListCBComplete stores the result in m_ShopData, and ApiShopListCBError
            // decides on a dialog for known error codes.
            API_GetShopList api = new API_GetShopList(ApiShopListCBComplete, ApiShopListCBError);


            coroutine = api.CallCoroutine(false);
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }

            // A null result means the call did not complete, so the player is sent home and the
            // lock is released. On this path the loading screen is not ended, input is not
            // restored and cbEnd is not called.
            if (null == m_ShopData)
            {
                m_HomeScene.GotoHome();
                m_IsInitList = false;
                yield break;
            }

            var mstSetting = Singleton<MasterDataManager>.Instance.GetAccessObject<MstGlobalSetting>();
            // With the global flag on, the main scene corrects the payment prices before the
            // product table is built from them.
            if (mstSetting.IsFlag("is_price_correct"))
            {
                coroutine = m_MainScene.CorrectLatestPrice(m_ShopData.paymentList);
                while (coroutine.MoveNext())
                {
                    yield return coroutine.Current;
                }
            }
            // Builds the main scene's product lookup from the payment list, before any row or
            // payment handling can look a product up.
            m_MainScene.CreateProductDetailDic(m_ShopData.paymentList);


            // Loads banner textures that are not yet cached, so SetupGachaSale can read them
            // synchronously from m_DLTexture.
            coroutine = SetupDLTexture();
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }

            // Each call fills one section from m_ShopData and hides slots that have no data.
            SetupUnitSale();
            SetupGachaSale();
            SetupCaseSale();
            SetupGemSale();
            SetupTCSale();
            SetupTicketSale();
            SetupPickUpCaseSale();

            // Payment handling is accepted only after the product table and the rows exist.
            m_MainScene.AcceptPaymentProcess();

            SetInteractable(true);
            m_HomeScene.SetInteractable(true);
            // Cleared before the end-of-load work so a later CreateListView can start a new load.
            m_IsInitList = false;
            m_HomeScene.HeaderInOut(true);

            if (null != m_HomeScene)
            {
                m_HomeScene.SetHomePCAnm(HomePCState.Shop);
				// First successful load: plays the load-end state once and records it, which makes
				// later reloads play the loading pose at the start.
				if (!m_MainScene.IsFirstLoadEnd) {
					m_HomeScene.SetMainChrStateSub(HomeChrState.MenuShopLoadEnd);
					m_MainScene.IsFirstLoadEnd = true;
				}
            }

            LocalSystem<NowLoading>.Instance.EndLoading();

            // In CreateListView this callback is MenuIN, which fades the rebuilt menu in.
            if (null != cbEnd)
            {
                cbEnd();
            }
        }

        /// <summary>
        /// Only stores the parsed result; SetupListView checks it after the call coroutine has
        /// finished.
        /// </summary>
        private void ApiShopListCBComplete(string result_info, int result_code, API_GetShopList.ResultList result)
        {
            m_ShopData = result;
        }

        /// <summary>
        /// For the listed result codes this returns a coroutine that shows a one-button dialog with
        /// the code formatted into the text and sends the player home when it is closed. For any
        /// other code it returns null and adds no dialog of its own.
        /// </summary>
        private EnhancedEnumerator ApiShopListCBError(string result_info, int result_code)
        {
            switch (result_code)
            {
                case 241101:
                case 241102:
                case 241103:
                case 241104:
                case 241105:
                case 241201:
                case 241301:
                    return CmnDialogUtil.CreateOneButtonCoroutine(
                        string.Format(Utility.GetText(TEXTID.Cmn, "ShopListError"), result_code),
                        CmnDialogUtil.LabelType.OK,
                        "Close",
                        delegate (DialogBase dlg, DialogBase.CallbackType cb, object[] prm)
                        {
                            m_HomeScene.GotoHome();
                            SoundPlayer.OK();
                            return null;
                        }
                    );

            }
            return null;
        }

        #region Unit
        /// <summary>
        /// Fills the unit slots from skillUnitList. A slot is hidden when there is no entry at its
        /// index or the master data has no unit for the entry's itemId. Otherwise the previous row
        /// is removed and a fresh prefab row is set up with OnBuyUnit as its button handler.
        /// </summary>
        private void SetupUnitSale()
        {
            MstSkillUnit mstSkillUnit = Singleton<MasterDataManager>.Instance.GetAccessObject<MstSkillUnit>();

            API_GetShopList.UnitInfo[] units = m_ShopData.skillUnitList;
            for (int i = 0; i < m_UnitsGoList.Count; ++i)
            {
                var goItem = m_UnitsGoList[i];

                // For example, with three slots and two units the third slot is hidden; with a
                // null list all slots are hidden.
                if (null == units || units.Length <= i)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                var info = units[i];
                SkillUnitInfo mstInfo = mstSkillUnit.GetSkillUnitInfo(info.itemId);
                if (null == mstInfo)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                if (!goItem.activeSelf)
                {
                    goItem.SetActive(true);
                }

                // Removes the row from the previous build before a new one is made, so a reload
                // does not stack rows in a slot.
                foreach (Transform child in goItem.transform)
                {
                    GameObject.DestroyImmediate(child.gameObject);
                }

                if (null == m_ListItemPref)
                {
                    continue;
                }

                var workGo = GameObject.Instantiate<GameObject>(m_ListItemPref);
                workGo.transform.SetParent(goItem.transform, false);
                // The row receives both the server entry and the master entry, and its buttons
                // pass that same pair to OnBuyUnit.
                SetupShopItem(workGo, info, mstInfo, new UIManager.EventCallback(OnBuyUnit));
            }
        }

        /// <summary>
        /// Fills one unit row: name, skill icon and chip art from the master entry, an experience
        /// gauge for the next level, and a price or sold-out label. It then binds every child
        /// Button to btnCB with the server and master entries as parameters.
        /// </summary>
        private void SetupShopItem(GameObject item, API_GetShopList.UnitInfo info, SkillUnitInfo mstInfo, UIManager.EventCallback btnCB)
        {
            if (null == item)
            {
                return;
            }

            Transform tf = item.transform.Find("Fade/Text_Name");
            if (null != tf)
            {
                // Name-number text and the item panel belong to other kinds of row and are hidden
                // for units.
                tf.GetComponent<Text>().text = mstInfo.name;
            }
            tf = item.transform.Find("Fade/Text_NameNum");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Panel_Item");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }

            //--- スキルパーツ
            tf = item.transform.Find("Fade/Panel_Custom/SkillUnit_Child/Icon_SkillIcon");
            if (null != tf)
            {
                IconSetter iconSetter = tf.gameObject.AddComponent<IconSetter>();
                string iconPath = mstInfo.chipSpriteName;

                iconSetter.ReqIcon(iconPath, TexUIDefine.SkillIconPath);

                var image = tf.GetComponent<Image>() as Image;
                // Icon tint is picked by the unit's role from the emission colour table.
                image.color = SkillUIDefine.ICON_EMISSION_COLOR[mstInfo.role];
            }

            tf = item.transform.Find("Fade/Panel_Custom/SkillUnit_Child/Icon_SkillConnect");
            if (null != tf)
            {
                Image image = tf.GetComponent<Image>();
                UISpriteList uiSpriteList = tf.GetComponent<UISpriteList>();
                image.sprite = uiSpriteList.Get(SkillUIDefine.GetConnectSpriteName(mstInfo.ConnectInt));
            }

            tf = item.transform.Find("Fade/Panel_Custom/SkillUnit_Child/Icon_SkillChip");
            if (null != tf)
            {
                Image image = tf.GetComponent<Image>();
                UISpriteList uiSpriteList = tf.GetComponent<UISpriteList>();
                // A "MEMORY" type uses the active background sprite and any other type uses the
                // passive one; the rarity frame below follows the same split.
                if (mstInfo.type.Equals("MEMORY"))
                {
                    image.sprite = uiSpriteList.Get(SkillUIDefine.GetActiveBGSpriteName(mstInfo.role, SkillUIDefine.eRoleSpriteType.DEFAULT));
                }
                else
                {
                    image.sprite = uiSpriteList.Get(SkillUIDefine.GetPassiveBGSpriteName(mstInfo.role, SkillUIDefine.eRoleSpriteType.DEFAULT));
                }
            }

            tf = item.transform.Find("Fade/Panel_Custom/SkillUnit_Child/Icon_SkillRairity");
            if (null != tf)
            {
                Image image = tf.GetComponent<Image>();
                UISpriteList uiSpriteList = tf.GetComponent<UISpriteList>();
                if (mstInfo.type.Equals("MEMORY"))
                {
                    image.sprite = uiSpriteList.Get(SkillUIDefine.GetActiveRareSpriteName(mstInfo.rare));
                }
                else
                {
                    image.sprite = uiSpriteList.Get(SkillUIDefine.GetPassiveRareSpriteName(mstInfo.rare));
                }
            }

            tf = item.transform.Find("Fade/Panel_Custom/SkillUnit_Child/Panel_Rare_Flash");
            if (null != tf)
            {
                SkillUIDefine.SetupRareFlash(tf, mstInfo.type, mstInfo.rare);
            }

            tf = item.transform.Find("Fade/Panel_Custom/SkillUnit_Child/Text_Electricity_Num");
            if (null != tf)
            {
                // Cost is shown with a "w" suffix, for example a cost of 12 shows "12w".
                tf.GetComponent<Text>().text = string.Format("{0}w", mstInfo.cost);
            }
            //--- スキルレベル
            //現在のレベル取得
            MstSkillUnitLevel mstLevel = Singleton<MasterDataManager>.Instance.GetAccessObject<MstSkillUnitLevel>();
            // The level table is looked up for the next level (level + 1), and if that level has
            // no entry the row stops here, leaving gauge, price and buttons unset.
            SkillUnitLevelInfo levelInfo = mstLevel.GetSkillUnitLevelInfo(info.level + 1);
            if (null == levelInfo)
            {
                return;
            }
            int totalExp = levelInfo.GetUnitExp(mstInfo.rare);
            // A negative experience value from the level table marks the highest level; the label
            // then shows MAX in red and the gauge is drawn full.
            bool maxLvExp = (totalExp < 0);

            tf = item.transform.Find("Fade/Panel_Custom/Lv/Text_EXPNum");
            if (null != tf)
            {
                tf.GetComponent<Text>().text = string.Format("{0}/{1}", info.exp, (maxLvExp) ? "<color=red>MAX</color>" : totalExp.ToString());
            }

            tf = item.transform.Find("Fade/Panel_Custom/Lv/Gauge");
            if (null != tf)
            {
                var image = tf.GetComponent<Image>() as Image;
                if (!maxLvExp)
                {
                    // Fill is owned over needed, for example 30 of 60 gives 0.5 with the
                    // IMPOSSIBLE colour, and 60 of 60 gives 1.0 with the POSSIBLE colour.
                    image.fillAmount = ((float)info.exp / totalExp);
                    if (info.exp >= totalExp)
                    {
                        image.color = SkillUIDefine.GetExpGaugeColor(SkillUIDefine.eExpGaugeColorType.POSSIBLE);
                    }
                    else
                    {
                        image.color = SkillUIDefine.GetExpGaugeColor(SkillUIDefine.eExpGaugeColorType.IMPOSSIBLE);
                    }
                }
                else
                {
                    image.color = SkillUIDefine.GetExpGaugeColor(SkillUIDefine.eExpGaugeColorType.MAX);
                    image.fillAmount = 1.0f;
                }
            }


            tf = item.transform.Find("Fade/Gold/Text_GoldNum");
            if (null != tf)
            {
                // Price text: buyExp is the rarity's purchase limit capped by the experience still
                // missing to the total, and buyCount is what remains after earlier purchases. For
                // example, with limit 10, total 50 and 45 owned, buyExp is 5; after 2 purchases 3
                // remain, and the price of purchase 3 is shown. After 5 purchases 0 remain and the
                // label reads SoldOut.
                int limit = mstLevel.GetTotalExp(info.level, mstInfo.rare);
                int buyExp = (Mathf.Min(ShopDefine.UnitPrm[mstInfo.rare].BuyLimNum, Mathf.Max(limit - info.exp, 0)));
                int buyCount = Mathf.Max(buyExp - info.buyCount, 0);
                if (0 == buyCount)
                {
                    tf.GetComponent<Text>().text = Utility.GetText(TEXTID.Cmn, "SoldOut");
                }
                else
                {
                    var buyPrice = ShopDefine.CalcUnitBuyPrice(mstInfo.rare, info.buyCount + 1);
                    tf.GetComponent<Text>().text = string.Format("{0}", buyPrice);
                }
            }
            // Unit prices use the TC icon, so the BBall icon is hidden and the TC icon shown.
            tf = item.transform.Find("Fade/Gold/Icon/BBallIcon");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Gold/Icon/TC");
            if (null != tf)
            {
                tf.gameObject.SetActive(true);
            }


            // Every button in the row gets the same handler and parameters, so any of them opens
            // the same info popup.
            Button[] btns = item.GetComponentsInChildren<Button>();
            if (null != btns)
            {
                UIUtil.AddEventHandler(btns, btnCB, new object[] { info, mstInfo });
            }
        }
        /// <summary>
        /// Receives the pair bound in SetupShopItem and opens the unit info popup; the purchase
        /// itself is not done here.
        /// </summary>
        private object OnBuyUnit(GameObject target, object[] cbParams)
        {
            API_GetShopList.UnitInfo info = cbParams[0] as API_GetShopList.UnitInfo;
            SkillUnitInfo mstInfo = cbParams[1] as SkillUnitInfo;

            m_MainScene.OpenInfoPop(info, mstInfo);

            SoundPlayer.OK();

            return null;
        }
        #endregion

        #region Avatar
        /// <summary>
        /// Rebuilds the gacha banners: removes the earlier clones, groups gachaList by groupId in
        /// ascending order, and clones the hidden template once per group. Each clone gets the
        /// first entry's banner image and link, and up to three cabinet slots for the group's
        /// entries.
        /// </summary>
        private void SetupGachaSale()
        {
            //既存の子を削除する

            Transform parent = m_GachaBaseGo.transform.parent;

            // The index moves on only past the template; after DestroyImmediate the next child
            // slides into index i, so the loop removes every sibling except the template.
            for (int i = 0; i < parent.childCount; )
            {
                Transform child = parent.GetChild(i);

                if (m_GachaBaseGo == child.gameObject)
                {//非表示のアイテムはスキップ
                    ++i;
                    continue;
                }

                GameObject.DestroyImmediate(child.gameObject);
            }

            API_GetShopList.GachaInfo[] gachas = m_ShopData.gachaList;
            // With no gachas the old clones are already gone, so the section is left empty.
            if (null == gachas
            || 0 == gachas.Length)
            {
                Debug.LogWarning("gachaList not found");
                return;
            }

            //ガチャグループIDでリストを作る
            var tmpGacha = new System.Collections.Generic.SortedDictionary<int, List<API_GetShopList.GachaInfo>>();

            // SortedDictionary orders groups by id, for example group ids 5, 2, 5 give two
            // banners, group 2 first and then group 5 with its two entries in server order.
            for (int i = 0; i < gachas.Length; ++i)
            {
                var info = gachas[i];
                if (!tmpGacha.ContainsKey(info.groupId))
                {
                    tmpGacha[info.groupId] = new List<API_GetShopList.GachaInfo>();
                }
                tmpGacha[info.groupId].Add(info);
            }

            List<GameObject> gachaGoList = new List<GameObject>();

            foreach (System.Collections.Generic.KeyValuePair<int, List<API_GetShopList.GachaInfo>> kvp in tmpGacha)
            {
                UnityEngine.GameObject workGo = GameObject.Instantiate<GameObject>(m_GachaBaseGo);
                workGo.transform.SetParent(parent, false);
                workGo.SetActive(true);

                // The group's first entry supplies the banner image and the link used by OnBannar.
                var temp = kvp.Value[0];
                if (null != temp)
                {
                    Sprite sp = null;
                    // Textures come from the cache filled by SetupDLTexture; if an image is
                    // missing the sprite is set to null.
                    Texture2D tex = m_DLTexture.GetResource(temp.imageName);
                    if (null != tex)
                    {
                        sp = Utility.CreateSpriteFromTex2D(tex);
                    }

                    Transform tf = workGo.transform.Find("List_Banner/Banner");

                    var image = tf.GetComponent<Image>();
                    if (null != image)
                    {
                        image.sprite = sp;
                    }

                    UIUtil.AddEventHandler(tf.gameObject, new UIManager.EventCallback(OnBannar), new object[] { temp });

                }

                // The list is reused for each group, so it is cleared before the next group's
                // three cabinet objects are collected.
                gachaGoList.Clear();

                Transform tf1 = workGo.transform.Find("List_Banner/Gasha/Gasha_01");
                if (null != tf1)
                {
                    gachaGoList.Add(tf1.gameObject);
                }
                tf1 = workGo.transform.Find("List_Banner/Gasha/Gasha_02");
                if (null != tf1)
                {
                    gachaGoList.Add(tf1.gameObject);
                }
                tf1 = workGo.transform.Find("List_Banner/Gasha/Gasha_03");
                if (null != tf1)
                {
                    gachaGoList.Add(tf1.gameObject);
                }


                // Cabinets are filled by position, so a group with four entries shows the first
                // three and a group with one entry hides two cabinets.
                SetupGachaCabinet(gachaGoList.ToArray(), kvp.Value.ToArray());
            }
        }


        /// <summary>
        /// Banner tap: opens the entry's URL in a webview and locks both menus until the dialog's
        /// callback unlocks them; an entry with an empty URL does nothing.
        /// </summary>
        private object OnBannar(GameObject target, object[] cbParams)
        {
            API_GetShopList.GachaInfo info = cbParams[0] as API_GetShopList.GachaInfo;
            if (null == info)
            {
                return null;
            }

            if (string.IsNullOrEmpty(info.url))
            {
                return null;
            }
            SetInteractable(false);
            m_HomeScene.SetInteractable(false);
            // The callback runs when the webview dialog reports back and gives interaction back to
            // both menus.
            CmnDialogUtil.CreateWebview(delegate (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm)
            {
                SetInteractable(true);
                m_HomeScene.SetInteractable(true);

                SoundPlayer.OK();
                return null;
            }, info.url);

            SoundPlayer.OK();
            return null;
        }


        /// <summary>
        /// Shows cabinet i for gacha i, and hides cabinets with no matching entry.
        /// </summary>
        private void SetupGachaCabinet(GameObject[] gachaGoList, API_GetShopList.GachaInfo[] gachaList)
        {
            for (int i = 0; i < gachaGoList.Length; ++i)
            {
                var goItem = gachaGoList[i];

                if (null == gachaList || gachaList.Length <= i)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }

                var info = gachaList[i];
                if (!goItem.activeSelf)
                {
                    goItem.SetActive(true);
                }
                SetupShopItem(goItem, info, new UIManager.EventCallback(OnGachaBtn));
            }
        }

        /// <summary>
        /// Fills one gacha cabinet with its cost and a draw-count label (itemNum followed by the
        /// localized suffix), and binds its buttons to btnCB with the gacha entry.
        /// </summary>
        private void SetupShopItem(GameObject item, API_GetShopList.GachaInfo info, UIManager.EventCallback btnCB)
        {
            if (null == item)
            {
                return;
            }

            Transform tf = item.transform.Find("Gold/Text_GoldNum");
            if (null != tf)
            {
                Text text = tf.GetComponent<Text>();
                text.text = string.Format("{0}", info.needCost);
            }
            tf = item.transform.Find("Button_Y/Fade/Text");
            if (null != tf)
            {
                Text text = tf.GetComponent<Text>();
                text.text = string.Format("{0}{1}", info.itemNum, Utility.GetText(TEXTID.Cmn, "GachaNTimes"));
            }

            Button[] btns = item.GetComponentsInChildren<Button>();
            if (null != btns)
            {
                UIUtil.AddEventHandler(btns, btnCB, new object[] { info });
            }
        }

        /// <summary>
        /// Opens the gacha info popup for the tapped entry and ignores a parameter that is not a
        /// GachaInfo.
        /// </summary>
        private object OnGachaBtn(GameObject target, object[] param)
        {
            API_GetShopList.GachaInfo info = param[0] as API_GetShopList.GachaInfo;
            if (null == info)
            {
                return null;
            }

            SoundPlayer.OK();
            m_MainScene.OpenInfoPop(info);
            return null;
        }

        #endregion

        #region Case
        /// <summary>
        /// Fills the case slots from caseList in the same way as the units, and also records the
        /// sale end time. Any shown case with a discountEndDate switches the footer to the sale
        /// title; that case's end time goes into m_CaseDateTime, and with several discounted cases
        /// the last one in slot order is kept.
        /// </summary>
        private void SetupCaseSale()
        {
            MstCase mstCase = Singleton<MasterDataManager>.Instance.GetAccessObject<MstCase>();

            API_GetShopList.CaseInfo[] caseInfos = m_ShopData.caseList;
            bool caseDiscount = false;
            for (int i = 0; i < m_CaseGoList.Count; ++i)
            {
                var goItem = m_CaseGoList[i];

                if (null == caseInfos || caseInfos.Length <= i)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                var info = caseInfos[i];
                // itemId is parsed to an int here, so a value that is not a number throws and
                // stops the setup.
                CaseInfo mstInfo = mstCase.GetCaseInfo(int.Parse(info.itemId));
                if (null == mstInfo)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                if (!goItem.activeSelf)
                {
                    goItem.SetActive(true);
                }

                foreach (Transform child in goItem.transform)
                {
                    GameObject.DestroyImmediate(child.gameObject);
                }

                // 特売終了日
                if (info.discountEndDate != null)
                {
                    // The sale flag is raised before the prefab check, so the sale footer is shown
                    // even for a slot that gets no row.
                    caseDiscount = true;
                    m_CaseDateTime = info.DDiscountDate;
                }

                if (null == m_ListItemPref)
                {
                    continue;
                }

                var workGo = GameObject.Instantiate<GameObject>(m_ListItemPref);
                workGo.transform.SetParent(goItem.transform, false);
                SetupShopItem(workGo, info, mstInfo, new UIManager.EventCallback(OnBuyCase));
            }

            // Stage_Up and Text_Title are exclusive; UpdateShopChange reads the sale countdown
            // only while Stage_Up is active.
            GameObject goTitleStageUpTxt = m_UIPartsRoot.FindChildGameObject(Path + "Choice/Group/Unit/List_Unit/Bottom_Base/Stage_Up");
            if (goTitleStageUpTxt != null)
            {
                goTitleStageUpTxt.SetActive(caseDiscount);
            }
            GameObject goTitleTxt = m_UIPartsRoot.FindChildGameObject(Path + "Choice/Group/Unit/List_Unit/Bottom_Base/Text_Title");
            if (goTitleTxt != null)
            {
                goTitleTxt.SetActive(!caseDiscount);
            }
        }
        /// <summary>
        /// Fills one case row: name, icon from the row's sprite list, a BBall-icon price (yellow
        /// while on sale), and the sale animation on discounted cases. It then binds the buttons
        /// with the server and master entries.
        /// </summary>
        private void SetupShopItem(GameObject item, API_GetShopList.CaseInfo info, CaseInfo mstInfo, UIManager.EventCallback btnCB)
        {
            if (null == item)
            {
                return;
            }

            Transform tf = item.transform.Find("Fade/Text_Name");
            if (null != tf)
            {
                tf.GetComponent<Text>().text = mstInfo.caseName;
            }
            tf = item.transform.Find("Fade/Text_NameNum");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            // The unit-only custom panel is hidden for cases.
            tf = item.transform.Find("Fade/Panel_Custom");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Panel_Item");
            // With no icon name the item panel keeps the sprite the prefab already has.
            if (null != tf
            && !string.IsNullOrEmpty(mstInfo.iconName))
            {
                var uiSpriteList = tf.GetComponent<UISpriteList>() as UISpriteList;
                var image = tf.GetComponent<Image>() as Image;
                image.sprite = uiSpriteList.Get(mstInfo.iconName);
            }
            tf = item.transform.Find("Fade/Gold/Text_GoldNum");
            if (null != tf)
            {
                // 特価中
                if (info.discountEndDate != null)
                {
                    tf.GetComponent<Text>().text = "<color=#FFFF60>" + info.needCost + "</color>";
                }
                else
                {
                    tf.GetComponent<Text>().text = string.Format("{0}", info.needCost);
                }
            }
            tf = item.transform.Find("Fade/Gold/Icon/BBallIcon");
            if (null != tf)
            {
                tf.gameObject.SetActive(true);
            }
            tf = item.transform.Find("Fade/Gold/Icon/TC");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }

            // 特価中
            if (info.discountEndDate != null)
            {
                tf = item.transform.Find("Fade/Sale/Main");
                if (null != tf)
                {
                    var anim = tf.GetComponent<Animator>() as Animator;
                    if (anim != null)
                    {
                        anim.SetTrigger("First");
                    }
                }
            }

            Button[] btns = item.GetComponentsInChildren<Button>();
            if (null != btns)
            {
                UIUtil.AddEventHandler(btns, btnCB, new object[] { info, mstInfo });
            }
        }
        /// <summary>
        /// Shared by the regular case rows and the pick-up rows; opens the case info popup with the
        /// bound pair.
        /// </summary>
        private object OnBuyCase(GameObject target, object[] cbParams)
        {
            API_GetShopList.CaseInfo info = cbParams[0] as API_GetShopList.CaseInfo;
            CaseInfo mstInfo = cbParams[1] as CaseInfo;

            m_MainScene.OpenInfoPop(info, mstInfo);

            SoundPlayer.OK();

            return null;
        }

        #endregion

        #region Gem
        /// <summary>
        /// Fills the gem slots from PaymentGemList. A slot is hidden when its index has no entry or
        /// the entry is null, so a null in the middle leaves a visible gap.
        /// </summary>
        private void SetupGemSale()
        {
            AppProductDetail[] gemInfos = m_ShopData.PaymentGemList;
            for (int i = 0; i < m_GemGoList.Count; ++i)
            {
                var goItem = m_GemGoList[i];
                if (null == gemInfos || gemInfos.Length <= i)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                var info = gemInfos[i];
                if (null == info)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                if (!goItem.activeSelf)
                {
                    goItem.SetActive(true);
                }

                foreach (Transform child in goItem.transform)
                {
                    GameObject.DestroyImmediate(child.gameObject);
                }

                if (null == m_ListItemPref)
                {
                    continue;
                }

                var workGo = GameObject.Instantiate<GameObject>(m_ListItemPref);
                workGo.transform.SetParent(goItem.transform, false);
                SetupShopItem(workGo, info, new UIManager.EventCallback(OnBuyGem));
            }
        }

        /// <summary>
        /// Fills one gem row with its name, image and a price prefixed by the localized currency
        /// text. Both currency icons are hidden, since gems are bought for money and not for
        /// in-game currency.
        /// </summary>
        private void SetupShopItem(GameObject item, AppProductDetail info, UIManager.EventCallback btnCB)
        {
            if (null == item)
            {
                return;
            }

            Transform tf = item.transform.Find("Fade/Text_Name");
            if (null != tf)
            {
                tf.GetComponent<Text>().text = info.name;
            }
            tf = item.transform.Find("Fade/Text_NameNum");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Panel_Custom");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Panel_Item");
            if (null != tf
            && !string.IsNullOrEmpty(info.imageName))
            {
                var uiSpriteList = tf.GetComponent<UISpriteList>() as UISpriteList;
                var image = tf.GetComponent<Image>() as Image;
                image.sprite = uiSpriteList.Get(info.imageName);
            }
            tf = item.transform.Find("Fade/Gold/Text_GoldNum");
            if (null != tf)
            {
                tf.GetComponent<Text>().text = string.Format("{0}{1}", Utility.GetText(TEXTID.Cmn, "Currency"), info.price);
            }
            tf = item.transform.Find("Fade/Gold/Icon/BBallIcon");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Gold/Icon/TC");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }

            Button[] btns = item.GetComponentsInChildren<Button>();
            if (null != btns)
            {
                UIUtil.AddEventHandler(btns, btnCB, new object[] { info });
            }
        }
        /// <summary>
        /// A gem purchase first goes through the main scene's age check with the current shop data,
        /// and the gem popup opens only from that check's callback. Taps are ignored while
        /// m_ShopData is null, for example during a reload.
        /// </summary>
        private object OnBuyGem(GameObject target, object[] cbParams)
        {
            AppProductDetail info = cbParams[0] as AppProductDetail;
            if (null == info)
            {
                return null;
            }
            if( m_ShopData == null)
            {
                return null;
            }
            SoundPlayer.OK();
            m_MainScene.CheckAgeVerify(m_ShopData, () =>
            {
                m_MainScene.OpenGemInfoPop(info);
            });
            return null;
        }

        #endregion

        #region T.C

        /// <summary>
        /// Fills the TC slots from moneyList, hiding slots with no entry or a null entry.
        /// </summary>
        private void SetupTCSale()
        {
            API_GetShopList.TCInfo[] tcInfos = m_ShopData.moneyList;
            for (int i = 0; i < m_TcGoList.Count; ++i)
            {
                var goItem = m_TcGoList[i];
                if (null == tcInfos || tcInfos.Length <= i)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                var info = tcInfos[i];
                if (null == info)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                if (!goItem.activeSelf)
                {
                    goItem.SetActive(true);
                }

                foreach (Transform child in goItem.transform)
                {
                    GameObject.DestroyImmediate(child.gameObject);
                }

                if (null == m_ListItemPref)
                {
                    continue;
                }

                var workGo = GameObject.Instantiate<GameObject>(m_ListItemPref);
                workGo.transform.SetParent(goItem.transform, false);
                SetupShopItem(workGo, info, new UIManager.EventCallback(OnBuyTC));
            }
        }

        /// <summary>
        /// Fills one TC row with name, image and a cost shown with the BBall icon.
        /// </summary>
        private void SetupShopItem(GameObject item, API_GetShopList.TCInfo info, UIManager.EventCallback btnCB)
        {
            if (null == item)
            {
                return;
            }

            Transform tf = item.transform.Find("Fade/Text_Name");
            if (null != tf)
            {
                tf.GetComponent<Text>().text = info.name;
            }
            tf = item.transform.Find("Fade/Text_NameNum");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Panel_Custom");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Panel_Item");
            if (null != tf
            && !string.IsNullOrEmpty(info.imageName))
            {
                var uiSpriteList = tf.GetComponent<UISpriteList>() as UISpriteList;
                var image = tf.GetComponent<Image>() as Image;
                image.sprite = uiSpriteList.Get(info.imageName);
            }
            tf = item.transform.Find("Fade/Gold/Text_GoldNum");
            if (null != tf)
            {
                tf.GetComponent<Text>().text = string.Format("{0}", info.needCost);
            }
            tf = item.transform.Find("Fade/Gold/Icon/BBallIcon");
            if (null != tf)
            {
                tf.gameObject.SetActive(true);
            }
            tf = item.transform.Find("Fade/Gold/Icon/TC");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }

            Button[] btns = item.GetComponentsInChildren<Button>();
            if (null != btns)
            {
                UIUtil.AddEventHandler(btns, btnCB, new object[] { info });
            }
        }
        /// <summary>
        /// Opens the TC info popup for the bound entry.
        /// </summary>
        private object OnBuyTC(GameObject target, object[] cbParams)
        {
            API_GetShopList.TCInfo info = cbParams[0] as API_GetShopList.TCInfo;

            m_MainScene.OpenInfoPop(info);

            SoundPlayer.OK();

            return null;
        }

        #endregion

        #region Ticket

        /// <summary>
        /// Fills the ticket slots from itemList. Unlike the other sections, a null entry is not
        /// checked here and is passed on to the row setup.
        /// </summary>
        private void SetupTicketSale()
        {
            API_GetShopList.TicketInfo[] strkInfos = m_ShopData.itemList;
            for (int i = 0; i < m_TicketGoList.Count; ++i)
            {
                var goItem = m_TicketGoList[i];
                if (null == strkInfos || strkInfos.Length <= i)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                if (!goItem.activeSelf)
                {
                    goItem.SetActive(true);
                }

                foreach (Transform child in goItem.transform)
                {
                    GameObject.DestroyImmediate(child.gameObject);
                }

                if (null == m_ListItemPref)
                {
                    continue;
                }

                var workGo = GameObject.Instantiate<GameObject>(m_ListItemPref);
                workGo.transform.SetParent(goItem.transform, false);
                SetupShopItem(workGo, strkInfos[i], new UIManager.EventCallback(OnBuyTicket));
            }
        }

        /// <summary>
        /// Fills one ticket row with name, image and a cost shown with the BBall icon.
        /// </summary>
        private void SetupShopItem(GameObject item, API_GetShopList.TicketInfo info, UIManager.EventCallback btnCB)
        {
            if (null == item)
            {
                return;
            }

            Transform tf = item.transform.Find("Fade/Text_Name");
            if (null != tf)
            {
                tf.GetComponent<Text>().text = info.name;
            }
            tf = item.transform.Find("Fade/Text_NameNum");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Panel_Custom");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Panel_Item");
            if (null != tf
            && !string.IsNullOrEmpty(info.imageName))
            {
                var uiSpriteList = tf.GetComponent<UISpriteList>() as UISpriteList;
                var image = tf.GetComponent<Image>() as Image;
                image.sprite = uiSpriteList.Get(info.imageName);
            }
            tf = item.transform.Find("Fade/Gold/Text_GoldNum");
            if (null != tf)
            {
                tf.GetComponent<Text>().text = string.Format("{0}", info.needCost);
            }
            tf = item.transform.Find("Fade/Gold/Icon/BBallIcon");
            if (null != tf)
            {
                tf.gameObject.SetActive(true);
            }
            tf = item.transform.Find("Fade/Gold/Icon/TC");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }

            Button[] btns = item.GetComponentsInChildren<Button>();
            if (null != btns)
            {
                UIUtil.AddEventHandler(btns, btnCB, new object[] { info });
            }
        }
        /// <summary>
        /// Opens the ticket info popup for the bound entry.
        /// </summary>
        private object OnBuyTicket(GameObject target, object[] cbParams)
        {
            API_GetShopList.TicketInfo info = cbParams[0] as API_GetShopList.TicketInfo;

            m_MainScene.OpenInfoPop(info);

            SoundPlayer.OK();

            return null;
        }

        #endregion

        #region Other
        private void SetupOtherPaymentSale()
        {
            AppProductDetail[] items = m_ShopData.PaymentOtherList;
            if (null == items
            || 0 == items.Length)
            {
                m_ChoiceRootGo.SetActive(false);
                return;
            }
            m_ChoiceRootGo.SetActive(true);

            for (int i = 0; i < m_ItemGoList.Count; ++i)
            {
                var goItem = m_ItemGoList[i];

                if (items.Length <= i)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                var info = items[i];
                if (null == info)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                if (!goItem.activeSelf)
                {
                    goItem.SetActive(true);
                }

                foreach (Transform child in goItem.transform)
                {
                    GameObject.DestroyImmediate(child.gameObject);
                }

                if (null == m_ListItemPref)
                {
                    continue;
                }

                var workGo = GameObject.Instantiate<GameObject>(m_ListItemPref);
                workGo.transform.SetParent(goItem.transform, false);
                SetupShopItemOther(workGo, info, new UIManager.EventCallback(OnBuyOther));
            }
        }

        private void SetupShopItemOther(GameObject item, AppProductDetail info, UIManager.EventCallback btnCB)
        {
            if (null == item)
            {
                return;
            }

            Transform tf = item.transform.Find("Fade/Text_Name");
            if (null != tf)
            {
                tf.GetComponent<Text>().text = info.name;
            }
            tf = item.transform.Find("Fade/Text_NameNum");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Panel_Custom");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Panel_Item");
            if (null != tf
            && !string.IsNullOrEmpty(info.imageName))
            {
                var uiSpriteList = tf.GetComponent<UISpriteList>() as UISpriteList;
                var image = tf.GetComponent<Image>() as Image;
                image.sprite = uiSpriteList.Get(info.imageName);
            }
            tf = item.transform.Find("Fade/Gold/Text_GoldNum");
            if (null != tf)
            {
                tf.GetComponent<Text>().text = string.Format("{0}{1}", Utility.GetText(TEXTID.Cmn, "Currency"), info.price);
            }
            tf = item.transform.Find("Fade/Gold/Icon/BBallIcon");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }
            tf = item.transform.Find("Fade/Gold/Icon/TC");
            if (null != tf)
            {
                tf.gameObject.SetActive(false);
            }

            Button[] btns = item.GetComponentsInChildren<Button>();
            if (null != btns)
            {
                UIUtil.AddEventHandler(btns, btnCB, new object[] { info });
            }
        }
        private object OnBuyOther(GameObject target, object[] cbParams)
        {
            AppProductDetail info = cbParams[0] as AppProductDetail;
            if (null == info)
            {
                return null;
            }
            m_MainScene.OpenOtherInfoPop(info);

            SoundPlayer.OK();

            return null;
        }
        #endregion

        #region Case_PickUp
        /// <summary>
        /// Fills the two choice slots with pick-up cases and keeps the player's shop badge state in
        /// step. An empty or null pick-up list hides the whole choice area. When the player data's
        /// badge flag differs from whether pick-ups exist, the player data is marked for a refresh.
        /// </summary>
        private void SetupPickUpCaseSale()
        {
            API_GetShopList.CaseInfo[] pickUpInfos = m_ShopData.pickUpList;
            bool viewShopBadge = true;

            if (null == pickUpInfos
                || 0 == pickUpInfos.Length)
            {
                m_ChoiceRootGo.SetActive(false);
                viewShopBadge = false;
            }

            //追加したので表示判定更新
            UDPlayerData playerData = UserDataManager.Instance.GetData<UDPlayerData>();
            // The refresh is flagged only on a mismatch, for example a badge still shown when the
            // server sent no pick-ups.
            if (playerData != null)
            {
                if (playerData.PlayerData != null && playerData.PlayerData.shopBadgeFlag != viewShopBadge)
                {
                    UserDataManager.Instance.SetNeedUpdateF(UserDataManager.Flag.Player);
                }
            }


            //バッジ出す必要なければ終了
            if (viewShopBadge == false)
            {
                return;
            }

            m_ChoiceRootGo.SetActive(true);
            MstCase mstCase = Singleton<MasterDataManager>.Instance.GetAccessObject<MstCase>();


            for (int i = 0; i < m_ItemGoList.Count; ++i)
            {
                var goItem = m_ItemGoList[i];

                if (pickUpInfos.Length <= i)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                var info = pickUpInfos[i];
                // As in the case section, a non-numeric itemId throws, and a case missing from the
                // master data hides its slot.
                CaseInfo mstInfo = mstCase.GetCaseInfo(int.Parse(info.itemId));
                if (null == mstInfo)
                {
                    if (goItem.activeSelf)
                    {
                        goItem.SetActive(false);
                    }
                    continue;
                }
                if (!goItem.activeSelf)
                {
                    goItem.SetActive(true);
                }

                foreach (Transform child in goItem.transform)
                {
                    GameObject.DestroyImmediate(child.gameObject);
                }

                if (null == m_ListItemPref)
                {
                    continue;
                }

                var workGo = GameObject.Instantiate<GameObject>(m_ListItemPref);
                workGo.transform.SetParent(goItem.transform, false);
                // Pick-up rows reuse the case row layout and OnBuyCase, and additionally enable
                // the highlight effect.
                SetupShopItemPickUp(workGo, info, mstInfo, new UIManager.EventCallback(OnBuyCase));

            }
        }

        /// <summary>
        /// リストを閉じる
        /// </summary>
        private void ClosePickUpCaseSale()
        {
            //非表示なら終了
            if (m_ChoiceRootGo.activeSelf == false)
            {
                return;
            }

            for (int i = 0; i < m_ItemGoList.Count; ++i)
            {
                var goItem = m_ItemGoList[i];

                if(goItem.activeSelf == false)
                {
                    continue;
                }

                // Each built row is searched for its highlight effect, and rows without one are
                // skipped.
                for (int j = 0; j < goItem.transform.childCount; j++)
                {
                    Transform child = goItem.transform.GetChild(j);

                    Transform tf = child.transform.Find("Fade/eft_ShopItem_00");
                    if (tf != null)
                    {
                        tf.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a regular case row first, then turns on the highlight effect that
        /// ClosePickUpCaseSale turns off again.
        /// </summary>
        private void SetupShopItemPickUp(GameObject item, API_GetShopList.CaseInfo info, CaseInfo mstInfo, UIManager.EventCallback btnCB)
        {
            SetupShopItem(item, info, mstInfo, btnCB);

            if (null == item)
            {
                return;
            }

            Transform tf = item.transform.Find("Fade/eft_ShopItem_00");
            if (null != tf)
            {
                tf.gameObject.SetActive(true);
            }
        }
        #endregion

        //更新期間を出力
        private void UpdateShopChange()
        {
            if (m_ShopData == null)
            {
                return;
            }

            if (m_MainScene.IsInfoPopOpen())
            {
                return;
            }

            //ガチャ情報の更新期間情報を自前で出す
            UpdateRemainTime(m_ShopData.DChangePlacesDate, m_CaseDateTime);

            Text text = m_UIPartsRoot.FindComponent<Text>(Path + "Choice/Group/Unit/List_Unit/Text_TitleNum");
            Text textSale = null;

            // The sale countdown label is used only while the sale footer chosen in SetupCaseSale
            // is active; otherwise m_CaseRemainTime is ignored.
            Transform transform = m_UIPartsRoot.FindChild(Path + "Choice/Group/Unit/List_Unit/Bottom_Base/Stage_Up");
            if (transform.gameObject.activeSelf == true)
            {
                textSale = m_UIPartsRoot.FindComponent<Text>(Path + "Choice/Group/Unit/List_Unit/Bottom_Base/Stage_Up/Text_TitleNum");
            }

            //時間表示を更新
            if (text != null)
            {
                //日付を越えているか
                if (TimeSpan.Compare(m_RemainTime, TimeSpan.Zero) > 0 &&
                    (textSale == null || TimeSpan.Compare(m_CaseRemainTime, TimeSpan.Zero) > 0)
                    )
                {
                    text.text = string.Format(Utility.GetText(TEXTID.Cmn, "SkillRemain"), Utility.GetTimeStr(m_RemainTime, true, null, null, true));
                    if (textSale != null)
                    {
                        textSale.text = string.Format(Utility.GetText(TEXTID.Cmn, "SkillRemainDiscount"), Utility.GetTimeStr(m_CaseRemainTime, true, null, null, true));
                    }
                }
                else
                {
                    //更新が必要
                    CmnDialogUtil.CreateOneButtonWithTextId(
                        TEXTID.Cmn,
                        "ShopUpdate",
                        CmnDialogUtil.LabelType.OK,
                        "Yes",
                        delegate (DialogBase dlg, DialogBase.CallbackType cb, object[] prm)
                        {
                            SoundPlayer.OK();
                            m_HomeScene.GotoHome();
                            return null;
                        }
                    );

                    //リロードしてしまうので更新を止める.
                    m_IsStopUpdateUnit = true;

                    //プレイヤー情報の更新フラグを立てておく.
                    UserDataManager.Instance.SetNeedUpdateF(UserDataManager.Flag.Player);
                }
            }
        }

        //あと何秒

        private void UpdateRemainTime(System.DateTime endDate, System.DateTime caseEndDate)
        {
            DateTime endTime = endDate;
            var nowTime = DateTimePHP.AdjustUtcNow;
            m_RemainTime = endTime - nowTime;

            m_CaseRemainTime = caseEndDate - nowTime;
        }

        /// <summary>
        /// メニュー切り替え
        /// </summary>
        public void SetMenuPage(Menu menu)
        {
            int menuIdx = (int)menu;
            if (m_MenuToggles.Count <= menuIdx)
            {
                Debug.LogWarning("SetMenuPage, Out Of Menu : {0}", new object[] { menuIdx });
                return;
            }
            m_MenuToggles[menuIdx].isOn = true;
        }

        //--------------------------------
        // Private
        //--------------------------------

        private EnhancedEnumerator SetupDLTexture()
        {
            return _SetupDLTexture().AsEnhanced();
        }

        /// <summary>
        /// Collects the gacha banner image names that are neither cached nor already listed, and
        /// downloads them in one LoadResource call. For example, names A, B, A with B cached
        /// download only A. With no gachas, or nothing new to fetch, it ends at once.
        /// </summary>
        private IEnumerator _SetupDLTexture()
        {
            API_GetShopList.GachaInfo[] gachaList = m_ShopData.gachaList;
            if (null == gachaList
            || 0 == gachaList.Length)
            {
                Debug.LogWarning("gachaList not found");
                yield break;
            }

            //--- テクスチャURLの抽出 ---
            System.Collections.Generic.Dictionary<string, bool> fileDic = new System.Collections.Generic.Dictionary<string, bool>();
            for (int i = 0; i < gachaList.Length; ++i)
            {
                API_GetShopList.GachaInfo info = gachaList[i];
                // Entries without an image name are skipped, and their banners get no sprite in
                // SetupGachaSale.
                if (string.IsNullOrEmpty(info.imageName))
                {
                    continue;
                }

                if (null != m_DLTexture.GetResource(info.imageName))
                {	// キャッシュ済み
                    continue;
                }

                if (fileDic.ContainsKey(info.imageName))
                {	// リストに登録済み(テクスチャ名は要ユニーク)
                    continue;
                }

                fileDic[info.imageName] = true;
            }

            if (0 == fileDic.Count)
            {
                yield break;
            }

            List<string> list = new List<string>();
            foreach (KeyValuePair<string, bool> data in fileDic)
            {
                list.Add(data.Key);
            }

            // Each download step is passed up, so SetupListView waits until every texture is in
            // m_DLTexture before building the banners.
            var enumerator = m_DLTexture.LoadResource(list.ToArray());
            while (enumerator.MoveNext())
            {
                yield return enumerator.Current;
            }
        }
    }
}
