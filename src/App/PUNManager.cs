/*
 * Runs a Photon room session for a battle scene as a phase machine that Update advances each
 * frame. Prepare waits for resources and resumes the message queue, Instance has the master
 * activate the shared scene object, and Setup spawns the local character. InMatching is advanced
 * only by outside calls to InMatchingUpdate, and Ready waits for the UI, the spawn point and
 * character initialization before reporting SetUpOK. Each player reports progress in its own "GS"
 * custom property, and the master publishes room-wide results ("OT", "BS", the large-stage flag)
 * as room properties that every client reads. One flag covers both error dialogs, and closing
 * either dialog clears the PUNUtil cache and disconnects.
 */
using System.Collections;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace App
{
    /// <summary>
    /// オンライン管理クラス
    /// </summary>
    public class PUNManager : PhotonSystemManager
    {
        //状況
        private PunPhase phase = PunPhase.None;

        //ルーム部屋にキャラクター揃うまでの待ち時間
        private float waitTime = 30f;

        //大小ステージ　　フレンドルームで使用する
        private const string isUseLStgKey = "uls";

        //　部屋に入るに必要な最小人数
        private const int MIN_NEED_PLAYER = 3;

        //	プレイヤーが生成されたらCharacterのSetParamsのコールバックでプレイヤーのパラメータを変更
        private Vector3 firstSpawnPoint = new Vector3();
        /// <summary>
        /// Y angle in degrees that goes with firstSpawnPoint; both stay at zero until the
        /// SetFirstSpawnPoint RPC arrives and are consumed by SetGameStartStatus.
        /// </summary>
        private float firstSpawnAngle = 0f;
        /// <summary>
        /// Set once by SetFirstSpawnPoint; later calls of that RPC are ignored, and ReadyUpdate
        /// will not finish until this is true.
        /// </summary>
        private bool isFinishSetSpawn = false;
        /// <summary>
        /// Set by the ShowPreCtrlUI coroutine once the main character can move; ReadyUpdate blocks
        /// until then.
        /// </summary>
        private bool isShowPreCtrlUI = false;
        /// <summary>
        /// PhotonView used to send every RPC here; it is assigned in Start, so the RPC-sending
        /// methods need Start to have run first.
        /// </summary>
        private PhotonView myPV;
        private bool _isDispPunInfo = false;

        //現在操作しているシーン
        private App.Scene.BattleBase m_CurrentScene = null;

        /// <summary>
        /// Scene-wide object that InstantiateSceneObject activates and gives the master-allocated
        /// scene view ID.
        /// </summary>
        public GameObject SceneSystems
        {
            get { return m_SceneSystems; }
            set { m_SceneSystems = value; }
        }
        [SerializeField] private GameObject m_SceneSystems = null;

        //ステージマスタ
        private MstStage m_MstStage = null;

        //戦場パラメータ
        private StageParam m_StageParam = null;

        /// <summary>
        /// Stage data for the room's "StageNo" property; stays null when there is no battle scene
        /// or the stage is not found.
        /// </summary>
        public StageParam StageParam
        {
            get { return m_StageParam; }
        }


        //ルールマスタ
        private MstBattleRule m_MstBattleRule = null;

        /// <summary>
        /// Rule master loaded in Start; InMatchingUpdate reads the regulation and extra-wait values
        /// from it.
        /// </summary>
        public MstBattleRule GetBattleRuleMst
        {
            get { return m_MstBattleRule; }
        }

        //マッチングが終了したか　　ちょっと汚い
        private bool IsMatchingFinish = false;

        //カウントを指しているかの判定　　ちょっと汚い
        private bool countStart = false;

        //マスタから来た時間
        private double roomTime;

        //マッチング開始時間
        private double serverTime;

        //ゲーム開始待機系
        private float m_TimeOutTimer = 0f;

        /// <summary>
        /// UI controller used by ShowPreCtrlUI to show the start UI and by ShowBattleUIAll.
        /// </summary>
        public ControlUI_HideShowCtrl HideShowCtrl
        {
            get { return m_hideShowCtrl; }
            set { m_hideShowCtrl = value; }
        }
        [SerializeField] private ControlUI_HideShowCtrl m_hideShowCtrl = null;

        //ゲームが終了した
        private bool m_IsFinishGame = false;

        /// <summary>
        /// Set only by EndGame; while true, CheckNetworkState ignores a disconnect and LeaveRoom
        /// keeps the player's objects.
        /// </summary>
        public bool IsFinishGame
        {
            get { return m_IsFinishGame; }
        }

        //BattleTrainingの時、ゲームができない
        public bool IsNoGame { get; set; }

        // 多重でダイアログの生成されるのを回避
        private bool m_IsOpenErrorDialog = false;

        /// <summary>
        /// マッチングのスッテプ
        /// </summary>
        private enum MatchingStep
        {
            TimeWait,   //人数/時間指定
            PlusWait,   //追加人数指定
            PlayerWait, //全プレイヤーの作成を待機
        }
        /// <summary>
        /// Sub-state used only by the master inside InMatchingUpdate; it goes TimeWait, then
        /// optionally PlusWait, then PlayerWait, and is reset to TimeWait when countStart is first
        /// set.
        /// </summary>
        private MatchingStep matchingStep = MatchingStep.TimeWait;

        /// <summary>
        /// Loads stage and rule data from the room, builds the stage, then enters Prepare only if a
        /// room is joined; otherwise phase stays None and Update only checks the connection.
        /// </summary>
        private void Start()
        {
            //========================================================
            //	シーンのセットアップ
            //========================================================
            SetupCurrentScene();

            #region オフラインモード

            // Offline mode must be on before CreateRoom below, so the level-design path makes a
            // local room with no server.
            if(m_CurrentScene == null || m_CurrentScene.IsOffline())
            {
                PhotonNetwork.offlineMode = true;
            }

            #endregion

            #region ステージパラメータ取得

            if (m_CurrentScene != null)
            {
                // Without a room there are no properties to read, so the common error dialog opens
                // and the method returns before BuildStage and before any phase is set.
                if (nowRoom == null)
                {
                    BattleCmnError();
                    phase = PunPhase.None;
                    return;
                }

                //========================================================
                //	戦場パラメータ
                //========================================================
                string StageNo = (string)nowRoom.CustomProperties["StageNo"];

                // ステージマスタ取得
                m_MstStage  = Zenlavan.MasterDataManager.Instance.GetAccessObject<MstStage>(null);
                if(m_MstStage != null)
                {
                    // May return null for an unknown StageNo, which skips the area group setup
                    // below.
                    m_StageParam = m_MstStage.GetStage(StageNo);
                }

                if (m_StageParam != null
                    && null != LocalSystem<StageObjectManager>.Instance)
                {
                    // ステージのメモリ管理セット
                    if (IsTutorial())
                    {
                        LocalSystem<StageObjectManager>.Instance.SetTutorialGroupIds();
                    }
                    else
                    { 
                        // Solo and training modes register the small-area groups; every other
                        // non-tutorial mode registers the large-area groups.
                        if(IsBattleAlone() || IsBattleTraining())
                        {
                            LocalSystem<StageObjectManager>.Instance.SetAreaGroupIds(m_StageParam.AreaInfoSDic);
                        }
                        else
                        {
                            LocalSystem<StageObjectManager>.Instance.SetAreaGroupIds(m_StageParam.AreaInfoLDic);
                        }
                    }
                }

                //========================================================
                //	ルールパラメータ
                //========================================================
                // ルールマスタ
                m_MstBattleRule = Zenlavan.MasterDataManager.Instance.GetAccessObject<MstBattleRule>(null);
                if (m_MstBattleRule != null)
                {
                    // Replaces the default of 30 seconds; when the rule master is missing, the
                    // default stays.
                    waitTime = m_MstBattleRule.GetBattleRuleInfo("match_wait_time").fParam;
                }
            }

            if (null != LocalSystem<StageObjectManager>.Instance)
            {
                // Runs even without a battle scene, after any area groups have been registered
                // above.
                LocalSystem<StageObjectManager>.Instance.BuildStage();
            }

            #endregion

            #region レベルデザイン確認用のマッチレス開始処理

            // With no battle scene, offline mode is already on, so a local "OfflineRoom" is
            // created and IsJoinedRoom becomes true for the phase machine.
            if (m_CurrentScene == null)
            {
                // The name must be set before PUNUtil.Setup, because Setup finds this object with
                // GameObject.Find("PUN").
                base.name = "PUN";
                PUNUtil.Setup();
                myPV = PhotonView.Get(this);

                PhotonNetwork.CreateRoom("OfflineRoom");
                AppDebug.Debug.Log("<color=green>PUN Manager Start...</color>");
            }
            #endregion

            else //通常動作
            {
                base.name = "PUN";
                PUNUtil.Setup();
                myPV = PhotonView.Get(this);

                AppDebug.Debug.Log("<color=green>PUN Manager Start...</color>");

                if (!IsOfflineMode)
                {
                    // Limits to 5 seconds how long Photon keeps the connection alive while the app
                    // is in the background.
                    PhotonNetwork.BackgroundTimeout = 5.0f;
                }
            }

            if (!IsJoinedRoom)
            {
                return;
            }

            // 準備フェーズへ移行
            phase = PunPhase.Prepare;
        }

        /// <summary>
        /// The phase step runs before the connection check, so a disconnect found in the same frame
        /// is handled after that frame's step.
        /// </summary>
        private void Update()
        {
            //各状態のアップデート
            StepUpdate();

            //接続状況のチェック
            CheckNetworkState();
        }

        /// <summary>
        /// InMatching, Play and End do no per-frame work here; InMatching advances only when
        /// something calls InMatchingUpdate.
        /// </summary>
        private void StepUpdate()
        {
            switch (phase)
            {
                case PunPhase.Prepare:
                    PrepareUpdate();
                    break;
                case PunPhase.Instance:
                    InstanceUpdate();
                    break;
                case PunPhase.Setup:
                    SetUpUpdate();
                    break;
                case PunPhase.InMatching:
                    //ルームマッチング処理
                    break;
                case PunPhase.Ready:
                    ReadyUpdate();
                    break;
                case PunPhase.Play:
                    //ゲームプレイ中
                    break;
                case PunPhase.End:
                    //ゲーム終了中
                    break;
                default:
                    break;
            }
        }

        private void PrepareUpdate()
        {
            // Nothing starts until the ResourceManager exists and reports that it is initialized.
            if (LocalSystem<ResourceManager>.Instance == null
                || !LocalSystem<ResourceManager>.Instance.IsInitialized)
            {
                return;
            }

            if (!isMaster)
            {
                // Non-master clients tell the loading screen to wait for the host.
                LocalSystem<Scene.NowLoading>.Instance.IsWaitHost = true;
            }

            //ルームに入った時点で
            PhotonNetwork.isMessageQueueRunning = true;

            // By this point the message queue has been turned back on, so queued incoming RPCs
            // such as InstantiateSceneObject and CreateCharacterRPC can now run.
            phase = PunPhase.Instance;
        }

        /// <summary>
        /// オブジェクトの初期化フェーズ
        /// </summary>
        private void InstanceUpdate()
        {
            //部屋のオーナーが操作できるオブジェクトを作成
            if (isMaster)
            {
                // If the scene object is already active, the master allocates no new view ID and
                // sends no RPC.
                if (null != m_SceneSystems && m_SceneSystems.activeSelf)
                {
                    AppDebug.Debug.Log("SceneSystems is Already Active!!");
                    phase = PunPhase.Setup;
                }
                else
                {
                    // The scene view ID is allocated by the master, and the AllBuffered RPC lets
                    // clients who join later also activate SceneSystems with the same ID.
                    int id = PhotonNetwork.AllocateSceneViewID();
                    myPV.RPC("InstantiateSceneObject", PhotonTargets.AllBuffered, id);

                    //ここで移行
                    phase = PunPhase.Setup;
                }
            }
            else
            {
                // Clients other than the master wait until GameFlowManager exists and reports
                // mbInit before going to Setup.
                if (null == LocalSystem<GameFlowManager>.Instance)
                {
                    return;
                }
                if (false == LocalSystem<GameFlowManager>.Instance.mbInit)
                {
                    return;
                }
                phase = PunPhase.Setup;
            }
        }

        /// <summary>
        /// ルームに入るための設定フェーズ
        /// </summary>
        private void SetUpUpdate()
        {
            // Losing the room during setup opens the join error dialog and stops the phase
            // machine.
            if (!IsJoinedRoom)
            {
                BattleJoinError();

                phase = PunPhase.None;
                return;
            }
            //キャラが管理者に初期化される前に作られるとやばいのでゲームフローが初期化されていてから
            if (null == LocalSystem<GameFlowManager>.Instance)
            {
                return;
            }
            if (false == LocalSystem<GameFlowManager>.Instance.mbInit)
            {
                return;
            }

            //キャラクターの生成
            CreateCharacter();

            //チーム戦でルールが通常戦闘なら部屋を閉じない
            if (IsBattleNormal() && isMaster)
            {
                // Only the master changes room openness; a normal battle reopens the room so more
                // players can join.
                nowRoom.IsOpen = true;
            }
            //ゲーム状態をマッチングにする
            SetPlayerGameState(NetworkDefine.GameState.Matching);

            // CreateCharacter may have returned early on missing data, but the phase still moves
            // on.
            phase = PunPhase.InMatching;
        }

        /// <summary>
        /// メンバー待ちフェーズ
        /// </summary>
        public bool InMatchingUpdate()
        {
            // Meant to be polled by the caller. Returns true on the call where the room's "BS"
            // becomes Standing and the phase moves to Ready, false otherwise; after that, phase is
            // Ready and it returns false.
            if (phase != PunPhase.InMatching)
            {
                return false;
            }

            // Solo and tutorial modes return true on every call without changing phase.
            if (IsBattleAlone() || IsTutorial())
            {
                return true;
            }

            if (!IsJoinedRoom)
            {
                BattleJoinError();

                phase = PunPhase.None;
                return false;
            }

            // マッチング処理
            if (!IsMatchingFinish)
            {
                //部屋の作成管理者のみ（空いていなかったら適当な制限
                if (isMaster && !countStart)
                {
                    //マッチング開始してない場合
                    Hashtable hash = new Hashtable() { { "OT", PhotonNetwork.time} };
                    // The master stamps the matching start with the server time once; the
                    // countStart flag keeps this from repeating.
                    nowRoom.SetCustomProperties(hash);
                    countStart = true;
                    matchingStep = MatchingStep.TimeWait;
                }
                else if (!countStart)
                {
                    // Other clients wait until the master's "OT" stamp has reached them.
                    if (!nowRoom.CustomProperties.ContainsKey("OT"))
                    {
                        return false;
                    }
                    //マスタークライアントが決めた時間
                    roomTime = (double)nowRoom.CustomProperties["OT"];
                    serverTime = PhotonNetwork.time;

                    // Time already spent since the master started, e.g. OT 100.0 and now 104.5
                    // gives 4.5, so a wait of 30 becomes 25.5.
                    double delayTime = serverTime - roomTime;

                    // 部屋時間から待機時間を割出し
                    waitTime -= (float)delayTime;

                    countStart = true;
                    matchingStep = MatchingStep.TimeWait;
                }

                // Only the master runs the matching steps; other clients just follow the room
                // properties below.
                if (isMaster && countStart)
                {
                    switch (matchingStep)
                    {
                        // 部屋に入る時間待機の時の技　決められた時間か人数になったら部屋のロックを解除
                        case MatchingStep.TimeWait:
                            // Training closes the room at once, with no timed wait.
                            if (IsBattleTraining())
                            {
                                nowRoom.IsOpen = false;
                                matchingStep = MatchingStep.PlayerWait;
                            }
                            else
                            {
                                // Counts down by frame time; with match_wait_time 30 the check
                                // below is reached after about 30 seconds.
                                waitTime -= Time.deltaTime;
                                if (waitTime <= 0f)
                                {
                                    // The room closes only when it is full or holds exactly
                                    // regulation_border players; any other count earns one extra
                                    // wait.
                                    if (nowRoom.MaxPlayers == nowRoom.PlayerCount ||
                                        nowRoom.PlayerCount == m_MstBattleRule.GetBattleRuleInfo("regulation_border").iParam)
                                    {
                                        nowRoom.IsOpen = false;
                                        matchingStep = MatchingStep.PlayerWait;
                                    }
                                    else
                                    {
                                        //追加待機
                                        waitTime += m_MstBattleRule.GetBattleRuleInfo("plus_wait_time").fParam;
                                        // The extra time is added to a remaining value that is
                                        // already at or below zero, e.g. -0.02 + 10 gives 9.98.
                                        matchingStep = MatchingStep.PlusWait;
                                    }
                                }
                            }
                            break;
                        //時間を超えた時　準備完了してない人は落とす
                        case MatchingStep.PlusWait:
                            //プラス待機が経ったのでキックする
                            waitTime -= Time.deltaTime;
                            // When the extra wait ends, any player that never set a "GS" property
                            // is kicked, and the room is closed whatever the count.
                            if (waitTime <= 0f)
                            {
                                //プレイヤーの中で準備完了が来ていない人をキック
                                for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
                                {
                                    PhotonPlayer pla = PhotonNetwork.playerList[i];
                                    if (!pla.CustomProperties.ContainsKey("GS"))
                                    {
                                        KickPlayer(pla);
                                    }
                                }
                                //ルームを閉める
                                nowRoom.IsOpen = false;
                                matchingStep = MatchingStep.PlayerWait;
                            }
                            break;
                        //全員揃うのを待つ　プレイヤーの作成が終わったらルールを送信
                        case MatchingStep.PlayerWait:
                            //全プレイヤーの生成完了
                            if (nowRoom.PlayerCount == CheckAllPlayerStatus(NetworkDefine.GameState.MatchingWait))
                            {
                                //生成されたキャラクター
                                CharacterCore[] cores = GameObject.FindObjectsOfType<CharacterCore>();

                                // Even when every player reports MatchingWait, all CharacterCore
                                // objects in the scene must be initialized; otherwise it returns
                                // false and checks again on the next call.
                                for(int i=0;i<cores.Length;i++)
                                {
                                    CharacterCore core = cores[i];
                                    if (null == core)
                                    {
                                        continue;
                                    }
                                    //作られていない人がいたら
                                    if (!core.IsInitialized)
                                    {
                                        return false;
                                    }
                                }

                                // The large stage is used only above the border, e.g. a border of
                                // 6 with 7 players gives true, and 6 players gives false.
                                bool IsLargeMapCheck = false;
                                //ルームのカスタムプロパティセット
                                if (m_MstBattleRule.GetBattleRuleInfo("regulation_border").iParam < nowRoom.PlayerCount)
                                {
                                    IsLargeMapCheck = true;
                                }
                                Hashtable hash = new Hashtable();
                                
                                // "BS" and the large-stage flag are sent in one
                                // SetCustomProperties call, and clients read both once "BS" turns
                                // Standing.
                                hash.Add("BS"                     , NetworkDefine.BattleState.Standing);
                                hash.Add(isUseLStgKey             , IsLargeMapCheck);

                                nowRoom.SetCustomProperties(hash);

                                // Stops the master from running the matching steps again.
                                IsMatchingFinish = true;
                            }
                            break;
                    }
                }
            }

            // Once the room is closed, the local player moves from Matching to MatchingWait; this
            // is the state that PlayerWait counts across all players.
            if (!nowRoom.IsOpen && (int)myPlayer.CustomProperties["GS"] == (int)NetworkDefine.GameState.Matching)
            {
                SetPlayerGameState(NetworkDefine.GameState.MatchingWait);
            }

            //ルーム側に設定されたゲームスピードが来たら (他のプレイヤーのキャラクター生成も終了している)
            if ((int)nowRoom.CustomProperties["BS"] == (int)NetworkDefine.BattleState.Standing)
            {
                // Clients other than the master mark matching as finished here, when they see the
                // master's result.
                if (!IsMatchingFinish)
                {
                    IsMatchingFinish = true;
                }
                //ステージが大きい時
                bool IsLargeMapCheck = (bool)nowRoom.CustomProperties[isUseLStgKey];
                LocalSystem<GameFlowManager>.Instance.IsStageUseLarge = IsLargeMapCheck;

                if (IsLargeMapCheck)
                {
                    // A large stage lowers the Photon send rate to 10.
                    SetPhotonSendRate(10);
                }

                // Sets IsNoGame when there are too few players: fewer than 2 in training, fewer
                // than 3 in other modes.
                if (IsBattleTraining())
                {
                    if (nowRoom.PlayerCount < 2)
                    {
                        IsNoGame = true;
                    }
                }
                else
                {
                    if (nowRoom.PlayerCount < 3)
                    {
                        IsNoGame = true;
                    }
                }

                //人数が揃っているなら
                phase = PunPhase.Ready;

                // Resets the timeout that ReadyUpdate uses.
                m_TimeOutTimer = 0f;

                return true;
            }

            return false;
        }

        /// <summary>
        /// 開始時間指定フェーズ
        /// </summary>
        private void ReadyUpdate()
        {
            // A non-master client that stays in Ready for 30 seconds leaves the room, shows the
            // join error and stops; the master never times out here.
            if (!isMaster)
            {
                if (30f <= m_TimeOutTimer)
                {
                    if (IsJoinedRoom)
                    {
                        PhotonNetwork.LeaveRoom();
                        BattleJoinError();
                    }
                    phase = PunPhase.None;
                    return;
                }
            }
            // The timer keeps running while any of the gates below blocks: the pre-control UI,
            // then the spawn point, then the member list display, then initialization of every
            // character.
            m_TimeOutTimer += Time.deltaTime;

            //開始前操作UIが表示されるまで待つ
            if (!isShowPreCtrlUI)
            {
                return;
            }
            //スポーン地点が設定完了されるまで待つ
            if (!isFinishSetSpawn)
            {
                return;
            }
            //マスターの人が設定し終わるまで待つ
            if (!LocalSystem<GameFlowManager>.Instance.m_MemberListDispEnd)
            {
                // Waits until GameFlowManager reports that the member list display has ended.
                return;
            }
            //作成された自分のキャラがいなかったら処理しない
            CharacterCore[] cores = GameObject.FindObjectsOfType<CharacterCore>();
            // Same initialization check as PlayerWait; one uninitialized character delays the
            // start by at least one more frame.
            for (int i = 0; i < cores.Length; i++)
            {
                CharacterCore core = cores[i];
                if (null == core)
                {
                    continue;
                }
                if (!core.IsInitialized)
                {
                    return;
                }
            }

            //全ての生成されたキャラが初期設定を終えたらゲーム開始
            SetPlayerGameState(NetworkDefine.GameState.SetUpOK);
            // From Play on, StepUpdate does no more work.
            phase = PunPhase.Play;
        }

        private void OnDestroy()
        {
            // Clears the static cache, so the next PUNUtil.GetPUN searches for the "PUN" object
            // again.
            PUNUtil.CleanUp();
        }
        //===============================================================
        //ネットワーク状態の確認
        //===============================================================

        private void CheckNetworkState()
        {
            // The connection is checked only after resources are initialized.
            if (null == LocalSystem<ResourceManager>.Instance)
            {
                return;
            }
            if (!LocalSystem<ResourceManager>.Instance.IsInitialized)
            {
                return;
            }

            // Any disconnect before EndGame, including one caused by closing an error dialog,
            // sends the player back to the main menu.
            if (ConnectionState.Disconnected == PhotonNetwork.connectionState && !m_IsFinishGame)
            {
                BackStartMenu();
            }
        }

        //===============================================================
        //  プレイヤー状態の確認
        //===============================================================

        /// <summary>
        /// ゲームモード　NetworkDefine.GameState
        /// </summary>
        public int CheckAllPlayerStatus( NetworkDefine.GameState state )
        {
            // Counts the players whose "GS" equals the state; players without "GS" are skipped,
            // e.g. 4 players with 3 in MatchingWait and one with no property give 3.
            int rPlayerCount = roomPlayerList.Length;

            int count = 0;
            for (int i = 0; i < rPlayerCount; i++)
            {
                if (!roomPlayerList[i].CustomProperties.ContainsKey("GS"))
                {
                    continue;
                }

                if ((int)roomPlayerList[i].CustomProperties["GS"] == (int)state)
                {
                    count++;
                }
            }
            return count;
        }

        //===============================================================
        //  ゲーム終了が送られてきたらスタートメニューに戻る
        //===============================================================
        public void BackStartMenu()
        {
            // Does nothing when there is no battle scene.
            MoveMainMenuScene();
        }


        //===============================================================
        //  ゲーム終了
        //===============================================================

        public void EndGame()
        {
            // The flag is set before LeaveRoom, so player objects are kept and the disconnect that
            // follows is not treated as an unexpected drop.
            m_IsFinishGame = true;

            LeaveRoom();
        }

        public override void LeaveRoom()
        {
            // Does nothing when not in a room.
            if (this.IsJoinedRoom)
            {
                AppDebug.Debug.Log("<color=green>Leave Room</color>");
                // そのプレーヤー分のキャラクターをすべて削除(ゲーム終了時にゲームプレイヤーだけ消えていなかったので)これで合ってるか微妙
                if (!m_IsFinishGame)
                {
                    // Removes this player's networked objects only when leaving before the game
                    // has ended.
                    PhotonNetwork.DestroyPlayerObjects(myPlayer);
                }

                PhotonNetwork.LeaveRoom();
                // The static cache is cleared before the Photon disconnect.
                PUNUtil.CleanUp();

                DisconnectPhoton();
            }
        }


        //===============================================================
        //	次のキャラの作成
        //===============================================================
        public void CreateCharacter()
        {
            // Returns without spawning when the cache manager, the scene or any user data is
            // missing.
            if (null == LocalSystem<BattleCacheManager>.Instance)
            {
                return;
            }

            if (null == m_CurrentScene)
            {
                return;
            }

            Vector3 pos;
            float angle;

            // The tutorial takes its position from the tutorial manager; other modes use a
            // matching spawn point keyed by the room list index plus one, e.g. index 0 gives key
            // 1.
            if (IsTutorial())
            {
                PosPoint posPoint = LocalSystem<BattleTutorialManager>.Instance.SetPlayerPos();
                pos = posPoint.Position;
                angle = posPoint.Angle;
            }
            else
            {
                // プレイヤー位置生成
                int SerchKey = roomPlayerListIndex + 1;
                RespawnPointManager.RespawnPointInfo spawnInfo = LocalSystem<RespawnPointManager>.Instance.GetMatchingPoint(SerchKey);
                pos = spawnInfo.m_Pos;
                angle = spawnInfo.m_Angle;
            }

            // ログインユーザデータ取得
            UDPlayerData pdata = Zenlavan.SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
            if (pdata == null)
                return;

            // デッキ一覧データ取得
            UDDeckData dplist = Zenlavan.SingletonGO<UserDataManager>.Instance.GetData<UDDeckData>();
            if (dplist == null)
                return;

            //外見情報取得
            UDAppearance appearance = Zenlavan.SingletonGO<UserDataManager>.Instance.GetData<UDAppearance>();
            if(appearance == null)
            { 
                return;
            }

            //プレイヤー系のデータ
            PlayerData playerData = pdata.PlayerData;
            //仲間データ取得
            ChrTemplateData myChrData   = m_CurrentScene.GetMainChrData();
            //チーム取得
            string mychrTeamIds         = ChrTemplateData.SetUserCustomCharData(myChrData);

            //スキル取得
            string[][] skillIds;
            if (IsTutorial())
            {
                // The tutorial sends an empty skill list instead of deck skills.
                skillIds = new string[0][];
            }
            else
            {
                skillIds = dplist.GetSkillList();
            }

            //プレイヤー系のデータ
            string GameUid = playerData.gameuserId;
            int Lv = playerData.level;
            int StageProgress = playerData.stage;

            //ボイスを取得
            string voiceId = appearance.GetAppearance().dataList.voice;

            // SetChrTemplate on each client receives this array, so the order of its elements must
            // match what it expects.
            object[] obj = new object[] {
                "User",
                mychrTeamIds,
                skillIds,
                GameUid,
                Lv,
                StageProgress,
                voiceId
            };

            // Publishes stage progress and the current ping as this player's custom properties.
            Hashtable hash = new Hashtable() { {"STAGE",StageProgress}, {"Ping", PhotonNetwork.GetPing() } };
            myPlayer.SetCustomProperties(hash);

            // The view ID is allocated by the local player and sent in the RPC, so every client
            // gives the pooled character the same ID.
            int viewId = PhotonNetwork.AllocateViewID();

            //生成待機中の時に呼ばれないように所有権だけ送る（後から来た人がRPC貰った時に全て呼ばれるようになっている
            myPV.RPC("CreateCharacterRPC", PhotonTargets.AllBuffered, pos, Quaternion.Euler(new Vector3(0f, angle, 0f)), 
            obj, myPlayer, viewId );
        }

        //===============================================================
        //  キャラクターの生成(生成）
        //===============================================================
        [PunRPC]
        void CreateCharacterRPC
        (
            Vector3 pos        ,
            Quaternion rot     ,
            object[] data      ,
            PhotonPlayer player,
            int viewId )
        {
            // Runs on every client, including clients that join later through the buffered RPC;
            // the template is applied before the view ID is set.
            GameObject obj  = LocalSystem<PoolManager>.Instance.InstantiateFromPool(
                        "ChrPref", pos, rot, null);

            Character newChr = obj.GetComponent<Character>();
            newChr.SetChrTemplate(data);

            //生成したオブジェクトの設定
            PhotonView view = obj.GetComponent<PhotonView>();
            // The shared ID comes from the sender, so the instances on all clients point to the
            // same networked object.
            view.viewID = viewId;

            //自分を操作していたら行動テンプレートを切り替え
            if (player == myPlayer)
            {
                // Only the owner's client marks the character as main and makes it the award
                // owner.
                newChr.SetSavedGoName("_Main");

                LocalSystem<CharacterManager>.Instance.MainCharacter
                    = obj;

                LocalSystem<GameFlowManager>.Instance.GetAwardCtrl.SetOwner
                (
                    LocalSystem<CharacterManager>.Instance.MainChrCore
                );

                if (!IsTutorial())
                {
                    // The tutorial does not start the pre-control UI coroutine, so isShowPreCtrlUI
                    // stays false there.
                    StartCoroutine(ShowPreCtrlUI());
                }
            }
        }

        //===============================================================
        //戦場開始時までにはスポーン地点を割り当てておく
        //===============================================================
        public void SetAllPlayerSpawnPoint()
        {
            // Only the master assigns spawns. It picks one random point per player, filtered by
            // team id in team matches or -1 otherwise, and sends it to that player alone, not
            // buffered.
            if (!isMaster)
            {
                return;
            }
            foreach (PhotonPlayer pl in roomPlayerList)
            {
                int nextPointIndex = -1;

                //チームIDが、団体戦なら必要であるなら
                int TeamId = -1;
                if (PUNUtil.IsTeamMach())
                {
                    TeamId = (int)pl.CustomProperties["TeamID"];
                }

                nextPointIndex
                    = LocalSystem<RespawnPointManager>.Instance.GetRandomPointIndex(TeamId, true);

                Vector3 pos =
                    LocalSystem<RespawnPointManager>.Instance.GetPoint(nextPointIndex);
                float angle =
                    LocalSystem<RespawnPointManager>.Instance.GetAngle(nextPointIndex);

				myPV.RPC ("SetFirstSpawnPoint",pl,pos,angle);

            }
        }
        //ポジション指定
        [PunRPC]
        private void SetFirstSpawnPoint(Vector3 pos, float angle)
        {
            //設定済み
            if (isFinishSetSpawn)
            {
                // The first point received wins; repeated RPCs do not move the spawn.
                return;
            }

            firstSpawnPoint = pos;
            firstSpawnAngle = angle;
            isFinishSetSpawn = true;

            // Reports SpawnSet in this player's "GS" property.
            SetPlayerGameState(NetworkDefine.GameState.SpawnSet);
        }

        /// <summary>
        /// オブジェクトの所有権を確定する（サーバ）
        /// </summary>
        [PunRPC]
        private void InstantiateSceneObject(int id)
        {
            // Does nothing if no scene object is assigned.
            if (null != m_SceneSystems)
            {
                // アクティブ化
                m_SceneSystems.SetActive(true);

                //生成したオブジェクトの設定
                PhotonView view = m_SceneSystems.GetComponent<PhotonView>();
                view.viewID = id;
            }
        }
        public void SetEndPhase()
        {
            // Lets outside code stop the phase machine; End has no per-frame work.
            phase = PunPhase.End;
        }

        /// <summary>
        /// ゲーム状態をセットしていく
        /// </summary>
        public void SetPlayerGameState(NetworkDefine.GameState state)
        {

            // Writes only the "GS" key; other player properties such as "STAGE" and "Ping" stay as
            // they are.
            Hashtable hash = new Hashtable() { { "GS", state } };
            myPlayer.SetCustomProperties(hash);
        }


        /// <summary>
        /// プレイヤーキャラのゲーム開始設定
        /// </summary>
        public void SetGameStartStatus(int deckId)
        {
            // Returns when there is no main character. StartReset uses the spawn sent by the
            // master, or the origin and angle 0 if that RPC never arrived.
            GameObject goPlayerChr = LocalSystem<CharacterManager>.Instance.MainCharacter;
            if (null == goPlayerChr)
            {
                return;
            }
            Character playerChr = goPlayerChr.GetComponent<Character>();

            //プレイヤー本人がスポーンした時のステータスをセットする
            playerChr.StartReset(deckId, firstSpawnPoint, firstSpawnAngle);

            //プレイヤーがスポーンした時のカメラ位置をセットする
            if (LocalSystem<CharacterManager>.Instance.IsMainChr(goPlayerChr))
            {
                LocalSystem<CameraManager>.Instance.ResetCamera();
            }

            // Reports Play after the character is reset and the camera moved.
            SetPlayerGameState(NetworkDefine.GameState.Play);

            //FIGHTボイス
            playerChr.ReqVoice("PB_0030", true);
        }

        /// <summary>
        /// Battle用UI全てを表示状態にする
        /// </summary>
        public void ShowBattleUIAll()
        {
            // Does nothing when no controller is assigned.
            if (m_hideShowCtrl)
            {
                m_hideShowCtrl.ShowUIAll();
            }
        }

        /// <summary>
        /// シーンのセットアップ
        /// </summary>
        private void SetupCurrentScene()
        {
            // Leaves m_CurrentScene null when there is no scene manager or root scene, which Start
            // treats as the offline level-design path.
            if (Zenlavan.SceneManager.Instance == null)
            {
                return;
            }

            Zenlavan.SceneBase rscene = Zenlavan.SceneManager.Instance.RootScene;
            if (rscene == null)
            {
                return;
            }

            m_CurrentScene = rscene.GetSubScene<App.Scene.BattleBase>(true);
        }

        /// <summary>
        /// メインメニューシーンに戻る
        /// </summary>
        private void MoveMainMenuScene()
        {
            if (null == m_CurrentScene)
            {
                return;
            }

            m_CurrentScene.MoveMainMenu();
        }

        /// <summary>
        /// バトルリザルトシーンへ
        /// </summary>
        public void MoveBattleResultScene()
        {
            if (null == m_CurrentScene)
            {
                return;
            }

            m_CurrentScene.MoveBattleResult();
        }

        /// <summary>
        /// モードが「通常戦闘」
        /// </summary>
        public bool IsBattleNormal()
        {
            if(m_CurrentScene != null)
            {
                // Each mode check returns false when there is no battle scene.
                return m_CurrentScene.GetMode() == Scene.BattleBase.eMode.NORMAL;
            }

            return false;
        }

        /// <summary>
        /// モードが「単独戦闘」
        /// </summary>
        public bool IsBattleAlone()
        {
            if (m_CurrentScene != null)
            {
                return m_CurrentScene.GetMode() == Scene.BattleBase.eMode.ALONE;
            }

            return false;
        }

        /// <summary>
        /// モードが「トレーニング戦闘」
        /// </summary>
        public bool IsBattleTraining()
        {
            if (m_CurrentScene != null)
            {
                return m_CurrentScene.GetMode() == Scene.BattleBase.eMode.FREE;
            }

            return false;
        }

        /// <summary>
        /// モードが「チュートリアル」
        /// </summary>
        public bool IsTutorial()
        {
            if (m_CurrentScene != null)
            {
                return m_CurrentScene.GetMode() == Scene.BattleBase.eMode.TUTORIAL;
            }

            return false;
        }

        /// <summary>
        /// 開始前操作UI
        /// </summary>
        /// <returns></returns>
        IEnumerator ShowPreCtrlUI()
        {
            // The main character is read once, then checked every frame until it can make its
            // first move; the UI is shown only one time.
            Character chr = LocalSystem<CharacterManager>.Instance.MainChrCore as Character;
            while (true)
            {
                //初期移動可能になったら
                if (chr.IsChrInitMove)
                {
                    //フラグを立ててGameFlowManagerで注視点を変えた時に2回目に入らないように
                    isShowPreCtrlUI = true;
                    HideShowCtrl.ShowStartUI();
                    break;
                }

                yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// バトルの参加ができなかった時の失敗ダイアログ　
        /// </summary>
        public void BattleJoinError()
        {
            // ダイアログが生成されている場合は生成しない
            if (m_IsOpenErrorDialog)
            {
                // One flag covers both error dialogs, so once either has opened, neither opens
                // again while this manager exists.
                return;
            }
            
            m_IsOpenErrorDialog = true;

            CmnDialogUtil.CreateOneButtonWithTextId(
                  1600
                , "Battle_JoinError"
                , 0
                , "Close"
                ,
                (akashidlg, cbType, cbParam) =>
                {
                    // Closing clears the PUNUtil cache and disconnects; CheckNetworkState then
                    // returns to the main menu unless the game has ended.
                    PUNUtil.CleanUp();
                    PhotonNetwork.Disconnect();
                    return null;
                });
        }

        /// <summary>
        /// 共通エラー
        /// </summary>
        public void BattleCmnError()
        {
            // ダイアログが生成されている場合は生成しない
            if ( m_IsOpenErrorDialog )
            {
                return;
            }

            m_IsOpenErrorDialog = true;

            // The common error leaves the room before showing the dialog, while the join error
            // does not.
            if ( IsJoinedRoom )
            {
                PhotonNetwork.LeaveRoom();
            }

            CmnDialogUtil.CreateOneButtonWithTextId(
                  1600
                , "Battle_CmnError"
                , 0
                , "Close"
                , 
                (akashidlg, cbType, cbParam) =>
                {
                    PUNUtil.CleanUp();
                    PhotonNetwork.Disconnect();
                    return null;
                });
        }
    }
}
