/*
 * Runs a costume gift menu for the main home character. Awake binds this menu's own UI by path,
 * reads the recycle ticket count, finds the main character model and builds the map of equipped
 * costumes. The top, bottom and accessory tabs each reload a ListView through SetupListView. The
 * list's callbacks give each row a LoadInfo, fill its texts and load its icon from an asset bundle
 * one step per row update. Tapping a row opens a status window, whose button leads to a confirm
 * pop and then the present API call. On success, a state machine stepped from Update shows the
 * hustle gauge, then the ticket payback, and finally rebuilds the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlavan;
using UnityEngine.UI;

namespace App
{
    /// <summary>
    /// Before their paths are used, SetHomeScene, SetListItemPref, CreateListView, SetPopWindow and
    /// SetResultPop must be called. Most of those paths use the bound parts without null checks.
    /// </summary>
    public class PresentMenu : MonoBehaviour
    {
        /// <summary>
        /// Added in Awake. Every lookup of this menu's own UI by path goes through it, and
        /// SetInteractable does nothing while it is null.
        /// </summary>
        private UIPartsRoot m_UIPartsRoot = null;

        /// <summary>
        /// Holds the last value passed to SetInteractable, and IsInteractable reads it.
        /// </summary>
        private bool m_IsInteractable = false;

        public bool IsInteractable
        {
            get { return this.m_IsInteractable; }
        }

        /// <summary>
        /// Set by SetHomeScene. SetupListView turns the home scene's input off and back on around a
        /// reload, so this must be set before any tab is chosen.
        /// </summary>
        private App.Scene.Home m_HomeScene = null;

        public void SetHomeScene(App.Scene.Home home)
        {
            this.m_HomeScene = home;
        }

        /// <summary>
        /// Lets MenuIN and MenuOut fire their fade trigger only when the state really changes. The
        /// interactable flag is still applied on every call.
        /// </summary>
        private bool m_IsMenuIn = false;

        /// <summary>
        /// Does the same for TabIN and TabOut, so a tab already out is not animated out again.
        /// </summary>
        private bool m_IsTabIn = false;

        /// <summary>
        /// Picks which trigger pair TabIN and TabOut fire. For example, UP fires UP_IN on the way
        /// in and UP_Out on the way out.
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
        /// Animator on UI_Layout_Avatar. MenuIN and MenuOut call it directly.
        /// </summary>
        private Animator m_MenuAnm = null;

        private Animator m_TabAnm = null;

        /// <summary>
        /// Created once by CreateListView. SetupListView ends at once while this is null.
        /// </summary>
        private ListView m_ListView = null;

        /// <summary>
        /// Holds per-row state keyed by the ListItem object. InitializeItemCallback adds entries
        /// and each list rebuild clears them. Callbacks for rows missing from it do nothing.
        /// </summary>
        private Dictionary<ListItem, LoadInfo> m_LoadInfo = new Dictionary<ListItem, LoadInfo>();

        private GameObject m_ListItemPref = null;

        /// <summary>
        /// SetupLoadInfo captures this from the first row it sees, and ReleaseLoadInfo puts it back
        /// when a row's icon changes. CreateListView clears it so the first row of a new list
        /// supplies it again.
        /// </summary>
        private Sprite m_DefaultSprite = null; // 初期値画像

        /// <summary>
        /// Holds one row's child components and its icon load state. m_ReqIconName is the icon the
        /// row wants and m_LoadedIconName is the icon it shows. m_LoadProc is the running load,
        /// which UpdateItemCallback steps.
        /// </summary>
        [System.Serializable]
        public class LoadInfo
        {
            /// <summary>
            /// Bundle handle kept once LoadIcon finishes; ReleaseLoadInfo drops it.
            /// </summary>
            public AssetBundleHandleBase m_LoadedAB = null;

            public EnhancedEnumerator m_LoadProc = null;

            public Image m_Image = null;

            public Toggle m_Toggle = null;

            public string m_ReqIconName = null;

            public string m_LoadedIconName = null;

            public GameObject m_EquipGo = null;

            public GameObject m_NewGo = null;

            public Text m_Cp = null;

            public Text m_Exp = null;

            public Text m_Lv = null;

            public Image m_Rare = null;

            public Image m_ExpGauge = null;

            public Image m_GenderIcon = null;

            /// <summary>
            /// Set last in SetupLoadInfo, so it stays null when the row has no Fade/Panel_Icon.
            /// </summary>
            public GameObject m_Go;

            /// <summary>
            /// The costume this row shows, set by ItemDataChangedCallback. UpdateMark and the click
            /// handler read it.
            /// </summary>
            public CostumeData m_Data;
        }

        /// <summary>
        /// Must be called before CreateListView, which returns early when no prefab is set.
        /// </summary>
        public void SetListItemPref(GameObject pref)
        {
            this.m_ListItemPref = pref;
        }

        /// <summary>
        /// Parts of the confirm pop, found under the object passed to SetPopWindow.
        /// </summary>
        private Animator m_PopAnim = null;

        private Text m_PopTitle = null;

        private Text m_PopContent = null;

        /// <summary>
        /// Parts of the result pop, found under the object passed to SetResultPop. The result
        /// sequence uses them without null checks.
        /// </summary>
        private Animator m_ResultPopAnim = null;

        private Text m_ResultPopHustle = null;

        private Image m_ResultPopGauge = null;

        /// <summary>
        /// Maps an index in the main model's Parts list to the costume equipped there. A costume
        /// counts as equipped when it appears as any value in this map.
        /// </summary>
        public Dictionary<int, int> m_EquipCostumeDic = new Dictionary<int, int>();   // <装備部位, コスチュームID>

        /// <summary>
        /// Switches the result pop between its Present and TicketIcon panels through
        /// SetResultPopPartsAnim.
        /// </summary>
        private Animator m_ResultPopPartsAnim = null;

        private Text m_ReslutPopPayBackText = null;

        /// <summary>
        /// The category on show. Each Setup method skips the reload when its category already
        /// matches, so UpdateList resets this to NONE to force a reload.
        /// </summary>
        private MenuTypeList m_CurrentMenuList = MenuTypeList.NONE;

        private enum MenuTypeList
        {
            NONE,
            TOP,
            BTM,
            ACC,
        }

        /// <summary>
        /// Found under HomeModel/MainPos by GetMainComponent. GetEquipCostume reads its Gender and
        /// Parts.
        /// </summary>
        private ChrModelCtrl m_MainChrModelCtrl = null;

        private AvatarMatCtrl m_MainAvatarMatCtrl = null;

        /// <summary>
        /// The detail panel shown after a row is tapped. Its Y button starts the present
        /// confirmation.
        /// </summary>
        private class StatusWindow
        {
            public GameObject m_Go = null;

            public Text m_Title = null;

            public Text m_Content = null;

            public Button m_BtnY = null;
        }

        private StatusWindow m_StatusWindow = new StatusWindow();

        /// <summary>
        /// costumeId of the tapped row, or -1 when nothing is selected. Each category switch resets
        /// it.
        /// </summary>
        private int m_SelectCostumeId = -1;

        /// <summary>
        /// Taken from player data in Awake and replaced after each payback, so the next payback
        /// reports only the difference.
        /// </summary>
        private int m_CurrentRecycleTicket = 0;

        /// <summary>
        /// Hustle read on each list load. It fills the status text and is where the result gauge
        /// starts.
        /// </summary>
        private int m_CurrentHustle = 0;

        /// <summary>
        /// Amount of gauge fill to add over GAUGE_TIME seconds, in units where 100 hustle fills the
        /// whole gauge.
        /// </summary>
        private float m_AddHustleGauge = 0f;

        /// <summary>
        /// Seconds the gauge has animated. HUSTLE stops adding fill once this reaches GAUGE_TIME.
        /// </summary>
        private float m_GaugeAnimCount = 0f;

        private static readonly float GAUGE_TIME = 1f;

        /// <summary>
        /// The last present response. The result pop reads hustle and recycleTicket from its
        /// dataList.
        /// </summary>
        private WebAPI.API_PresentCostume.ResultList m_PresentResultData = null;

        /// <summary>
        /// Steps of the result sequence run by UpdateResult. List taps are accepted only in NONE.
        /// WAIT counts half a second, then moves to m_NextResultState and runs m_ResultAction.
        /// </summary>
        public enum eResultState
        {
            NONE,

            WAIT,

            HUSTLE,

            OPERATOR,

            PAYBACK,
        }

        private eResultState m_ResultState = eResultState.NONE;

        private eResultState m_NextResultState = eResultState.NONE;

        /// <summary>
        /// Seconds spent in WAIT. It is reset to 0 each time WAIT ends.
        /// </summary>
        private float m_WaitCount = 0f;

        /// <summary>
        /// Runs once when WAIT ends. The CloseResult methods clear it.
        /// </summary>
        private System.Action m_ResultAction = null;

        private Text m_AvatarStatusHustle = null;

        private UISpriteList m_UISpriteList = null;

        /// <summary>
        /// Master table used to look up the exp needed for the next level.
        /// </summary>
        private MstCostumeLevelUp m_MstCostumeLevelUp = null;

        /// <summary>
        /// Binds this menu's own UI, skipping any part it cannot find, then reads player data.
        /// GetMainComponent must run before the equip coroutine starts, because that coroutine
        /// reads the model's gender and parts. The pop windows sit under other objects and are
        /// bound later.
        /// </summary>
        private void Awake()
        {
            this.m_UIPartsRoot = this.gameObject.AddComponent<UIPartsRoot>();

            //Animator関連
            Animator anim = null;
            anim = this.m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Avatar");
            if (null != anim)
            {
                this.m_MenuAnm = anim;
            }
            anim = this.m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Avatar/Tab_Anim");
            if (null != anim)
            {
                this.m_TabAnm = anim;
            }

            //Toggle
            Toggle toggle = null;
            // Each tab reloads only when its toggle turns on, so the toggle that turns off during
            // a switch does not also reload.
            toggle = this.m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Avatar/Tab_List/Button_UP");
            if (null != toggle)
            {
                toggle.onValueChanged.AddListener(OnToggleButtonTop);
            }
            toggle = this.m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Avatar/Tab_List/Button_Down");
            if (null != toggle)
            {
                toggle.onValueChanged.AddListener(OnToggleButtonBtm);
            }
            toggle = this.m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Avatar/Tab_List/Button_Item");
            if (null != toggle)
            {
                toggle.onValueChanged.AddListener(OnToggleButtonAcc);
            }

            // ステータスウィンドゥ
            this.m_StatusWindow.m_Go = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Avatar/Status");
            // The title, content and Y button are looked up only when the Status panel exists, so
            // all three stay null without it.
            if (null != this.m_StatusWindow.m_Go)
            {
                this.m_StatusWindow.m_Title = this.m_UIPartsRoot.FindComponent<Text>("UI_Layout_Avatar/Status/Text_Name");
                this.m_StatusWindow.m_Content = this.m_UIPartsRoot.FindComponent<Text>("UI_Layout_Avatar/Status/Text");

                //ボタン
                Transform BtnRoot = this.m_StatusWindow.m_Go.transform.Find("Button_Y");
                if (null != BtnRoot)
                {
                    this.m_StatusWindow.m_BtnY = BtnRoot.GetComponent<Button>();

                    Button[] btns = BtnRoot.GetComponentsInChildren<Button>();
                    UIUtil.AddEventHandler(btns, this.OnStatusWindowSelectButton);

                    Text text = this.m_UIPartsRoot.FindComponent<Text>("UI_Layout_Avatar/Status/Button_Y/Fade/Text");
                    if (text != null)
                    {
                        text.text = "選択";
                    }
                }
            }

            //アニメーション
            anim = this.m_UIPartsRoot.FindComponent<Animator>("UI_Layout_AvatarStatus_Child");
            if (null != anim)
            {
                // The trigger is reset before it is set so that one left pending fires only once.
                // The same pattern recurs for every trigger in this class.
                anim.ResetTrigger("Fade_IN");
                anim.SetTrigger("Fade_IN");
            }
            anim = this.m_UIPartsRoot.FindComponent<Animator>("UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status");
            if (null != anim)
            {
                anim.ResetTrigger("Appeal");
                anim.SetTrigger("Appeal");
            }
            GameObject go = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status/Contract");
            if (go != null)
            {
                go.SetActive(false);   //契約モード非表示
            }

            // Starts empty and is filled when a category loads.
            this.m_AvatarStatusHustle = this.m_UIPartsRoot.FindComponent<Text>("UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status/Appeal/Text_Num");
            if (this.m_AvatarStatusHustle != null)
            {
                this.m_AvatarStatusHustle.text = string.Empty;
            }

            this.m_UISpriteList = this.gameObject.GetComponent<UISpriteList>();

            this.m_MstCostumeLevelUp = MasterDataManager.Instance.GetAccessObject<MstCostumeLevelUp>();

            // ユーザーデータ収集
            UDPlayerData playerData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
            // If player data is missing, the ticket base stays 0 and the first payback reports the
            // whole ticket total.
            if (playerData != null)
            {
                this.m_CurrentRecycleTicket = playerData.PlayerData.recycleTicket;
            }

            // メインキャラクター
            this.GetMainComponent();

            // コスチューム
            this.StartCoroutine( this.GetEquipCostume() );
        }

        /// <summary>
        /// Finds the scene object HomeModel/MainPos by name and takes the first ChrModelCtrl and
        /// AvatarMatCtrl in it or its children. If the object is absent, both fields keep their old
        /// values. SetupListView calls this again when either field is null.
        /// </summary>
        public void GetMainComponent()
        {
            GameObject ModelPosition = GameObject.Find("HomeModel/MainPos");
            if (ModelPosition != null)
            {
                this.m_MainChrModelCtrl = ModelPosition.GetComponentInChildren<ChrModelCtrl>();
                this.m_MainAvatarMatCtrl = ModelPosition.GetComponentInChildren<AvatarMatCtrl>();
            }
        }

        /// <summary>
        /// Runs the EQUIP serializer to the end, yielding what it yields, then rebuilds
        /// m_EquipCostumeDic from scratch. For each equipped costume it takes the model id for the
        /// main character's gender and finds the part whose ReqModelName matches. It skips costumes
        /// with no master, no model for that gender, or no matching part.
        /// </summary>
        private IEnumerator GetEquipCostume()  // メインキャラクタが装備しているコスチューム（装備パーツと対応させる）を、取得する。
        {
            EnhancedEnumerator coroutine = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)UserDataManager.Type.EQUIP).GetEnumerator();
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }

            this.m_EquipCostumeDic.Clear();

            List<CostumeData> list = SingletonGO<UserDataManager>.Instance.GetData<UDEquip>().GetEquipData();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].m_MstAvatar == null)
                {
                    continue;
                }

                string modelName = list[i].m_MstAvatar.GetModelIdFromGender(this.m_MainChrModelCtrl.Gender);
                if (string.IsNullOrEmpty(modelName))
                {
                    continue;
                }

                int infoIndex = -1;
                // The loop does not stop at a match, so when several parts ask for the same model
                // the last index wins. For example, if parts 1 and 3 both match, infoIndex ends as
                // 3.
                for (int j = 0; j < this.m_MainChrModelCtrl.Parts.Count; j++)
                {
                    if (this.m_MainChrModelCtrl.Parts[j].ReqModelName == modelName)
                    {
                        infoIndex = j;
                    }
                }

                if (infoIndex < 0)
                {
                    continue;
                }

                // A later costume that maps to the same part index overwrites the earlier one.
                this.UpdateEquipCostume(infoIndex, list[i].costumeId);
            }
        }

        /// <summary>
        /// Overload that works on the ListItem's GameObject.
        /// </summary>
        public  void SetupLoadInfo(out LoadInfo outInfo, ListItem item)
        {
            this.SetupLoadInfo(out outInfo, item.gameObject);
        }

        /// <summary>
        /// Always returns a new LoadInfo, but fills it only when Fade/Panel_Icon exists. Otherwise
        /// the row gets a LoadInfo with no image, toggle or root. Optional children that are
        /// missing leave their fields null.
        /// </summary>
        public void SetupLoadInfo(out LoadInfo outInfo, GameObject go)
        {
            outInfo = new LoadInfo();

            Transform trans;

            trans = go.transform.Find("Fade/Panel_Icon");           //アバター画像
            if (null == trans)
            {
                return;                 //忘れてませんか？
            }
            outInfo.m_Image = trans.GetComponent<Image>();
            outInfo.m_Toggle = go.GetComponent<Toggle>();

            //デフォルト画像を覚えておく
            if (null == this.m_DefaultSprite)
            {
                // The first icon sprite seen after CreateListView becomes the default that every
                // row goes back to.
                this.m_DefaultSprite = outInfo.m_Image.sprite;
            }

            trans = go.transform.Find("Fade/Icon_E");               // 装備マーク
            if (null != trans)
            {
                outInfo.m_EquipGo = trans.gameObject;
            }
            trans = go.transform.Find("Fade/Icon_NEW");             // NEWマーク
            if (null != trans)
            {
                outInfo.m_NewGo = trans.gameObject;
            }

            trans = go.transform.Find("Fade/CP/Text_CPNum");        // CP数値
            if (null != trans)
            {
                outInfo.m_Cp = trans.GetComponent<Text>();
            }

            trans = go.transform.Find("Fade/Lv/Text_EXPNum");       // 現在経験値
            if (null != trans)
            {
                outInfo.m_Exp = trans.GetComponent<Text>();
            }

            trans = go.transform.Find("Fade/Lv/Text_LvNum");        // 現在レベル
            if (null != trans)
            {
                outInfo.m_Lv = trans.GetComponent<Text>();
            }

            trans = go.transform.Find("Fade/Icon_Rare");            // レア度アイコン
            if (null != trans)
            {
                outInfo.m_Rare = trans.GetComponent<Image>();
            }

            trans = go.transform.Find("Fade/Lv/Gauge");             //  経験値ゲージ
            if (null != trans)
            {
                outInfo.m_ExpGauge = trans.GetComponent<Image>();
            }

            trans = go.transform.Find("Fade/Icon_Sex");             //  性別アイコン
            if (null != trans)
            {
                outInfo.m_GenderIcon = trans.GetComponent<Image>();
            }

            outInfo.m_Go = go;
        }

        /// <summary>
        /// Stores the flag, then applies it to the Buttons and then the Toggles that
        /// UIPartsRoot.ApplyComponentAction visits.
        /// </summary>
        public void SetInteractable(bool b)
        {
            if (null == this.m_UIPartsRoot)
            {
                return;
            }

            this.m_IsInteractable = b;

            this.m_UIPartsRoot.ApplyComponentAction<Button>(
                (Behaviour comp) =>
                {
                    ((comp as Button) as Selectable).interactable = b;
                }
                , false, true);
            this.m_UIPartsRoot.ApplyComponentAction<Toggle>(
                (Behaviour comp) =>
                {
                    ((comp as Toggle) as Selectable).interactable = b;
                }
                , false, true);
        }

        /// <summary>
        /// Turns input on every time, but fires Fade_IN only when the menu was out, so repeat calls
        /// do not replay the animation.
        /// </summary>
        public void MenuIN()
        {
            this.SetInteractable(true);

            if (this.m_IsMenuIn)
            {
                return;
            }

            this.m_MenuAnm.ResetTrigger("Fade_IN");
            this.m_MenuAnm.SetTrigger("Fade_IN");
            this.m_IsMenuIn = true;
        }

        /// <summary>
        /// Turns input off every time, but fires Fade_Out only when the menu was in.
        /// </summary>
        public void MenuOut()
        {
            this.SetInteractable(false);

            if (!this.m_IsMenuIn)
            {
                return;
            }

            this.m_MenuAnm.ResetTrigger("Fade_Out");
            this.m_MenuAnm.SetTrigger("Fade_Out");
            this.m_IsMenuIn = false;
        }

        /// <summary>
        /// Turns input on every time. When the tab is already in, it returns without firing any
        /// trigger, whatever anm asks for.
        /// </summary>
        public void TabIN(TabAnm anm)
        {
            this.SetInteractable(true);

            if (this.m_IsTabIn)
            {
                return;
            }

            // All five IN triggers are reset before one is set, so a trigger left from an earlier
            // call cannot also play its direction.
            this.m_TabAnm.ResetTrigger("Fade_IN");
            this.m_TabAnm.ResetTrigger("UP_IN");
            this.m_TabAnm.ResetTrigger("Down_IN");
            this.m_TabAnm.ResetTrigger("Left_IN");
            this.m_TabAnm.ResetTrigger("Right_IN");
            switch (anm)
            {
                case TabAnm.FADE:
                    this.m_TabAnm.SetTrigger("Fade_IN");
                    break;
                case TabAnm.UP:
                    this.m_TabAnm.SetTrigger("UP_IN");
                    break;
                case TabAnm.DOWN:
                    this.m_TabAnm.SetTrigger("Down_IN");
                    break;
                case TabAnm.LEFT:
                    this.m_TabAnm.SetTrigger("Left_IN");
                    break;
                case TabAnm.RIGHT:
                    this.m_TabAnm.SetTrigger("Right_IN");
                    break;
            }
            this.m_IsTabIn = true;
        }

        /// <summary>
        /// Mirrors TabIN with the Out triggers. It turns input off even when the tab is already
        /// out.
        /// </summary>
        public void TabOut(TabAnm anm)
        {
            this.SetInteractable(false);

            if (!this.m_IsTabIn)
            {
                return;
            }

            this.m_TabAnm.ResetTrigger("Fade_Out");
            this.m_TabAnm.ResetTrigger("UP_Out");
            this.m_TabAnm.ResetTrigger("Down_Out");
            this.m_TabAnm.ResetTrigger("Left_Out");
            this.m_TabAnm.ResetTrigger("Right_Out");
            switch (anm)
            {
                case TabAnm.FADE:
                    this.m_TabAnm.SetTrigger("Fade_Out");
                    break;
                case TabAnm.UP:
                    this.m_TabAnm.SetTrigger("UP_Out");
                    break;
                case TabAnm.DOWN:
                    this.m_TabAnm.SetTrigger("Down_Out");
                    break;
                case TabAnm.LEFT:
                    this.m_TabAnm.SetTrigger("Left_Out");
                    break;
                case TabAnm.RIGHT:
                    this.m_TabAnm.SetTrigger("Right_Out");
                    break;
            }
            this.m_IsTabIn = false;
        }

        /// <summary>
        /// Builds the vertical list once under the ScrollView path, using the prefab from
        /// SetListItemPref. It returns without effect if the list exists, no prefab is set, or the
        /// scroll view is missing.
        /// </summary>
        public void CreateListView()
        {
            if (null != this.m_ListView)
            {
                return;
            }
            if (null == this.m_ListItemPref)
            {
                return;
            }
            GameObject ScrollViewAllObj = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Avatar/Tab_Anim/ScrollView_All/ScrollView");
            if (null == ScrollViewAllObj)
            {
                return;
            }
            this.m_DefaultSprite = null;

            RectTransform viewRoot = ScrollViewAllObj.transform as RectTransform;
            // Rows come from m_ListItemPref, and each one passes through the callbacks that
            // SetupListView registers.
            this.m_ListView = LVUtil.InitListView<ListView>(ListViewBase.Direction.Vertical, viewRoot, "AvatarListView", this.m_ListItemPref);
        }

        private void OnToggleButtonTop(bool b)
        {
            if (b)
            {
                SetupTop();
            }
        }

        private void OnToggleButtonBtm(bool b)
        {
            if (b)
            {
                SetupBtm();
            }
        }

        private void OnToggleButtonAcc(bool b)
        {
            if (b)
            {
                SetupAcc();
            }
        }

        /// <summary>
        /// Switches to the top category unless it is already shown. It slides the tab out downward,
        /// clears the selection, starts SetupListView and hides the status window. The reload's end
        /// callback slides the tab back in.
        /// </summary>
        public void SetupTop()
        {
            if (this.m_CurrentMenuList == MenuTypeList.TOP)
            {
                return;
            }

            this.m_CurrentMenuList = MenuTypeList.TOP;

            this.TabOut(TabAnm.DOWN);
            System.Action cbEnd = () =>
            {
                this.TabIN(TabAnm.DOWN);
            };

            this.m_SelectCostumeId = -1;
            // StartCoroutine runs SetupListView up to its first yield straight away, so the rows
            // are cleared before the next line runs.
            this.StartCoroutine(this.SetupListView(cbEnd));
            this.m_StatusWindow.m_Go.SetActive(false);
        }

        /// <summary>
        /// Same as SetupTop, but for the bottom category.
        /// </summary>
        public void SetupBtm()
        {
            if (this.m_CurrentMenuList == MenuTypeList.BTM)
            {
                return;
            }

            this.m_CurrentMenuList = MenuTypeList.BTM;

            this.TabOut(TabAnm.DOWN);
            System.Action cbEnd = () =>
            {
                this.TabIN(TabAnm.DOWN);
            };

            this.m_SelectCostumeId = -1;
            this.StartCoroutine(this.SetupListView(cbEnd));
            this.m_StatusWindow.m_Go.SetActive(false);
        }

        /// <summary>
        /// Same as SetupTop, but for the accessory category.
        /// </summary>
        public void SetupAcc()
        {
            if (this.m_CurrentMenuList == MenuTypeList.ACC)
            {
                return;
            }

            this.m_CurrentMenuList = MenuTypeList.ACC;

            this.TabOut(TabAnm.DOWN);
            System.Action cbEnd = () =>
            {
                this.TabIN(TabAnm.DOWN);
            };

            this.m_SelectCostumeId = -1;
            this.StartCoroutine(this.SetupListView(cbEnd));
            this.m_StatusWindow.m_Go.SetActive(false);
        }

        /// <summary>
        /// Rebuilds the list for m_CurrentMenuList. While it loads, the loading indicator shows and
        /// neither the home scene nor this menu takes input. cbEnd runs only after input and the
        /// indicator are restored.
        /// </summary>
        private IEnumerator SetupListView(System.Action cbEnd)
        {
            if (null == this.m_ListView)
            {
                // With no list, nothing is reloaded and cbEnd never runs, so the tab that TabOut
                // moved out stays out.
                yield break;
            }

            //メインキャラクター
            if (this.m_MainChrModelCtrl == null || this.m_MainAvatarMatCtrl == null)
            {
                this.GetMainComponent();
            }

            LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();   //ロード中
            this.m_HomeScene.SetInteractable(false);
            this.SetInteractable(false);

            // Rows and their LoadInfo are removed together, because LoadInfo is keyed by row
            // objects and InitializeItemCallback refuses a row it already holds.
            this.m_ListView.RemoveItemDataAll();        //アイテム全削除
            this.m_ListView.RemoveItemAll();
            this.m_LoadInfo.Clear();

            //コールバックの登録
            this.m_ListView.SetInitializeItemCallback(this.InitializeItemCallback);
            // The callbacks are registered again on every reload, each one a method of this class.
            this.m_ListView.SetPointerClickCallback(this.PointerClickCallback);
            this.m_ListView.SetItemDataChangedCallback(this.ItemDataChangedCallback);
            this.m_ListView.SetUpdateItemCallback(this.UpdateItemCallback);

            // ユーザデータから、選択可能アイテムを収集

            EnhancedEnumerator coroutine = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)UserDataManager.Type.COSTUME).GetEnumerator();
            // The COSTUME serializer runs to the end before the costume data is read, so the list
            // reflects any update flagged after a present.
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }
            UDCostume udCosData = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>();

            List<CostumeData> dataList = null;
            // For NONE, dataList stays null. The list is then empty, but hustle, input and cbEnd
            // are still handled.
            switch (this.m_CurrentMenuList)
            {
                case MenuTypeList.TOP:
                    dataList = udCosData.GetCostumeData(ChrDefine.ePart.TOP);
                    break;
                case MenuTypeList.BTM:
                    dataList = udCosData.GetCostumeData(ChrDefine.ePart.BTM);
                    break;
                case MenuTypeList.ACC:
                    dataList = udCosData.GetCostumeData(ChrDefine.ePart.ACC);
                    break;
            }

            if (dataList != null)
            {
                for (int i = 0; i < dataList.Count; ++i)             // 選択可能アイテムを全てリストに登録
                {
                    CostumeData data = dataList[i];
                    if (null == data)
                    {
                        continue;
                    }
                    // Each item key is "item" plus the costumeId. For example, costumeId 25 gives
                    // "item25".
                    this.m_ListView.AddItemData<ListItemData>("item" + data.costumeId, data);
                }
            }

            this.m_CurrentHustle = udCosData.GetHustle();
            // The hustle text is refreshed on every reload, so a present's new value shows once
            // the list is rebuilt.
            this.m_AvatarStatusHustle.text = this.m_CurrentHustle.ToString();

            this.m_ListView.RepositionItem();                //再配置
            this.m_ListView.ScrollPosition = new Vector2(0f, 1f);

            this.SetInteractable(true);
            this.m_HomeScene.SetInteractable(true);

            LocalSystem<Scene.NowLoading>.Instance.EndLoading();      //ロード終了

            if (cbEnd != null)
            {
                cbEnd();
            }
        }

        /// <summary>
        /// Called when the list creates a row, with cbParams[0] as the ListItem. It builds the
        /// row's LoadInfo once and logs a duplicate without replacing it. It always returns null.
        /// </summary>
        private object InitializeItemCallback(GameObject target, object[] cbParams)
        {
            ListItem item = cbParams[0] as ListItem;
            if (null == item)
            {
                return null;
            }
            if (this.m_LoadInfo.ContainsKey(item))
            {
                AppDebug.Debug.LogError("ContainsKey : {0}", item.name);
                return null;
            }

            LoadInfo info;
            this.SetupLoadInfo(out info, item);
            this.m_LoadInfo[item] = info;           // リストへ登録

            return null;
        }

        /// <summary>
        /// Ignores taps while a result sequence runs, meaning any state other than NONE. Otherwise
        /// it checks the tapped row's toggle, records its costumeId and shows its status window.
        /// </summary>
        private object PointerClickCallback(GameObject target, object[] cbParams)
        {
            if (this.m_ResultState != eResultState.NONE)
            {
                return null;
            }

            ListItem listItem = cbParams[0] as ListItem;
            ListItemData listItemData = cbParams[1] as ListItemData;

            if (null == listItem || listItemData == null)
            {
                return null;
            }
            if (!this.m_LoadInfo.ContainsKey(listItem))
            {
                return null;
            }

            LoadInfo info = this.m_LoadInfo[listItem];

            // A row whose LoadInfo has no toggle cannot be selected, so the tap is dropped.
            if (null == info.m_Toggle)
            {
                return null;
            }

            // 個別選択処理
            this.SelectItem(listItem);
            this.m_SelectCostumeId = info.m_Data.costumeId;

            // ステータスウィンドゥ設定
            this.SetStatusWindowInfo(info.m_Data);

            return null;
        }

        /// <summary>
        /// Leaves only the tapped row's toggle on among rows that have a toggle. Rows refilled
        /// later follow m_SelectCostumeId in ItemDataChangedCallback.
        /// </summary>
        private void SelectItem( ListItem select)
        {
            foreach( KeyValuePair<ListItem, LoadInfo> kvp in this.m_LoadInfo)
            {
                if( null == kvp.Value.m_Toggle)
                {
                    continue;
                }

                if( kvp.Key == select)
                {
                    kvp.Value.m_Toggle.isOn = true;
                }
                else
                {
                    kvp.Value.m_Toggle.isOn = false;
                }
            }
        }

        /// <summary>
        /// Puts the default sprite back and clears both icon names and the handle, so
        /// UpdateItemCallback sees a new request. A load still running for the old name sees that
        /// m_ReqIconName changed and quits without applying its texture.
        /// </summary>
        private void ReleaseLoadInfo(LoadInfo info)
        {
            info.m_Image.sprite = this.m_DefaultSprite;

            info.m_LoadedAB = null;
            info.m_LoadedIconName = null;
            info.m_ReqIconName = null;
        }

        /// <summary>
        /// Called with a row and its ListItemData. It stores the CostumeData on the row's LoadInfo,
        /// asks for a new icon only when the name differs, and fills CP, exp, level, rarity, gender
        /// icon and toggle state.
        /// </summary>
        private object ItemDataChangedCallback(GameObject target, object[] cbParams)
        {
            ListItem listItem = cbParams[0] as ListItem;
            ListItemData listItemData = cbParams[1] as ListItemData;
            if (null == listItem || listItemData == null)
            {
                return null;
            }
            if (!this.m_LoadInfo.ContainsKey(listItem))
            {
                return null;
            }

            LoadInfo info = this.m_LoadInfo[listItem];
            if (null == info.m_Image)
            {
                return null;
            }

            CostumeData costumeData = listItemData.ItemData as CostumeData;
            if (costumeData == null || costumeData.m_MstAvatar == null)
            {
                AppDebug.Debug.Log("Data not found");
                return null;
            }

            info.m_Data = costumeData;

            string iconName = costumeData.m_MstAvatar.uiIconName;
            // When the name is unchanged, the current icon and any running load stay as they are,
            // so showing the same costume again in this row does not reload the bundle.
            if (info.m_ReqIconName != iconName)
            {
                this.ReleaseLoadInfo(info);
                info.m_ReqIconName = iconName;
            }

            // パラメータ設定
            info.m_Cp.text = costumeData.cp.ToString();
            string nextExp = "-";
            // 次のレベルの経験値を取得する
            int next = this.m_MstCostumeLevelUp.GetExp(costumeData.level + 1, costumeData.type);
            if (next > 0)
            {
                // -1は最大レベル
                nextExp = next.ToString();
            }
            // For example, exp 30 with a next value of 120 shows "30/120" and fills the gauge to
            // 0.25.
            info.m_Exp.text = costumeData.exp.ToString() + "/" + nextExp;
            info.m_ExpGauge.fillAmount = (float)costumeData.exp / (float)next;
            info.m_Lv.text = costumeData.level.ToString();
            // For example, rariry 3 picks the sprite UI_Parts_AvatarRarity_2.
            info.m_Rare.sprite = m_UISpriteList.Get("UI_Parts_AvatarRarity_" + (costumeData.rariry - 1).ToString()); // ユーザーデータがなぜか1スタートなので、マスタに合わせる
            // BOTH, MALE and FEMALE use sprites Costume_1, Costume_2 and Costume_3. Any other
            // value uses Costume_0.
            switch (costumeData.m_MstAvatar.EGender)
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

            // The toggle is on only for the selected costume. -1 means no selection, so no row
            // matches.
            info.m_Toggle.isOn = (this.m_SelectCostumeId >= 0 && this.m_SelectCostumeId == costumeData.costumeId);

            return null;
        }

        /// <summary>
        /// Runs from the list's per-row update callback. Each call refreshes the equip mark and
        /// moves the icon load on by one MoveNext, so the loads of several rows progress together
        /// without separate coroutines.
        /// </summary>
        private object UpdateItemCallback(GameObject target, object[] cbParams)
        {
            ListItem listItem = cbParams[0] as ListItem;
            if (null == listItem)
            {
                return null;
            }
            if (!this.m_LoadInfo.ContainsKey(listItem))
            {
                return null;
            }

            LoadInfo info = this.m_LoadInfo[listItem];

            this.UpdateMark(info);

            // The call that finds the load finished only clears m_LoadProc. The next call compares
            // names again and starts a new load if the request changed in the meantime.
            if (info.m_LoadProc != null)
            {
                if (info.m_LoadProc.MoveNext())
                {
                    return null;
                }

                // 処理終了
                info.m_LoadProc = null;
            }
            else
            {
                if (info.m_ReqIconName == info.m_LoadedIconName)
                {
                    return null;
                }

                // An empty icon name never starts a load, and the row keeps its default sprite.
                if (string.IsNullOrEmpty(info.m_ReqIconName))
                {
                    return null;
                }

                info.m_LoadProc = LoadIcon(info.m_ReqIconName, info).AsEnhanced();

                // アイコン読み込み
                return null;
            }

            return null;
        }

        /// <summary>
        /// Shows Icon_E when the row's costume is any value in m_EquipCostumeDic and hides it
        /// otherwise, calling SetActive only on a change. Rows with no data, or missing either mark
        /// object, are skipped, so a row without Icon_NEW never shows Icon_E.
        /// </summary>
        private void UpdateMark(LoadInfo info)
        {
            if (info == null)
            {
                return;
            }
            if (info.m_Data == null)
            {
                return;
            }
            if (null == info.m_EquipGo)
            {
                return;
            }
            if (null == info.m_NewGo)
            {
                return;
            }

            //主人公が装備しているコスチュームかどうかを判定する
            if (this.m_EquipCostumeDic.ContainsValue(info.m_Data.costumeId))
            {
                if (!info.m_EquipGo.activeSelf)
                {
                    info.m_EquipGo.SetActive(true);      //装備中マークを表示する
                }
            }
            else
            {
                if (info.m_EquipGo.activeSelf)
                {
                    info.m_EquipGo.SetActive(false);      //未装備中中マークを非表示にする
                }
            }
        }

        /// <summary>
        /// Loads Textures/Icon/Avatar/ plus the icon name plus .assetbundle, then the Texture2D of
        /// that name from it, and makes it the row's sprite. Only a completed load records the
        /// handle and the loaded name.
        /// </summary>
        private IEnumerator LoadIcon(string iconName, LoadInfo info)
        {
            EnhancedEnumerator coroutine = ResourceLoader.LoadAssetBundlePPF(null, "Textures/Icon/Avatar/" + iconName + ".assetbundle");
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }
            AssetBundleHandleBase handle = coroutine.Current as AssetBundleHandleBase;

            // After each wait it checks the row still wants this icon. A changed request or an
            // empty result ends the load and leaves the row as it is.
            if (handle == null || iconName != info.m_ReqIconName)
            {
                yield break;
            }

            coroutine = handle.LoadAssetAsync<Texture2D>(iconName);
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }
            AssetBundleAssetObject asset = coroutine.Current as AssetBundleAssetObject;

            if (asset == null || iconName != info.m_ReqIconName)
            {
                yield break;
            }

            Texture2D tex = asset.Asset as Texture2D;
            info.m_Image.sprite = Utility.CreateSpriteFromTex2D(tex);
            info.m_LoadedAB = handle;
            info.m_LoadedIconName = iconName;

            yield break;
        }

        /// <summary>
        /// Adds or overwrites the costume for a part index, so each part keeps one entry.
        /// </summary>
        private void UpdateEquipCostume(int parts, int costumeId)
        {
            if (this.m_EquipCostumeDic.ContainsKey(parts))
            {
                this.m_EquipCostumeDic[parts] = costumeId;
            }
            else
            {
                this.m_EquipCostumeDic.Add(parts, costumeId);
            }

        }

        /// <summary>
        /// Shows the status window with the avatar name as title and content. It returns without
        /// showing anything when either text is missing or the costume has no master.
        /// </summary>
        private void SetStatusWindowInfo(CostumeData data)
        {
            if (null == this.m_StatusWindow.m_Title ||
                null == this.m_StatusWindow.m_Content)
            {
                return;
            }

            if (data == null || data.m_MstAvatar == null)
            {
                return;
            }

            // テキスト更新
            this.m_StatusWindow.m_Title.text = data.m_MstAvatar.avatarName;
            this.m_StatusWindow.m_Content.text = data.m_MstAvatar.avatarName;

            this.m_StatusWindow.m_Go.SetActive(true);

            // The Y button is enabled only when moveFlag is 1 and the selected costume is not
            // equipped on any part. For example, moveFlag 1 on an equipped costume still leaves it
            // disabled.
            if (data.moveFlag == 1 && !this.m_EquipCostumeDic.ContainsValue(this.m_SelectCostumeId))
            {
                // 選択ボタンのみ操作可
                this.m_StatusWindow.m_BtnY.interactable = true;
            }
            else
            {
                this.m_StatusWindow.m_BtnY.interactable = false;
            }
        }

        /// <summary>
        /// Does nothing for an equipped costume. Otherwise it hides the status window, fills and
        /// opens the confirm pop, and returns the result pop to its Present panel so the next
        /// result starts there.
        /// </summary>
        private object OnStatusWindowSelectButton(GameObject target, object[] cbParams)
        {
            if (this.m_EquipCostumeDic.ContainsValue(this.m_SelectCostumeId))
            {
                return null;
            }

            this.m_StatusWindow.m_Go.SetActive(false);

            this.SetPopText();
            this.m_PopAnim.ResetTrigger("IN");
            this.m_PopAnim.SetTrigger("IN");

            this.SetResultPopPartsAnim("Present");

            return null;
        }

        /// <summary>
        /// Binds the confirm pop under go. The lone Button_N and the one in ButtonSet1 both close
        /// it, and ButtonSet1/Button_Y confirms. Missing children are skipped.
        /// </summary>
        public void SetPopWindow(GameObject go)
        {
            Transform trans = go.transform.Find("UI_Layout_POP_Character");
            if (trans != null)
            {
                this.m_PopAnim = trans.GetComponent<Animator>();
            }

            trans = go.transform.Find("UI_Layout_POP_Character/Window/Button_N");
            if (trans != null)
            {
                Button[] btns = trans.GetComponentsInChildren<Button>();
                UIUtil.AddEventHandler(btns, this.OnPopNoButton);
            }

            trans = go.transform.Find("UI_Layout_POP_Character/Window/ButtonSet1/Button_N");
            if (trans != null)
            {
                Button[] btns = trans.GetComponentsInChildren<Button>();
                UIUtil.AddEventHandler(btns, this.OnPopNoButton);
            }

            trans = go.transform.Find("UI_Layout_POP_Character/Window/ButtonSet1/Button_Y");
            if (trans != null)
            {
                Button[] btns = trans.GetComponentsInChildren<Button>();
                UIUtil.AddEventHandler(btns, this.OnPopYesButton);
            }

            trans = go.transform.Find("UI_Layout_POP_Character/Window/Text_Title");
            if (trans != null)
            {
                this.m_PopTitle = trans.GetComponent<Text>();
            }

            trans = go.transform.Find("UI_Layout_POP_Character/Window/Text");
            if (trans != null)
            {
                this.m_PopContent = trans.GetComponent<Text>();
            }
        }

        /// <summary>
        /// Binds the result pop under go. Button_N closes whichever result step is showing, the
        /// Present panel's OK closes the hustle step, and the TicketIcon panel's OK closes the
        /// payback step.
        /// </summary>
        public void SetResultPop(GameObject go)
        {
            Transform trans = go.transform.Find("UI_Layout_POP_Default");
            if (trans != null)
            {
                this.m_ResultPopAnim = trans.GetComponent<Animator>();
            }

            trans = go.transform.Find("UI_Layout_POP_Default/Window/Button_N");
            if (trans != null)
            {
                Button[] btns = trans.GetComponentsInChildren<Button>();
                UIUtil.AddEventHandler(btns, this.OnResultPopCloseButton);
            }

            trans = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/Present/Button_Y_Child");
            if (trans != null)
            {
                Button[] btns = trans.GetComponentsInChildren<Button>();
                UIUtil.AddEventHandler(btns, this.OnResultPopHustleOKButton);
            }

            trans = go.transform.Find("UI_Layout_POP_Default/Window/Text");                         // タイトル
            if (trans != null)
            {
                Text text = trans.GetComponent<Text>();
                if (text != null)
                {
                    text.text = string.Empty;
                }
            }

            trans = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/Present/Text_Num");  // ケース別パネル内
            if (trans != null)
            {
                this.m_ResultPopHustle = trans.GetComponent<Text>();
            }

            trans = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character");
            if (trans != null)
            {
                this.m_ResultPopPartsAnim = trans.GetComponent<Animator>();

                // The parts animator is set to the Present panel as soon as it is found.
                this.SetResultPopPartsAnim("Present");
            }

            trans = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/Present/Gauge");
            if (trans != null)
            {
                this.m_ResultPopGauge = trans.GetComponent<Image>();
            }

            // チケット回収
            trans = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/TicketIcon/Button_Y_Child");
            if (trans != null)
            {
                Button[] btns = trans.GetComponentsInChildren<Button>();
                UIUtil.AddEventHandler(btns, this.OnResultPopPayBackOKButton);
            }

            trans = go.transform.Find("UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/TicketIcon/Text");
            if (trans != null)
            {
                this.m_ReslutPopPayBackText = trans.GetComponent<Text>();
            }
        }

        /// <summary>
        /// Does nothing until SetResultPop has found the parts animator.
        /// </summary>
        private void SetResultPopPartsAnim(string param)
        {
            if (this.m_ResultPopPartsAnim != null)
            {
                this.m_ResultPopPartsAnim.ResetTrigger(param);
                this.m_ResultPopPartsAnim.SetTrigger(param);
            }
        }

        /// <summary>
        /// Only closes the confirm pop. The selection and status state stay as they are.
        /// </summary>
        private object OnPopNoButton(GameObject target, object[] cbParams)
        {
            this.m_PopAnim.ResetTrigger("Out");
            this.m_PopAnim.SetTrigger("Out");

            return null;
        }

        /// <summary>
        /// Closes the pop, shows the loading indicator and sends the selected costumeId as a string
        /// to the present API. Both API callbacks hide the indicator.
        /// </summary>
        private object OnPopYesButton(GameObject target, object[] cbParams)
        {
            this.m_PopAnim.ResetTrigger("Out");
            this.m_PopAnim.SetTrigger("Out");

            LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();   //ロード中

            this.StartCoroutine(this.ExecPresent(this.m_SelectCostumeId.ToString()));

            return null;
        }

        /// <summary>
        /// Closes the step that is showing. In WAIT, OPERATOR or NONE the button does nothing.
        /// </summary>
        private object OnResultPopCloseButton(GameObject target, object[] cbParams)
        {
            switch (this.m_ResultState)
            {
                case eResultState.HUSTLE:
                    this.CloseResultHustle();
                    break;

                case eResultState.PAYBACK:
                    this.CloseResultPayBack();
                    break;
            }

            return null;
        }

        private object OnResultPopHustleOKButton(GameObject target, object[] cbParams)
        {
            this.CloseResultHustle();

            return null;
        }

        private object OnResultPopPayBackOKButton(GameObject target, object[] cbParams)
        {
            this.CloseResultPayBack();

            return null;
        }

        /// <summary>
        /// Hides the pop and enters WAIT with OPERATOR next. Clearing m_ResultAction means nothing
        /// runs when this wait ends.
        /// </summary>
        private void CloseResultHustle()
        {
            this.m_ResultState = eResultState.WAIT;
            this.m_NextResultState = eResultState.OPERATOR;
            this.m_ResultAction = null;

            this.m_ResultPopAnim.ResetTrigger("Out");
            this.m_ResultPopAnim.SetTrigger("Out");
        }

        /// <summary>
        /// Ends the sequence. Returning to NONE lets list taps work again, and the current category
        /// is rebuilt so the changed costume data shows.
        /// </summary>
        private void CloseResultPayBack()
        {
            this.m_ResultState = eResultState.NONE;
            this.m_NextResultState = eResultState.NONE;
            this.m_ResultAction = null;

            this.UpdateList();

            this.m_ResultPopAnim.ResetTrigger("Out");
            this.m_ResultPopAnim.SetTrigger("Out");
        }

        /// <summary>
        /// Clears the category first so the Setup method's same-category check does not skip the
        /// reload. When the category is NONE, nothing is rebuilt.
        /// </summary>
        private void UpdateList()
        {
            switch (this.m_CurrentMenuList)
            {
                case MenuTypeList.TOP:
                    this.m_CurrentMenuList = MenuTypeList.NONE;
                    this.SetupTop();
                    break;

                case MenuTypeList.BTM:
                    this.m_CurrentMenuList = MenuTypeList.NONE;
                    this.SetupBtm();
                    break;

                case MenuTypeList.ACC:
                    this.m_CurrentMenuList = MenuTypeList.NONE;
                    this.SetupAcc();
                    break;
            }
        }

        /// <summary>
        /// Sets the title, then looks up the selected costume in the costume user data. If it is
        /// not found, the content text keeps its last message.
        /// </summary>
        private void SetPopText()
        {
            this.m_PopTitle.text = "確認";

            UDCostume udCosData = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>();
            CostumeData data = udCosData.GetCostumeFromCostumeId(this.m_SelectCostumeId);
            if (data == null)
            {
                return;
            }

            string avatarName = data.m_MstAvatar.avatarName;
            this.m_PopContent.text = avatarName + "\nをプレゼントしますか？";
        }

        /// <summary>
        /// For example, hustle 40 before and 65 in the response shows "40  →  65", starts the gauge
        /// at 0.40 and sets the amount to add to 0.25. HUSTLE then spreads that 0.25 over
        /// GAUGE_TIME.
        /// </summary>
        private void SetResultPopHustleContent()
        {
            this.m_ResultPopHustle.text = this.m_CurrentHustle + "  →  " + this.m_PresentResultData.dataList.hustle;
            this.m_ResultPopGauge.fillAmount = (float)this.m_CurrentHustle / 100f;
            this.m_AddHustleGauge = (this.m_PresentResultData.dataList.hustle - this.m_CurrentHustle) / 100f;
            this.m_GaugeAnimCount = 0f;
            this.m_ResultState = eResultState.HUSTLE;
        }

        /// <summary>
        /// For example, a base of 10 tickets and 13 in the response reports 3, and 13 becomes the
        /// base for the next present.
        /// </summary>
        private void SetResultPopPayBackContent()
        {
            int use = this.m_PresentResultData.dataList.recycleTicket - this.m_CurrentRecycleTicket;
            this.m_ReslutPopPayBackText.text = "リサイクルチケットを " + use + " 枚\n入手しました。\n受け取りBOXへ送られます。";
            this.m_CurrentRecycleTicket = this.m_PresentResultData.dataList.recycleTicket;
        }

        private void Update()
        {
            this.UpdateResult();
        }

        /// <summary>
        /// Runs every frame. WAIT adds frame time until it reaches 0.5 s, then switches to
        /// m_NextResultState, resets the counter and calls m_ResultAction. PAYBACK and NONE do
        /// nothing until a close handler changes the state.
        /// </summary>
        private void UpdateResult()
        {
            switch (this.m_ResultState)
            {
                case eResultState.NONE:
                    break;

                case eResultState.WAIT:
                    this.m_WaitCount += Time.deltaTime;
                    if (this.m_WaitCount >= 0.5f)
                    {
                        this.m_ResultState = this.m_NextResultState;
                        this.m_WaitCount = 0f;

                        if (this.m_ResultAction != null)
                        {
                            this.m_ResultAction();
                        }
                    }
                    break;

                case eResultState.HUSTLE:
                    // Each frame adds m_AddHustleGauge times deltaTime over GAUGE_TIME. For
                    // example, with 0.02 s frames and 0.25 to add, each frame adds 0.005 for about
                    // 50 frames.
                    if (this.m_GaugeAnimCount < GAUGE_TIME)
                    {
                        this.m_ResultPopGauge.fillAmount += this.m_AddHustleGauge * Time.deltaTime / GAUGE_TIME;
                        this.m_GaugeAnimCount += Time.deltaTime;
                    }
                    break;

                case eResultState.OPERATOR:
                    // OPERATOR lasts one frame. It sets up another WAIT whose action fills and
                    // opens the payback pop, and switches the parts panel to TicketIcon right
                    // away.
                    this.m_ResultState = eResultState.WAIT;
                    this.m_NextResultState = eResultState.PAYBACK;
                    this.m_ResultAction = () =>
                    {
                        this.SetResultPopPayBackContent();
                        this.m_ResultPopAnim.ResetTrigger("IN");
                        this.m_ResultPopAnim.SetTrigger("IN");
                    };
                    this.SetResultPopPartsAnim("TicketIcon");
                    break;

                case eResultState.PAYBACK:
                    break;
            }
        }

        /// <summary>
        /// Builds the present request for the given ids and steps its coroutine to the end. The
        /// outcome arrives through the completion and error callbacks.
        /// </summary>
        public IEnumerator ExecPresent(string costumeIds)
        {
            WebAPI.API_PresentCostume api = new WebAPI.API_PresentCostume(costumeIds, this.ApiExecCombineCBComplete, this.ApiExecCombineCBError);
            EnhancedEnumerator coroutineWk = api.CallCoroutine(false);
            while (coroutineWk.MoveNext())
            {
                yield return coroutineWk.Current;
            }
        }

        /// <summary>
        /// API実行完了コールバック
        /// </summary>
        private void ApiExecCombineCBComplete(string result_info, int result_code, WebAPI.API_PresentCostume.ResultList result)
        {
            // Stores the response and flags costume, equip, player and avatar user data as needing
            // an update, so the next list reload steps a serializer that refreshes costumes. It
            // then hides the indicator and opens the result pop at the hustle step.
            this.m_PresentResultData = result;

            SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.Type.COSTUME);
            SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.Type.EQUIP);
            SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.Type.PLAYER);
            SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)UserDataManager.Type.AVATAR);

            LocalSystem<Scene.NowLoading>.Instance.EndLoading();      // ぐるぐるを消す

            this.SetResultPopHustleContent();
            this.m_ResultPopAnim.ResetTrigger("IN");
            this.m_ResultPopAnim.SetTrigger("IN");
        }

        /// <summary>
        /// API実行エラーコールバック
        /// </summary>
        private EnhancedEnumerator ApiExecCombineCBError(string result_info, int result_code)
        {
            // Hides the indicator. Two result codes each return a message dialog coroutine for a
            // text id, whose callback plays the OK sound, and any other code returns null. The
            // result state stays NONE, so the list keeps accepting taps.
            LocalSystem<Scene.NowLoading>.Instance.EndLoading();      // ぐるぐるを消す

            switch (result_code)
            {
                case 200043:
                    return CmnDialogUtil.CreateMsgWithTextIdCoroutine(1900, "PresentCostumeError_00", (dlg, cbType, cbprm) =>
                        {
                            SoundPlayer.OK();
                            return null;
                        });

                case 200044:
                    return CmnDialogUtil.CreateMsgWithTextIdCoroutine(1900, "PresentCostumeError_01", (dlg, cbType, cbprm) =>
                        {
                            SoundPlayer.OK();
                            return null;
                        });
            }

            return null;
        }
    }
}
