using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace App
{
	/// <summary>
	/// A player character (the own one or another player's copy): CharacterCore with the player's
	/// input turned into actions (throw, near throw, near attack, escape, goods, synthesis, rescue,
	/// skills), its bullets (BimCtrl), materials (SynthMatCtrl), score (ScoreCtrl), aim and lock-on
	/// targets, and the user data it was created from (SetChrTemplate).
	/// </summary>
	public class Character : CharacterCore, IChrModelSetupMessage
	{
		/// <summary>m_No2F flags that the IK switches set.</summary>
		public enum No2Flag : uint
		{
			IK_LEG_OFF		= ChrDefine.NO2F._03,
			IK_FOLLOW_OFF	= ChrDefine.NO2F._04,
		}

		/// <summary>m_PrgF flags.</summary>
		public enum PrgFlag : uint
		{
			CROUCH			= ChrDefine.PRGF.CROUCH,
		}

		/// <summary>m_AnmF flags.</summary>
		public enum eANM_FLAG : uint
		{
			LADDER			= ChrDefine.ANMF.CLIMB,
			LADDER_TOP		= ChrDefine.ANMF._31,
			HOMING_LOCKON	= ChrDefine.ANMF.AIM,
		}

		/// <summary>Force of a throw per unit of the character's throw rate.</summary>
		private const float THROW_FORCE_SCALE = 200.0f;

		/// <summary>Template name (a ChrTemplate entry) for a character that is not built from user data.</summary>
		public string m_TemplateName;

		[SerializeField] private float m_AimHSpeed = 1.0f;
		[SerializeField] private float m_AimCorrectTiltDist = 10.0f;
		[SerializeField] private float m_AimTimeLimit = 10.0f;
		[SerializeField] private float m_HomingLockonEnd = 1.0f;
		[SerializeField] private float m_LockonRange = 30.0f;

		private BimCtrl			m_BimCtrl;
		private SynthMatCtrl	m_SynthMatCtrl;
		private ChrModelCtrl	m_ModelCtrl;
		private ScoreCtrl		m_ScoreCtrl;

		private bool	m_IsChrInit			= false;
		private bool	m_IsChrInitMove		= false;
		private string	m_SavedGoName		= null;

		private string	m_UserId			= string.Empty;
		private int		m_UserLevel			= 0;
		private int		m_UserStage			= 0;
		private int		m_UserDeckId		= 0;
		private string[][] m_SkillIds		= new string[0][];

		private ChrTarget m_AimTarget			= new ChrTarget();
		private ChrTarget m_AttackTarget		= new ChrTarget();
		private ChrTarget m_PerfectAimTarget	= new ChrTarget();
		private ChrTarget m_HomingLockonTarget	= new ChrTarget();
		private ChrTarget m_LockonTarget		= new ChrTarget();
		private List<int> m_TargetIdList		= new List<int>();

		private float	m_HomingLockonTimer	= 0f;
		private float	m_AimTimer			= 0f;
		private int		m_TargetRotAssistCount = 0;
		private bool	m_IsTargetRotAssist	= false;
		private BimParam m_ThrowBimParam	= null;
		private Vector3	m_ThrowForce		= Vector3.zero;
		private GameObject m_BimDummy		= null;

		private CharacterCore m_RescuerTarget = null;
		private int		m_ConvertMachineId	= -1;
		private bool	m_IsConverted		= false;
		private uint	m_IndicationSearch	= 0;

		private ChrBehaviour m_ChrBehaviour = new ChrBehaviour();
		private Vector3 m_DeferredMoveVel = Vector3.zero;

		/// <summary>Extra velocity for this frame's root motion (gimmicks push the character).</summary>
		public Vector3 DeferredMoveVel { set { m_DeferredMoveVel = value; } get { return m_DeferredMoveVel; } }

		public BimCtrl GetBimCtrl { get { return m_BimCtrl; } }
		public SynthMatCtrl GetSynthMatCtrl { get { return m_SynthMatCtrl; } }
		public ChrModelCtrl GetModelCtrl { get { return m_ModelCtrl; } }
		public ScoreCtrl scoreCtrl { get { return m_ScoreCtrl; } }

		public bool IsChrInit { get { return m_IsChrInit; } }
		public bool IsChrInitMove { get { return m_IsChrInitMove; } }

		/// <summary>The player's game user id.</summary>
		public string UserId { get { return m_UserId; } }
		public int UserLevel { get { return m_UserLevel; } }
		/// <summary>The player's stage progress.</summary>
		public int UserStage { get { return m_UserStage; } }
		/// <summary>The deck the character fights with.</summary>
		public int UserDeckId { get { return m_UserDeckId; } }

		public float AimHSpeed { get { return m_AimHSpeed; } }
		public float AimCorrectTiltDist { get { return m_AimCorrectTiltDist; } }

		public ChrTarget AimTarget { get { return m_AimTarget; } }
		public ChrTarget AttackTarget { get { return m_AttackTarget; } }
		public ChrTarget PerfectAimTarget { get { return m_PerfectAimTarget; } }
		public ChrTarget HomingLockonTarget { get { return m_HomingLockonTarget; } }
		public ChrTarget LockonTarget { get { return m_LockonTarget; } }
		/// <summary>Characters in the lock-on range.</summary>
		public List<int> TargetIdList { get { return m_TargetIdList; } }
		/// <summary>The locked target, else the aimed one.</summary>
		public CharacterCore CurrentTargetChr
		{
			get { return null != m_HomingLockonTarget.Target ? m_HomingLockonTarget.Target : m_AimTarget.Target; }
		}

		/// <summary>Seconds the homing lock has been held on its target.</summary>
		public float HomingLockonTimer { get { return m_HomingLockonTimer; } }
		/// <summary>Seconds a homing lock takes.</summary>
		public float HomingLockonEnd { get { return m_HomingLockonEnd; } }

		/// <summary>The downed team member this character is rescuing.</summary>
		public CharacterCore RescuerTarget { get { return m_RescuerTarget; } }

		/// <summary>The convert machine the character stands at; -1 for none.</summary>
		public int ConvertMachineId { get { return m_ConvertMachineId; } set { m_ConvertMachineId = value; } }
		/// <summary>The chips were converted at the current machine.</summary>
		public bool IsConverted { get { return m_IsConverted; } set { m_IsConverted = value; } }
		/// <summary>The character converts c-data into chips: it stands at a convert machine and holds c-data.</summary>
		public bool IsConvertChip { get { return -1 != m_ConvertMachineId && null != m_ScoreCtrl && 0 < m_ScoreCtrl.m_Info.DataGauge; } }

		/// <summary>Search indications: 1 an enemy searched, 2 searched by an enemy.</summary>
		public uint IndicationSearch { get { return m_IndicationSearch; } set { m_IndicationSearch = value; } }
		/// <summary>The radar is in use (an aim with the scope).</summary>
		public bool IsUsingRadar { get { return Utility.tstFLAG(m_AnmF, ChrDefine.ANMF.SCOPE); } }

		//==============================================================
		// Unity
		//==============================================================

		protected override void Start()
		{
			m_BimCtrl = GetComponent<BimCtrl>();
			if (null == m_BimCtrl)
			{
				m_BimCtrl = gameObject.AddComponent<BimCtrl>();
			}
			m_BimCtrl.SetOwner(this);
			m_BimCtrl.SetResBimParam(new LocalParamGetter<BimParam>());
			m_BimCtrl.Init();
			m_SynthMatCtrl = GetComponent<SynthMatCtrl>();
			if (null == m_SynthMatCtrl)
			{
				m_SynthMatCtrl = gameObject.AddComponent<SynthMatCtrl>();
			}
			m_SynthMatCtrl.SetOwner(this);
			m_ScoreCtrl = GetComponent<ScoreCtrl>();
			if (null == m_ScoreCtrl)
			{
				m_ScoreCtrl = gameObject.AddComponent<ScoreCtrl>();
			}
			m_ModelCtrl = GetComponentInChildren<ChrModelCtrl>();
			base.Start();
			this.Behaviour = m_ChrBehaviour;
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			m_AttackTarget.CheckDead(true);
			if (!m_IsChrInit)
			{
				return;
			}
			UpdateLockon();
			UpdateCollision();
		}

		//==============================================================
		// setup
		//==============================================================

		/// <summary>
		/// The user data the character is built from, as PUNManager sends it: "User", team/appearance
		/// string, skill ids per deck, game user id, level, stage progress, voice id.
		/// </summary>
		public void SetChrTemplate(object[] data)
		{
			if (null == data || data.Length < 7)
			{
				return;
			}
			m_SkillIds = data[2] as string[][] ?? new string[0][];
			m_UserId = data[3] as string ?? string.Empty;
			m_UserLevel = (int)data[4];
			m_UserStage = (int)data[5];
			VoiceId = data[6] as string ?? string.Empty;
			ChrName = m_UserId;
		}

		/// <summary>Name under which the model is kept after the battle (ChrDefine.SAVED_MAIN for the own one).</summary>
		public void SetSavedGoName(string name)
		{
			m_SavedGoName = name;
		}

		protected override void OnSetup()
		{
			// The model parts are built by ChrModelCtrl, which then sends OnModelSetupEnd; without
			// one the character is set up at once.
			if (null != m_ModelCtrl && m_ModelCtrl.IsLoadingParts())
			{
				return;
			}
			ExecuteEvents.Execute<IChrModelSetupMessage>(this.gameObject, null, (y, x) => y.OnModelSetupPreEnd());
			ExecuteEvents.Execute<IChrModelSetupMessage>(this.gameObject, null, (y, x) => y.OnModelSetupEnd());
		}

		public void OnModelSetupPreEnd()
		{
		}

		public void OnModelSetupEnd()
		{
			if (m_IsChrInit)
			{
				return;
			}
			Anmt.enabled = true;
			Initialize();
			Anmt.Play("Idle");
			this.ChrControl.enabled = true;
			SetupCollision();
			m_IsChrInit = true;
			m_IsChrInitMove = false;
		}

		private void SetupCollision()
		{
			const float ChrAtkR = 0.5f;
			const float ChrDmgR = 0.6f;
			m_ColAtkList = new List<AppCollision.GeomSphere>();
			AddCollisionSphere(m_ColAtkList, HumanBodyBones.RightHand, ChrAtkR, Vector3.zero);
			m_ColDmgList = new List<AppCollision.GeomSphere>();
			AddCollisionSphere(m_ColDmgList, HumanBodyBones.Hips, ChrDmgR, Vector3.zero);
			AddCollisionSphere(m_ColDmgList, HumanBodyBones.Head, ChrDmgR, Vector3.zero);
		}

		/// <summary>First move after the setup: invincible for a moment, idle, and the loading screen ends for the own character.</summary>
		private void SetupMove()
		{
			SET_NDMGTIMER(GetBattleParam().awakeNDamageTime);
			AnimReq(AnimBase.eANIMNO.IDLE);
			if (LocalSystem<CharacterManager>.Instance.IsMainChr(this.gameObject) && null != LocalSystem<Scene.NowLoading>.Instance)
			{
				LocalSystem<Scene.NowLoading>.Instance.EndLoading();
			}
			m_IsChrInitMove = true;
		}

		/// <summary>
		/// Start of the battle: placed at the spawn point with full life and stamina, the deck's skills
		/// set and every record cleared.
		/// </summary>
		public void StartReset(int deckId, Vector3 pos, float rotY)
		{
			CallRPC("StartResetRPC", PhotonTargets.All, deckId, pos, rotY);
		}

		[PunRPC]
		private void StartResetRPC(int deckId, Vector3 pos, float rotY)
		{
			m_UserDeckId = deckId;
			string[] skills = (0 <= deckId && deckId < m_SkillIds.Length) ? m_SkillIds[deckId] : new string[0];
			SetSkills(skills);
			ResetAt(pos, rotY);
			if (null != m_ScoreCtrl)
			{
				m_ScoreCtrl.m_Info.Init();
			}
		}

		/// <summary>The tutorial's start of a step: placed at pos with full life and stamina; the score (c-data, chips) stays.</summary>
		public void TutorialCharaReset(Vector3 pos, float rotY)
		{
			ResetAt(pos, rotY);
		}

		/// <summary>The tutorial's skills ("skill index|skill unit index" each).</summary>
		public void TutorialSkillSet(string[] skills)
		{
			SetSkills(skills);
		}

		private void SetSkills(string[] skills)
		{
			m_ActiveSkillCtrl.SetSkills(skills);
			m_LPassiveSkillCtrl.SetSkills(skills);
			m_BimSkillCtrl.SetSkills(skills);
		}

		private void ResetAt(Vector3 pos, float rotY)
		{
			this.transform.position = pos;
			this.transform.rotation = Quaternion.Euler(new Vector3(0f, rotY, 0f));
			Status.InitLife(ParamBase.LifeMax);
			Status.InitStamina(ParamBase.StaminaMax);
			base.ExecRecovery();
			BattleRecord.Reset();
			// Effects are cleared first; the passive skills then put theirs on again.
			m_EffectiveCtrl.FirstReset();
			m_TriggerCtrl.FirstReset();
			m_ResidentEftCtrl.FirstReset();
			m_ActiveSkillCtrl.FirstReset();
			m_LPassiveSkillCtrl.FirstReset();
			if (null != Anmt)
			{
				Anmt.Play("Idle");
			}
		}

		//==============================================================
		// move
		//==============================================================

		/// <summary>One frame of the player's (or AI's) input: the behaviour (a move marks the character's first move), then the main update and the animator.</summary>
		public void Move(ChrBehaviour chrBehav)
		{
			if (!m_IsChrInit)
			{
				return;
			}
			if (!m_IsChrInitMove)
			{
				SetupMove();
			}
			m_DeferredMoveVel = Vector3.zero;
			if (Vector3.zero != chrBehav.m_Move)
			{
				Utility.orFLAG(ref m_ChrF, ChrDefine.CHRF.FIRST_MOVE);
			}
			CalcFowardTurnAmount(chrBehav.m_Move, out chrBehav.m_ForwardAmount, out chrBehav.m_TurnAmount);
			m_ChrBehaviour.Copy(chrBehav);
			this.Behaviour = m_ChrBehaviour;
			UpdateMain();
			if (null != LocalSystem<ItemManager>.Instance)
			{
				LocalSystem<ItemManager>.Instance.CheckGetItem(this);
			}
			Anmt.SetFloat(ChrDefine.APROP.Forward, Mathf.Clamp01(chrBehav.m_ForwardAmount));
			Anmt.SetFloat(ChrDefine.APROP.Turn, chrBehav.m_TurnAmount);
			Anmt.SetFloat(ChrDefine.APROP.Moving, chrBehav.m_Move.magnitude);
		}

		void OnAnimatorMove()
		{
			if (!m_IsChrInit || Time.deltaTime < 0.0001f)
			{
				return;
			}
			Vector3 vec = Anmt.deltaPosition * ParamCurrent.MoveRate * m_DmgMoveRate / Time.deltaTime + this.DeferredMoveVel;
			Quaternion qua = Quaternion.Euler(0f, Anmt.deltaRotation.eulerAngles.y + DeferredRotatY, 0f);
			this.UpdateMove(vec, qua);
		}

		/// <summary>Standing: the action buttons start their actions; jump, crouch and moving are the base class's.</summary>
		protected override void OnActionStateStandard(ref AnimBase.eANIMNO nAnmNo)
		{
			if (!IsBattle())
			{
				return;
			}
			ChrBehaviour behav = m_ChrBehaviour;
			if (behav.m_Escape)
			{
				nAnmNo = AnimBase.eANIMNO.ESCAPE;
			}
			else if (behav.m_NearAttack)
			{
				nAnmNo = AnimBase.eANIMNO.NEARATTACK;
			}
			else if (behav.m_NearThrow && null != m_BimCtrl && null != m_BimCtrl.GetCurrentBimParam())
			{
				nAnmNo = AnimBase.eANIMNO.NEARTHROW;
			}
			else if (behav.m_ThrowDown && null != m_BimCtrl && null != m_BimCtrl.GetCurrentBimParam())
			{
				nAnmNo = AnimBase.eANIMNO.AIM;
			}
			else if (behav.m_GetReliefGoods && !string.IsNullOrEmpty(GettingGoodsId))
			{
				nAnmNo = AnimBase.eANIMNO.GOODS_GET_READY;
			}
			else if (behav.m_Synthesize)
			{
				nAnmNo = AnimBase.eANIMNO.SYNTHESIZE;
			}
			else if (null != FindRescuerTarget())
			{
				m_RescuerTarget = FindRescuerTarget();
				nAnmNo = AnimBase.eANIMNO.RESCUER;
			}
			UseSkills(behav);
		}

		protected override void OnActionStateAction(ref AnimBase.eANIMNO nAnmNo)
		{
			if (!IsBattle())
			{
				return;
			}
			// Aiming with a bullet in hand: letting go of the throw button throws it.
			if (AnimBase.eANIMNO.AIM == CurrentAnimNo && !m_ChrBehaviour.m_Throw && null != m_ThrowBimParam)
			{
				nAnmNo = AnimBase.eANIMNO.THROW;
			}
			UseSkills(m_ChrBehaviour);
		}

		private void UseSkills(ChrBehaviour behav)
		{
			bool[] buttons = new bool[] { behav.m_Skill1, behav.m_Skill2, behav.m_Skill3, behav.m_Skill4 };
			for (int i = 0; i < buttons.Length; i++)
			{
				if (buttons[i])
				{
					m_ActiveSkillCtrl.Use(i);
				}
			}
		}

		//==============================================================
		// aim / throw
		//==============================================================

		/// <summary>Aim starts: the camera turns to the aim.</summary>
		public void ReqAimCamInit()
		{
			Utility.orFLAG(ref m_ChrF, ChrDefine.CHRF.REQ_AIM_CAM_INIT);
			m_AimTimer = 0f;
		}

		public void ResetTargetRotAssistCount()
		{
			m_TargetRotAssistCount = 0;
			m_IsTargetRotAssist = true;
		}

		/// <summary>The turn toward the target stops (the player turned the camera).</summary>
		public void ReqTargetRotAssistCancel()
		{
			m_IsTargetRotAssist = false;
		}

		/// <summary>The aim snaps no more to the perfect target.</summary>
		public void ForcePerfectTargetRotAssistEnd()
		{
			m_PerfectAimTarget.ClearTarget();
			m_TargetRotAssistCount++;
		}

		public void UpdateAimTimerCount()
		{
			m_AimTimer += DeltaTime;
		}

		/// <summary>The aim was held too long.</summary>
		public bool IsAimTimerCountLimit()
		{
			return m_AimTimer >= m_AimTimeLimit;
		}

		/// <summary>Takes the current bullet in hand for a throw (shown as the dummy in the hand).</summary>
		public void CreateGranade()
		{
			m_ThrowBimParam = null != m_BimCtrl ? m_BimCtrl.GetCurrentBimParam() : null;
			Utility.orFLAG(ref m_PrgF, ChrDefine.PRGF.GRANADE_CREATE);
			if (null != m_ThrowBimParam && null == m_BimDummy)
			{
				m_BimDummy = m_BimCtrl.CreateDummy(HumanBodyBones.RightHand, Vector3.zero, Vector3.zero, m_ThrowBimParam);
			}
		}

		/// <summary>The throw is called off: the bullet goes back.</summary>
		public void CancelGranade()
		{
			m_ThrowBimParam = null;
			Utility.clrFLAG(ref m_PrgF, ChrDefine.PRGF.GRANADE_CREATE);
			SetActiveBimDummy(false, true);
		}

		/// <summary>The force for the throw: toward the aim target (or straight ahead), by the throw rate.</summary>
		public void CalcBimThrow()
		{
			Vector3 dir = this.transform.forward;
			CharacterCore target = CurrentTargetChr;
			if (null != target)
			{
				Vector3 dif = target.Position - GetThrowPosition();
				if (0f < Vector3.Dot(dir, dif.normalized))
				{
					dir = dif.normalized;
				}
			}
			float rate = 1.0f;
			if (Utility.tstFLAG(ParamCurrent.SklF, 1024u))
			{
				rate *= GetBattleParam().gravityThrowPower;
			}
			m_ThrowForce = (dir + Vector3.up * 0.3f).normalized * THROW_FORCE_SCALE * rate;
		}

		/// <summary>Throws the bullet in hand: one is used from the pouch and flies with the computed force.</summary>
		public void ThrowGranade()
		{
			if (null == m_BimCtrl || null == m_ThrowBimParam)
			{
				return;
			}
			CalcBimThrow();
			ThrowBim(m_ThrowForce);
		}

		/// <summary>Throws the current bullet at the feet of the one in front.</summary>
		public void NearThrowGranade()
		{
			if (null == m_BimCtrl || null == m_ThrowBimParam)
			{
				return;
			}
			ThrowBim(this.transform.forward * THROW_FORCE_SCALE * 0.3f);
		}

		private void ThrowBim(Vector3 force)
		{
			BimParam param = m_BimCtrl.ConsumeBim();
			if (null == param)
			{
				return;
			}
			ChrTarget target = null != m_HomingLockonTarget.Target ? m_HomingLockonTarget : m_AimTarget;
			m_BimCtrl.CreateAndThrowOnNet(GetThrowPosition(), force, param.index, UniqueId, target.TargetId);
			m_ThrowBimParam = null;
			Utility.clrFLAG(ref m_PrgF, ChrDefine.PRGF.GRANADE_CREATE);
			SetActiveBimDummy(false, true);
		}

		private Vector3 GetThrowPosition()
		{
			Transform hand = GetBoneTransform(HumanBodyBones.RightHand);
			return null != hand ? hand.position : this.transform.position + Vector3.up * 1.5f;
		}

		/// <summary>Where the current throw would land (straight flight, one second).</summary>
		public Vector3 GetThrowLandingPos()
		{
			CalcBimThrow();
			Vector3 pos = GetThrowPosition();
			Vector3 vel = m_ThrowForce / THROW_FORCE_SCALE * 10f;
			RaycastHit hit;
			if (Physics.Raycast(pos, vel.normalized, out hit, vel.magnitude, ObjectLayerMask.Map))
			{
				return hit.point;
			}
			return pos + vel + BimGravity * 0.5f;
		}

		/// <summary>The aim line is shown: aiming with a bullet in hand.</summary>
		public bool IsDrawAimThrowLine()
		{
			return Utility.tstFLAG(m_AnmF, ChrDefine.ANMF.AIM) && null != m_ThrowBimParam;
		}

		/// <summary>Shows or hides the bullet held in the hand; destroy removes it.</summary>
		public void SetActiveBimDummy(bool active, bool destroy)
		{
			if (null == m_BimDummy)
			{
				return;
			}
			if (!active && destroy)
			{
				Destroy(m_BimDummy);
				m_BimDummy = null;
				return;
			}
			m_BimDummy.SetActive(active);
		}

		/// <summary>Ends a close-combat bullet.</summary>
		public void CloseBim()
		{
			Utility.clrFLAG(ref m_PrgF, ChrDefine.PRGF.CLOSEBIM);
		}

		//==============================================================
		// lock-on
		//==============================================================

		/// <summary>
		/// Gathers the enemies in lock-on range; the aimed one is locked after HomingLockonEnd seconds
		/// of aiming at it.
		/// </summary>
		private void UpdateLockon()
		{
			m_TargetIdList.Clear();
			CharacterManager mgr = LocalSystem<CharacterManager>.Instance;
			if (null == mgr)
			{
				return;
			}
			for (int i = 0; i < mgr.Characters.Count; i++)
			{
				CharacterCore chr = mgr.Characters[i];
				if (null == chr || chr == this || chr.TeamId == TeamId)
				{
					continue;
				}
				if (Vector3.Distance(chr.Position, Position) <= m_LockonRange)
				{
					m_TargetIdList.Add(chr.UniqueId);
				}
			}
			if (Utility.tstFLAG(m_AnmF, ChrDefine.ANMF.AIM) && null != m_AimTarget.Target && m_TargetIdList.Contains(m_AimTarget.TargetId))
			{
				m_HomingLockonTimer += DeltaTime;
				if (m_HomingLockonTimer >= m_HomingLockonEnd)
				{
					m_HomingLockonTarget.SetTarget(m_AimTarget.Target);
				}
			}
			else if (null == m_HomingLockonTarget.Target)
			{
				m_HomingLockonTimer = 0f;
			}
		}

		/// <summary>How far the homing lock has come, 0..1.</summary>
		public float GetHomingLockonProgress()
		{
			return 0f < m_HomingLockonEnd ? Mathf.Clamp01(m_HomingLockonTimer / m_HomingLockonEnd) : 1f;
		}

		public void ReleaseHomingLockon()
		{
			m_HomingLockonTarget.ClearTarget();
			m_HomingLockonTimer = 0f;
		}

		public void ReleaseSpotLockon()
		{
			m_LockonTarget.ClearTarget();
		}

		//==============================================================
		// rescue
		//==============================================================

		/// <summary>A downed team member within the rescue radius.</summary>
		private CharacterCore FindRescuerTarget()
		{
			CharacterManager mgr = LocalSystem<CharacterManager>.Instance;
			if (null == mgr)
			{
				return null;
			}
			for (int i = 0; i < mgr.Characters.Count; i++)
			{
				CharacterCore chr = mgr.Characters[i];
				if (null == chr || chr == this || chr.TeamId != TeamId)
				{
					continue;
				}
				if (Vector3.Distance(chr.Position, Position) <= RESCUER_RADIUS && chr.IsRescuerOK(this))
				{
					return chr;
				}
			}
			return null;
		}

		/// <summary>Turns toward the one rescued; true once facing it.</summary>
		public bool RevisionRescuer()
		{
			if (null == m_RescuerTarget)
			{
				return false;
			}
			Vector3 dir = m_RescuerTarget.Position - Position;
			dir.y = 0f;
			if (dir.sqrMagnitude < 0.0001f)
			{
				return true;
			}
			Quaternion to = Quaternion.LookRotation(dir);
			float angle = Quaternion.Angle(transform.rotation, to);
			transform.rotation = Quaternion.Slerp(transform.rotation, to, 0f < angle ? 360f * DeltaTime / angle : 1f);
			return Quaternion.Angle(transform.rotation, to) < 5f;
		}

		/// <summary>The rescue is done: the one rescued recovers.</summary>
		public void ExecRescuer()
		{
			if (null != m_RescuerTarget)
			{
				m_RescuerTarget.ExecRecovery();
			}
			m_RescuerTarget = null;
		}

		public void CancelRescuer()
		{
			m_RescuerTarget = null;
		}

		//==============================================================
		// push capsule
		//==============================================================

		/// <summary>The low push capsule for crouch and dodge.</summary>
		public void SetCrouchPushCalsule()
		{
			if (null == ChrControl)
			{
				return;
			}
			ChrControl.height = OrgCapsuleHeight * 0.5f;
			ChrControl.center = new Vector3(OrgCapsuleCenter.x, OrgCapsuleCenter.y * 0.5f, OrgCapsuleCenter.z);
		}

		//==============================================================
		// death
		//==============================================================

		protected override void OnExecDead(CharacterCore attackChr = null, BimParam bimParam = null)
		{
			if (null != m_ScoreCtrl)
			{
				m_ScoreCtrl.AddDeath(null != attackChr ? attackChr.UniqueId : -1);
			}
			if (null != attackChr && attackChr != this)
			{
				Character killer = attackChr as Character;
				if (null != killer && null != killer.scoreCtrl && LocalSystem<CharacterManager>.Instance.IsMainChr(attackChr.gameObject))
				{
					killer.scoreCtrl.AddKillPoint(UniqueId, transform.position);
				}
				// The tutorial's mannequin killed by the player.
				if (null != killer && LocalSystem<GameFlowManager>.Instance.IsTutorial() && LocalSystem<CharacterManager>.Instance.IsMainChr(attackChr.gameObject))
				{
					LocalSystem<BattleTutorialManager>.Instance.IsKillEnemy = true;
				}
			}
			CancelGranade();
			GetTriggerCtrl.SetTrg(SkillDefine.Trigger.ON_DIE);
			AnimReq(AnimBase.eANIMNO.DEAD);
		}
	}
}
