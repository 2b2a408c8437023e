/*
 * Runs the training-battle popup, where a player either hosts a room and shows its ID or types an
 * ID to join another room. StartScene loads the popup prefab after a token check and the tutorial,
 * then wires each panel's buttons to handlers. CreateRoom and JoinRoom poll the MatchMaker's flags
 * each frame through the lobby and room steps, then start WaitRoom. WaitRoom updates player counts
 * until m_IsStart is set by a room property change, then enters the battle through the parent
 * Home. The close, return and back handlers read m_DispStatus, m_IsHost and m_IsWaitDisp to decide
 * what to stop or disconnect.
 */
using Zenlavan;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App.Scene
{
    [SLua.DoNotToLua]
    public class BattleTrainingMenu : SceneBase
    {
        /// <summary>
        /// Panels of the popup. None holds until the prefab is loaded and SetDisp(Select) runs, and
        /// OnCancelMenu ignores the back action in that state.
        /// </summary>
        private enum eDisp
        {
            None,
            Select,
            IdDisp,
            IdInput,
            IdWait,
        }

		// 親シーン
		private Home m_HomeScene;

        // メニューパーツオブジェクト
        private GameObject m_UIMenuBtAnnounceGo;
        /// <summary>
        /// Helper added to the loaded prefab. It stays null until the prefab loads, so
        /// SetInteractable does nothing before then.
        /// </summary>
        private UIPartsRoot m_UIPartsRoot;
        /// <summary>
        /// Popup in/out animator, triggered with "IN" on load and "Out" in CloseCoroutine.
        /// </summary>
        private Animator m_Animator;
        /// <summary>
        /// Set only when the user closes the popup, so CloseCoroutine disconnects the MatchMaker.
        /// It stays false on the path into battle, so the connection is kept there.
        /// </summary>
        private bool m_IsCancel;

        // マスター
        private MstStage m_MstStage;
        /// <summary>
        /// Battle rule master, read for the room ID digit count that limits the input field.
        /// </summary>
        private MstBattleRule m_MstBattleRule;

        /// <summary>
        /// Added to this scene's GameObject in StartScene. Every room step and disconnect goes
        /// through it.
        /// </summary>
        private MatchMaker m_MatchMaker;

        /// <summary>
        /// Switches between the Select, Id_Display, Id_Input and Id_Wait panels by trigger, driven
        /// from SetDisp.
        /// </summary>
        private Animator m_DispAnm;
        private Text m_RoomIdText;
        /// <summary>
        /// Host's player count on the Id_Display panel. m_PlayerCntText below is the guest's count
        /// on the Id_Wait panel.
        /// </summary>
        private Text m_HostPlayerCntText;
        private Text m_PlayerCntText;

        private InputField m_IdInput;
        /// <summary>
        /// Start button on the host's ID panel. WaitRoom enables it only from two players up.
        /// </summary>
        private Button m_StartBtn;
        /// <summary>
        /// Last panel passed to SetDisp, switched on by OnCancelMenu.
        /// </summary>
        private eDisp m_DispStatus;

        /// <summary>
        /// True after CreateRoom and false after JoinRoom. It picks which count text WaitRoom
        /// writes and whether OnClose cancels the training room.
        /// </summary>
        private bool m_IsHost;
        /// <summary>
        /// True while IdDisp or IdWait is shown, the two panels where a room is held and WaitRoom
        /// may be running.
        /// </summary>
        private bool m_IsWaitDisp;
        /// <summary>
        /// Set when the room's "BS" property reports Idle. It ends WaitRoom's loop and makes the
        /// back action do nothing during the move to battle.
        /// </summary>
        private bool m_IsStart;

        /// <summary>
        /// Prefix of the training panel inside the prefab. Each panel lookup below appends a child
        /// path to it.
        /// </summary>
        private const string Path = "UI_Layout_POP_Default/Window/Point/UI_Parts_TrainingBattle/";

        /// <summary>
        /// The Home calls are skipped when there is no Home parent. From here on, back-key presses
        /// go to OnBackMenu and OnCancelMenu.
        /// </summary>
        protected override void StartScene()
        {
            this.m_HomeScene = this._parentScene as Home;

            // Added first, so the master-switch callback and every later room step have a
            // MatchMaker to use.
            this.m_MatchMaker = this.gameObject.AddComponent<MatchMaker>();

            if (null != this.m_HomeScene)
            {
                this.m_HomeScene.SetInteractable(false);
                this.m_HomeScene.HomeMenuInOut(false);
                this.m_HomeScene.SetMainChrState(HomeChrState.MenuBattle);
                this.m_HomeScene.SetBackBtnHandler(this.OnBackMenu, this.OnCancelMenu, this);
            }

            // ロード中
            LocalSystem<NowLoading>.Instance.StartLoadingS();

            // マスターデータ系
            this.m_MstStage = Singleton<MasterDataManager>.Instance.GetAccessObject<MstStage>();
            this.m_MstBattleRule = Singleton<MasterDataManager>.Instance.GetAccessObject<MstBattleRule>();

            // UI
            var uiMgr = UIManager.GetInstance();
            var uiRootMain = uiMgr.GetRootContent("UIRootMain");

            // Registers OnMasterSwitch with the MatchMaker as its master-switch callback.
            this.m_MatchMaker.SetMasterSwitchCallBack(OnMasterSwitch);

            // Steps run one after another: token check, the training tutorial, prefab load and
            // wiring, then the loading screen is closed.
            CoroutineManager.BeginSerializer()
            .Add(CoroutineManager.Coroutine(() =>
            {
                return this.m_HomeScene.CheckTokenTimeOver();
            }))
            .Add(CoroutineManager.Coroutine(() =>
            {
                return this.m_HomeScene.ViewTutorial(TutorialDefine.Kind.HOME_BTLTRAINING);
            }))
            .Add(
                ResourceLoader.LoadPrefab(
                    "UI/Menu/Home.assetbundle",
                    "UI_Canvas_POP_TrainingBattle_Child",
                    uiRootMain.parent,
                    true
                ),
                (obj) =>
                {
                    this.m_UIMenuBtAnnounceGo = obj as GameObject;
                    // If the load did not yield a GameObject, a Break is returned instead of null
                    // and nothing below is wired.
                    if (null == this.m_UIMenuBtAnnounceGo) { return new CoroutineManager.Break(null); }

                    this.m_UIPartsRoot = this.m_UIMenuBtAnnounceGo.AddComponent<UIPartsRoot>();

                    // 開始アニメーション
                    var element = this.m_UIPartsRoot.GetComponentInChildren<Animator>(true);
                    if (null != element)
                    {
                        this.m_Animator = element;
                        this.m_Animator.SetTrigger("IN");
                    }

                    // SetDisp needs m_DispAnm, so the Select panel is shown only once the panel
                    // animator is found.
                    element = this.m_UIPartsRoot.FindComponent<Animator>(Path);
                    if(null != element)
                    {
                        this.m_DispAnm = element;
                        this.SetDisp(eDisp.Select);
                    }

                    // The window's own close button and the Select panel's N2 button both lead to
                    // OnClose.
                    GameObject button;
                    button = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Default/Window/Button_N");
                    if (null != button)
                    {
                        Button[] componentsInChildren = button.GetComponentsInChildren<Button>(true);
                        UIUtil.AddEventHandler(
                            componentsInChildren,
                            this.OnClose,
                            null
                        );
                    }

                    // The Select panel's N1 button opens the ID input panel for joining a room.
                    button = this.m_UIPartsRoot.FindChildGameObject(Path+"Select/Button_N1_Child");
                    if (null != button)
                    {
                        Button[] componentsInChildren = button.GetComponentsInChildren<Button>(true);
                        UIUtil.AddEventHandler(
                            componentsInChildren,
                            this.OnEntry,
                            null
                        );
                    }

                    // 戻るボタン
                    button = this.m_UIPartsRoot.FindChildGameObject(Path + "Select/Button_N2_Child");
                    if (null != button)
                    {
                        Button[] componentsInChildren = button.GetComponentsInChildren<Button>(true);
                        UIUtil.AddEventHandler(
                            componentsInChildren,
                            this.OnClose,
                            null
                        );
                    }

                    // The Select panel's Y button hosts a new room.
                    button = this.m_UIPartsRoot.FindChildGameObject(Path + "Select/Button_Y_Child");
                    if (null != button)
                    {
                        Button[] componentsInChildren = button.GetComponentsInChildren<Button>(true);
                        UIUtil.AddEventHandler(
                            componentsInChildren,
                            this.OnCreate,
                            null
                        );
                    }

                    // The start button is kept in m_StartBtn so WaitRoom can enable it by player
                    // count.
                    button = this.m_UIPartsRoot.FindChildGameObject(Path + "Id_Display/Button_Y");
                    if (null != button)
                    {
                        this.m_StartBtn = button.GetComponentInChildren<Button>(true);
                        UIUtil.AddEventHandler(
                            this.m_StartBtn.gameObject,
                            this.OnBattle,
                            null
                        );
                    }

                    // The N buttons of the ID display, ID input and wait panels all go back to
                    // Select through OnReturn.
                    button = this.m_UIPartsRoot.FindChildGameObject(Path + "Id_Display/Button_N");
                    if (null != button)
                    {
                        Button[] componentsInChildren = button.GetComponentsInChildren<Button>(true);
                        UIUtil.AddEventHandler(
                            componentsInChildren,
                            this.OnReturn,
                            null
                        );
                    }

                    // Text_IDNum shows the created room's ID, and Text_TimeNum the host's player
                    // count.
                    var plateName = this.m_UIPartsRoot.FindChildGameObject(Path + "Id_Display/Text_IDNum");
                    if (null != plateName)
                    {
                        this.m_RoomIdText = plateName.GetComponent<Text>();
                    }

                    plateName = this.m_UIPartsRoot.FindChildGameObject(Path + "Id_Display/Text_TimeNum");
                    if (null != plateName)
                    {
                        this.m_HostPlayerCntText = plateName.GetComponent<Text>();
                    }

                    button = this.m_UIPartsRoot.FindChildGameObject(Path + "Id_Input/Button_Y");
                    if (null != button)
                    {
                        Button[] componentsInChildren = button.GetComponentsInChildren<Button>(true);
                        UIUtil.AddEventHandler(
                            componentsInChildren,
                            this.OnSearch,
                            null
                        );
                    }

                    button = this.m_UIPartsRoot.FindChildGameObject(Path + "Id_Input/Button_N");
                    if (null != button)
                    {
                        Button[] componentsInChildren = button.GetComponentsInChildren<Button>(true);
                        UIUtil.AddEventHandler(
                            componentsInChildren,
                            this.OnReturn,
                            null
                        );
                    }

                    // The ID field shows a number pad, and its length is capped by the
                    // room_id_digits rule. For example, a value of 6 allows at most six
                    // characters.
                    var input = this.m_UIPartsRoot.FindComponent<InputField>(Path + "Id_Input/InputField");
                    if (null != input)
                    {
                        this.m_IdInput = input;
                        this.m_IdInput.keyboardType = TouchScreenKeyboardType.NumberPad;
                        this.m_IdInput.characterLimit = this.m_MstBattleRule.GetBattleRuleInfo("room_id_digits").iParam;
                    }

                    button = this.m_UIPartsRoot.FindChildGameObject(Path + "Id_Wait/Button_N");
                    if (null != button)
                    {
                        Button[] componentsInChildren = button.GetComponentsInChildren<Button>(true);
                        UIUtil.AddEventHandler(
                            componentsInChildren,
                            this.OnReturn,
                            null
                        );
                    }

                    // The wait panel's Text_TimeNum holds the guest's player count.
                    plateName = this.m_UIPartsRoot.FindChildGameObject(Path + "Id_Wait/Text_TimeNum");
                    if (null != plateName)
                    {
                        this.m_PlayerCntText = plateName.GetComponent<Text>();
                    }

                    return null;
                }
            )
            .Add(CoroutineManager.Function(() =>
            {
                // Loading is closed only after every panel has been wired.
                LocalSystem<NowLoading>.Instance.EndLoading();

                return null;
            }))
            .AsStart($"{nameof(BattleTrainingMenu)}");
        }

        /// <summary>
        /// No per-frame work here; all polling is done in coroutines.
        /// </summary>
        protected override void UpdateScene()
        {
        }

        /// <summary>
        /// Destroys the popup prefab loaded in StartScene, since it sits under the UI root's parent
        /// rather than under this scene.
        /// </summary>
        protected override void DestroyScene()
        {
            if (null != this.m_UIMenuBtAnnounceGo)
            {
                GameObject.Destroy(this.m_UIMenuBtAnnounceGo);
            }
        }

        /// <summary>
        /// Shows the loading screen before CreateRoom, which closes it on success or in its error
        /// dialog callback.
        /// </summary>
        private object OnCreate(GameObject target, object[] cbParams)
        {
            LocalSystem<NowLoading>.Instance.StartLoadingS();
            SoundPlayer.OK();

            this.StartCoroutine(this.CreateRoom());

            return null;
        }

        /// <summary>
        /// Switches to the ID input panel; SetDisp clears any earlier ID.
        /// </summary>
        private object OnEntry(GameObject target, object[] cbParams)
        {
            SoundPlayer.OK();

            this.SetDisp(eDisp.IdInput);

            return null;
        }

        /// <summary>
        /// An empty ID gives a one-button dialog and no join. Otherwise JoinRoom runs with the
        /// typed text as the room ID.
        /// </summary>
        private object OnSearch(GameObject target, object[] cbParams)
        {
            SoundPlayer.OK();

            if (string.IsNullOrEmpty(this.m_IdInput.text))
            {
                CmnDialogUtil.CreateOneButtonWithTextId(
                    1600,
                    "IDEmpty",
                    0,
                    "Close",
                    (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) =>
                    {

                        return null;
                    }
                );

                return null;
            }

            LocalSystem<NowLoading>.Instance.StartLoadingS();
            this.StartCoroutine(this.JoinRoom());

            return null;
        }

        /// <summary>
        /// Host's start button handler. WaitRoom enables this button only from two players up.
        /// </summary>
        private object OnBattle(GameObject target, object[] cbParams)
        {
            SoundPlayer.OK();

            this.m_MatchMaker.BattleTrainingStart();
            return null;
        }

        /// <summary>
        /// Stops any running CreateRoom, JoinRoom or WaitRoom before ReturnSelect disconnects and
        /// re-enables the controls.
        /// </summary>
        private object OnReturn(GameObject target, object[] cbParams)
        {
            this.SetInteractable(false);
            SoundPlayer.CANCEL();
            this.StopAllCoroutines();
            this.ReturnSelect();

            return null;
        }

        /// <summary>
        /// The room coroutines are stopped and Select is shown only when the dialog callback runs,
        /// not when the dialog opens.
        /// </summary>
        public void OnMasterSwitch()
        {
            CmnDialogUtil.CreateOneButtonWithTextId(
                1600,
                "RoomDissolution",
                0,
                "Close",
                (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) =>
                {
                    this.StopAllCoroutines();
                    this.ReturnSelect();

                    return null;
                }
            );
        }

        /// <summary>
        /// On IdDisp or IdWait a room is held, so the WaitRoom loop is stopped and a host also
        /// cancels the training room. m_IsCancel then makes CloseCoroutine disconnect before the
        /// scene exits.
        /// </summary>
        private object OnClose(GameObject target, object[] cbParams)
        {
            SoundPlayer.CANCEL();

            if (this.m_IsWaitDisp)
            {
                this.StopAllCoroutines();
                if (this.m_IsHost)
                {
                    this.m_MatchMaker.BattleTrainingCancel();
                }
            }

            this.m_IsCancel = true;

            this.StartCoroutine(this.CloseCoroutine());

            return null;
        }

        /// <summary>
        /// Shared exit path. User closes pass no callback, while WaitRoom passes the battle entry
        /// as cbEnd, which runs just before Exit.
        /// </summary>
        private IEnumerator CloseCoroutine(System.Action cbEnd = null)
        {
            this.m_Animator.SetTrigger("Out");
            // Waits at most one frame: if the base layer is in POP_Out it yields once, and the
            // loop ends either way.
            while (true)
            {
                var info = this.m_Animator.GetCurrentAnimatorStateInfo(0);
                if (info.IsName("POP_Out"))
                {
                    yield return null;
                }
                break;
            }

            if(this.m_IsCancel)
            {
                this.m_MatchMaker.DisconnectPhoton();
            }

            cbEnd?.Invoke();

            this.Exit();

            yield break;
        }

        /// <summary>
        /// Back handler registered with Home; it does nothing.
        /// </summary>
        private object OnBackMenu(GameObject target, object[] cbParams)
        {
            return null;
        }

        /// <summary>
        /// Returns null while loading is shown or no panel is set yet, and true otherwise. From
        /// Select it closes the popup, from any ID panel it goes back to Select, and once m_IsStart
        /// is set it acts on nothing.
        /// </summary>
        private object OnCancelMenu(GameObject target, object[] cbParams)
        {
            if (LocalSystem<NowLoading>.Instance.IsActive())
            {
                return null;
            }

            // 遷移中は抜ける
            if(this.m_IsStart)
            {
                return true;
            }

            switch (this.m_DispStatus)
            {
                case eDisp.Select:
                    this.m_IsCancel = true;
                    this.StartCoroutine(this.CloseCoroutine());
                 
                    break;
                case eDisp.IdDisp:
                case eDisp.IdInput:
                case eDisp.IdWait:
                    this.StopAllCoroutines();
                    this.ReturnSelect();
                    
                    break;
                default:
                    return null;
            }

            return true;
        }

        /// <summary>
        /// Host path: joins the lobby, creates the room, shows its ID, then waits. Either wait loop
        /// ends early on IsJoinError with a dialog whose callback closes loading, re-enables
        /// controls and disconnects.
        /// </summary>
        private IEnumerator CreateRoom()
        {
            this.m_IsHost = true;

            this.SetInteractable(false);

            // The first stage of the master list is always used, so the list must hold at least
            // one entry.
            int stageNo = 0;
            StageParam[] _stageList = m_MstStage.GetStageList();
            string saveStageIndex = _stageList[stageNo].index;

            this.m_MatchMaker.InitBattleTraining(saveStageIndex);
            while (true)
            {
                if (this.m_MatchMaker.IsJoinedLobby)
                {
                    break;
                }
                else if (this.m_MatchMaker.IsJoinError)
                {
                    CmnDialogUtil.CreateOneButtonWithTextId(
                        1600,
                        "RoomCreateFailed",
                        0,
                        "Close",
                        (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) =>
                        {
                            LocalSystem<NowLoading>.Instance.EndLoading();
                            this.SetInteractable(true);

                            this.m_MatchMaker.DisconnectPhoton();

                            return null;
                        }
                    );

                    yield break;
                }

                yield return null;
            }

            // One more frame passes after the lobby join before the room is created.
            yield return null;

            this.m_MatchMaker.CreateTrainingRoom();
            while (!this.m_MatchMaker.IsSetFinish)
            {
                if (this.m_MatchMaker.IsJoinError)
                {
                    CmnDialogUtil.CreateOneButtonWithTextId(
                        1600,
                        "RoomCreateFailed",
                        0,
                        "Close",
                        (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) =>
                        {
                            LocalSystem<NowLoading>.Instance.EndLoading();
                            this.SetInteractable(true);

                            this.m_MatchMaker.DisconnectPhoton();

                            return null;
                        }
                    );

                    yield break;
                }

                yield return null;
            }

            // GetRoomName is the ID that other players type in to join.
            this.m_RoomIdText.text = this.m_MatchMaker.GetRoomName;

            this.SetDisp(eDisp.IdDisp);
            LocalSystem<NowLoading>.Instance.EndLoading();
            // This enables every button, the start button too. WaitRoom's first pass runs at once
            // inside StartCoroutine and resets the start button from the player count.
            this.SetInteractable(true);

            this.StartCoroutine(this.WaitRoom());

            yield break;
        }

        /// <summary>
        /// Guest path: same lobby step as CreateRoom, then joins the room whose ID was typed. On
        /// either failure the dialog callback also clears the typed ID.
        /// </summary>
        private IEnumerator JoinRoom()
        {
            this.m_IsHost = false;

            this.SetInteractable(false);

            int stageNo = 0;
            StageParam[] _stageList = m_MstStage.GetStageList();
            string saveStageIndex = _stageList[stageNo].index;

            this.m_MatchMaker.InitBattleTraining(saveStageIndex);
            while (true)
            {
                if (this.m_MatchMaker.IsJoinedLobby)
                {
                    break;
                }
                else if (this.m_MatchMaker.IsJoinError)
                {
                    CmnDialogUtil.CreateOneButtonWithTextId(
                        1600,
                        "RoomJoinFailed",
                        0,
                        "Close",
                        (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) =>
                        {
                            this.m_IdInput.text = string.Empty;
                            LocalSystem<NowLoading>.Instance.EndLoading();
                            this.SetInteractable(true);

                            this.m_MatchMaker.DisconnectPhoton();

                            return null;
                        }
                    );

                    yield break;
                }

                yield return null;
            }

            yield return null;

            // マッチング処理
            string roomId = this.m_IdInput.text;
            this.m_MatchMaker.JoinBattleTraining(roomId);
            while (!this.m_MatchMaker.IsSetFinish)
            {
                if (this.m_MatchMaker.IsJoinError)
                {
                    CmnDialogUtil.CreateOneButtonWithTextId(
                        1600,
                        "RoomJoinFailed",
                        0,
                        "Close",
                        (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) =>
                        {
                            this.m_IdInput.text = string.Empty;
                            
                            this.m_MatchMaker.DisconnectPhoton();

                            LocalSystem<NowLoading>.Instance.EndLoading();
                            this.SetInteractable(true);
                            
                            return null;
                        }
                    );

                    yield break;
                }

                yield return null;
            }

            // Guests get the wait panel, which has no start button.
            this.SetDisp(eDisp.IdWait);
            LocalSystem<NowLoading>.Instance.EndLoading();
            this.SetInteractable(true);

            this.StartCoroutine(this.WaitRoom());

            yield break;
        }

        /// <summary>
        /// Polls every frame until m_IsStart is set. A join error or losing the room shows a dialog
        /// whose callback disconnects and returns to Select.
        /// </summary>
        private IEnumerator WaitRoom()
        {
            while (!this.m_IsStart)
            {
                if( this.m_MatchMaker.IsJoinError )
                {
                    CmnDialogUtil.CreateOneButtonWithTextId(
                        1600,
                        "RoomDisconnected",
                        0,
                        "Close",
                        (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) =>
                        {
                            this.m_MatchMaker.DisconnectPhoton();
                            this.ReturnSelect();

                            return null;
                        }
                    );

                    yield break;
                }

                if(this.m_MatchMaker.IsJoinedRoom)
                {
                    int players = this.m_MatchMaker.nowRoom.PlayerCount;

                    if (this.m_IsHost)
                    {
                        bool isOk = false;
                        // With one player the host sees "1/4" and a disabled start button; at two
                        // players it reads "2/4" and the button is enabled.
                        this.m_HostPlayerCntText.text = string.Format("{0}/4", players);
                        if (players >= 2)
                        {
                            isOk = true;
                        }

                        this.SetStartBtnInteractable(isOk);
                    }
                    else
                    {
                        this.m_PlayerCntText.text = string.Format("{0}/4", players);
                    }
                }
                else
                {
                    CmnDialogUtil.CreateOneButtonWithTextId(
                        1600,
                        "RoomDisconnected",
                        0,
                        "Close",
                        (DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm) =>
                        {
                            this.m_MatchMaker.DisconnectPhoton();
                            this.ReturnSelect();

                            return null;
                        }
                    );

                    yield break;
                }

                yield return null;
            }

            // Runs inside CloseCoroutine just before Exit. m_IsCancel is still false here, so the
            // connection is kept into battle.
            System.Action cbEnd = () =>
            {
                this.m_MatchMaker.GoBattle();

                // Stage02 is used when the MatchMaker's stage index has no master entry.
                string stageId = "Stage02";
                StageParam param = m_MstStage.GetStage(this.m_MatchMaker.GetStageIndex);

                if (null != param) { stageId = param.scene; }

                // Stops dispatch of incoming network messages while the battle scene is entered.
                PhotonNetwork.isMessageQueueRunning = false;

                this.m_HomeScene.EntryBattleTraining(stageId);

                return;
            };

            this.StartCoroutine(this.CloseCoroutine(cbEnd));

            yield break;
        }

        /// <summary>
        /// Shared by the return, dissolution and disconnect paths: shows Select, drops the
        /// connection and re-enables the controls.
        /// </summary>
        private void ReturnSelect()
        {
            this.SetDisp(eDisp.Select);
            this.m_MatchMaker.DisconnectPhoton();
            this.SetInteractable(true);
        }

        /// <summary>
        /// Stores the panel for OnCancelMenu and fires its animator trigger. It needs m_DispAnm,
        /// and IdInput also needs m_IdInput.
        /// </summary>
        private void SetDisp(eDisp disp)
        {
            this.m_DispStatus = disp;

            switch (disp)
            {
                case eDisp.Select:
                    this.m_DispAnm.ResetTrigger("Select");
                    this.m_DispAnm.SetTrigger("Select");
                    this.m_IsWaitDisp = false;
                    break;
                case eDisp.IdDisp:
                    this.m_DispAnm.ResetTrigger("Id_Display");
                    this.m_DispAnm.SetTrigger("Id_Display");
                    // Only the two room-holding panels set m_IsWaitDisp, which OnClose reads.
                    this.m_IsWaitDisp = true;
                    break;
                case eDisp.IdInput:
                    // Entering ID input always starts from an empty field.
                    this.m_IdInput.text = string.Empty;
                    this.m_DispAnm.ResetTrigger("Id_Input");
                    this.m_DispAnm.SetTrigger("Id_Input");
                    this.m_IsWaitDisp = false;
                    break;
                case eDisp.IdWait:
                    this.m_DispAnm.ResetTrigger("Id_Wait");
                    this.m_DispAnm.SetTrigger("Id_Wait");
                    this.m_IsWaitDisp = true;
                    break;
            }
        }

        /// <summary>
        /// Applies to every Button and InputField under the popup root.
        /// </summary>
        public void SetInteractable(bool b)
        {
            if (null == this.m_UIPartsRoot) { return; }

            this.m_UIPartsRoot.ApplyComponentAction<Button>(
                comp =>
                {
                    (comp as Button).interactable = b;
                }
            );

            this.m_UIPartsRoot.ApplyComponentAction<InputField>(
                comp =>
                {
                    (comp as InputField).interactable = b;
                }
            );
        }

        /// <summary>
        /// Needs the Id_Display start button to have been found.
        /// </summary>
        public void SetStartBtnInteractable(bool b)
        {
            this.m_StartBtn.interactable = b;
        }

        /// <summary>
        /// Reads the "BS" entry as an int BattleState. Idle sets m_IsStart, which ends WaitRoom's
        /// loop on its next frame and starts the close into battle. Other keys and states are
        /// ignored.
        /// </summary>
        public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        {
            if(propertiesThatChanged.ContainsKey("BS"))
            {
                // バトル情報から変更要請が有った際に情報反映
                var state = (NetworkDefine.BattleState)(int)propertiesThatChanged["BS"];
                if( state == NetworkDefine.BattleState.Idle)
                {
                    m_IsStart = true;
                }
            }
        }
    }
}
