/*
 * Drives a navmesh-steered NPC enemy through a think state machine (patrol, battle, dead) that
 * writes a move direction into an NpcBehaviour each frame. Move converts that direction into
 * forward and turn amounts and animator parameters. OnAnimatorMove then applies animator root
 * motion, scaled and mixed with a deferred velocity. SetupPawn configures the agent, approach
 * distance, barrel and sound for the NPC type, then SetNpcLevel scales stats by level. The
 * model-setup messages run initialization and end by setting m_IsChrInit, which Move,
 * OnAnimatorMove and the collision update require. State changes are queued through ReqThinkState
 * and take effect at the start of the next UpdateThink.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// パペット キャラクター.
/// </summary>
namespace App {
	public class NpcCharacter : CharacterCore , IChrModelSetupMessage {
		//-----------------------------------
		////@name define

		/// <summary>
		/// AIチーム番号.
		/// </summary>
		private const int NPC_TEAM_ID = 11;
		public const float STEP_SPEED = 3.0f;
		/// <summary>
		/// Distance kept from the main character for NEAR approach; CHASE also uses it as the
		/// minimum distance from the new target point before re-setting the destination.
		/// </summary>
		private const float TgtApproachNear = 1.0f;
		/// <summary>
		/// Distance kept from the main character for FAR approach.
		/// </summary>
		private const float TgtApproachLong = 3.0f;

		/// <summary>
		/// Multiplies the unit throw direction together with ThrowRate, so a rate of 1.2 gives a
		/// force magnitude of 240.
		/// </summary>
		private const float THROW_FORCE_SCALE = 200.0f;

		//-----------------------------------
		////@name public

		public NpcStatus SpStatus { get { return m_NpcStatus;} }
		public bool IsChrInit { get { return m_IsChrInit;} }
		public bool IsChrInitMove { get { return m_IsChrInitMove;} }

		[Zenlavan.Button("StartNearAttack", "近接攻撃", new object[] { })]
		public int __StartNearAttack;

		//-----------------------------------
		////@name private

		private NpcStatus m_NpcStatus = new NpcStatus();
		// 初期化用.
		private bool m_IsChrInit = false;
		// 移動用初期化用.
		private bool m_IsChrInitMove = false;
		// 死亡後消去までカウンタ.
		float m_DeadCount = 0.0f;
		// 消去までの時間.
		float DeadEraseTime = 10.0f;

		/// <summary>
		/// Velocity computed by the last OnAnimatorMove; IsCheckMoving reads it.
		/// </summary>
		Vector3 m_CurrentVec = Vector3.zero;

		// パトロール用ルート.
		private List<PosPoint> m_PatrolRoot = new List<PosPoint>();
		/// <summary>
		/// Index into m_PatrolRoot. Entering PATROL resets it to 0, and it wraps to 0 after the
		/// last point.
		/// </summary>
		int m_PatrolRootIndex = 0;

		// 追跡を諦めてからのカウント.
		float m_ChaseOutCount = 0.0f;

		// 次の攻撃までのカウント.
		private float m_AttackCount = 0.0f;
		/// <summary>
		/// Maps shared animation numbers to NPC-specific names; DEAD and DAMAGE_CMN_AOMUKE share
		/// the same death animation.
		/// </summary>
		public override Dictionary<AnimBase.eANIMNO, string> GetAnmOverride() { return AnmOverride; }

		// 歩きアニメの遷移を調整するためのパラメータたち.
		private static readonly Dictionary<AnimBase.eANIMNO, string> AnmOverride = new Dictionary<AnimBase.eANIMNO, string>() {
			{ AnimBase.eANIMNO.DEAD, "DEAD_NPC" },
			{ AnimBase.eANIMNO.DAMAGE_CMN_AOMUKE, "DEAD_NPC" },
			{ AnimBase.eANIMNO.NEARATTACK, "NEARATTACK_NPC" },
			{ AnimBase.eANIMNO.NEARTHROW, "NEARTHROW_NPC" },
			{ AnimBase.eANIMNO.MOVE_NORMAL, "MOVE_NORMAL_NPC" },
			{ AnimBase.eANIMNO.FALL, "FALL_NPC" },
			{ AnimBase.eANIMNO.TAKEON, "TAKEON_NPC" },
		};
		
		/// <summary>
		/// Blend rate used by UpdateFowardAnmt while the Forward parameter rises toward its target;
		/// the 4.0 below is used while it falls.
		/// </summary>
		private static readonly float m_FowardAddSpeed = 8.0f;
		private static readonly float m_FowardSubSpeed = 4.0f;

		/// <summary>
		/// Stores the list reference without resetting the index; InitThinkState for PATROL does
		/// the reset, which is why SetupPawn requests PATROL after this call.
		/// </summary>
		public void SetPatrolRoot(List<PosPoint> root) { m_PatrolRoot = root; }
		/// <summary>
		/// Returns null once the index is past the end, including for an empty route, which makes
		/// ThinkPatrol do nothing.
		/// </summary>
		private PosPoint GetCurrentPatrolPt() {
			if(m_PatrolRoot.Count <= m_PatrolRootIndex) {
				return null;
			}
			return m_PatrolRoot[m_PatrolRootIndex];
		}

		private NpcDefine.eType m_NpcType;
		public NpcDefine.eType NpcType { get { return m_NpcType; } }

		private NpcCharacter.eThinkState m_ThinkState;
		/// <summary>
		/// Pending state request; NONE means nothing is pending.
		/// </summary>
		private NpcCharacter.eThinkState m_ThinkStateOrder;
		private float m_ThinkTime;
		/// <summary>
		/// Holds an ePatrolSub or eBattleSub value as an int, depending on m_ThinkState; a state
		/// change resets it to 0, which is SETUP or CHASE.
		/// </summary>
		private int m_ThinkSub;

		/// <summary>
		/// NONE is -1 so that UpdateThink's "greater than NONE" test accepts every real state.
		/// </summary>
		public enum eThinkState {
			NONE = -1,
			PATROL,
			BATTLE,
			DEAD,
		}
		private enum ePatrolSub {
			SETUP,
			MOVE,
		}

		private enum eBattleSub {
			CHASE,
			ATTACK,
			ATTACK_WAIT,
		}

		public bool IsThinkBattle() {
			return m_ThinkState == eThinkState.BATTLE;
		}
		/// <summary>
		/// Write-only: the request is applied on the next UpdateThink, and if several writes happen
		/// before then, the last one wins.
		/// </summary>
		public eThinkState ReqThinkState { set { m_ThinkStateOrder = value; } }

		private Character m_MainChr = null;
		/// <summary>
		/// Caches the main character's Character component and refetches it when the main
		/// GameObject changes; returns null when there is no main character.
		/// </summary>
		private Character MainChr { 
			get 
			{
				GameObject mainGo = LocalSystem<CharacterManager>.Instance.MainCharacter;
				if(null == mainGo) {
					m_MainChr = null;
				} else {
					if(null != m_MainChr && mainGo == m_MainChr.gameObject) {
						return m_MainChr;
					}
					m_MainChr = mainGo.GetComponent<Character>();
				}
				return m_MainChr;
			} 
		}

		/// <summary>
		/// Set to the main character when an attack starts; LateUpdate calls CheckDead on it every
		/// frame.
		/// </summary>
		private ChrTarget m_AttackTarget = new ChrTarget();
		public ChrTarget AttackTarget { get { return m_AttackTarget; } }

		private Vector3 m_DeferredMoveVel = Vector3.zero;
		/// <summary>
		/// Zeroed at the start of each Move and added to the grounded or airborne root-motion
		/// velocity in OnAnimatorMove.
		/// </summary>
		public Vector3 DeferredMoveVel { set { m_DeferredMoveVel = value; } get { return m_DeferredMoveVel; } }

		/// <summary>
		/// Loaded in SetupPawn from the param's bimId; ThrowGranade does nothing while it is null.
		/// </summary>
		private BimParam m_BimParam;
		/// <summary>
		/// Found by SetBimBarrel for WALKER and DRONE only; while it is null, the throw and
		/// line-of-sight code use this object's own transform or position.
		/// </summary>
		private Transform m_BimBarrel;

		public bool IsAssist() {
			return m_IsAssist;
		}
		/// <summary>
		/// Set when battle is entered through CheckAssistOther and cleared on PATROL.
		/// CheckAssistOther skips assisting NPCs as sources, so one assist does not trigger further
		/// assists.
		/// </summary>
		private bool m_IsAssist;
		/// <summary>
		/// Animator on the child named "model", if any; its IsFound bool follows the think state.
		/// </summary>
		private Animator m_EftAnm;

		private NpcDefine.eApproach m_Approach;

		/// <summary>
		/// Only DRONE sets this sound; OnExecDead stops it.
		/// </summary>
		SoundPlayBack? m_MoveSE = null;

		///==============================================================

		protected override void OnActionStateAction(ref AnimBase.eANIMNO nAnmNo)
		{
			if(!IsBattle()) {
				return;
			}
		}
		protected override void OnActionStateStandard(ref AnimBase.eANIMNO nAnmNo)
		{
			if(!IsBattle()) {
				return;
			}
		}
		
		protected override void OnActionStateOther(ref AnimBase.eANIMNO nAnmNo)
		{
			if(!IsBattle()) {
				return;
			}
		}

		/// <summary>
		/// Moving is driven by the length of m_Move, which the think code normalizes to 1 whenever
		/// it steers.
		/// </summary>
		private void UpdateAnimator()
		{
			UpdateFowardAnmt();
			Anmt.SetFloat(ChrDefine.APROP.Moving, m_NpcBehaviour.m_Move.magnitude); // NPCはMoveDirの長さで歩きモーションを切り替えている
		}

		private void UpdateFowardAnmt()
		{
			float tgt = m_FowardAddSpeed;
			// Eases Forward toward m_ForwardAmount. From 0 toward 1 with DeltaTime 0.016, the
			// rising rate 8 gives 0 + 1*8*0.016 = 0.128; when the current value is above the
			// target by more than 0.0001, the slower rate 4 is used instead.
			float cur = Anmt.GetFloat(ChrDefine.APROP.Forward);

			// Npcの場合はリターゲット補正はない
			if(cur > m_NpcBehaviour.m_ForwardAmount + 0.0001f) {
				tgt = m_FowardSubSpeed;
			}

			cur += (m_NpcBehaviour.m_ForwardAmount - cur)* tgt * DeltaTime;

			// With bit 128 of m_AnmF set the value may go negative down to -1; otherwise it is
			// kept within 0 to 1.
			if(Utility.tstFLAG(m_AnmF, 128u)){
				cur = Mathf.Clamp(cur,-1.0f,1.0f);
			}else{
				cur = Mathf.Clamp01(cur);
			}
			Anmt.SetFloat(ChrDefine.APROP.Forward, cur);
		}

		/// <summary>
		/// 当たり判定をセットアップ.
		/// </summary>
		private void SetupCollision() {
			// Attack shapes are two radius-1 spheres on the head bone, the second offset by
			// DefaultHokan up and 1 forward; the damage shape is one radius-2 sphere on the head.
			// OnModelSetupEnd calls this after the model exists.
			const float ChrAtkR = 1f;
			const float ChrDmgR = 2f;
			m_ColAtkList = new List<AppCollision.GeomSphere>();
			AddCollisionSphere(m_ColAtkList, HumanBodyBones.Head, ChrAtkR, Vector3.zero);
			AddCollisionSphere(m_ColAtkList, HumanBodyBones.Head, ChrAtkR, new Vector3(0.0f, DefaultHokan, 1.0f));
			m_ColDmgList = new List<AppCollision.GeomSphere>();
			AddCollisionSphere(m_ColDmgList, HumanBodyBones.Head, ChrDmgR, Vector3.zero);
		}
		/// <summary>
		/// NPCはダメージを食らっても動かない.
		/// </summary>
		public override void OnHitExec(DamegeInfo damageInfo)
		{
			// Clears the incoming attack's damage flags and forces NOACTION status without calling
			// the base method, so the base hit handling does not run.
			AttackWork atkwork = damageInfo.mAttackWork;
			atkwork.m_DmgF = 0;
			m_DmgSta = AttackCtrl.eDMGSTA.NOACTION;
		}

		/// <summary>
		/// スタート.
		/// </summary>
		protected override void Start() {
			// Replaces the field-initialized NpcBehaviour with a new one and assigns it to
			// Behaviour; Move later copies each frame's behaviour into it.
			base.Start();
			m_NpcBehaviour = new NpcBehaviour();
			this.Behaviour = m_NpcBehaviour;

			// Adds this NPC's status values to the illegal-check list.
			SpStatus.RegistIllegalCheckList(ref m_IllegalCheckList);
		}

		/// <summary>
		/// 更新.
		/// </summary>
		protected override void Update() {
			base.Update();
			
			// Runs after base.Update; the death counter it reads is advanced in CounterUpdate.
			UpdateDead();
		}

		/// <summary>
		/// 遅延更新.
		/// </summary>
		protected override void LateUpdate() {
			base.LateUpdate();

			// Runs before the init check, so the attack target is checked even before the model is
			// set up.
			m_AttackTarget.CheckDead(true);

			if(!IsChrInit) {
				return;
			}

			UpdateCollision(); // 当たり判定を更新.
		}

		protected override void OnSetup() {
			// Sends the model-setup messages synchronously; OnModelSetupEnd does the actual
			// initialization.
			SetupChrModel();
		}
		protected override void OnInitialize() {
			ChrName = NpcDefine.GetNpcName(m_NpcType);
		}

		private void SetupInit() {
			// Marks the NPC ready and clears the move flag, so the first Move call runs SetupMove.
			m_IsChrInit = true;
			m_IsChrInitMove = false;
		}

		/// <summary>
		/// Reverses OnModelSetupEnd: it stops gating as initialized, disables the animator and
		/// controller, and stops coroutines. Setting the move flag true keeps SetupMove from
		/// running again.
		/// </summary>
		[ContextMenu("ReverseInit")]
		private void ReverseInit() {
			m_IsChrInit = false;
			m_IsChrInitMove = true;
			Anmt.enabled = false;
			this.ChrControl.enabled = false;
			this.StopAllCoroutines();
		}

		/// <summary>
		/// 移動.
		/// </summary>
		public void Move(NpcBehaviour chrBehav) {
			// Does nothing until model setup has finished; afterwards it runs SetupMove once, then
			// computes forward and turn amounts, copies the behaviour, runs the main update and
			// updates animator parameters, in that order.
			if(!IsChrInit) {
				return;
			}

			// 初期化.
			if(!IsChrInitMove) {
				SetupMove();
			}

			// Cleared on every Move so that a deferred velocity from an earlier frame is not
			// applied again.
			m_DeferredMoveVel = Vector3.zero;

			// The out values are written into chrBehav before SetBehaviour copies it, so the copy
			// carries them.
			CalcFowardTurnAmount(chrBehav.m_Move,out chrBehav.m_ForwardAmount, out chrBehav.m_TurnAmount);
			// 振る舞い設定.
			SetBehaviour(chrBehav);
			// 移動更新.
			UpdateMain();
			// アニメ更新.
			this.UpdateAnimator();
		}

		/// <summary>
		/// 移動更新.
		/// </summary>
		void OnAnimatorMove() {
			// Unity calls this for root motion. Nothing is applied before init or while time is
			// effectively paused.
			if(!IsChrInit) {
				return;
			}
			if(Time.timeScale < 0.0001f) {
				return;
			}

			m_CurrentVec = Vector3.zero;
			Quaternion qua = Quaternion.identity;
			// When deltaTime is near zero, the velocity stays zero, but UpdateMove still runs with
			// the identity rotation.
			if(Time.deltaTime > 0.0001f) {
				// One flag of m_NotF zeroes the motion. Another uses raw root motion with only the
				// yaw of the delta rotation. Otherwise, grounded root motion is scaled by
				// GetMoveRate, then DeferredMoveVel and DeferredRotatY are added. For example, a
				// deltaPosition of 0.05 over 0.02 s is 2.5 units/s, or 3 at a rate of 1.2.
				if(Utility.tstFLAG(m_NotF, 65536u)) {
					m_CurrentVec = Vector3.zero;
				}else if(Utility.tstFLAG(m_NotF, 32768u)) {
					m_CurrentVec = Anmt.deltaPosition/Time.deltaTime;
					qua.eulerAngles = new Vector3(0.0f, Anmt.deltaRotation.eulerAngles.y, 0.0f);
				}else {
					if(IsGrounded()) {
						m_CurrentVec = Anmt.deltaPosition * GetMoveRate() / Time.deltaTime;
					} else {
						m_CurrentVec = Anmt.deltaPosition/Time.deltaTime;
					}
					m_CurrentVec +=  this.DeferredMoveVel;
					qua.eulerAngles = new Vector3(0.0f, Anmt.deltaRotation.eulerAngles.y + DeferredRotatY, 0.0f);
				}
			}
			this.UpdateMove(m_CurrentVec, qua);
		}
		protected override void UpdateMoveAfter() {
			base.UpdateMoveAfter();
		}

		public bool IsCheckMoving() {
			// False when either motion flag is set or the last computed speed is at most 0.0001.
			if(Utility.tstFLAG(m_NotF, 65536u)) { return false; }
			if(Utility.tstFLAG(m_NotF, 32768u)) { return false; }
			if(m_CurrentVec.magnitude <= 0.0001f) { return false; }
			return true;
		}

		/// <summary>
		/// 移動速度レートを取得.
		/// </summary>
		private float GetMoveRate() {
			// When the damage move rate differs from 1, that value is returned unscaled. Otherwise
			// the base MoveRate is scaled by the gravity multiplier when SklF bit 1024 is set,
			// then by the first that applies of aim, tired or dash; for example, MoveRate 1 with a
			// dash rate of 1.5 gives 1.5.
			float rate = ParamCurrent.MoveRate * m_DmgMoveRate;
			if(Mathf.Abs(m_DmgMoveRate - 1.0f) > 0.0001f) {
				return m_DmgMoveRate;
			}
			if(Utility.tstFLAG(ParamCurrent.SklF, 1024u)) {
				rate *= GetBattleParam().gravityMoveSpeed;
			}
			if(IsAim()) {
				return rate * ParamCurrent.MoveAimRate;
			}
			if(IsTired()) {
				return rate * ParamCurrent.MoveTiredRate;
			}
			if(IsDash()) {
				return rate * ParamCurrent.MoveDashRate;
			}
			return rate;
		}
		/// <summary>
		/// 移動用セットアップ.
		/// </summary>
		protected virtual void SetupMove() {
			// Runs once per init from Move. It starts a no-damage timer, requests idle, and ends
			// the loading screen when this object is the main character.
			SET_NDMGTIMER(GetBattleParam().awakeNDamageTime);

			AnimReq(AnimBase.eANIMNO.IDLE);
			if(LocalSystem<CharacterManager>.Instance.IsMainChr(this.gameObject)) {
				if(LocalSystem<Scene.NowLoading>.Instance != null) {	// ホームは通らないので
					LocalSystem<Scene.NowLoading>.Instance.EndLoading();
				}
			}
			m_IsChrInitMove = true;
		}

		private NpcBehaviour m_NpcBehaviour = new NpcBehaviour();
		private void SetBehaviour(NpcBehaviour chrBehav) {
			// Copies into this object's own instance, so the caller's NpcBehaviour can be reused.
			m_NpcBehaviour.Copy(chrBehav);
			this.Behaviour = m_NpcBehaviour;
		}

		public override void ExecRecovery() {
			SetAccumulateStaminaRecover(GetBattleParam().respawnRecoverStamina);
			base.ExecRecovery();
		}
		public void StartReset(int deckId, Vector3 pos, float rotY) {
			// Sends the reset to every client, including this one, through an RPC.
			CallRPC("StartResetRPC", PhotonTargets.All, deckId, pos, rotY);
		}
		[PunRPC]
		private void StartResetRPC(int deckId, Vector3 pos, float rotY) {
			// Ignored with an error before initialization; the position and rotation are applied
			// only when online.
			if(!IsInitialized) {
				AppDebug.Debug.LogError("Not Initialized", name); return;
			}

			if(IsOnline()) {
				this.transform.position = pos;
				this.transform.rotation = Quaternion.Euler(new Vector3(0, rotY, 0));
			}

			Anmt.Play("Idle");

			Status.InitLife(ParamBase.LifeMax);
			Status.InitStamina(ParamBase.StaminaMax);
			SetAccumulateStaminaRecover(GetBattleParam().respawnRecoverStamina);
			// Calls the base recovery directly, so the stamina recovery set on the line above is
			// applied once.
			base.ExecRecovery();	// Recoveryを１回想定.
			
			BattleRecord.Reset();

			// スキルDBリセット.
			this.m_LPassiveSkillCtrl.FirstReset();
			this.m_ActiveSkillCtrl.FirstReset();
			this.m_EffectiveCtrl.FirstReset();
			this.m_TriggerCtrl.FirstReset();
			this.m_ResidentEftCtrl.FirstReset();
		}

		protected override void OnExecDead(CharacterCore attackChr = null, BimParam bimParam = null)
		{
			// The kill message needs both an attacker and a bim param; kill points are added only
			// when the attacker is the main character.
			if(null != attackChr && bimParam != null) {
				// 敵を倒したメッセージを出力.
				LocalSystem<EventMessageManager>.Instance.AddGlobalMassage("btm_msg_kill_01", attackChr.UniqueId, this.UniqueId, bimParam.bimName);
				if(LocalSystem<CharacterManager>.Instance.IsMainChr(attackChr.gameObject)) {
					Character c = attackChr as Character;
					c.scoreCtrl.AddKillPoint( UniqueId, transform.position);
				}
			}

			if(null != m_MoveSE) {
				m_MoveSE.Value.Stop();
			}

			// Fires the ON_DIE skill trigger, then requests the death animation.
			GetTriggerCtrl.SetTrg(SkillDefine.Trigger.ON_DIE);
			AnimReq(AnimBase.eANIMNO.DEAD);
		}
		/// <summary>
		/// 初期化ステータス.
		/// </summary>
		protected override void InitStatus() {
			base.InitStatus();
		}
		protected override void CounterUpdate() {
			base.CounterUpdate();

			if(IsDead()) {
				// Accumulates time spent dead; UpdateDead destroys the object once this reaches
				// DeadEraseTime, 10 seconds.
				m_DeadCount += DeltaTime;
			}
		}
		/// <summary>
		/// 死亡更新.
		/// </summary>
		private void UpdateDead() {
			if(m_DeadCount >= DeadEraseTime) {
				UnityEngine.Object.Destroy(this.gameObject);
			}
		}
		/// <summary>
		/// レベル報酬を反映.
		/// </summary>
		public void SetNpcLevel(int level, NpcParam param) {
			// Ignored while dead. Most stats grow linearly as base + base*rate*level; for example,
			// searchLength 10 with upSearchRate 0.1 at level 3 gives 13.
			if(IsDead()) {
				return;
			}

			// Current life rises by the same amount as the maximum, so an NPC is not left partly
			// damaged by the raise.
			Status.Life += (param.upLife * level);
			Status.SetLifeMax(param.life + param.upLife * level);
			ParamBase.LifeMax = Status.LifeMax;

			SpStatus.SearchMin = param.searchMin + (param.searchMin*param.upSearchRate*level);
			SpStatus.SearchAng = param.searchAng + (param.searchAng*param.upSearchRate*level);
			SpStatus.SearchLength = param.searchLength + (param.searchLength*param.upSearchRate*level);

			SpStatus.ChaseTime = param.chaseTime + (param.chaseTime*param.upChaseRate*level);
			SpStatus.ChaseRadius = param.chaseRadius + (param.chaseRadius*param.upChaseRate*level);

			ParamBase.MoveRate = param.moveSpeed + (param.moveSpeed*param.upMove*level);

			SpStatus.MoveAccel = param.moveAccel + (param.moveAccel*param.upAccel*level);
			SpStatus.AngularSpeed = param.angularSpeed + (param.angularSpeed*param.upAngular*level);

			// NavAgent must already exist, which SetupPawn ensures by adding it before calling
			// this.
			NavAgent.acceleration = SpStatus.MoveAccel;
			NavAgent.angularSpeed = SpStatus.AngularSpeed;

			// Attack interval and reticle spread shrink by a fixed step per level and stop at 0;
			// for example, attackFreq 3 minus 0.5*4 gives 1.
			SpStatus.AttackFreq = Mathf.Max(param.attackFreq - (param.upAttackFreq*level), 0.0f);

			SpStatus.ReticleRange = Mathf.Max(param.reticleRange - (param.upReticleRange*level), 0.0f);
			SpStatus.AttackAssist = param.attackAssist;

			SpStatus.StepLength = param.stepLength;

			SpStatus.ThrowRate = param.throwRate + (param.throwRate*param.upThrowRate*level);
		}
		/// <summary>
		/// コマを配置する.
		/// </summary>
		public void SetupPawn(NpcSpawnManager.Spawner spawner, NpcParam param) {
			// The type is parsed first because the switch below depends on it. The agent does not
			// move or rotate the transform, so it only plans paths and movement comes from root
			// motion.
			Utility.TryParse<NpcDefine.eType>(param.type, out m_NpcType);
			m_FixedId = spawner.m_Id;

			NavAgent = base.gameObject.AddComponent<NavMeshAgent>();
			NavAgent.updatePosition = false;
			NavAgent.updateRotation = false;
			
			UnityEngine.Transform t = base.transform.Find("model");
			if(null != t) {
				m_EftAnm = t.GetComponent<Animator>();
			}

			// A type without a case keeps the default area mask, approach, gravity and barrel.
			switch(m_NpcType) {
			case NpcDefine.eType.COMODO:
				NavAgent.areaMask = NavMeshAreaMask.Walkable;
				m_Approach = NpcDefine.eApproach.NEAR;
				break;
			case NpcDefine.eType.WALKER:
				NavAgent.areaMask = NavMeshAreaMask.Walkable;
				m_BimGravity = new Vector3(0.0f, -2.0f);
				SetBimBarrel();
				m_Approach = NpcDefine.eApproach.FAR;
				break;
			case NpcDefine.eType.DRONE:
				NavAgent.areaMask = NavMeshAreaMask.Hover;		// ドローンは高さを考えないので↑
				Utility.orFLAG(ref m_EtcF, 32u);
				m_BimGravity = new Vector3(0.0f, -2.0f);
				SetBimBarrel();
				m_Approach = NpcDefine.eApproach.FAR;

				m_MoveSE = ReqSound( "MoveHoming", false);
				break;
			default:
				break;
			}
			Utility.orFLAG(ref m_NotF, 48u);

			SetPatrolRoot(spawner.m_PatrolRoot);
			ReqThinkState = NpcCharacter.eThinkState.PATROL;

			// Level values come from the spawner's param rather than the param argument.
			SetNpcLevel(spawner.m_Level, spawner.m_Param);

			m_TeamId = NPC_TEAM_ID;

			// The bim param is looked up only for a non-empty id; otherwise the NPC cannot throw.
			if(!string.IsNullOrEmpty(param.bimId)){
				LocalParamGetter<BimParam> ppg = new LocalParamGetter<BimParam>();
				if(ppg != null){
					m_BimParam = ppg.Get(param.bimId);
				}
			}
		}
		private void SetBimBarrel() {
			// Searches the whole hierarchy, including inactive children, and keeps the first
			// transform matching either name.
			Transform [] trs = GetComponentsInChildren<Transform>(true);
			for(int i = 0; i < trs.Length; ++i) {
				if(trs[i].name == "BimPoint_PGctrl") {
					m_BimBarrel = trs[i];
					break;
				}else if(trs[i].name == "BimGun_shotPoint") {
					m_BimBarrel = trs[i];
					break;
				}
			}
		}

		public void ThrowGranade() {

			if(m_BimParam == null){
				return;
			}

			// Without a main character there is no target, so nothing is thrown.
			if( null == MainChr ) {
				// ターゲットが死んでたら投げない.
				return;
			}

			ReqSound( "DroneBim", true);

			// Clears the m_PrgF bit that ATTACK_WAIT waits on for DRONE and WALKER, which lets
			// them return to CHASE.
			Utility.clrFLAG(ref m_PrgF, 32768u);

			ObjectPool pool = LocalSystem<PoolManager>.Instance.GetPool(m_BimParam.modelName);
			GameObject Go = pool.Instantiate();

			Go.GetComponent<BimParts>().Disp(m_BimParam.partsNo);		// パーツ切り替え
			Go.transform.position = GetThrowPosition();					// Position.
			// Multiplies the pooled object's current scale rather than setting it.
			Go.transform.localScale *= m_BimParam.modelScaleRate;				// スケール割合変更

			Bim bim = Go.GetComponent<Bim>();
			bim.ResourceIndex = m_BimParam.index;
			bim.OwnerChrId = UniqueId;
			bim.ThrowForce = CalcThrowForce();
			bim.NavTarget.SetTarget(MainChr.UniqueId);
			bim.SendFirstRot = transform.rotation;
		}

		/// <summary>
		/// 投げる力を計算.
		/// </summary>
		private Vector3 CalcThrowForce() {
			// Aims from the throw point at CalcTargetPos. If the target lies behind the NPC's
			// facing, the NPC's forward vector is used instead. The magnitude is 200*ThrowRate,
			// further scaled by the gravity throw power when SklF bit 1024 is set.
			Vector3 tgtPos = CalcTargetPos();
			Vector3 throwPos = GetThrowPosition();

			Vector3 difPos = tgtPos - throwPos;
			Vector3 difNor = difPos.normalized;
			float dot = Vector3.Dot(this.transform.forward, difNor);
			if(dot < 0.0f){
				difNor = this.transform.forward;
			}

			float rate = this.SpStatus.ThrowRate;
			if(Utility.tstFLAG(ParamCurrent.SklF, 1024u)) {
				rate *= GetBattleParam().gravityThrowPower;
			}

			return difNor * THROW_FORCE_SCALE * rate;
		}

		/// <summary>
		/// 投げる力の位置を求める.
		/// </summary>
		private Vector3 CalcTargetPos() {
			// Aims at the hips bone, or at the root transform if there is none; a ReticleRange of
			// zero returns that position exactly.
			Transform tgtt = MainChr.GetBoneTransform(HumanBodyBones.Hips);
			if(null == tgtt) {
				tgtt = MainChr.transform;	// だめな時は適当に取る.
			}
			if(Mathf.Abs(SpStatus.ReticleRange) <= 0.0001f) {
				return tgtt.position;
			}

			// ランダムな位置に投げる.
			float ang = UnityEngine.Random.Range(0.0f, 360.0f);
			// Adds a horizontal offset of ReticleRange length in a random direction.
			Quaternion qua = Quaternion.AngleAxis(ang, Vector3.up);
			Vector3 dir = qua * Vector3.forward;
			Vector3 fixPos = dir * SpStatus.ReticleRange;

			// ターゲットを狙える場合は予測もいれて狙う.
			float distance = Vector3.Distance(tgtt.position, this.Position);
			// The lead time is distance times DeltaTime: 10 units at 0.02 s gives 0.2 s, so a
			// target moving at 5 units/s with AttackAssist 1 is led by 1 unit.
			float anmEftTime = distance * DeltaTime;		// 弾のスピードではなく１フレームの距離を使う.
			Vector3 ary = MainChr.MoveVelocity * anmEftTime * SpStatus.AttackAssist;
			return tgtt.position + ary + fixPos;
		}

		/// <summary>
		/// 投げる位置を求める.
		/// </summary>
		private Vector3 GetThrowPosition() {
			Transform bt = m_BimBarrel;
			if(null == bt) { bt = transform; }
			// The spawn point is 0.3 along the barrel's local forward, scaled by its transform; if
			// map geometry lies between it and the barrel, the barrel position is used.
			Vector3 throwStPos = bt.TransformVector(new Vector3(0.0f, 0.0f, 0.3f)) + bt.position;
			// The base point is the barrel position. It is used when map geometry blocks the
			// forward spawn point.
			Vector3 basePos = bt.position;
			if( Physics.Linecast(basePos, throwStPos, ObjectLayerMask.Map)){
				return basePos;
			}
			return throwStPos;
		}

		/// <summary>
		/// Only DRONE and WALKER can be detected by radar; COMODO and unknown types cannot.
		/// </summary>
		public override bool IsRadarDetect() {
			switch(m_NpcType) {
			case NpcDefine.eType.COMODO:
				return false;
			case NpcDefine.eType.DRONE:
			case NpcDefine.eType.WALKER:
				return true;
			}
			return false;
		}

		public void StartComodoAttack() {
			m_AtkCtrl.Start(this.gameObject, m_ResAtkParam.Get("btm_atk_npc_0001"), this);
		}

		/// <summary>
		/// Returns early if the target or the main character is missing. Detection is recorded when
		/// the target is the main character or on the main character's team; durations are
		/// base*rate*RadarDetectRate, for example 5*0.5*1 = 2.5 s, with the inverse times used when
		/// isInverse is set.
		/// </summary>
		public override void RadarDetect(int targetId, float rate, double requestTime, bool isInverse = false)
		{
			CharacterCore target = LocalSystem<CharacterManager>.Instance.GetCharacter(targetId);
			if( null == target ) {
				return;
			}

			if( null == LocalSystem<CharacterManager>.Instance.MainCharacter ) {
				return;
			}

			CharacterCore main		= LocalSystem<CharacterManager>.Instance.MainCharacter.GetComponent<CharacterCore>();
			if( null == main ) {
				return;
			}

			if(main.UniqueId == m_UniqueId) {	// 自身はレーダーに写らないように.
				GetDetectCtrl.OnDetectedNotChangeMat(GetBattleParam().raderDetectTime * rate * ParamCurrent.RadarDetectRate, requestTime);
			}
			if( LocalSystem<CharacterManager>.Instance.IsMainChr(target.gameObject) || target.TeamId == main.TeamId ) {
				float sec = 0.0f;
				float mat = 0.0f;
				if(!isInverse) {
					sec = GetBattleParam().raderDetectTime * rate * ParamCurrent.RadarDetectRate;
					mat = GetBattleParam().raderDetectMatTime * rate * ParamCurrent.RadarDetectRate;
				} else {
					sec = GetBattleParam().inverseRaderDetectTime * rate * ParamCurrent.RadarDetectRate;
					mat = GetBattleParam().inverseRaderDetectMatTime * rate * ParamCurrent.RadarDetectRate;
				}
				GetDetectCtrl.OnDetected(new ChrTarget(targetId), sec, mat, requestTime);
			}

		}

		/// <summary>
		/// パラメータを更新.
		/// </summary>
		protected override void UpdateParam() {
			// ParamCurrent is rebuilt from ParamBase on every call, so changes to ParamBase, such
			// as those in SetNpcLevel, take effect here and the status maxima are resynced.
			if(!IsInitialized) { return; }
			// パラメータ初期化.
			ParamCurrent.Copy(this.ParamBase);
			Status.SetLifeMax(ParamCurrent.LifeMax);
			Status.SetStaminaMax(ParamCurrent.StaminaMax);
		}

#region ModelEvent

		/// <summary>
		/// モデルセットアップ.
		/// </summary>
		[ContextMenu("SetupChrModel")]
		private void SetupChrModel() {

			// Sends the two setup messages in order to every IChrModelSetupMessage component on
			// this object, this one included.
			ExecuteEvents.Execute<IChrModelSetupMessage>(this.gameObject, null,
				(y, x) => y.OnModelSetupPreEnd());

			ExecuteEvents.Execute<IChrModelSetupMessage>(this.gameObject, null,
				(y, x) => y.OnModelSetupEnd());

		}

		/// <summary>
		/// モデルのセットアップの高さを設定.
		/// </summary>
		private void SetupHeight() {
			// Height is the vertical distance between the right-foot and head bones; it is left
			// unchanged if either bone is missing.
			Transform head = GetBoneTransform(HumanBodyBones.RightFoot);
			Transform tail= GetBoneTransform(HumanBodyBones.Head);

			if(null == head || null == tail) {
				return;
			}

			Height = Mathf.Abs( (tail.transform.position.y - head.transform.position.y));
		}

		/// <summary>
		/// プレセットアップ.
		/// </summary>
		public void OnModelSetupPreEnd() {

		}
		/// <summary>
		/// セットアップ.
		/// </summary>
		public void OnModelSetupEnd() {
			// アニメーションを有効化.
			Anmt.enabled = true;
			// The animator is enabled before Initialize and Play. Collision and height need bones,
			// and SetupInit runs last so that update gating opens only after everything else is
			// done.
			Initialize();
			Anmt.Play("Idle");
			this.ChrControl.enabled = true;
			SetupCollision();
			SetupHeight();
			SetupInit();
		}

#endregion // ModelEvent

#region Think

		/// <summary>
		/// Npc思考.
		/// </summary>
		public void UpdateThink(NpcBehaviour behaviour) {
			// A pending request is applied first, which resets the sub-state and timer and runs
			// the enter logic; then the current state runs. In NONE nothing runs.
			if(m_ThinkStateOrder > NpcCharacter.eThinkState.NONE) {
				m_ThinkState = m_ThinkStateOrder;
				m_ThinkStateOrder = NpcCharacter.eThinkState.NONE;
				m_ThinkSub = 0;
				m_ThinkTime = 0.0f;
				InitThinkState();
			}

			switch(m_ThinkState) {
			case NpcCharacter.eThinkState.PATROL:	ThinkPatrol(behaviour);	break;
			case NpcCharacter.eThinkState.BATTLE:	ThinkBattle(behaviour); break;
			case NpcCharacter.eThinkState.DEAD:		ThinkDead(behaviour);	break;
			}

			if(m_ThinkState != NpcCharacter.eThinkState.NONE) {
				m_ThinkTime += DeltaTime;
				// Caps the timer so that it cannot grow without bound.
				if(m_ThinkTime > 3.4028235e+37f) {
					m_ThinkTime = 3.4028235e+37f;	// 万一溢れた時の保険.
				}
			}
		}
		private void InitThinkState() {
			switch(m_ThinkState) {
			case NpcCharacter.eThinkState.PATROL:
				// Restarts the route, clears the forced stamina display, the assist flag, forced
				// detection and the found animation.
				m_PatrolRootIndex = 0;
				m_StaminaCtrl.ForceIndicationMax = false;
				m_IsAssist = false;
				GetDetectCtrl.ForceDetected = false;
				if(null != m_EftAnm) {
					m_EftAnm.SetBool(ChrDefine.APROP.IsFound, false);
				}
				break;
			case NpcCharacter.eThinkState.BATTLE:
				m_ChaseOutCount = 0.0f;
				// Starting the counter at AttackFreq makes the first CHASE frame already meet the
				// threshold, so the first attack comes immediately.
				m_AttackCount = SpStatus.AttackFreq;
				// COMODO shows its stamina gauge; the other types are forced into the detected
				// state.
				if(m_NpcType == NpcDefine.eType.COMODO) {
					m_StaminaCtrl.ForceIndicationMax = true;
				} else {
					GetDetectCtrl.ForceDetected = true;		// 発見状態を変更
				}
				if(null != m_EftAnm) {
					m_EftAnm.SetBool(ChrDefine.APROP.IsFound, true);

					switch(m_NpcType) {
					// The alert sound plays only when the NPC has an effect animator.
					case NpcDefine.eType.DRONE: ReqSound( "DroneAlert", true); break;
					case NpcDefine.eType.WALKER: ReqSound( "DroneAlert", true); break;
					}
				}
				break;
			case NpcCharacter.eThinkState.DEAD:
				// Stops the agent and clears every battle indicator.
				NavAgent.Stop();
				m_StaminaCtrl.ForceIndicationMax = false;
				GetDetectCtrl.ForceDetected = false;		// 発見状態を変更
				if(null != m_EftAnm) {
					m_EftAnm.SetBool(ChrDefine.APROP.IsFound, false);
				}
				break;
			}
		}
		/// <summary>
		/// With an empty or missing route it returns before the detection checks, so such an NPC
		/// never enters battle from patrol.
		/// </summary>
		private void ThinkPatrol(NpcBehaviour behaviour) {
			PosPoint pos = GetCurrentPatrolPt();
			if(null == pos) {
				return;
			}

			switch((ePatrolSub)m_ThinkSub) {
			case ePatrolSub.SETUP:
				// SETUP issues the path once and switches to MOVE; a failed path is only logged.
				if(!NavAgent.SetDestination(pos.Position)) {
					AppDebug.Debug.LogWarning("Npc Patrol route Error! {0}", pos.gameObject.name);
				}
				m_ThinkSub = (int)ePatrolSub.MOVE;
				break;
			case ePatrolSub.MOVE:
				// Steers along the agent's desired velocity until within 0.5 units, measured in
				// 3D, then advances to the next point, wrapping to the first.
				if( Vector3.Distance(this.transform.position, pos.Position) >= 0.5f) {
					behaviour.m_Move = NavAgent.desiredVelocity;
					behaviour.m_Move.Normalize();
				} else {
					++m_PatrolRootIndex;
					if(m_PatrolRootIndex >= m_PatrolRoot.Count) {
						m_PatrolRootIndex = 0;
					}
					m_ThinkSub = (int)ePatrolSub.SETUP;
				}
				break;
			}

			// Battle starts when the main character is seen or m_PrgF bit 256 is set; otherwise it
			// can start by assisting a nearby NPC that is already in battle.
			if(CheckSearch(MainChr) || Utility.tstFLAG(m_PrgF, 256u)) {
				ReqThinkState = NpcCharacter.eThinkState.BATTLE;
			}else if(CheckAssistOther()){
				ReqThinkState = NpcCharacter.eThinkState.BATTLE;
				m_IsAssist = true;
			}
		}
		/// <summary>
		/// True when some other living, non-assisting NPC within this NPC's chase radius is already
		/// in battle.
		/// </summary>
		private bool CheckAssistOther() {
			if(!IsBattle()) {
				return false;
			}
			List<NpcCharacter> list = LocalSystem<NpcSpawnManager>.Instance.GetPawnList();
			for(int i = 0; i < list.Count; ++i) {
				NpcCharacter add = list[i];
				// ターゲットの検出.
				if(null == add || this == add || add.IsDead() || add.IsAssist()) {
					continue;
				}
				if(CheckChase(add)) {
					if(add.IsThinkBattle()) {
						// 戦いモードに移行.
						return true;
					}else{
						// 追いかけてないので敵じゃない.
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Falls back to patrol if the target is missing or dead, this NPC is dead, or battle is
		/// off.
		/// </summary>
		private void ThinkBattle(NpcBehaviour behaviour) {

			if( null == MainChr || MainChr.IsDead() || IsDead() || !IsBattle() ) {
				ReqThinkState = NpcCharacter.eThinkState.PATROL;
				return;
			}

			Vector3 dif = MainChr.Position - this.Position;
			Vector3 dir = dif.normalized;

			switch(m_Approach) {
			case NpcDefine.eApproach.NEAR:
				dir *= TgtApproachNear;
				break;
			case NpcDefine.eApproach.FAR:
				dir *= TgtApproachLong;
				break;
			}

			// A point on the line from the target toward this NPC, 1 or 3 units from the target.
			// With the NPC at (10,0,0), the target at the origin and FAR, dir is (-3,0,0) and the
			// point is (3,0,0).
			Vector3 tgtPos = MainChr.Position - dir;

			switch((eBattleSub)m_ThinkSub) {
			case NpcCharacter.eBattleSub.CHASE:
				// The destination is refreshed only when the new point has moved over 0.5 from it
				// and the NPC is more than 1 unit from the new point.
				if( Vector3.Distance(tgtPos, NavAgent.destination) > 0.5f && Vector3.Distance(tgtPos, this.Position) > TgtApproachNear ) {
					// あまり細かくSetDestinationすると引っかかるので、十分離れた時だけSetDestinationを行う.
					NavAgent.SetDestination(tgtPos);
				}
				// Within DefaultHokan of the destination, m_Move is not written here.
				if( Vector3.Distance(this.Position, NavAgent.destination) > DefaultHokan ) {
					behaviour.m_Move = NavAgent.desiredVelocity;
					behaviour.m_Move.Normalize();
				}
				m_AttackCount += DeltaTime;
				if(m_AttackCount >= SpStatus.AttackFreq) {
					m_ThinkSub = (int)NpcCharacter.eBattleSub.ATTACK;
				}
				break;
			// Sets the target and requests the type's attack animation, then waits.
			case NpcCharacter.eBattleSub.ATTACK:

				// ターゲットをセット.
				AttackTarget.SetTarget(MainChr);
				switch(m_NpcType) {
				case NpcDefine.eType.COMODO:
					AnimReq(AnimBase.eANIMNO.NEARATTACK);
					break;
				case NpcDefine.eType.DRONE:
					AnimReq(AnimBase.eANIMNO.NEARTHROW);
					break;
				case NpcDefine.eType.WALKER:
					AnimReq(AnimBase.eANIMNO.NEARTHROW);
					break;
				}
				m_ThinkSub = (int)NpcCharacter.eBattleSub.ATTACK_WAIT;
				break;
			// COMODO resumes chasing on the next frame; DRONE and WALKER wait until ThrowGranade
			// has cleared m_PrgF bit 32768.
			case NpcCharacter.eBattleSub.ATTACK_WAIT:
				switch(m_NpcType) {
				case NpcDefine.eType.COMODO:
					m_AttackCount = 0.0f;
					m_ThinkSub = (int)NpcCharacter.eBattleSub.CHASE;
					break;
				case NpcDefine.eType.DRONE:
				case NpcDefine.eType.WALKER:
					if(!Utility.tstFLAG(m_PrgF, 32768u)) {
						m_AttackCount = 0.0f;
						m_ThinkSub = (int)NpcCharacter.eBattleSub.CHASE;
					}
					break;
				}
				break;
			}

			// 追跡を諦める.
			if(!CheckChase(MainChr)) {
				// Time outside the chase radius accumulates and resets whenever the target is back
				// inside it; with ChaseTime 5, the NPC gives up after 5 continuous seconds.
				m_ChaseOutCount += DeltaTime;
				if(m_ChaseOutCount >= SpStatus.ChaseTime) {
					ReqThinkState = NpcCharacter.eThinkState.PATROL;
				}
			} else {
				m_ChaseOutCount = 0.0f;
			}
		}
		private void ThinkDead(NpcBehaviour behaviour) {
			;
		}

		/// <summary>
		/// 索敵確認.
		/// </summary>
		private bool CheckSearch(CharacterCore target) {
			// Distances are horizontal. Within SearchMin the target is found at any angle and even
			// while hidden, as long as the map does not block the line from the barrel to the
			// target. Beyond SearchLength it is never found. Otherwise it must not be hidden and
			// must lie within SearchAng of the facing direction.
			if( null == target || target.IsDead() || !IsBattle() ) {
				return false;
			}
			
			Transform tgtt = target.GetBoneTransform(HumanBodyBones.Hips);
			if(null == tgtt) {
				tgtt = target.transform;
			}
			Vector3 tgtPos = target.Position;
			Vector3 myPos = this.Position;
			tgtPos.y = 0.0f;
			myPos.y = 0.0f;
			Vector3 throwPos = (null != m_BimBarrel ? m_BimBarrel.position : Position);

			float len = Vector3.Distance(tgtPos, myPos);
			if(len <= SpStatus.SearchMin) {
				// 敵までの距離が発見最小距離以下だったら無条件に発見.
				if(Physics.Linecast(throwPos,target.Position, ObjectLayerMask.Map)){
					return false;
				}
				return true;
			}
			if(len > SpStatus.SearchLength) {
				// 敵までの距離が発見距離より遠い場合は、発見失敗.
				return false;
			}
			if(target.IsHide()) {
				return false;
			}

			Vector3 tgtDir = tgtPos - myPos;
			Vector3 tgtNor = tgtDir.normalized;
			float dot = Vector3.Dot(tgtNor, this.transform.forward);
			// SearchAng is measured to one side of forward; 60 gives cos 0.5, a cone of 120
			// degrees in total.
			float cos = Mathf.Cos(SpStatus.SearchAng * Mathf.Deg2Rad);
			if(dot >= cos) {
				// 視野角に入っている場合は、発見.
				if(Physics.Linecast(throwPos,target.Position, ObjectLayerMask.Map)){
					return false;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// 追跡する距離かどうか.
		/// </summary>
		private bool CheckChase(CharacterCore target) {
			// Uses horizontal distance and counts a target exactly on the ChaseRadius as inside.
			if( null == target ) {
				return false;
			}
			Vector3 tgtPos = target.Position;
			Vector3 myPos = this.Position;
			tgtPos.y = 0.0f;
			myPos.y = 0.0f;

			float len = Vector3.Distance(tgtPos, myPos);
			if(len <= SpStatus.ChaseRadius) {
				return true;
			}
			return false;
		}
		
#endregion // Think
	}	// NpcCharacter

}	// App
