using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlavan;
using App.WebAPI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace App
{
	/// <summary>
	/// The course of one battle, step by step: set up (the battle is registered with the server
	/// and gets its battle log id), members gathered (PUNManager's matching), ready (all characters
	/// set up; the server is told the battle starts and the own character is placed), battle (the
	/// clock runs, and in the tutorial its steps; it ends when time is up, a player reaches the
	/// winning points or the tutorial's steps are done), finish (the
	/// master collects every player's result, the ranking is made, awards are checked and the
	/// result goes to the server), then the battle scene is left for the result (the tutorial's for the menu).
	/// </summary>
	public class GameFlowManager : LocalSystem<GameFlowManager>
	{
		/// <summary>The battle's steps, in order.</summary>
		public enum eGameStep
		{
			INIT = 0,
			STANDBY,		// 準備完了(メンバー待ち)
			READY,			// 開始準備
			BATTLE,			// 戦闘中
			FINISH,			// 終了(結果集計)
			RESULT,			// 結果表示
			END,			// 終わり
		}

		/// <summary>Seconds the result screen has to start.</summary>
		private const float RESULT_WAIT = 5.0f;
		/// <summary>Seconds the scores are counted on the result screen.</summary>
		private const float SCORE_COUNT_TIME = 2.0f;

		/// <summary>Battle length in seconds when the options give none.</summary>
		public float m_DefaultBattleTime = 300.0f;
		/// <summary>Seconds between the status checks sent to the server during an online battle.</summary>
		public float m_CheckStatusInterval = 30.0f;

		/// <summary>Set up: PUNManager may create the characters.</summary>
		public bool mbInit = false;
		/// <summary>The members are shown (set once the match is made).</summary>
		public bool m_MemberListDispEnd = false;

		private eGameStep m_GameStep = eGameStep.INIT;
		private Scene.BattleBase m_Scene = null;
		private AwardCtrl m_AwardCtrl = new AwardCtrl();
		private List<DialogBase> m_DestroyDialog = new List<DialogBase>();

		private int m_BattleLogId = 0;
		private bool m_IsReceivedResult = false;
		private EndReason m_EndReason = EndReason.None;
		private float m_CheckStatusTime = 0f;

		private List<BattleResultInfo> m_ResultInfoList = new List<BattleResultInfo>();
		private ResultBaseInfo m_ResultBaseInfo = new ResultBaseInfo();
		private API_EndBattle.ResultData m_BattleResultData = null;
		private List<KeyValuePair<int, ResultScoreInfo>> m_RankingList = new List<KeyValuePair<int, ResultScoreInfo>>();

		public eGameStep GameStep { get { return m_GameStep; } }
		public PUNManager PunMng { get { return PUNUtil.GetPUN(); } }
		public AwardCtrl GetAwardCtrl { get { return m_AwardCtrl; } }
		/// <summary>Dialogs that must be closed before the battle scene goes.</summary>
		public List<DialogBase> DestroyDialog { get { return m_DestroyDialog; } }
		/// <summary>The big stage areas are used (many players).</summary>
		public bool IsStageUseLarge { get; set; }
		/// <summary>The result screen started counting the scores.</summary>
		public bool IsStartScoreCounting { get; set; }
		/// <summary>The scores are counted (the result can go on).</summary>
		public bool IsFinishScoreCounting { get; private set; }

		public List<BattleResultInfo> ResultInfoList { get { return m_ResultInfoList; } }
		public ResultBaseInfo ResultBaseInfo { get { return m_ResultBaseInfo; } }
		public API_EndBattle.ResultData BattleResultData { get { return m_BattleResultData; } }
		public List<KeyValuePair<int, ResultScoreInfo>> RankingList { get { return m_RankingList; } }

		/// <summary>In the battle step.</summary>
		public bool IsBattle()
		{
			return eGameStep.BATTLE == m_GameStep;
		}

		/// <summary>The solo battle against NPCs.</summary>
		public bool IsBattleAlone()
		{
			return null != m_Scene && Scene.BattleBase.eMode.ALONE == m_Scene.GetMode();
		}

		/// <summary>The battle tutorial.</summary>
		public bool IsTutorial()
		{
			return null != m_Scene && Scene.BattleBase.eMode.TUTORIAL == m_Scene.GetMode();
		}

		/// <summary>The master has sent every player's result (PointManager).</summary>
		public void ReceivedResultData()
		{
			m_IsReceivedResult = true;
		}

		private void Start()
		{
			if (null != Zenlavan.SceneManager.Instance && null != Zenlavan.SceneManager.Instance.RootScene)
			{
				m_Scene = Zenlavan.SceneManager.Instance.RootScene.GetSubScene<Scene.BattleBase>(true);
			}
			StartCoroutine(Flow());
		}

		private void SetStep(eGameStep step)
		{
			m_GameStep = step;
			AppDebug.DebugLog.PrintNC("GameFlow {0}", step);
		}

		private int BattleMode
		{
			get { return null != PunMng && PunMng.IsBattleNormal() ? (int)BATTLE_MODE.MULTI_8 : (int)BATTLE_MODE.SINGLE; }
		}

		private IEnumerator Flow()
		{
			// -- 初期化: the award checks and the battle clock; the server registers the battle.
			m_AwardCtrl.Init();
			ConfigSave config = null != SingletonGO<ConfigManager>.Instance ? SingletonGO<ConfigManager>.Instance.Cache : null;
			float battleTime = null != config && 0f < config.battleTime ? config.battleTime : m_DefaultBattleTime;
			if (null != LocalSystem<TimeManager>.Instance)
			{
				LocalSystem<TimeManager>.Instance.Init(battleTime);
			}
			// The stage's respawn points, the field items and the points that win the battle.
			if (null != LocalSystem<RespawnPointManager>.Instance)
			{
				LocalSystem<RespawnPointManager>.Instance.Init();
			}
			if (null != LocalSystem<ItemManager>.Instance)
			{
				LocalSystem<ItemManager>.Instance.Init();
			}
			BattleParam rule = new LocalParamGetter<BattleParam>().Get("cmn");
			if (null != LocalSystem<PointManager>.Instance && null != rule)
			{
				LocalSystem<PointManager>.Instance.Init(PUNUtil.IsTeamMach() ? rule.winPointTeam : rule.winPointSingle);
			}
			if (!IsTutorial())
			{
				IEnumerator api = CallApi(new API_CreateBattleRoom(BattleMode,
					(info, code, result) => { m_BattleLogId = result.battleLogId; }, OnApiError));
				while (api.MoveNext()) yield return api.Current;
				if (null != LocalSystem<BattleCacheManager>.Instance)
				{
					BattleCacheSave cache = LocalSystem<BattleCacheManager>.Instance.Cache;
					cache.is_battle = true;
					cache.battle_id = m_BattleLogId;
					cache.room_id = null != PhotonNetwork.room ? PhotonNetwork.room.Name : string.Empty;
					LocalSystem<BattleCacheManager>.Instance.Save();
				}
			}
			mbInit = true;
			SetStep(eGameStep.STANDBY);

			// -- メンバー待ち: until PUNManager's matching is done.
			while (null == PunMng || !PunMng.InMatchingUpdate())
			{
				yield return null;
			}
			m_MemberListDispEnd = true;
			SetStep(eGameStep.READY);

			// -- 開始準備: the master gives each player a start point; then every character is set up
			// (online, PUNManager reports SetUpOK for every player; alone and tutorial do not match).
			PunMng.SetAllPlayerSpawnPoint();
			while (!IsAllCharacterReady())
			{
				yield return null;
			}
			List<CharacterCore> members = LocalSystem<CharacterManager>.Instance.Characters.FindAll(c => c is Character);
			if (!IsTutorial())
			{
				IEnumerator api = CallApi(new API_StartBattle(m_BattleLogId, BattleMode, members.ToArray(), null, OnApiError));
				while (api.MoveNext()) yield return api.Current;
			}
			UDPlayerData playerData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
			PunMng.SetGameStartStatus(null != playerData ? playerData.PlayerData.mainDeckId : 0);
			// Each player's points are kept from here on; where each starts is logged.
			foreach (CharacterCore member in members)
			{
				if (null != LocalSystem<PointManager>.Instance)
				{
					LocalSystem<PointManager>.Instance.AddCharacter(member.UniqueId, 0);
				}
				AppDebug.DebugLog.PrintNC("GameFlow {0} at {1}", member.name, member.transform.position);
			}
			if (PUNUtil.IsMaster() && null != PhotonNetwork.room)
			{
				PhotonNetwork.room.SetCustomProperties(new Hashtable { { "BS", (int)NetworkDefine.BattleState.Play } });
			}
			m_AwardCtrl.UpdatePreBattle();
			// The tutorial has no time limit: it ends when its steps are done.
			if (null != LocalSystem<TimeManager>.Instance && !IsTutorial())
			{
				LocalSystem<TimeManager>.Instance.StartTime();
			}
			SetStep(eGameStep.BATTLE);
			if (IsTutorial() && null != LocalSystem<BattleTutorialManager>.Instance)
			{
				LocalSystem<BattleTutorialManager>.Instance.StartTutorial();
			}

			// -- 戦闘中: until the time is up, someone reaches the winning points or the tutorial ends.
			while (EndReason.None == (m_EndReason = CheckEnd()))
			{
				m_AwardCtrl.UpdateImmediate();
				IEnumerator check = CheckStatus();
				while (check.MoveNext()) yield return check.Current;
				yield return null;
			}
			if (null != LocalSystem<TimeManager>.Instance)
			{
				LocalSystem<TimeManager>.Instance.StopTime();
			}
			SetStep(eGameStep.FINISH);

			// -- 終了: the master collects the results and sends them to everyone.
			PunMng.SetEndPhase();
			PointManager point = LocalSystem<PointManager>.Instance;
			if (PUNUtil.IsMaster() && null != point)
			{
				point.SendResultScore();
			}
			while (!m_IsReceivedResult && null != point)
			{
				yield return null;
			}
			MakeResult();
			m_AwardCtrl.UpdateAll();
			if (!IsTutorial())
			{
				IEnumerator api = CallApi(new API_EndBattle(m_BattleLogId, MakeUserDataList(), OwnChip(), m_AwardCtrl.GetCompleteIds(), (int)m_EndReason,
					(info, code, result) => { m_BattleResultData = result; }, OnApiError));
				while (api.MoveNext()) yield return api.Current;
			}
			if (null != LocalSystem<BattleCacheManager>.Instance)
			{
				LocalSystem<BattleCacheManager>.Instance.Clear();
			}
			SetStep(eGameStep.RESULT);

			// -- 結果表示: the result screen (when the battle has one) shows the end, counts the scores
			// and plays the winner; a screen that does not start within RESULT_WAIT seconds is skipped.
			ResultUICtrl resultUI = FindObjectOfType<ResultUICtrl>();
			if (null != resultUI)
			{
				if (m_ResultBaseInfo.isTeamBattle)
				{
					resultUI.StartTeamMatchResult();
				}
				else
				{
					resultUI.StartIndividualMatchResult();
				}
				float wait = 0f;
				while (!IsStartScoreCounting && wait < RESULT_WAIT)
				{
					wait += Time.deltaTime;
					yield return null;
				}
				if (IsStartScoreCounting)
				{
					yield return new WaitForSeconds(SCORE_COUNT_TIME);
					IsFinishScoreCounting = true;
					while (!resultUI.IsResultAnmFinish)
					{
						yield return null;
					}
				}
			}
			IsFinishScoreCounting = true;
			while (0 < m_DestroyDialog.Count)
			{
				m_DestroyDialog.RemoveAll(d => null == d);
				yield return null;
			}
			SetStep(eGameStep.END);
			PunMng.EndGame();
			if (IsTutorial())
			{
				// The tutorial has no result: it goes back to the menu.
				PunMng.BackStartMenu();
			}
			else
			{
				PunMng.MoveBattleResultScene();
			}
		}

		/// <summary>The own character and every character made are set up (and, online, every player reported SetUpOK).</summary>
		private bool IsAllCharacterReady()
		{
			CharacterManager chrMgr = LocalSystem<CharacterManager>.Instance;
			if (null == PunMng || null == chrMgr || null == chrMgr.MainChrCore)
			{
				return false;
			}
			foreach (CharacterCore core in FindObjectsOfType<CharacterCore>())
			{
				if (null != core && !core.IsInitialized)
				{
					return false;
				}
			}
			if (IsBattleAlone() || IsTutorial())
			{
				return true;
			}
			return PunMng.CheckAllPlayerStatus(NetworkDefine.GameState.SetUpOK) >= PhotonNetwork.playerList.Length;
		}

		/// <summary>Why the battle ends now; None while it goes on.</summary>
		private EndReason CheckEnd()
		{
			if (null != LocalSystem<TimeManager>.Instance && LocalSystem<TimeManager>.Instance.IsTimeUp)
			{
				return EndReason.TimeUp;
			}
			if (IsTutorial() && null != LocalSystem<BattleTutorialManager>.Instance && LocalSystem<BattleTutorialManager>.Instance.IsTutorialEnd)
			{
				return EndReason.TutorialEnd;
			}
			PointManager point = LocalSystem<PointManager>.Instance;
			if (null != point && 0 < point.WinPoint)
			{
				foreach (KeyValuePair<int, int> pair in point.IsTeamMach ? point.TeamPointDataDic : point.PointDataDic)
				{
					if (pair.Value >= point.WinPoint)
					{
						return EndReason.WalkOff;
					}
				}
			}
			return EndReason.None;
		}

		/// <summary>During an online battle, the held chips are checked with the server now and then.</summary>
		private IEnumerator CheckStatus()
		{
			if (IsTutorial() || IsBattleAlone() || PhotonNetwork.offlineMode)
			{
				yield break;
			}
			m_CheckStatusTime += Time.deltaTime;
			if (m_CheckStatusTime < m_CheckStatusInterval)
			{
				yield break;
			}
			m_CheckStatusTime = 0f;
			bool assurance = false;
			IEnumerator api = CallApi(new API_CheckBattleStatus(m_BattleLogId, OwnChip(), 0,
				(info, code, result) => { assurance = result.assuranceFlag; }, OnApiError));
			while (api.MoveNext()) yield return api.Current;
			if (assurance)
			{
				api = CallApi(new API_AssuranceBattle(m_BattleLogId, OwnChip(), null, OnApiError));
				while (api.MoveNext()) yield return api.Current;
			}
		}

		/// <summary>The ranking and each player's result line.</summary>
		private void MakeResult()
		{
			PointManager point = LocalSystem<PointManager>.Instance;
			CharacterManager chrMgr = LocalSystem<CharacterManager>.Instance;
			m_RankingList = null != point ? point.GetRankingList() : new List<KeyValuePair<int, ResultScoreInfo>>();
			m_ResultInfoList.Clear();
			foreach (KeyValuePair<int, ResultScoreInfo> pair in m_RankingList)
			{
				CharacterCore core = chrMgr.GetCharacter(pair.Key);
				Character chr = core as Character;
				BattleResultInfo info = new BattleResultInfo();
				info.chrInfo.uniqueId = pair.Key;
				info.chrInfo.teamId = null != core ? core.TeamId : -1;
				info.chrInfo.userName = null != core ? core.ChrName : string.Empty;
				info.chrInfo.gameUserId = null != chr ? chr.UserId : string.Empty;
				info.chrInfo.userStage = null != chr ? chr.UserStage : 0;
				info.rank = pair.Value.rank + 1;
				info.point = pair.Value.resultScore;
				info.cdata = pair.Value.chipData;
				info.death = pair.Value.deahtCount;
				info.chip = null != chr && null != chr.scoreCtrl ? chr.scoreCtrl.m_Info.Chip : 0;
				info.reason = pair.Value.reason;
				info.isMine = null != core && chrMgr.IsMainChr(core.gameObject);
				m_ResultInfoList.Add(info);
			}
			m_ResultBaseInfo = new ResultBaseInfo
			{
				mapName = null != PunMng && null != PunMng.StageParam ? PunMng.StageParam.name : string.Empty,
				endReason = m_EndReason,
				isTeamBattle = null != point && point.IsTeamMach,
				resultInfo = new List<BattleResultInfo>(m_ResultInfoList),
			};
		}

		/// <summary>Each player's line for EndBattle: "game user id:rank:points:c-data:deaths".</summary>
		private string[] MakeUserDataList()
		{
			List<string> list = new List<string>();
			foreach (BattleResultInfo info in m_ResultInfoList)
			{
				if (string.IsNullOrEmpty(info.chrInfo.gameUserId))
				{
					continue;
				}
				list.Add(string.Join(":", info.chrInfo.gameUserId, info.rank, info.point, info.cdata, info.death));
			}
			return list.ToArray();
		}

		private int OwnChip()
		{
			CharacterManager chrMgr = LocalSystem<CharacterManager>.Instance;
			Character main = null != chrMgr && null != chrMgr.MainChrCore ? chrMgr.MainChrCore as Character : null;
			return null != main && null != main.scoreCtrl ? main.scoreCtrl.m_Info.Chip : 0;
		}

		private IEnumerator CallApi<T>(API_Base<T> api) where T : class, new()
		{
			EnhancedEnumerator call = api.CallCoroutine(false);
			while (call.MoveNext()) yield return call.Current;
		}

		/// <summary>An API error is logged; the battle goes on (its result stays unknown).</summary>
		private EnhancedEnumerator OnApiError(string resultInfo, int resultCode)
		{
			AppDebug.Debug.LogWarning("GameFlow api error : " + resultInfo + " (" + resultCode + ")");
			return null;
		}
	}
}
