/*
 * Drives one humanoid character in a Unity scene: choosing its animation each frame, trading hits
 * with other characters, tracking falls, life, stamina and skill parameters, and mirroring its
 * state across the network. The per-frame pass in UpdateMain ticks timers, detects landing, then
 * picks the next animation by testing eight uint bit-flag words (m_ChrF, m_AnmF, m_PrgF, m_NotF
 * and the rest) through a fixed priority chain, and AnimReq creates the chosen animation class by
 * name through reflection. A hit flows from OnRegistHitNode to OnAtkExec on the attacker, which
 * fills one shared AttackWork and passes it to the defender's OnHitExec and then OnDamageExec. The
 * flags those handlers write are read by the defender's next animation pass. Online, the owning
 * client computes state and sends it through NetChara, while remote copies read the owner's values
 * back instead of simulating them. Start must run before Initialize, and OnSetup waits until the
 * ResourceManager reports it is initialized.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using UnityEngine.EventSystems;
using AppDebug;

namespace App
{
    /// <summary>
    /// Unity adds a CharacterController, a CharacterMove and an Animator when this component is
    /// added, so the GetComponent calls in Start can find all three.
    /// </summary>
    [RequireComponent(typeof(CharacterController))]
	[RequireComponent(typeof(CharacterMove))]
    [RequireComponent(typeof(Animator))]
	public abstract class CharacterCore : MonoBehaviour , IEventSystemHandler, IHitMessage
	{
		//======================================================================
		// キャラクター定数
		//======================================================================
		public	const	float	DefaultHokan		= 0.2f;		//デフォルト補完時間
		
		//======================================================================
		// キャラクター敵対処理
		//======================================================================
		//--------------------------------------------------------------------------
		//アクション種別
		public  enum	eActionState
		{
			/// <summary>
			/// AnmUpdateCondition resets the state to NONE every frame. AnmUpdateAction then raises
			/// it to STANDARD, ACTION or OTHER, and the value picks which of the three virtual
			/// OnActionState hooks runs.
			/// </summary>
			NONE,
			ACTION,
			STANDARD,
			OTHER,
		}

		//死因
		public enum eCauseOfDeath
		{
			/// <summary>
			/// The explicit values matter because KillDeathMessageRPC receives the cause as a plain
			/// int and casts it back. Suicide and Fall produce the same message.
			/// </summary>
			Kill	= 0,
			Suicide	= 1,
			Fall	= 2,
		}

		/// <summary>
		/// Only AnmUpdateCondition and AnmUpdateAction write this field. Outside code reads it
		/// through ActionState to see which hook category was chosen this frame.
		/// </summary>
		private eActionState	m_ActionState;
		public eActionState ActionState{get{return m_ActionState;}}

		//====================================================
		//==キャラクタープロパティ[インスペクタで扱う為public] =
		//====================================================
		//==システム情報 ====================================
		[NonSerializedAttribute ]
		public	AnimBase		m_CurrentAnim;							//現在アニメ情報

		//==ステータス情報 ==================================
		[NonSerializedAttribute ]
		[HideInInspectorAttribute]
		public	uint			m_ChrF;									//ステータス情報：状態管理128bits(PRG以外で動作変更が発生しないもの)
		/// <summary>
		/// Like the other flag words, this one is read and changed only through the Utility
		/// tstFLAG/orFLAG/clrFLAG/setFLAG helpers. AnmInit passes it to clrFLAG on every animation
		/// switch, and on remote copies NetGetStateFlags overwrites it with the owner's value.
		/// </summary>
		[NonSerializedAttribute ]
		[HideInInspectorAttribute]
		public	uint			m_AnmF;									//ステータス情報：アニメ再生128bits
		/// <summary>
		/// Other characters write this word too. OnDamageExec applies AttackWork.m_PrgF to the
		/// attacker's copy and AttackWork.m_PrgFT to the defender's own copy, so bits can appear
		/// here without this character setting them itself.
		/// </summary>
		[NonSerializedAttribute ]
		[HideInInspectorAttribute]
		public	uint			m_PrgF;									//ステータス情報：進行状態128bits
		/// <summary>
		/// Bits here mostly restrict behaviour. For example, 0x4 makes IsDamagable refuse hits,
		/// 0x4000 blocks AnmUpdateAction, and 0x18000 switches CharacterMove to forced movement.
		/// </summary>
		[NonSerializedAttribute ]
		[HideInInspectorAttribute]
		public	uint			m_NotF;									//ステータス情報：動作制限128bits
		[NonSerializedAttribute ]
		[HideInInspectorAttribute]
		public	uint			m_No2F;									//ステータス情報：サブCHR_F(PRG以外で動作に大きく影響が出るもの)
		/// <summary>
		/// Rewritten on each hit by OnDamageExec from the AttackWork flags that OnHitExec built.
		/// AnmUpdateDamage reads bits 0x2, 0x8, 0x100 and 0x2000 to choose between floating, down
		/// and directional damage animations.
		/// </summary>
		[NonSerializedAttribute ]
		[HideInInspectorAttribute]
		public	uint			m_DmgF;									//ステータス情報：ダメージ情報128bits
		[NonSerializedAttribute ]
		[HideInInspectorAttribute]
		public	uint			m_EtcF;									//ダメージ情報128bits
		[NonSerializedAttribute ]
		[HideInInspectorAttribute]
		public	uint			m_Et2F;									//ダメージ情報128bits
		
		/// <summary>
		/// These snapshots are taken at the top of AnmUpdateCondition, before that frame's bits are
		/// cleared, so the previous frame's animation and progress state stays readable after the
		/// clearing.
		/// </summary>
		[NonSerializedAttribute ]
		[HideInInspectorAttribute]
		public	uint			m_AnmFOld;								//フラグ情報
		[NonSerializedAttribute ]
		[HideInInspectorAttribute]
		public	uint			m_PrgFOld;								//フラグ情報
		
		/// <summary>
		/// Controls the landing animation in AnmUpdateTakeon. -1 plays TAKEON, -2 and -3 play
		/// nothing (-3 also sets anim bit 0x1 and clears 0x20), and any other value is cast to
		/// eANIMNO after an Enum.IsDefined check. AnmInit resets it to -1 on every switch.
		/// </summary>
		[NonSerializedAttribute ]
		public	int				m_AnmNoTakeon		= -1;				//着地アニメ指定
		[NonSerializedAttribute ]
		public	float			m_MotSpeed			= 1.0f;				//モーション速度
		/// <summary>
		/// Degrees from the +Z axis toward the attacker, computed in OnDamageExec as Atan2(x, z) ×
		/// Rad2Deg. For example, an attacker straight along +X gives 90, and one along -Z gives
		/// 180.
		/// </summary>
		[NonSerializedAttribute ]
		public	float			m_DmgDir;								//ダメージの発生方向
		/// <summary>
		/// Seconds of stiffness. SetDamageStiff loads it from AttackParam.stiffDamage,
		/// UpdateDmgStiff counts it down while m_StiffWait is DMG, and IsAnmWait's STIFFDMG case
		/// reports true while it stays above zero.
		/// </summary>
		[NonSerializedAttribute ]
		public	float			m_StiffDmg;								//被ダメージ硬直時間
		/// <summary>
		/// The ukemi and down timers are loaded and ticked the same way. The down timer runs only
		/// in the DOWN stiff state, and AnmUpdateDown picks a wake-up once it drops below 0.0001.
		/// </summary>
		[NonSerializedAttribute ]
		public float			m_StiffUkemi;							//ダメージ受身硬直時間
		[NonSerializedAttribute ]
		public float			m_StiffDown;							//ダウンダメージ硬直時間
		/// <summary>
		/// Accumulates only while anim bit 0x20000 is set; see CounterUpdate. AnmDamageRecover
		/// zeroes it together with the air time.
		/// </summary>
		[NonSerializedAttribute ]
		public float			m_DmgTime;								//ダメージ経過時間
		/// <summary>
		/// CounterUpdate latches this to true as soon as it sees progress bit 0x4. Air time then
		/// keeps accumulating for the rest of the damage, even after landing, until
		/// AnmDamageRecover clears it.
		/// </summary>
		bool					m_bDmgAir			= false;
		[NonSerializedAttribute ]
		public float			m_DmgAirTime;							//滞空ダメージ継続時間
		/// <summary>
		/// Seconds of invulnerability; IsDamagable refuses hits while it is above 0.0001. Only the
		/// owner counts it down, and online the owner sends it every frame so remote copies agree.
		/// </summary>
		[NonSerializedAttribute ]
		public float			m_NDmgTimer;							//被ダメージ無効時間
		/// <summary>
		/// AtkExecHit sets this on the target when the hit's damage flags include 0x2000.
		/// AnmExecAerial consumes it once, copying it into CharacterMove.m_YSpd, and then zeroes
		/// it.
		/// </summary>
		[NonSerializedAttribute ]
		public float			m_AirSpeed;								//エアー速度

		/// <summary>
		/// These two fields hold the highest and lowest heights of the current fall. ResetFallParam
		/// sets them to ±3.4e37 sentinels, so the first UpdateFallStart or UpdateFallEnd call
		/// always replaces the sentinel.
		/// </summary>
		private float			m_FallStart;							//落下開始高さ
		private float			m_FallEnd;								//落下終了高さ

		/// <summary>
		/// OnHitExec chooses this state from the attack's land or air setting, and AnmUpdateDamage
		/// maps it to a damage animation on the next frame.
		/// </summary>
		[NonSerializedAttribute ]
		public AttackCtrl.eDMGSTA	m_DmgSta;							//ダメージ状態

		//==ステータス収集用 ================================
		Dictionary<string , AnimBase>	m_AnmDic	= new Dictionary<string , AnimBase>();

		/// <summary>
		/// Names the stiffness timer that AnmUpdateDmgStiff ticks; NONE means no timer is ticked.
		/// SetDamageStiff writes only m_StiffWaitRes, so this field changes through
		/// CHRWAIT_SET_STIFFWATCH, through expiry, or through AnmDamageRecover.
		/// </summary>
		[NonSerializedAttribute ]
		public ChrDefine.eSTIFF		m_StiffWait		= ChrDefine.eSTIFF.NONE;//被ダメージ硬直状態
		[NonSerializedAttribute ]
		public ChrDefine.eSTIFF		m_StiffWaitRes	= ChrDefine.eSTIFF.NONE;//被ダメージ次硬直状態
		/// <summary>
		/// AtkExecHit copies this from the attack and multiplies it by the attacker's bim
		/// parameter. AnmDamageRecover resets it to 1.
		/// </summary>
		[NonSerializedAttribute ]
		public float				m_DmgMoveRate	= 1.0f;					//移動速度割合

		//==Exinspector 情報 ================================
		[SerializeField]
		protected	int					m_UniqueId		= 999;				//SinglePlay:1P=0,2P=1,3P=2,4P=3; ByonePlay:SinglePlay+100;

		/// <summary>
		/// Used as the collision group in UpdateCollision. AddDamage skips scoring for an attacker
		/// with the same team, and IsRescuerOK requires a matching team.
		/// </summary>
		[SerializeField]
		protected	int					m_TeamId		= -1;				//Chara Team Id

		[SerializeField]
		protected	string				m_ChrName		= "Default";		// キャラ名
		/// <summary>
		/// Passed to CharacterManager.AddCharacter in Initialize. It is not serialized, so it stays
		/// -1 unless FixedId is set before Initialize runs.
		/// </summary>
		protected	int					m_FixedId		= -1;				//キャラテーブルID 0~
		/// <summary>
		/// ReqVoice plays nothing while this is empty.
		/// </summary>
		[SerializeField]
		protected	string				m_VoiceId		= string.Empty;		// 使用ボイスID

		//====================================================
		//==キャラクター基本情報 =============================
		//====================================================
		public int UniqueId { get{return m_UniqueId;} set{m_UniqueId = value;} }
		public int TeamId { get{return m_TeamId;} set{m_TeamId = value;} }
		public string ChrName { get{return m_ChrName;} set{m_ChrName= value;} }
		public int FixedId { get{return m_FixedId;} set{m_FixedId = value;} }
		public string VoiceId { get{return m_VoiceId; } set{m_VoiceId = value;}}

		//==Status情報 ======================================
		private	ChrStatus			m_Status		= new ChrStatus();			//ステータス
		public ChrStatus Status { get{return m_Status;} }

		//==Param情報 =======================================
		private	ChrParam			m_ParamInit		= new ChrParam();			//初期設定
		/// <summary>
		/// Three parameter layers: Init, then Base (changed by passive skills per the field
		/// comments), then Current, which UpdateParam rebuilds every frame.
		/// </summary>
		public ChrParam ParamInit { get{return m_ParamInit;} }
		private	ChrParam			m_ParamBase		= new ChrParam();			//基本値：初期値からパッシブスキルによって変化する
		public ChrParam ParamBase { get{return m_ParamBase;} }
		/// <summary>
		/// UpdateParam copies m_ParamBase into this field every frame before the skill controllers
		/// apply their changes, so any value written here elsewhere lasts only until the next
		/// UpdateParam.
		/// </summary>
		private	ChrParam			m_ParamCurrent	= new ChrParam();			//現在値：基本値からアクティブスキルによって変化する
		public ChrParam ParamCurrent { get{return m_ParamCurrent;} }

		//==BattleRecord情報 =======================================
		private	ChrBattleRecord		m_BattleRecord	= new ChrBattleRecord();	//戦績
		public ChrBattleRecord	BattleRecord{ get{return m_BattleRecord;} }

		//==Transform情報 ==================================
		//==インスペクタで設定しない情報 ===================
		protected Vector3 m_PosOld = Vector3.zero;					//移動前の位置

		//====================================================
		//==公開プロパティ ===================================
		//====================================================
		private	bool	m_IsSetup;
		/// <summary>
		/// Set at the end of Initialize. It stops Initialize from running a second time, and
		/// UpdateParam does nothing until it is set. m_IsSetup above plays the same role for
		/// WaitSetup and OnSetup.
		/// </summary>
		private	bool	m_IsInitialized;
		public	bool	IsInitialized{ get{return m_IsInitialized;} }
		public	Vector3	Position
		{
			get
			{
				return transform.position;
			}
			set
			{
				transform.position = value;
			}
		}

		public	Quaternion	Rotation
		{
			get
			{
				return transform.rotation;
			}
			set
			{
				transform.rotation = value;
			}
		}

		/// <summary>
		/// Set in Start. It stays null until then, so the motion helpers and bone lookups that read
		/// it need Start to have run.
		/// </summary>
		private Animator m_Animator;
		public Animator Anmt{ get{return m_Animator;} }

		[SerializeField]
		protected	RuntimeAnimatorController	m_MaleAnmt;
		[SerializeField]
		protected	RuntimeAnimatorController	m_FemaleAnmt;

		private	CharacterMove		m_ChrMove		= null;
		public	CharacterMove		ChrMove			{ get{ return m_ChrMove;} }

		private	CharacterController	m_ChrControl	= null;
		public	CharacterController	ChrControl		{ get{ return m_ChrControl;} }

		/// <summary>
		/// Guards ResetOrgPushCapsule. Without this guard, a reset before SetupOrgPushCapsule would
		/// write the zero defaults into the CharacterController.
		/// </summary>
		private bool		m_IsSetupOrgPushCapsule;

		private float		m_OrgCapsuleHeight;
		public	float		OrgCapsuleHeight { get{return m_OrgCapsuleHeight; } }

		private float		m_OrgCapsuleRadius;
		public	float		OrgCapsuleRadius { get{return m_OrgCapsuleRadius; } }

		private Vector3		m_OrgCapsuleCenter;
		public	Vector3		OrgCapsuleCenter { get{return m_OrgCapsuleCenter; } }

		/// <summary>
		/// Default 1; only derived classes can change it through the protected setter.
		/// </summary>
		private	float		m_Height		= 1.0f;
		public	float		Height
		{
			get{ return m_Height; }
			protected set{ m_Height = value; }
		}

		/// <summary>
		/// IsStandAvailable reuses this ray and overwrites its origin and direction on every call.
		/// </summary>
		private Ray			m_CrouchRay		= new Ray();					//立ち上がり判定用

		//====================================================
		//==行動・移動 =======================================
		//====================================================
		private BehaviourBase			m_Behaviour;
		/// <summary>
		/// AnmUpdateIdle reads m_Move and AnmUpdateJump reads m_Jump from this object, and
		/// ApplyExtraTurnRotation reads its forward and turn amounts. It must be assigned before
		/// those run.
		/// </summary>
		public BehaviourBase			Behaviour{ get{return m_Behaviour; } set{m_Behaviour = value;} }

		/// <summary>
		/// バトル時のパラメータを取得
		/// </summary>
		/// <returns></returns>
		public BattleParam GetBattleParam()
		{
			// Null until Initialize loads the "cmn" entry. InitStatus, fall damage and
			// ExecRecovery all read it.
			return m_BattleParam;
		}

		//====================================================
		//==当たり判定 =======================================
		//====================================================
		//攻撃系当たり判定
		protected List<AppCollision.GeomSphere> m_ColAtkList = null;//常にポジションだけ毎フレーム更新で良い。他はモーションで流動

		//他キャラ・エネミーから戦われる当たり判定
		protected List<AppCollision.GeomSphere> m_ColDmgList = null;//モーションに合わせ、ボーンにアタッチ

		/// <summary>
		/// UpdateCollision reuses both infos every frame: it calls Init, refills the fields, and
		/// registers them again with CollisionManager.
		/// </summary>
		private CollisionInfo m_AtkColInfo = new CollisionInfo();
		private CollisionInfo m_DmgColInfo = new CollisionInfo();

		/// <summary>
		/// Distance in world units used by IsRescuerOK. A teammate 2.9 units away qualifies; one
		/// 3.1 units away does not.
		/// </summary>
		public static readonly float RESCUER_RADIUS = 3.0f; // レスキュー半径

		/// <summary>
		/// Created in Initialize; StartNearAttack reads the "btm_atk_9999" entry from it.
		/// </summary>
		protected LocalParamGetter<AttackParam> m_ResAtkParam = null;//通常攻撃アトリビュートパラメータ

		//攻撃判定管理
		protected	AttackCtrl			m_AtkCtrl		= new AttackCtrl();	//攻撃判定状態

		//==スタミナ情報 ====================================
		private	BattleParam			m_BattleParam	= null;				//通常バトルパラメータ
		/// <summary>
		/// Each controller receives its owner in Start. AnmInit resets its per-animation state, and
		/// ExecRecovery resets it fully.
		/// </summary>
		protected	StaminaCtrl			m_StaminaCtrl	= new StaminaCtrl();//スタミナ管理
		public ActiveSkillCtrl GetActSklCtrl{ get{return m_ActiveSkillCtrl; } }

		//==ステータス管理 ==================================
		protected	LifeCtrl			m_LifeCtrl		= new LifeCtrl();	//体力管理

		[ReadOnly][SerializeField]
		protected	ActiveSkillCtrl		m_ActiveSkillCtrl= new ActiveSkillCtrl();//アクティブスキル管理
		[ReadOnly][SerializeField]
		protected	LPassiveSkillCtrl	m_LPassiveSkillCtrl= new LPassiveSkillCtrl();//パッシブスキル管理
		public LPassiveSkillCtrl GetLPsvSklCtrl{ get{return m_LPassiveSkillCtrl; } }
		[ReadOnly][SerializeField]
		protected	BimSkillCtrl		m_BimSkillCtrl	= new BimSkillCtrl();//Bimスキル管理
		public BimSkillCtrl GetBimSkillCtrl{ get{return m_BimSkillCtrl; } }
		/// <summary>
		/// The trigger, effective and resident effect controllers need both SetOwner (in Start) and
		/// Init (in Initialize) before UpdateParam ticks them.
		/// </summary>
		protected	TriggerCtrl			m_TriggerCtrl	= new TriggerCtrl();//トリガーエフェクト管理
		public TriggerCtrl GetTriggerCtrl{ get{return m_TriggerCtrl; } }
		[ReadOnly][SerializeField]
		protected	EffectiveCtrl		m_EffectiveCtrl	= new EffectiveCtrl();//効果付きエフェクト管理
		public EffectiveCtrl GetEffectiveCtrl { get {return m_EffectiveCtrl;} }
		/// <summary>
		/// On the owner, UpdateParam clears EftF and rebuilds it each frame, and UpdateMain sends
		/// it. Remote copies take EftF from NetChara and only tick this controller.
		/// </summary>
		protected	ResidentEftCtrl		m_ResidentEftCtrl= new ResidentEftCtrl();//常駐エフェクト管理
		public	ResidentEftCtrl GetResidentEftCtrl { get {return m_ResidentEftCtrl;} }

		protected LocalParamGetter<SkillParam> m_ResSkillParam = null;
		protected LocalParamGetter<ConditionParam> m_ResCondParam = null;
        private SoundCtrl m_SoundCtrl;
        public SoundCtrl GetSoundCtrl { get { return m_SoundCtrl; } }

		/// <summary>
		/// Zero or negative means no gimmick; CurrentGimmick then returns null without asking
		/// GimmickManager. Remote copies take the id from NetChara in AnmUpdateCheckNonSelf.
		/// </summary>
		private int m_CurrentGimmickId = 0;
		public GimmickBase CurrentGimmick
		{
			get
			{
				if (m_CurrentGimmickId <= 0)
				{
					return null;
				}
				return LocalSystem<GimmickManager>.Instance.GetGimmick(m_CurrentGimmickId);
			}
		}
		public int CurrentGimmickId{ get{ return m_CurrentGimmickId; } }

		public void ClearCurrentGimmick()
		{
			m_CurrentGimmickId = 0;
		}

		public void SetCurrentGimmick(int id)
		{
			m_CurrentGimmickId = id;
		}

		/// <summary>
		/// On remote copies, AnmUpdateCheckNonSelf overwrites this every frame with the owner's
		/// value.
		/// </summary>
		protected string m_GettingGoodsId = string.Empty;
		public string GettingGoodsId
		{
			get
			{
				return m_GettingGoodsId;
			}

			set
			{
				m_GettingGoodsId = value;
			}
		}

		/// <summary>
		/// UpdateGroundAttr refreshes this value, sampling with a 2.0 range at Position. When no
		/// StageScene instance exists, the old value is kept.
		/// </summary>
		private GroundAttr.eType m_GroundAttr;
		public GroundAttr.eType GetGroundAttr { get{ return m_GroundAttr; } }

		/// <summary>
		/// Looked up in Start. It stays null when the object has no SpecialMatCtrl.
		/// </summary>
		private SpecialMatCtrl m_SpecialMatCtrl;//床吸着のコントローラー
		public SpecialMatCtrl GetSpecialMatCtrl{ get{return m_SpecialMatCtrl; } }

		[ReadOnly][SerializeField]
		private DetectionCtrl m_DetectCtrl = new DetectionCtrl();
		public DetectionCtrl GetDetectCtrl { get {return m_DetectCtrl;} }

		private KillerStateCtrl m_KillerStateCtrl = new KillerStateCtrl();
		public KillerStateCtrl GetKillerStateCtrl { get {return m_KillerStateCtrl;} }

		private InvisibleCtrl m_InvisibleCtrl = new InvisibleCtrl();
		public InvisibleCtrl GetInvisibleCtrl { get {return m_InvisibleCtrl;} }

		private HideStateCtrl m_HideStateCtrl = new HideStateCtrl();
		public HideStateCtrl GetHideStateCtrl { get {return m_HideStateCtrl;} }

		/// <summary>
		/// When assigned, UpdateNaviMesh pushes the transform position into nextPosition after each
		/// move, so the agent follows the movement that CharacterMove performs.
		/// </summary>
		private UnityEngine.NavMeshAgent m_NavMeshAgent = null;
		public UnityEngine.NavMeshAgent NavAgent{ get{return m_NavMeshAgent;} set{m_NavMeshAgent = value;} }

		private DitherFadeAnm m_DitherFadeAnm = null;
		public DitherFadeAnm GetDitherFadeAnm { get {return m_DitherFadeAnm;} }

		/// <summary>
		/// IsHide sampled in LateUpdate, after this frame's hide state has been updated.
		/// </summary>
		protected bool m_IsOldHide = false;

		/// <summary>
		/// Objects this character destroys in OnDestroy. AddAttachGo keeps the entries unique, and
		/// LateUpdate drops entries whose objects are already destroyed.
		/// </summary>
		private List<GameObject> m_AttachGoList = new List<GameObject>();

		/// <summary>
		/// ApplyExtraTurnRotation adds yaw here instead of rotating the transform directly.
		/// UpdateMain zeroes it at the start of each update.
		/// </summary>
		private float m_DeferredRotatY = 0;
		public float DeferredRotatY { get{ return m_DeferredRotatY; } set{ m_DeferredRotatY = value; } }

		/// <summary>
		/// Looked up in SetUpNetWork. When no NetChara is present, IsOnline reports offline.
		/// </summary>
		protected	NetChara	m_Net = null;
		public Vector3 BimGravity { get{ return m_BimGravity;} }

		/// <summary>
		/// In Start, each status, parameter and record object adds its values to this list.
		/// CheckIllegal scans the list every LateUpdate.
		/// </summary>
		protected	List<Utility.ISecureValue>	m_IllegalCheckList	= new List<Utility.ISecureValue>();	// 不正改ざん検知対象の基礎的な値のリスト

		protected	Vector3		m_BimGravity = new Vector3( 0 , -9.8f );

		/// <summary>
		/// When this is null, IsMine treats the character as locally owned.
		/// </summary>
		protected	PhotonView			m_PhotonView = null;
		protected	ObjectTransformSync m_TransformSync = null;

		/// <summary>
		/// ApplyExtraTurnRotation lerps between the stationary and moving speeds (degrees per
		/// second) by the behaviour's forward amount. For example, forward 0.5 gives 180 + (360 −
		/// 180) × 0.5 = 270.
		/// </summary>
		[TooltipAttribute("追加回転値：大")]
		[SerializeField]
		float m_MovingTurnSpeed = 360;

		[TooltipAttribute("追加回転値：小")]
		[SerializeField]
		float m_StationaryTurnSpeed = 180;

		/// <summary>
		/// AnimNoとアニメーション名を入れて返す
		/// </summary>
		/// <returns>Key:AnimNo</returns>
		public virtual Dictionary<AnimBase.eANIMNO , string > GetAnmOverride()
		{
			// The base returns no overrides, so AnimReq uses the enum name itself as the class
			// name. A subclass can return a map that substitutes other names for chosen numbers.
			return null;
		}
	   
		//--------------------------------------------------------
		//--------------------------------------------------------
		protected virtual void OnActionStateAction( ref AnimBase.eANIMNO nAnmNo ){ }

		/// <summary>
		/// Each hook receives the animation number by ref, starting at NONE. Whatever the hook
		/// leaves there is what AnmUpdateAction returns to the priority chain.
		/// </summary>
		protected virtual void OnActionStateStandard( ref AnimBase.eANIMNO nAnmNo ){ }

		protected virtual void OnActionStateOther( ref AnimBase.eANIMNO nAnmNo ){ }

		protected virtual void ReqGroundEft( ChrDefine.eGroundEftType type , Transform trans ){ }

		protected virtual void ReqDamageEft( DamegeInfo info ){ }

		/// <summary>
		/// Called once from WaitSetup, on the first Update after the ResourceManager is
		/// initialized.
		/// </summary>
		protected virtual void OnSetup(){ }

		/// <summary>
		/// Called near the end of Initialize, after InitStatus and before the capsule dimensions
		/// are captured.
		/// </summary>
		protected virtual void OnInitialize(){ }

		//アニメーション定義リクエスト=======================
		//======================================================
		private void AnimReqPre( ref AnimBase.eANIMNO reqNo )
		{
		}

		/// <summary>
		/// 補完時間 初期値：0.0f
		/// </summary>
		public void AnimReq( AnimBase.eANIMNO reqNo , float HokanTime = 0.0f , bool bForce = false )
		{
			AnimReqPre( ref reqNo );

			// Bit 0x8 of m_ChrF is a one-shot force. AnmUpdateDamage sets it after choosing a
			// damage animation, so requesting the animation already playing still restarts it. It
			// is consumed here, and AnmInit also clears it.
			if( Utility.tstFLAG( m_ChrF , 0x8u ) )
			{
				bForce = true;
				Utility.clrFLAG( ref m_ChrF , 0x8u );
			}
			// Without force, requesting the animation that is already playing does nothing. This
			// lets the per-frame selection return the same number every frame without restarting
			// it.
			if( !bForce )
			{
				if( m_CurrentAnim != null )
				{
					if( m_CurrentAnim.getAnimNo() == reqNo )
					{
						return;
					}
				}
			}

			// The previous instance is destroyed but stays cached in m_AnmDic. A later request for
			// the same name reuses that object and calls Setup on it again.
			if( m_CurrentAnim != null )
			{
				m_CurrentAnim.Destroy();
				m_CurrentAnim = null;
			}

			//アニメ情報初期化（リクエストごと）
			AnmInit();
			//動的生成
			string name = reqNo.ToString();

			Dictionary<AnimBase.eANIMNO , string > anmOverride = GetAnmOverride();
			if( anmOverride != null )
			{
				if( anmOverride.ContainsKey( reqNo ) )
				{
					name = anmOverride[ reqNo ];
				}
			}
			// Instances are created by reflection from the type name "App.Anim" + name and cached
			// per name. For example, IDLE with no override looks up App.AnimIDLE.
			if( !m_AnmDic.ContainsKey( name ) )
			{
				string path = "App.Anim" + name;
				m_CurrentAnim = Activator.CreateInstance( Type.GetType(path) ) as AnimBase;
				if( m_CurrentAnim != null )
				{
					// Only instances that were created successfully are cached. Both new and
					// cached instances receive Setup(this) and the requested blend time.
					m_AnmDic[ name ] = m_CurrentAnim;
					//初回起動は使用キャラクターの設定を行い、Resetで初期化する
					m_CurrentAnim.Setup( this );
					//補完時間設定
					m_CurrentAnim.HokanTime = HokanTime;
				}
				else
				{
					AppDebug.Debug.LogError("エラー: " + path);
				}
			}
			else
			{
				// A cached instance is set up again, so each request starts the animation object
				// from Setup rather than from where it left off.
				m_CurrentAnim = m_AnmDic[name];
				//初回起動は使用キャラクターの設定を行い、Resetで初期化する
				m_CurrentAnim.Setup( this );
				//補完時間設定
				m_CurrentAnim.HokanTime = HokanTime;
			}
		}

		public AnimBase CurrentAnim
		{
			get
			{
				return m_CurrentAnim;
			}
		}

		/// <summary>
		/// Returns NONE when no animation has been requested yet.
		/// </summary>
		public AnimBase.eANIMNO CurrentAnimNo
		{
			get
			{
				if( CurrentAnim != null )
				{
					return CurrentAnim.getAnimNo();
				}
				return AnimBase.eANIMNO.NONE;
			}
		}

		//======================================================
		//==アニメ判定 ==========================================
		//======================================================
		/// <summary>
		/// アニメ更新
		/// </summary>
		private void AnmUpdateMain()
		{
			//アニメ情報確定
			AnmUpdateCondition();

			//判定
			AnimBase.eANIMNO	no		= AnimBase.eANIMNO.NONE;
			// Offline characters and the owner compute the next animation locally. Remote copies
			// replay what the owner sent.
			if( !IsOnline() )
			{
				no = AnmUpdateCheckMain();
			}
			else if( IsMine() )
			{
				no = AnmUpdateCheckMain();
			}
			else
			{
				no = AnmUpdateCheckNonSelf();
			}			
			
			//アニメ定義リクエスト
			if( no != AnimBase.eANIMNO.NONE )
			{
				// Requests made from the per-frame check use blend time 0 and no force. Only the
				// one-shot m_ChrF bit can make a repeat request restart.
				AnimReq( no );
			}
		}

		/// <summary>
		/// アニメ条件確定
		/// </summary>
		private void AnmUpdateCondition()
		{
			//行動設定状態初期化
			m_ActionState = eActionState.NONE;

			//アニメ情報保持
			m_AnmFOld = m_AnmF;
			// Both snapshots are taken before any clearing below, so they hold the values the
			// previous frame ended with.
			m_PrgFOld = m_PrgF;
			
			//進行フラグ判定
			//初期化
			Utility.clrFLAG( ref m_PrgF , 0x3000120u );
			
			//アニメ判定用フラグ
			Utility.clrFLAG( ref m_NotF , 0x10000000u );

			// These per-frame bits are cleared every frame. They stay set only if something sets
			// them again during this frame's checks.
			Utility.clrFLAG( ref m_No2F , 0x200u );

			Utility.clrFLAG( ref m_Et2F , 0x8060u );
			
			//初期状態ではない
			if( !IsPrgDefault() )
			{
				Utility.clrFLAG( ref m_PrgF , 0x1u );
				return;
			}
			
			// In the default state, progress bit 0x2 is cleared and 0x1 is set. In any other
			// state, only 0x1 is dropped and 0x2 keeps its value.
			Utility.clrFLAG( ref m_PrgF , 0x2u );
			Utility.orFLAG( ref m_PrgF , 0x1u );
		}

		private bool IsPrgDefault()
		{
			// The mask covers every m_AnmF bit except 0x1, 0x2, 0x4, 0x20, 0x40 and 0x400000. Any
			// other bit, such as 0x800 from SET_ACTION_ANMF or 0x40000 tested by IsDown, makes the
			// state non-default.
			if( Utility.tstFLAG( m_AnmF , 0xFFBFFF98u ) )
			{
				return false;
			}

			if( Utility.tstFLAG( m_NotF , 0x2000000u ) )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// アニメ条件確定1：自キャラ
		/// </summary>
		/// <returns></returns>
		private AnimBase.eANIMNO AnmUpdateCheckMain()
		{
			AnimBase.eANIMNO	no = AnimBase.eANIMNO.NONE;
			// The first check that returns something other than NONE wins, and the checks after it
			// do not run that frame, including their side effects. AnmUpdateDmgStiff always
			// returns NONE, so it runs only for its timer work and the chain always continues past
			// it.
			if( ( no = AnmUpdateDmgStiff() )	!= AnimBase.eANIMNO.NONE ) //ダメージ硬直中
			{
				return no;
			}
			else if( ( no = AnmUpdateDamage() )		!= AnimBase.eANIMNO.NONE ) //ダメージ
			{
				return no;
			}
			else if( ( no = AnmUpdateDown() )		!= AnimBase.eANIMNO.NONE ) //ダウンアクション
			{
				return no;
			}
			else if( ( no = AnmUpdateFloat() )		!= AnimBase.eANIMNO.NONE ) //落下
			{
				return no;
			}
			else if( ( no = AnmUpdateTakeon() )		!= AnimBase.eANIMNO.NONE ) //着地
			{
				return no;
			}
			else if( ( no = AnmUpdateAction() )		!= AnimBase.eANIMNO.NONE ) //行動
			{
				return no;
			}
			else if( ( no = AnmUpdateIdle() )		!= AnimBase.eANIMNO.NONE ) //待機状態
			{
				return no;
			}
			return AnimBase.eANIMNO.NONE;
		}
		
		/// <summary>
		/// 他キャラはリクエストされたアニメを再生する
		/// </summary>
		private AnimBase.eANIMNO AnmUpdateCheckNonSelf()
		{
			AnimBase.eANIMNO	no = AnimBase.eANIMNO.NONE;
			
			// No replay happens until a first animation exists locally. While m_CurrentAnim is
			// null, only the gimmick and goods ids are refreshed.
			if( m_CurrentAnim != null )
			{
				AnimBase.eANIMNO nowAnmNo = m_CurrentAnim.getAnimNo();
				
				AnimBase.eANIMNO nextAnmNo = NetReceiveActionNo();
			
				//受け取ったリクエストと現在アニメが違うなら作り直し
				//リクエストが終了要求なら何もしない
				if( nowAnmNo != nextAnmNo && nextAnmNo != AnimBase.eANIMNO.NONE )
				{
					//ネット受信フラグ取得
					NetGetStateFlags();

					//次アニメリクエストタイプ取得
					AnimBase.eANIMNO nextNo = nextAnmNo;
					//再生アニメリクエストタイプ設定
					NetSetActionNo( AnimBase.eANIMNO.NONE );			
					
					//アニメリクエスト登録
					no = nextNo;
					// If the Animator is not already in the owner's state hash, it jumps there at
					// the owner's normalized time and speed, correcting drift between clients.
					AnmtStateUpdateCheck();
				}
			}
			//ギミックを更新
			SetCurrentGimmick( m_Net.GetGimmickId() );
			//触っているギミックを更新
			GettingGoodsId = m_Net.GetGettingGoodsId();
			return no;
		}

		private void AnmtStateUpdateCheck()
		{
			if( !IsSameMotion( m_Net.AnmtHash) )//自身のトランジション先モーションと送られてきた情報を比較
			{
				MotionPlayTimeOfs( m_Net.AnmtHash, 0, m_Net.AnmtNormalize, m_Net.AnmtSpeed );
			}
		}

		/// <summary>
		/// 移動行動（ジャンプ・落下はチェックしない）
		/// </summary>
		/// <returns></returns>
		private AnimBase.eANIMNO AnmUpdateCheckMove()
		{
			// A reduced chain that checks only falling and then landing.
			AnimBase.eANIMNO	no = AnimBase.eANIMNO.NONE;
			if( ( no = AnmUpdateFloat() )			!= AnimBase.eANIMNO.NONE ) //落下
			{
				return no;
			}
			if( ( no = AnmUpdateTakeon() )			!= AnimBase.eANIMNO.NONE ) //着地
			{
				return no;
			}
			return AnimBase.eANIMNO.NONE;
		}

		private AnimBase.eANIMNO AnmUpdateDmgStiff()
		{
			// Ticks whichever stiffness timer m_StiffWait names. When that timer runs out, it ends
			// the stiff state and calls AnmDamageRecover; it never chooses an animation itself.
			if( m_StiffWait == ChrDefine.eSTIFF.NONE )
			{
				return AnimBase.eANIMNO.NONE;
			}
			
			bool bms = false;
			switch( m_StiffWait )
			{
				// During DMG the ukemi timer runs down as well, but only the damage timer's expiry
				// sets bms and ends the state.
				case ChrDefine.eSTIFF.DMG:
				{
					bms = UpdateDmgStiff( ref m_StiffDmg );
					UpdateDmgStiff( ref m_StiffUkemi  );
					break;
				}
				case ChrDefine.eSTIFF.UKEMI:
				{
					//受身固定遷移確認
					if( Utility.tstFLAG( m_NotF , 0x800000u ) )
					{
						return AnimBase.eANIMNO.NONE;
					}

					//「受身」行動をスキップする
					if( Utility.tstFLAG( m_DmgF , 0x8000u ))
					{
						return AnimBase.eANIMNO.NONE;
					}
					
					// The ukemi timer runs only while progress bit 0x4 is set, which CheckTakeon
					// sets while the character is off the ground. On the ground the timer holds
					// its value.
					if( !Utility.tstFLAG( m_PrgF , 0x4u ) )
					{
						return AnimBase.eANIMNO.NONE;
					}
					bms = UpdateDmgStiff( ref m_StiffUkemi );
					break;
				}
				case ChrDefine.eSTIFF.DOWN:
				{
					//死亡時は硬直を更新しない
					if( IsDead() )
					{
						return AnimBase.eANIMNO.NONE;
					}
					// Down stiffness does not tick while dead, so a dead character stays in its
					// down state.
					bms = UpdateDmgStiff( ref m_StiffDown );
					break;
				}
			}

			// bms is true only on the frame a timer crosses zero. Unless m_No2F 0x800 is set,
			// leaving DMG without anim bit 0x20 clears 0x20000, and leaving DOWN sets m_NotF 0x4,
			// which IsDamagable treats as not damagable.
			if( bms )
			{
				if( !Utility.tstFLAG( m_No2F , 0x800u ) )
				{
					if( m_StiffWait == ChrDefine.eSTIFF.DMG && !Utility.tstFLAG( m_AnmF	, 0x20u ) )
					{
						Utility.clrFLAG( ref m_AnmF , 0x20000u );
					}
					
					if( m_StiffWait == ChrDefine.eSTIFF.DOWN )
					{
						Utility.orFLAG( ref m_NotF , 0x4u );
					}
				}
				
				//硬直状態が解除された場合のフラグ再設定
				if( Utility.tstFLAG( m_Et2F , 0x80u ) )
				{
					// When m_Et2F 0x80 was pending, expiry restores these animation and progress
					// bits and consumes 0x80.
					Utility.orFLAG( ref m_AnmF , 0x1u );
					Utility.clrFLAG( ref m_AnmF , 0x20u );
					Utility.clrFLAG( ref m_PrgF , 0x4u );
					Utility.clrFLAG( ref m_Et2F , 0x80u );
				}

				m_StiffWait	= ChrDefine.eSTIFF.NONE;
				// Passing true zeroes all three timers, including any that are still running.
				AnmDamageRecover( true );
			}
			return AnimBase.eANIMNO.NONE;
		}

		/// <summary>
		/// Returns true only on the frame the timer goes below zero, then clamps it to 0. For
		/// example, 0.05 with DeltaTime 0.02 becomes 0.03, then 0.01, then −0.01, which is clamped
		/// to 0 and returns true. A timer that is already 0 returns false.
		/// </summary>
		private bool UpdateDmgStiff( ref float fStiff ) 
		{
			if( fStiff > 0 )
			{
				fStiff -= DeltaTime;
				if( fStiff < 0 )
				{
					fStiff	= 0;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// ダメージ関係のリカバリー処理
		/// </summary>
		public void AnmDamageRecover( bool bStiffReset )
		{
			// Dead characters are left untouched. With m_No2F 0x800 set, only m_Et2F 0x20 is set,
			// and the timers and rates are kept.
			if( IsDead() )
			{
				return;
			}

			Utility.orFLAG( ref m_Et2F , 0x20u );

			if( Utility.tstFLAG( m_No2F , 0x800u ) )
			{
				return;
			}
			
			// Progress bit 0x1000000 is one of the three permissions IsActOK accepts, as long as
			// anim bit 0x20 is clear.
			Utility.orFLAG( ref m_PrgF , 0x1000000u );

			m_StiffWait		= ChrDefine.eSTIFF.NONE;
			m_DmgTime		= 0;
			m_bDmgAir		= false;
			m_DmgAirTime	= 0;
			m_DmgMoveRate	= 1.0f;
			if( bStiffReset )
			{
				m_StiffDmg		= 0;
				m_StiffUkemi	= 0;
				m_StiffDown		= 0;
			}
		}

		/// <summary>
		/// ダメージアニメ条件確定
		/// </summary>
		/// <returns></returns>
		private AnimBase.eANIMNO AnmUpdateDamage()
		{
			AnimBase.eANIMNO	no = AnimBase.eANIMNO.NONE;
			bool bDeadDamage = false;
			// While dead, m_ChrF 0x20 is latched. A dead character with progress bit 0x200 goes on
			// to choose a death animation.
			if( IsDead() )
			{
				if( !Utility.tstFLAG( m_ChrF ,	0x20u ) )
				{
					Utility.orFLAG( ref m_ChrF ,	0x20u );
				}
				if( Utility.tstFLAG( m_PrgF ,	0x200u ) )
				{
					bDeadDamage = true;
				}
			}
			// A damage animation is chosen only when progress bit 0x80 is set, which OnDamageExec
			// copies in from AttackWork.m_PrgFT, and the hit's damage state is not NOACTION.
			if( !bDeadDamage )
			{
				if( !Utility.tstFLAG( m_PrgF , 0x80u ) )
				{
					return AnimBase.eANIMNO.NONE;
				}
				if( m_DmgSta == AttackCtrl.eDMGSTA.NOACTION)
				{
					return AnimBase.eANIMNO.NONE;
				}
			}

			// 0x281 is 0x200 + 0x80 + 0x1, so the hit trigger and death trigger are consumed and
			// the same hit is not processed on the next frame.
			Utility.clrFLAG( ref m_PrgF , 0x281u );
			Utility.orFLAG ( ref m_PrgF , 0x2u );
			Utility.clrFLAG( ref m_PrgF , 0x8u );
			Utility.clrFLAG( ref m_EtcF , 0x23Cu );

			// The character's own attack state is reset whenever a damage animation is chosen.
			m_AtkCtrl.Reset();
			
			//ダメージ判定
			if( IsDead() )
			{
				Utility.clrFLAG( ref m_DmgF , 0x20000u );
				//ＨＰ０
				m_StiffWait	= ChrDefine.eSTIFF.NONE;
				// Death order: damage bit 0x2 gives DAMAGE_CMN_UKI; otherwise 0x8 gives
				// DOWN_CMN_AOMUKE; otherwise m_DmgSta decides below.
				if( Utility.tstFLAG( m_DmgF , 0x2u ) )
				{
					return AnimBase.eANIMNO.DAMAGE_CMN_UKI;
				}
				if( Utility.tstFLAG( m_DmgF , 0x8u ) )
				{
					return AnimBase.eANIMNO.DOWN_CMN_AOMUKE;
				}
				// A leftover floating flag 0x2000 is dropped when anim 0x20 is clear and progress
				// 0x40 is set. The state resets to NONE, so the default case below decides again.
				if( !Utility.tstFLAG( m_AnmF , 0x20u ) && Utility.tstFLAG( m_DmgF , 0x2000u ) && Utility.tstFLAG( m_PrgF , 0x40u ) )
				{
					m_DmgSta = AttackCtrl.eDMGSTA.NONE;
					Utility.clrFLAG( ref m_DmgF , 0x2000u );
				}

				//死亡処理でのダメージステート
				switch( m_DmgSta )
				{
					case AttackCtrl.eDMGSTA.BUTT:
						no	= AnimBase.eANIMNO.DAMAGE_CMN_BUTT;
						break;
					case AttackCtrl.eDMGSTA.UKI:
						no	= AnimBase.eANIMNO.DAMAGE_CMN_UKI;
						break;
					case AttackCtrl.eDMGSTA.KIRI:
						no	= AnimBase.eANIMNO.DAMAGE_CMN_KIRI;
						break;
					default:
					{
						// In the default case, a character that is airborne or has anim bit 0x20
						// gets a floating death (and 0x2000 is set). A grounded character becomes
						// DOWN and plays DAMAGE_CMN_UKI_DOWN.
						if( Utility.tstFLAG( m_PrgF , 0x4u )
						 || Utility.tstFLAG( m_AnmF , 0x20u ) )
						{
							Utility.orFLAG( ref m_DmgF , 0x2000u );
							no = AnimBase.eANIMNO.DAMAGE_CMN_UKI;
						}
						else
						{
							m_DmgSta = AttackCtrl.eDMGSTA.DOWN;
							no = AnimBase.eANIMNO.DAMAGE_CMN_UKI_DOWN;
						}
						
						break;
					}
				}
				//死亡時の浮き上がり
				AnmExecAerial();
				// AnmExecAerial has already applied any pending launch speed, and this bit forces
				// the request through AnimReq's same-animation check.
				Utility.orFLAG( ref m_ChrF , 0x8u  );
				return no;
			}
			else if( Utility.tstFLAG( m_DmgF , 0x2u ) )
			{
			}
			else if( Utility.tstFLAG( m_DmgF , 0x8u ) )
			{
				//ダウンチェック
				if( Utility.tstFLAG( m_EtcF , 0x2u ) )
				{
					// Down hits use m_EtcF 0x2 for face-down and 0x1 for face-up. With neither bit
					// set, the code logs an error and falls back to face-up.
					return AnimBase.eANIMNO.DOWN_CMN_UTUBUSE;
				}
				else if( Utility.tstFLAG( m_EtcF , 0x1u ) )
				{
					return AnimBase.eANIMNO.DOWN_CMN_AOMUKE;
				}
				else
				{
					//指定が無い場合は仰向けにする
					AppDebug.Debug.LogError( "anmUpdateDamage:ERROR ダウン時にうつ伏せ、仰向け指定が無い" );
					return AnimBase.eANIMNO.DOWN_CMN_AOMUKE;
				}
			}
			else
			{
				// For an ordinary hit, m_DmgSta picks the animation. DOWN splits on damage bit
				// 0x100, which OnHitExec sets for back hits, and any unlisted state falls to
				// DAMAGE_CMN_DIR.
				switch( m_DmgSta )
				{
					case AttackCtrl.eDMGSTA.DOWN:
						if( !Utility.tstFLAG( m_DmgF , 0x100u ) )
						{
							no = AnimBase.eANIMNO.DAMAGE_CMN_AOMUKE;
						}
						else
						{
							no = AnimBase.eANIMNO.DAMAGE_CMN_UTUBUSE;
						}
						break;
					case AttackCtrl.eDMGSTA.BUTT:
						no	= AnimBase.eANIMNO.DAMAGE_CMN_BUTT;
						break;
					case AttackCtrl.eDMGSTA.UKI:
						no	= AnimBase.eANIMNO.DAMAGE_CMN_UKI;
						break;
					case AttackCtrl.eDMGSTA.KIRI:
						no	= AnimBase.eANIMNO.DAMAGE_CMN_KIRI;
						break;
					default:
						no	= AnimBase.eANIMNO.DAMAGE_CMN_DIR;
						break;
				}
			}

			// A living character with damage bit 0x2 reaches here with NONE, so nothing is
			// requested and the force bit is not set.
			if( no != AnimBase.eANIMNO.NONE )
			{
				Utility.orFLAG( ref m_ChrF , 0x8u );
			}
			return no;
		}

		/// <summary>
		/// Consumes the pending launch. A positive m_AirSpeed becomes the vertical speed and sets
		/// the airborne progress bit 0x4, plus m_EtcF 0x400 if anim 0x20 is set. A zero or negative
		/// speed changes nothing but is still cleared.
		/// </summary>
		public void AnmExecAerial()
		{
			if( m_AirSpeed > 0 )
			{
				m_ChrMove.m_YSpd = m_AirSpeed;
				if( Utility.tstFLAG( m_AnmF , 0x20u ) )
				{
					Utility.orFLAG( ref m_EtcF , 0x400u );
				}
				Utility.orFLAG( ref m_PrgF , 0x4u );
			}
			m_AirSpeed = 0;
		}

		/// <summary>
		/// ダウン起き上がりアニメ条件確定
		/// </summary>
		/// <returns></returns>
		private AnimBase.eANIMNO AnmUpdateDown()
		{
			// Applies only while down (anim 0x40000). Once m_StiffDown is below 0.0001, the
			// wake-up matching the current down pose is chosen. Other current animations, or being
			// dead, keep the character down.
			AnimBase.eANIMNO	no = AnimBase.eANIMNO.NONE;

			if( !Utility.tstFLAG( m_AnmF , 0x40000u ) )
			{
				return no;
			}
			
			//ダウン硬直終了
			if( m_StiffDown < 0.0001f )	//微小値を除外
			{
				if( !IsDead() ) //死亡時はダウン演出モーションから遷移させない
				{
					if( m_CurrentAnim.getAnimNo() == AnimBase.eANIMNO.DOWN_CMN_AOMUKE )
					{
						//ダウン仰向け起き上がり
						no = AnimBase.eANIMNO.WAKEUP_CMN_AOMUKE;
					}
					else if( m_CurrentAnim.getAnimNo() == AnimBase.eANIMNO.DOWN_CMN_UTUBUSE )
					{
						//ダウンうつ伏せ起き上がり
						no = AnimBase.eANIMNO.WAKEUP_CMN_UTUBUSE;
					}
				}
			}

			return no;
		}

		/// <summary>
		/// キャラを停止
		/// </summary>
		public void MOVE_STOP( bool bYSpd = true )
		{
			// Zeroes the Animator's Forward, Turn and Moving parameters. Passing false keeps the
			// current vertical speed, for example mid-jump.
			if( bYSpd )
			{
				m_ChrMove.m_YSpd = 0;//y移動成分を止める
			}
			Anmt.SetFloat( ChrDefine.APROP.Forward , 0 );
			Anmt.SetFloat( ChrDefine.APROP.Turn , 0 );
			Anmt.SetFloat( ChrDefine.APROP.Moving , 0 );
		}

		/// <summary>
		/// 浮き上がりアニメ条件確定
		/// </summary>
		/// <returns></returns>
		private AnimBase.eANIMNO AnmUpdateFloat()
		{
			AnimBase.eANIMNO	no = AnimBase.eANIMNO.NONE;

			// Applies only while airborne bit 0x4 is set. FALL is chosen when anim bits 0x20 and
			// 0x20000 are both clear and CharacterMove reports not grounded; every other path
			// returns NONE.
			if( !Utility.tstFLAG( m_PrgF , 0x4u ) )
			{
				return no;
			}

			//落下
			if( !Utility.tstFLAG( m_AnmF , 0x20u ) &&
				!Utility.tstFLAG( m_AnmF , 0x20000u ) &&
				!IsGrounded() )
			{
				return AnimBase.eANIMNO.FALL;
			}

			uint fNonUp = 0x1000u;
			if( Utility.tstFLAG( m_AnmF , fNonUp  ) )
			{
				return AnimBase.eANIMNO.NONE;
			}
			
			return no;
		}

		/// <summary>
		/// 着地アニメ条件確定
		/// </summary>
		/// <returns></returns>
		private AnimBase.eANIMNO AnmUpdateTakeon()
		{
			// Runs only when CheckTakeon has set landing bit 0x8, unless m_NotF 0x80000000
			// suppresses it. Clearing 0x8 here ensures each landing is processed once.
			if( !Utility.tstFLAG( m_PrgF , 0x8u ) || Utility.tstFLAG( m_NotF , 0x80000000u ) ) 
			{
				return AnimBase.eANIMNO.NONE; 
			}

			//着地
			Utility.clrFLAG( ref m_PrgF , 0x1008u );
			Utility.clrFLAG( ref m_EtcF , 0x20Cu );
			Utility.clrFLAG ( ref m_Et2F , 0x400u  );
			
			//行動フラグ
			Utility.clrFLAG( ref m_PrgF , 0x1u );
			// Landing moves action permission from 0x1 to 0x2. AnmUpdateCondition sets 0x1 again
			// on the next frame that IsPrgDefault accepts.
			Utility.orFLAG ( ref m_PrgF , 0x2u );

			if( m_AnmNoTakeon == -3 )
			{
				Utility.orFLAG( ref m_AnmF , 0x1u );
				Utility.clrFLAG ( ref m_AnmF , 0x20u );
			}
			
			AnimBase.eANIMNO	anmIdle = AnimBase.eANIMNO.NONE;
			
			//落下を判定(落下ダメージを受ける場合はダメージアニメを再生する)
			UpdateFallEnd();
			// Fall damage is settled against the lowest point reached, and then the heights are
			// reset for the next fall. A fall damage animation overrides whatever m_AnmNoTakeon
			// asked for.
			anmIdle = CheckAndApplyFallDamage();
			ResetFallParam();
			
			if (anmIdle == AnimBase.eANIMNO.NONE)//落下ダメージを受けない場合
			{
				switch( m_AnmNoTakeon )
				{
					case -1:
					{
						anmIdle	= AnimBase.eANIMNO.TAKEON;
						break;
					}
					case -2:
					{
						anmIdle	= AnimBase.eANIMNO.NONE;//遷移させない
						break;
					}
					case -3:
					{
						anmIdle	= AnimBase.eANIMNO.NONE;//遷移させない
						break;
					}
					default:
					{
						anmIdle	= AnmNoToAnmE( m_AnmNoTakeon );//以外はenum通りの番号がリクエストで来るので対応
						break;
					}
				}
			}

			return anmIdle;
		}

		/// <summary>
		/// アニメ番号をアニメ定義に変換する
		/// </summary>
		private AnimBase.eANIMNO AnmNoToAnmE( int anmNo )
		{
			// A number that is not defined in eANIMNO logs an error and returns NONE, so no
			// landing animation is requested.
			if( Enum.IsDefined( typeof(AnimBase.eANIMNO) , anmNo ) )
			{
				return (AnimBase.eANIMNO)anmNo;
			}
			AppDebug.Debug.LogError( "アニメ番号エラー: " + anmNo );
			return AnimBase.eANIMNO.NONE;
		}

		/// <summary>
		/// アクション実行
		/// </summary>
		private AnimBase.eANIMNO AnmUpdateAction()
		{
			// Frames with DeltaTime under 0.0001, as when time is paused, choose nothing. Later
			// checks overwrite earlier ones, so ACTION (anim 0x800) wins over STANDARD (IsActOK
			// when not down, or anim 0x1 without 0x8). OTHER covers what remains unless anim
			// 0x20000 is set.
			AnimBase.eANIMNO	no = AnimBase.eANIMNO.NONE;
			
			//ゼロ秒時間は処理しない
			if( DeltaTime < 0.0001f )
			{
				return no;
			}

			//行動選択出来ないアニメ段階
			if( Utility.tstFLAG( m_AnmF , 0x20000u ) )
			{
				return no;
			}
			if( Utility.tstFLAG( m_NotF , 0x4000u ) )
			{
				return no;
			}
			if( !Utility.tstFLAG( m_AnmF , 0x40000u ) )
			{
				if( IsActOK() )
				{
					m_ActionState = eActionState.STANDARD;
				}
			}
			
			if( Utility.tstFLAG( m_AnmF , 0x1u ) && !Utility.tstFLAG( m_AnmF , 0x8u ) )
			{
				m_ActionState = eActionState.STANDARD;
			}
			
			if( Utility.tstFLAG( m_AnmF , 0x800u ) &&
				!Utility.tstFLAG( m_AnmF , 0x20000u )
				)
			{
				m_ActionState = eActionState.ACTION;
			}

			//上記以外
			if( m_ActionState == eActionState.NONE )
			{
				if( !Utility.tstFLAG( m_AnmF , 0x20000u ) )
				{
					m_ActionState = eActionState.OTHER;
				}
			}

			//行動条件確定
			switch( m_ActionState )
			{
				case eActionState.ACTION:
				{
					OnActionStateAction( ref no );
					break;
				}
				case eActionState.STANDARD:
				{
					OnActionStateStandard( ref no );
					break;
				}
				case eActionState.OTHER:
				{
					OnActionStateOther( ref no );
					break;
				}
			}
			
			// Any returned number with a non-negative enum value moves permission from progress
			// 0x1 to 0x2, as other chosen actions do.
			if( (int)no >= 0 )
			{
				Utility.clrFLAG( ref m_PrgF , 0x1u );
				Utility.orFLAG ( ref m_PrgF , 0x2u );
			}
			
			return no;
		}

		/// <summary>
		/// アクション行動可能かどうか
		/// </summary>
		/// <returns></returns>
		private bool IsActOK()
		{
			// Any one of three conditions allows action: the default-state progress bit 0x1,
			// m_EtcF 0x20000000, or progress bit 0x1000000 (set by AnmDamageRecover) while anim
			// bit 0x20 is clear.
			bool bActOK	= false;

			//アクションフラグ
			if( Utility.tstFLAG( m_PrgF , 0x1u ) )
			{
				bActOK	= true;
			}
			else if( Utility.tstFLAG( m_EtcF , 0x20000000u ) )
			{
				bActOK	= true;
			}
			else if( !Utility.tstFLAG( m_AnmF , 0x20u )
					&& Utility.tstFLAG( m_PrgF , 0x1000000u ) )
			{
				bActOK	= true;
			}
			return bActOK;
		}

		/// <summary>
		/// 待機アニメ条件確定
		/// </summary>
		/// <returns></returns>
		private AnimBase.eANIMNO AnmUpdateIdle()
		{
			bool bOk;

			AnimBase.eANIMNO	no = AnimBase.eANIMNO.NONE;

			// The mask 0x20020028 is anim bits 0x8, 0x20, 0x20000 and 0x20000000. With any of them
			// set, or while airborne, in the 0x80000 state, or acting (0x800), neither idle nor
			// locomotion is chosen.
			if( Utility.tstFLAG( m_AnmF , 0x20020028u ) )
			{
				return no;
			}
			
			//浮き上がり中は遷移させない
			if( Utility.tstFLAG( m_PrgF , 0x4u ) )
			{
				return no;
			}
			if( Utility.tstFLAG( m_AnmF , 0x80000u ) )
			{
				return no;
			}

			if( Utility.tstFLAG( m_AnmF , 0x800u ) )
			{
				return no;
			}

			// Jump takes precedence over idle and movement selection.
			no = AnmUpdateJump();
			if( no != AnimBase.eANIMNO.NONE )
			{
				return no;
			}

			// bOk is true whenever m_NotF 0x2000000 is clear. That bit together with progress 0x1
			// being clear is the only combination that blocks this step.
			bOk = false;
			if( Utility.tstFLAG( m_PrgF , 0x1u ) )
			{
				bOk = true;
			}
			if( !Utility.tstFLAG( m_NotF , 0x2000000u ) )
			{
				bOk = true;
			}

			//Idleフラグ
			if( bOk )
			{		
				//空中中は遷移させない
				if( !Utility.tstFLAG( m_PrgF , 0x4u ) )
				{
					//死亡状態である
					if( IsDead() )
					{
						// A dead character that reaches this point is given DAMAGE_CMN_AOMUKE
						// instead of idling.
						return AnimBase.eANIMNO.DAMAGE_CMN_AOMUKE;
					}
					
					//落下距離算出フラグ初期化（かならず地面につくIDLEに遷移した段階で初期化する)
					ResetFallParam();
	
					// Crouching comes from progress bit 0x2000 (IsCrouchBehav), not the animation
					// crouch bit. Any Behaviour.m_Move longer than 0.0001 counts as moving.
					if( IsCrouchBehav() )
					{
						if( Behaviour.m_Move.magnitude > 0.0001f)
						{
							//移動
							return AnimBase.eANIMNO.MOVE_CROUCH ;
						}
						else
						{
							//停止
							return AnimBase.eANIMNO.CROUCH ;
						}
					}
					else
					{
						if( Behaviour.m_Move.magnitude > 0.0001f)
						{
							//移動
							return AnimBase.eANIMNO.MOVE_NORMAL ;
						}
						else
						{
							//停止
							return AnimBase.eANIMNO.IDLE ;
						}
					}
				}
			}

			return AnimBase.eANIMNO.NONE;
		}

		private AnimBase.eANIMNO AnmUpdateJump()
		{
			// No jump is possible while landing (progress 0x8), while anim 0x8 is set, or while
			// CharacterMove reports sliding. Otherwise the behaviour's m_Jump request yields JUMP.
			if( Utility.tstFLAG( m_PrgF ,    0x8u ) ||
			    Utility.tstFLAG( m_AnmF ,    0x8u ) ||
			    m_ChrMove.IsSliding() )
			{
				return AnimBase.eANIMNO.NONE;
			}

			if( !m_Behaviour.m_Jump )
			{
				return AnimBase.eANIMNO.NONE;
			}

			return AnimBase.eANIMNO.JUMP;
		}

		protected AnimBase.eANIMNO AnmUpdateGimmick()
		{
			return LocalSystem<GimmickManager>.Instance.JudgeGimmick( this );
		}

		/// <summary>
		/// アクションアニメフラグ設定
		/// </summary>
		/// <param name="flags"></param>
		public void SET_ACTION_ANMF( uint flags = 0 )
		{
			// Bit 0x800 makes AnmUpdateAction choose the ACTION hook and stops AnmUpdateIdle from
			// choosing idle. Any extra bits are OR'ed in afterwards.
			Utility.setFLAG( ref m_AnmF , 0x800u );
			Utility.orFLAG ( ref m_AnmF , flags );
		}

		//アニメ共通初期化（アニメ情報フラグ類）・リクエストの切り替え単位で行う
		protected void AnmInit()
		{
			// Runs on every animation switch, before the new animation's Setup. It clears
			// per-animation flag bits, restores the takeon default of −1, restores the capsule
			// when there is room to stand, and resets every controller's per-animation state.
			m_AtkCtrl.Reset();
			
			Utility.clrFLAG( ref m_ChrF , 0x20008u );
			Utility.clrFLAG( ref m_AnmF , 0u );
			Utility.clrFLAG( ref m_PrgF , 0xA8D0u );

			Utility.clrFLAG( ref m_EtcF , 0u );
			Utility.clrFLAG( ref m_NotF , 0x9201C00Cu );
			Utility.clrFLAG( ref m_No2F , 0x40000803u );
			Utility.clrFLAG( ref m_EtcF , 0u );
			Utility.clrFLAG( ref m_Et2F , 0u );
			
			Utility.orFLAG ( ref m_PrgF , 0x2000000u );
			
			//着地アニメ設定初期化
			m_AnmNoTakeon = -1;

			//スタンドアップしてOKならばカプセルサイズをリセット
			if( IsStandAvailable() )
			{
				// Restoring only when IsStandAvailable passes keeps a reduced capsule in place
				// under a low ceiling.
				ResetOrgPushCapsule();
			}

			m_StaminaCtrl.AnmReset();	// スタミナのリセット
			m_LifeCtrl.AnmReset();	// 体力のリセット

			m_LPassiveSkillCtrl.AnmReset();	// スキルのリセット
			m_ActiveSkillCtrl.AnmReset();	// スキルのリセット
			m_EffectiveCtrl.AnmReset();		// 効果スキルのリセット
			m_TriggerCtrl.AnmReset();		// トリガー効果のリセット
			m_ResidentEftCtrl.AnmReset();	// 常駐エフェクトのリセット

			//重力操作スキルの生成はアニメする度に消さないと、効力が残ってよろしくない
			m_ChrMove.movement.gravityScale = 1.0f;
		}

		/// <summary>
		/// 再生速度規制フラグの判定
		/// 上方向(Timer)は、移動アニメ(走り、歩き・・・等)を伸ばすのを前提としている。
		/// </summary>
		/// <param name="type">再生速度規制タイプ</param>
		/// <returns>再生していいならtrue、まだ駄目ならfalse</returns>
		public bool IsAnmWait( ChrDefine.eAnmWait type )
		{
			bool	bret = false;

			// STOP is always true. TAKEON is true while airborne or not grounded, and FALL while
			// rising (airborne without 0x1000) or not grounded. The three stiffness cases are true
			// while their timer is above zero, and unlisted types give false.
			switch( type )
			{
				case ChrDefine.eAnmWait.STOP:
				{
					bret = true;
					break;
				}
				// 着地アニメ終了
				case ChrDefine.eAnmWait.TAKEON:
				{
					if( Utility.tstFLAG( m_PrgF , 0x4u ) )
					{
						bret = true;
					}
					if( !IsGrounded() )
					{
						bret = true;
					}
					break;
				}
				// 落下モーション終了
				case ChrDefine.eAnmWait.FALL:
				{
					if( Utility.tstFLAG( m_PrgF , 0x4u )
						&& !Utility.tstFLAG( m_PrgF , 0x1000u )
						)
					{
						bret = true;
					}
					if( !IsGrounded() )
					{
						bret = true;
					}
					break;
				}
				// ダメージ硬直
				case ChrDefine.eAnmWait.STIFFDMG:
				{
					if( m_StiffDmg > 0 )
					{
						bret = true;
					}
					break;
				}
				// 受け身硬直
				case ChrDefine.eAnmWait.STIFFUKEMI:
				{
					if( m_StiffUkemi > 0 )
					{
						bret = true;
					}
					break;
				}
				// ダウン硬直
				case ChrDefine.eAnmWait.STIFFDOWN:
				{
					if( m_StiffDown > 0 )
					{
						bret = true;
					}
					break;
				}
			}

			return bret;
		}

		public	void	CalcFowardTurnAmount( Vector3 move , out float forward, out float turn )
		{
			// The world move vector is converted to local space, and forward is its local z.
			// Without aim bit 0x80, turn is the heading in radians; a move to the character's
			// right gives Atan2(1, 0) ≈ 1.57. While aiming, turn is the raw local x.
			move = transform.InverseTransformDirection( move );

			if( !Utility.tstFLAG( m_AnmF , 0x80u ) )
			{
				if( Mathf.Abs( move.x ) < 0.0001f && Mathf.Abs( move.z ) < 0.0001f )
				{
					turn = 0;
				}
				else
				{
					turn = Mathf.Atan2( move.x , move.z );
				}
			}
			else
			{
				turn	= move.x;
			}
			forward		= move.z;
		}

		public	void	ApplyExtraTurnRotation()
		{
			// For example, turn amount 0.5 with forward 1 at 60 fps adds 0.5 × 360 × 0.0167 ≈ 3
			// degrees to the deferred yaw.
			float turnSpeed	= Mathf.Lerp( m_StationaryTurnSpeed , m_MovingTurnSpeed , m_Behaviour.m_ForwardAmount );
			//トランスフォームに加算かければ行き過ぎる
			m_DeferredRotatY += m_Behaviour.m_TurnAmount * turnSpeed * Time.deltaTime;
		}

		private void ReqGroundEftFromAnm( ChrDefine.eGroundEftType type )
		{
			ReqGroundEft( type , null );
		}
		private void ReqGroundEftLeftFromAnm( ChrDefine.eGroundEftType type )
		{
			// The foot variants pass the Animator's foot bone. Unity returns null for a bone the
			// avatar lacks, and the effect request then receives null.
			ReqGroundEft( type , Anmt.GetBoneTransform( HumanBodyBones.LeftFoot ) );
		}
		private void ReqGroundEftRightFromAnm( ChrDefine.eGroundEftType type )
		{
			ReqGroundEft( type , Anmt.GetBoneTransform( HumanBodyBones.RightFoot ) );
		}
		private void ReqSoundFromAnm( string index )
		{
			// Only the owning client plays sounds from animation events. A missing SoundCtrl or an
			// empty index plays nothing.
			if( !IsMine() )
			{
				return;
			}
			if( null == GetSoundCtrl )
			{
				return;
			}
			if( string.IsNullOrEmpty( index ) )
			{
				AppDebug.Debug.LogWarning( "ReqSoundFromAnm index is null" );
				return;
			}
			GetSoundCtrl.ReqSE( index );
		}

		// 攻撃側
		public void OnAtkExec(HitInfo hitInfo)
		{
			// Runs on the attacker. ChrT is null when the hit object has no CharacterCore;
			// AtkCheck then passes and the hit is applied without target flags.
			CharacterCore	ChrT = hitInfo.mDefColInfo.m_Owner.GetComponent<CharacterCore>();
			AttackCtrl		AttackCtrl = hitInfo.mAtkColInfo.m_AtkCtrl;

			if( !AtkCheck( AttackCtrl , ChrT ) )
			{
				return;
			}

			// When AttackCtrl refuses the target, the whole hit is dropped.
			if( !AttackCtrl.SetTarget( ChrT ) )
			{
				return;
			}

			// 攻撃実行
			AttackWork	aw = new AttackWork();
			DamegeInfo damageInfo = new DamegeInfo{
				mOwner		= AttackCtrl.Owner,
				mAttackWork	= aw,
				mResult		= hitInfo.mResult,
				mOwnerChr	= AttackCtrl.OwnerChr
			};

			// The AttackWork captures flags at hit time. m_PrgFT holds the target's progress flags
			// filtered by tstFLAG2 with mask 0x10011FC, and m_bDmgFrm records whether tstFLAG
			// finds 0x180 in them.
			aw.m_PrgF	= m_PrgF;

			if( ChrT != null )
			{
				aw.m_PrgFT		= Utility.tstFLAG2( ChrT.m_PrgF , 0x10011FCu );
				aw.m_DmgFBuf	= ChrT.m_DmgF;
				aw.m_bDmgFrm	= Utility.tstFLAG( ChrT.m_PrgF , 0x180u );
			}
			aw.m_DmgStaLand	= AttackCtrl.AttackParam.EDmgStaLand;
			aw.m_DmgStaAir	= AttackCtrl.AttackParam.EDmgStaAir;
			aw.m_DmgSE      = AttackCtrl.AttackParam.dmgSE;

			// スキル攻撃の時のみ入る
			aw.m_EffectiveId = AttackCtrl.AttackParam.effectiveId;

			aw.m_Pow		= AttackCtrl.AttackParam.power;

			// 攻撃相手が倒れていたら、半分のダメージ
			if( null != ChrT )
			{
				// Damage is halved against a downed target; power 40 becomes 20 before defence is
				// applied.
				if( Utility.tstFLAG( ChrT.m_AnmF , 0x40000u ) )
				{
					aw.m_Pow *= 0.5f;
				}
			}
			
			// 背後からか
			if( null != hitInfo.mDefColInfo.m_Owner )
			{
				// atkDir is the bearing from the defender to the attacker, and defDir is the
				// defender's yaw. The hit is from behind when they differ by more than 90 degrees
				// both ways round. For example, yaw 0 with bearing 180 gives 180 and 180, so it is
				// a back hit; yaw 170 with bearing −170 gives 340 and 20, so it is a front hit.
				Vector3	dirV = transform.position - hitInfo.mDefColInfo.m_Owner.transform.position;

				float	atkDir	= Mathf.Atan2( dirV.x , dirV.z ) * Mathf.Rad2Deg;
				float	defDir	= hitInfo.mDefColInfo.m_Owner.transform.rotation.eulerAngles.y;

				if( Mathf.Abs( atkDir - defDir ) > 90 )
				{
					if( 360 - Mathf.Abs( atkDir - defDir ) > 90 )
					{
						aw.m_bDirBack = true;
					}
				}
			}

			// OnHitExec の前に呼びます！！
			ExecuteEvents.Execute<IHitMessage> (
				hitInfo.mDefColInfo.m_Owner,
				null,
				delegate( IHitMessage tgt, BaseEventData y ) {
					// OnHitExec must run before AtkExecHit, because it fills aw.m_DmgF (for
					// example 0x2000 for floating hits), which AtkExecHit reads to decide on
					// launch speed.
					tgt.OnHitExec( damageInfo );
				} );

			// 攻撃実行
			AtkExecHit( AttackCtrl , ref ChrT , ref aw );

			// 被ダメージ処理
			ExecuteEvents.Execute<IHitMessage> (
				hitInfo.mDefColInfo.m_Owner,
				null,
				delegate( IHitMessage tgt, BaseEventData y ) {
					// OnDamageExec runs last, after AtkExecHit has set the target's stiffness,
					// move rate and launch speed.
					tgt.OnDamageExec( damageInfo );
				} );
		}

		public	bool AtkCheck( AttackCtrl AttackCtrl , CharacterCore ChrT )
		{
			// A hit on something other than a character is always allowed.
			if( null == ChrT )
			{
				return	true;
			}

			if( !ChrT.IsDamagable() )
			{
				return	false;
			}

			return	true;
		}

		public virtual void OnHitExec( DamegeInfo damageInfo )
		{
			AttackWork	aw = damageInfo.mAttackWork;
			// The damage flags are rebuilt from zero for every hit, starting with 0x100 for back
			// hits and 0x200000 for an airborne defender.
			aw.m_DmgF	= 0;
			if( aw.m_bDirBack )
			{
				Utility.orFLAG( ref aw.m_DmgF , 0x100u );
			}

			if( Utility.tstFLAG( m_PrgF , 0x4u )
			 || Utility.tstFLAG( m_AnmF , 0x20u ) )
			{
					Utility.orFLAG( ref aw.m_DmgF , 0x200000u );
			}
			
			bool bFloat = false;

			if( Utility.tstFLAG( m_PrgF , 0x4u ) )
			{
				bFloat = true;
			}
			if( Utility.tstFLAG( m_AnmF , 0x20u ) )
			{
				bFloat = true;
			}
			
			// A target that was already in a hit frame and whose flags at hit time had 0x2000 also
			// uses the air setting.
			if( aw.m_bDmgFrm && Utility.tstFLAG( aw.m_DmgFBuf , 0x2000u ) )
			{
				bFloat = true;
			}
			
			if( bFloat )
			{
				//空中
				AttackCtrl.eDMGSTA	dsta = aw.m_DmgStaAir;
				
				switch( dsta )
				{
					case AttackCtrl.eDMGSTA.BUTT:	   m_DmgSta = AttackCtrl.eDMGSTA.BUTT;	break;
					case AttackCtrl.eDMGSTA.UKI:	   m_DmgSta = AttackCtrl.eDMGSTA.UKI;	break;
					case AttackCtrl.eDMGSTA.NONE:	   m_DmgSta = AttackCtrl.eDMGSTA.NONE;	break;
					case AttackCtrl.eDMGSTA.NONE_S:	   m_DmgSta = AttackCtrl.eDMGSTA.NONE_S;	break;
					// In the air, any other state, including DOWN and KIRI, becomes UKI.
					default:  m_DmgSta = AttackCtrl.eDMGSTA.UKI; break;
				}
			}
			else
			{
				//地上
				AttackCtrl.eDMGSTA	dsta = aw.m_DmgStaLand;
				// A downed target hit on the ground always becomes UKI, whatever the attack
				// specifies.
				if( Utility.tstFLAG( m_AnmF , 0x40000u ) )
				{
					m_DmgSta = AttackCtrl.eDMGSTA.UKI;
				}
				else
				{
					switch( dsta )
					{
						case AttackCtrl.eDMGSTA.NONE:	  m_DmgSta = AttackCtrl.eDMGSTA.NONE;	break;
						case AttackCtrl.eDMGSTA.NONE_S:	  m_DmgSta = AttackCtrl.eDMGSTA.NONE_S;	break;
						case AttackCtrl.eDMGSTA.DOWN:	  m_DmgSta = AttackCtrl.eDMGSTA.DOWN;	break;
						case AttackCtrl.eDMGSTA.BUTT:	  m_DmgSta = AttackCtrl.eDMGSTA.BUTT;	break;
						case AttackCtrl.eDMGSTA.UKI:	  m_DmgSta = AttackCtrl.eDMGSTA.UKI;		break;
						default:
						{
							// On the ground, KIRI and any unlisted state become NONE.
							m_DmgSta = AttackCtrl.eDMGSTA.NONE;
							break;
						}
					}
				}
			}

			if( m_DmgSta == AttackCtrl.eDMGSTA.BUTT
			 || m_DmgSta == AttackCtrl.eDMGSTA.UKI
			 || m_DmgSta == AttackCtrl.eDMGSTA.KIRI
			 )
			{
				//弾き・打ち下げ・受け切りに対し、方向効果終了
				if( aw.m_bDirBack )
				{
					aw.m_bDirBack = false;
				}
			}
			// IS_DMGSTAFLOAT is indexed by the enum's int value, so it must have an entry for
			// every eDMGSTA.
			if( AttackCtrl.IS_DMGSTAFLOAT[(int)m_DmgSta] )
			{
				Utility.orFLAG( ref aw.m_DmgF , 0x2000u );
			}
		}

		private bool CheckGuard( AttackCtrl atkCtrl , CharacterCore ChrT )
		{
			if( Utility.tstFLAG( ChrT.m_PrgF , 0x4u ) )
			{
				return false;
			}

			return false;
		}

		//--------------------------------------------------------
		/// <summary>
		/// 通常攻撃ＨＩＴ
		/// </summary>
		/// <param name="atkCtrl"></param>
		/// <param name="ChrT"></param>
		/// <param name="Work"></param>
		private void AtkExecHit( AttackCtrl atkCtrl , ref CharacterCore ChrT , ref AttackWork Work )
		{
			// Marks the hit and ORs hit bits into both flag copies. OnDamageExec later applies
			// m_PrgF to the attacker and m_PrgFT (including 0x80) to the target.
			Work.m_bHit = true;

			Utility.orFLAG( ref Work.m_PrgF  , 0x30u );
			Utility.orFLAG( ref Work.m_PrgFT , 0x80u );

			if( null == ChrT )
			{
				return;
			}

			// Launch speed is handed over only for hits that OnHitExec flagged as floating.
			if( Utility.tstFLAG( Work.m_DmgF , 0x2000u ) )
			{
				ChrT.m_AirSpeed = atkCtrl.AttackParam.airSpeed;
			}
			ChrT.m_DmgMoveRate = atkCtrl.AttackParam.dmgMoveRate;

			// The attacker's current bim parameter for this bim type scales the move rate. For
			// example, an attack rate of 0.5 with a character rate of 0.8 gives 0.4.
			if( atkCtrl.OwnerChr != null && atkCtrl.BimParam != null )
			{
				ChrParam.BimParam cbp = atkCtrl.OwnerChr.ParamCurrent.GetCharBimParam( atkCtrl.BimParam.EBimType );
				if( cbp != null )
				{
					ChrT.m_DmgMoveRate *= cbp.m_DmgMoveRate;
				}
			}
			
			//Damage
			ChrT.SetDamageStiff( ChrDefine.eSTIFF.UKEMI , this , atkCtrl , ref Work  );
			ChrT.SetDamageStiff( ChrDefine.eSTIFF.DMG   , this , atkCtrl , ref Work );
		}

		public void	SetDamageStiff( ChrDefine.eSTIFF nMode , CharacterCore ChrAtk , AttackCtrl atkCtrl , ref AttackWork Work )
		{
			// Only DMG loads timers here; m_StiffWait itself is left unchanged.
			m_StiffWaitRes = nMode;
			
			switch( nMode )
			{
				case ChrDefine.eSTIFF.DMG :
				{
					m_StiffDmg		= atkCtrl.AttackParam.stiffDamage;
					m_StiffDown		= atkCtrl.AttackParam.stiffDown;
					break;
				}
				default :
				{
					break;
				}
			}
		}

		//--------------------------------------------------------
		/// <summary>
		/// 通常攻撃ガード
		/// </summary>
		/// <param name="atkCtrl"></param>
		/// <param name="ChrT"></param>
		/// <param name="Work"></param>
		private void AtkExecGuard( AttackCtrl atkCtrl , ref CharacterCore ChrT , ref AttackWork Work )
		{
			Utility.orFLAG ( ref Work.m_PrgF  , 0x40u );
			Utility.orFLAG ( ref Work.m_PrgFT , 0x240u );
			Utility.clrFLAG( ref Work.m_DmgF  , 0x4u );

			//Damg
			ChrT.SetDamageStiff( ChrDefine.eSTIFF.GUARD , this , atkCtrl , ref Work );
		
			//ガード受けは指定方向の効果が無効
			if( Work.m_bDirBack )
			{
				Work.m_bDirBack = false;
			}
		}

		public void OnDamageExec( DamegeInfo damageInfo )
		{
			// Runs on the defender. GetComponent gives null when the attacker object is not a
			// character, and the attacker's progress flags are then not written.
			CharacterCore	ChrAtk = damageInfo.mOwner.GetComponent<CharacterCore>();		// 攻撃側キャラクタ

			AttackWork attackWork = damageInfo.mAttackWork;

			ReqDamageEft( damageInfo );

			//ヒット時の効果音を再生する
			if( !string.IsNullOrEmpty(attackWork.m_DmgSE) )
			{
				ReqSound( attackWork.m_DmgSE , false );
			}

			// The effect and hit sound play on every client. Only the owner goes on to apply
			// effectives, life loss and flags.
			if( IsOnline() && !IsMine() )
			{
				return;
			}

			float resultDamage;

			BimParam bp = attackWork.m_BimParam;

			if( !string.IsNullOrEmpty( attackWork.m_EffectiveId) )
			{
				GetEffectiveCtrl.AddEffective( attackWork.m_EffectiveId, EffectiveCtrl.eEftType.NEGATIVE);
				//エフェクト登録
				ParticleControl effect = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft( "eft_negativeSkill00", null);
				//ボーンにアタッチ
				if( effect != null )
				{
					AttachToBone( HumanBodyBones.Spine, effect.gameObject);
					effect.transform.localPosition = Vector3.zero;
					effect.transform.localRotation = Quaternion.identity;
				}
			}
			// 物理防御
			resultDamage = Mathf.Max( attackWork.m_Pow - ParamCurrent.Defence , 1 );
			AddDamage( resultDamage , damageInfo.mOwnerChr , bp );

			//  ダメージモーションにフラグを設定
			Utility.setFLAG( ref m_DmgF , attackWork.m_DmgF );

			if( null != ChrAtk )
			{
				Utility.setFLAG( ref ChrAtk.m_PrgF , attackWork.m_PrgF );
			}

			// 被ダメージでの立ちになる
			Utility.setFLAG( ref m_PrgF , attackWork.m_PrgFT );

			//HIT時のみ立てる
			if( attackWork.m_bHit )
			{
				// Progress bit 0x80, which arrived through m_PrgFT, is what AnmUpdateDamage checks
				// on the next frame to choose a damage animation.
				Utility.orFLAG( ref m_PrgF , 0x100u );
			}

			Vector3 enemiesDir = damageInfo.mOwner.transform.position - transform.position;
			m_DmgDir = Mathf.Atan2( enemiesDir.x , enemiesDir.z ) * Mathf.Rad2Deg;

			//ダメージ後、死んでるなら硬直をなしにする
			if( Utility.tstFLAG( m_PrgF , 0x200u ) )
			{
				m_StiffDmg		= 0;
			}
		}

		public void OnRegistHitNode( HitInfo hitInfo)
		{
			// Hits against character, shot and gimmick damage volumes are queued in
			// HitPostProcessSystem with priority 0 and a callback that calls OnAtkExec on this
			// object. Any other attribute is ignored.
			CollisionInfo.eAttr atkColAttr = hitInfo.mDefColInfo.m_Attr;

			int orderPrize = 0;

			switch( atkColAttr )
			{
				case CollisionInfo.eAttr.CHR_DAMAGE:
				{
					LocalSystem<HitPostProcessSystem>.Instance.AddHitNode( this.gameObject, hitInfo, orderPrize,
																			delegate( IHitMessage tgt, BaseEventData y ) {
																				tgt.OnAtkExec( hitInfo );
																			} );
					break;
				}
				case CollisionInfo.eAttr.SHOT_DAMAGE:
				{
					LocalSystem<HitPostProcessSystem>.Instance.AddHitNode( this.gameObject, hitInfo, orderPrize,
																			delegate( IHitMessage tgt, BaseEventData y ) {
																				tgt.OnAtkExec( hitInfo );
																			} );
					break;
				}
				case CollisionInfo.eAttr.GMK_DAMAGE:
				{
					LocalSystem<HitPostProcessSystem>.Instance.AddHitNode( this.gameObject, hitInfo, orderPrize,
																			delegate( IHitMessage tgt, BaseEventData y ) {
																				tgt.OnAtkExec( hitInfo );
																			} );
					break;
				}

			}
		}

		///------------------------------------------------
		// Life
		///------------------------------------------------
		protected virtual void Start()
		{
			// Start leaves both the Animator and the CharacterController disabled, so the
			// character neither animates nor collides until they are enabled again.
			m_Animator	= GetComponent<Animator>();
			m_Animator.applyRootMotion = true;
			m_Animator.enabled	= false;


			m_ChrMove		= GetComponent<CharacterMove>();
			m_ChrControl	= GetComponent<CharacterController>();

			m_ChrControl.enabled	= false;

			// Controllers receive their owner here. Several also need Initialize, for battle
			// parameters or Init, before they are ticked.
			m_StaminaCtrl.	SetOwner( this );
			m_LifeCtrl.		SetOwner( this );
			m_LPassiveSkillCtrl.	SetOwner( this );
			m_ActiveSkillCtrl.	SetOwner( this );
			m_EffectiveCtrl.	SetOwner( this );
			m_TriggerCtrl.		SetOwner( this );

			m_SpecialMatCtrl = GetComponent<SpecialMatCtrl>();//床吸着の管理

			m_DetectCtrl.SetOwner( this );
			m_KillerStateCtrl.SetOwner( this );
			m_InvisibleCtrl.SetOwner( this );

			m_HideStateCtrl.SetOwner( this );
			m_ResidentEftCtrl.SetOwner( this );
			m_DitherFadeAnm = GetComponent<DitherFadeAnm>();

			// The network lookup happens before the first Update, so IsOnline and IsMine give
			// their final answers from the first frame.
			SetUpNetWork();
            m_SoundCtrl = GetComponent<SoundCtrl>();
			// Each data object adds its protected values to the shared list that CheckIllegal
			// scans in LateUpdate.
			m_Status.RegistIllegalCheckList(ref m_IllegalCheckList);
			m_ParamInit.RegistIllegalCheckList(ref m_IllegalCheckList);
			m_ParamBase.RegistIllegalCheckList(ref m_IllegalCheckList);
			m_ParamCurrent.RegistIllegalCheckList(ref m_IllegalCheckList);
			m_BattleRecord.RegistIllegalCheckList(ref m_IllegalCheckList);
		}

		protected virtual void Update()
		{
			// WaitSetup retries every frame until resources are ready, then calls OnSetup once.
			WaitSetup();
			if( m_CurrentAnim != null )
			{
				m_CurrentAnim.Update();
			}
		}

		protected virtual void LateUpdate()
		{
			if( GetHideStateCtrl != null )
			{
				m_IsOldHide = IsHide();
			}
			UpdateAttachGo();

			// The list is checked every frame after all updates, and each detection increments the
			// cached illegal count.
			CheckIllegal();
		}

		private void OnDestroy()
		{
			// The resident effects, the current animation and every attached object that still
			// exists are destroyed with the character.
			if( m_ResidentEftCtrl != null )
			{
				m_ResidentEftCtrl.DestroyAllEft();
			}
			if( m_CurrentAnim != null )
			{
				m_CurrentAnim.Destroy();
				m_CurrentAnim = null;
			}

			DestroyAttachGo();
		}

		public float DeltaTime
		{
			get
			{
				// This is the scaled frame time, so it is 0 while Time.timeScale is 0.
				return Time.deltaTime;
			}
		}

		public float MotSpeed
		{
			get
			{
				return m_MotSpeed;
			}
			set
			{
				m_MotSpeed = value;
			}
		}

		private void WaitSetup()
		{
			if( m_IsSetup )
			{
				return;
			}

			if( !LocalSystem<ResourceManager>.Instance.IsInitialized )
			{
				return;
			}

			OnSetup();

			m_IsSetup = true;
		}

		///------------------------------------------------
		// プロパティ一括初期化
		///------------------------------------------------
		protected void Initialize()
		{
			// Runs once. It registers with CharacterManager when one exists and loads the "cmn"
			// battle parameters that stamina, life and status depend on. It then initializes the
			// controllers, calls InitStatus and OnInitialize, and captures the capsule last, so
			// capsule changes made in OnInitialize become the originals.
			if( m_IsInitialized )
			{
				return;
			}

			if( LocalSystem<CharacterManager>.Instance != null )
			{
				LocalSystem<CharacterManager>.Instance.AddCharacter( this , m_FixedId );
			}

			m_ResAtkParam	= new LocalParamGetter<AttackParam>();
			LocalParamGetter<BattleParam>	lpgBattle = new LocalParamGetter<BattleParam>();
			m_BattleParam	= lpgBattle.Get("cmn");

			m_StaminaCtrl.SetStaminaBase( m_BattleParam );
			m_StaminaCtrl.SetStaminaAction( new LocalParamGetter<StaminaActionParam>() );

			m_LifeCtrl.SetLifeBase( m_BattleParam );

			m_ResSkillParam = new LocalParamGetter<SkillParam> ();
			m_ResCondParam	= new LocalParamGetter<ConditionParam> ();

			//effectiveCtrlのインスタンス化
			m_EffectiveCtrl.Init();

			//TriggerCtrlのインスタンス化
			m_TriggerCtrl.Init();

			//ResedentEftCtrlのインスタンス化
			m_ResidentEftCtrl.Init();

			// With the sentinels in place, GetFallDistance stays 0 until UpdateFallStart records a
			// real start height.
			ResetFallParam();

			InitStatus();

			OnInitialize();

			SetupOrgPushCapsule();
			m_IsInitialized = true;
		}

		protected virtual void InitStatus()
		{
			// Uses the "cmn" battle parameters, so it must run after they are loaded in
			// Initialize.
			m_Status.InitLife( GetBattleParam().statusInitLife );
			m_Status.InitStamina( GetBattleParam().statusInitStamina );
		}

		protected void UpdateMain()
		{
			// The whole pass is skipped while time is stopped. Counters and attack timers run
			// first, then landing detection, so AnmUpdateTakeon sees this frame's landing bit;
			// animation choice, parameters, life, detection and hiding follow.
			if( Time.timeScale < 0.0001f )
			{
				return;
			}

			// 向きの遅延回転用変数を初期化しておく。
			m_DeferredRotatY = 0.0f;

			CounterUpdate();
			m_AtkCtrl.Update( DeltaTime );
			
			//着地判定
			CheckTakeon();

			//アニメ判定を更新する
			AnmUpdateMain();

			// Offline characters and the owner compute skill-adjusted parameters and stamina, and
			// the owner also sends status and flags. Remote copies receive those values instead
			// and only tick resident effects locally.
			if( !IsOnline() )
			{
				UpdateParam();
				m_StaminaCtrl.Update( DeltaTime );
			}
			else if( IsMine() )
			{
				UpdateParam();
				m_StaminaCtrl.Update( DeltaTime );
				m_Net.SendChrStatus( m_Status );
				m_Net.SendResidentEftFlag( m_ResidentEftCtrl.EftF );
				m_Net.SendSkillFlag( m_ParamCurrent.SklF );
				m_Net.SendInvisibleFlag( this.GetInvisibleCtrl.IsForceInvisible );
			}
			else
			{
				m_Net.SetChrStatus( ref m_Status );
				m_ParamCurrent.SklF = m_Net.GetSkillFlag();
				m_ResidentEftCtrl.EftF = m_Net.GetResidentEftFlag();
				m_ResidentEftCtrl.Update( DeltaTime );
				this.GetInvisibleCtrl.IsForceInvisible = m_Net.GetIsInvisible();
			}

			//死亡判定
			m_LifeCtrl.Update( DeltaTime );

			m_DetectCtrl.Update( DeltaTime );
			m_KillerStateCtrl.Update( DeltaTime );

			// With a network component, the owner updates and sends the hide state and others copy
			// it. Without one, the state updates locally.
			if( null != m_Net )
			{
				if( IsMine() )
				{
					m_HideStateCtrl.Update( DeltaTime );
					m_Net.SendHideFlag( m_HideStateCtrl.IsHide );
				}
				else
				{
					m_HideStateCtrl.IsHide = m_Net.GetIsHide();
				}
			}
			else
			{
				// Netがいないのは、おそらくテストシーンのとき
				m_HideStateCtrl.Update( DeltaTime );
			}

			m_InvisibleCtrl.Update( DeltaTime );
		}

		protected void UpdateMove( Vector3 dpos , Quaternion dqt )
		{
			// Records the start position for IsCheckSideMoveVel, feeds the requested move to
			// CharacterMove, applies only the yaw of dqt, then moves, syncs the nav agent and
			// calls UpdateMoveAfter.
			if( Time.timeScale < 0.0001f )
			{
				return;
			}
			//移動方向
			m_PosOld = transform.position;

			InputMoveDirection( dpos );
			// The requested dpos length is what gets recorded; a dpos of (3, 0, 4) adds 5.
			if( dpos.sqrMagnitude > 0.0001f )
			{
				m_BattleRecord.AddTotalMoveDistance( dpos.magnitude );
			}
			transform.Rotate( 0 , dqt.eulerAngles.y , 0);

			//強制移動判定
			if( Utility.tstFLAG( m_NotF , 0x18000u ) )
			{
				// The m_NotF mask 0x18000 (bits 0x8000 and 0x10000) switches CharacterMove to
				// forced movement. Otherwise forced movement is turned off every frame.
				ChrMove.force_move = true;
			}
			else
			{
				ChrMove.force_move = false;
			}
			
			MoveUpdate();
			UpdateNaviMesh();
			UpdateMoveAfter();
		}

		/// <summary>
		/// ナビメッシュ更新
		/// </summary>
		protected void UpdateNaviMesh()
		{
			if( m_NavMeshAgent == null )
			{
				return;
			}
			// Keeps the agent's simulated position on the transform, so path queries start from
			// where CharacterMove actually put the character.
			m_NavMeshAgent.nextPosition = transform.position;
		}

		//移動更新処理の終了間際に呼ばれる（移動処理がrootmotionの場合は、この時点でのtransformを基準点にして移動処理を行う）
		protected virtual void UpdateMoveAfter(){}

		protected virtual void UpdateParam()
		{
			if( !IsInitialized )
			{
				return;
			}
			//ParamCurrentにアクティブスキルを反映
			m_ParamCurrent.Copy( m_ParamBase );

			// EftF is cleared before the controllers update, so the resident effect flags reflect
			// only this frame's contributors. Life and stamina maxima then follow the recomputed
			// parameters.
			m_ResidentEftCtrl.ClearEftF();
			m_LPassiveSkillCtrl.Update( DeltaTime );
			m_ActiveSkillCtrl.Update( DeltaTime );
			m_EffectiveCtrl.Update( DeltaTime );
			m_TriggerCtrl.Update( DeltaTime );
			m_ResidentEftCtrl.Update( DeltaTime );

			m_Status.SetLifeMax( m_ParamCurrent.LifeMax );
			m_Status.SetStaminaMax( m_ParamCurrent.StaminaMax );
		}

		/// <summary>
		/// 現在の地面の属性を更新する
		/// </summary>
		private void UpdateGroundAttr()
		{
			// ステージ取得できない場合だとここで検知できない
			if ( LocalSystem<StageScene>.Instance != null )
			{
				// Queries ground attributes at the current position with a 2.0 range.
				m_GroundAttr = LocalSystem<StageScene>.Instance.FetchGroundAttr( Position , 2.0f );
			}
		}

		private void MoveUpdate()
		{
			if( Time.timeScale < 0.0001f )
			{
				return;
			}
			m_ChrMove.UpdateFunction();
		}

		public Vector3 MoveVelocity
		{
			get
			{
				return m_ChrMove.movement.velocity;
			}
		}

		public Vector3 MoveFallVelocity
		{
			get
			{
				// Velocity one step ahead under gravity: y is reduced by gravity × gravityScale ×
				// DeltaTime. For example, vy −2 with gravity 20, scale 1 and dt 0.02 gives −2.4.
				return new Vector3( m_ChrMove.movement.velocity.x, m_ChrMove.movement.velocity.y - (m_ChrMove.movement.gravity * m_ChrMove.movement.gravityScale * DeltaTime), m_ChrMove.movement.velocity.z );
			}
		}

		public float GravityScale
		{
			get
			{
				return m_ChrMove.movement.gravityScale;
			}
			set
			{
				m_ChrMove.movement.gravityScale = value;
			}
		}

		public bool IsCheckSideMoveVel( Vector3 forward )
		{
			// Compares the horizontal direction of the last move (m_PosOld minus position) with
			// forward. A |dot| under 0.9 means more than about 25.8 degrees off the forward/back
			// axis, so a pure sideways step (dot 0) gives true. Zero-length vectors give false.
			forward.y	= 0;
			if( forward.sqrMagnitude < 0.0001f )
			{
				return false;
			}
			forward.Normalize();

			Vector3	v = m_PosOld - transform.position;
			v.y	= 0;
			if( v.sqrMagnitude < 0.0001f )
			{
				return false;
			}
			v.Normalize();

			float	d = Vector3.Dot( forward , v );
			
			return Mathf.Abs(d) < 0.9f;
		}

		protected void SetupOrgPushCapsule()
		{
			// Captures the capsule as the baseline that ResetOrgPushCapsule and
			// SetPushCapsuleHeightRate work from.
			m_OrgCapsuleHeight	= ChrControl.height;
			m_OrgCapsuleRadius	= ChrControl.radius;
			m_OrgCapsuleCenter	= ChrControl.center;
			m_IsSetupOrgPushCapsule = true;
		}

		public void ResetOrgPushCapsule()
		{
			if( !m_IsSetupOrgPushCapsule )
			{
				return;
			}
			ChrControl.height	= m_OrgCapsuleHeight;
			ChrControl.radius	= m_OrgCapsuleRadius;
			ChrControl.center	= m_OrgCapsuleCenter;
			// Collision detection is switched back on here, undoing PushCapsuleOff.
			ChrControl.detectCollisions	= true;
		}

		public void PushCapsuleOff()
		{
			// 押し戻し判定を無効にする
			ChrControl.detectCollisions = false;
		}

		public float GetPushRadius()
		{
			return ChrControl.radius;
		}

		public float PushCapsuleHeight
		{
			get
			{
				return ChrControl.height;
			}
			set
			{
				ChrControl.height = value;
			}
		}

		public void SetPushCapsuleHeightRate( float rate )
		{
			// Height and center y scale together, keeping the capsule's base in place. For
			// example, height 1.8 and center y 0.9 at rate 0.5 give 0.9 and 0.45. Radius is
			// unchanged.
			ChrControl.height	= m_OrgCapsuleHeight * rate;

			Vector3		center	= ChrControl.center;
			center.y			= m_OrgCapsuleCenter.y * rate;
			ChrControl.center	= center;
		}

		public Vector3 PushCapsulePos
		{
			get
			{
				return ChrControl.center;
			}
			set
			{
				ChrControl.center = value;
			}
		}

		/// <summary>
		/// ひくい状態が設定されているかチェック
		/// </summary>
		/// <returns></returns>
		public bool IsCrouch()
		{
			return Utility.tstFLAG( m_AnmF , 0x2u );
		}

		/// <summary>
		/// 射撃状態チェック
		/// </summary>
		/// <returns></returns>
		public bool IsAim()
		{
			return Utility.tstFLAG( m_AnmF , 0x80u );
		}
		
		/// <summary>
		/// スコープ構え状態チェック
		/// </summary>
		/// <returns></returns>
		public bool IsScope()
		{
			return Utility.tstFLAG( m_AnmF , 0x400u );
		}

		/// <summary>
		/// ひくい行動チェック
		/// </summary>
		/// <returns></returns>
		public bool IsCrouchBehav()
		{
			// Animation crouch (m_AnmF 0x2) and behaviour crouch (m_PrgF 0x2000) are separate
			// bits, and idle selection reads only this one.
			return Utility.tstFLAG( m_PrgF , 0x2000u );
		}

		/// <summary>
		/// ダウン状態チェック
		/// </summary>
		/// <returns></returns>
		public bool IsDown()
		{
			return Utility.tstFLAG( m_AnmF , 0x40000u );
		}

		/// <summary>
		/// 姿が見えないかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsHide()
		{
			return m_HideStateCtrl.IsHide;
		}

		protected virtual void CounterUpdate()
		{
			// 被dmg無敵時間
			if( m_NDmgTimer > 0 )
			{
				// Only the owner counts the invulnerability down. Online, the owner then sends the
				// value and remote copies overwrite theirs, so IsDamagable gives the same answer
				// on every client.
				if( IsMine() )
				{
					m_NDmgTimer -= DeltaTime;
					if( m_NDmgTimer < 0 )
					{
						m_NDmgTimer = 0;
					}
				}
			}

			// クライアント間のずれが危険なのでここで同期処理を行う
			if( IsOnline() )
			{
				if( IsMine() )
				{
					m_Net.SendChrCounter( m_NDmgTimer );
				}
				else
				{
					m_NDmgTimer = m_Net.GetChrCounter();
				}
			}


			// ダメージ経過時間
			if( Utility.tstFLAG( m_PrgF , 0x4u ) )
			{
				m_bDmgAir = true;
			}
			// Damage time accrues only while anim bit 0x20000 is set; air time accrues as well
			// once m_bDmgAir has latched.
			if( Utility.tstFLAG( m_AnmF , 0x20000u ) )
			{
				m_DmgTime += DeltaTime;
				if( m_bDmgAir )
				{
					m_DmgAirTime += DeltaTime;
				}
			}
		}
		/// <summary>
		/// 地面にいるかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsGrounded()
		{
			return ChrMove.grounded;
		}

		/// <summary>
		/// 移動向き指示
		/// </summary>
		public void InputMoveDirection( Vector3 v )
		{
			ChrMove.inputMoveDirection = v;
		}

		/// <summary>
		/// ジャンプ指示
		/// </summary>
		public void InputJump( bool b )
		{
			ChrMove.inputJump = b;
		}

		//着地状態チェック・設定
		private void CheckTakeon()
		{
			// m_EtcF 0x20 suspends landing detection completely.
			if( Utility.tstFLAG( m_EtcF, 0x20u ) )
			{
				return;
			}

			// Landing counts either when CharacterMove is grounded or when CheckPreGround predicts
			// contact within the next step.
			if( IsGrounded() || CheckPreGround() )
			{
				// && binds tighter than ||, so this fires when (vertical speed is below 0.0001 and
				// airborne bit 0x4 is set) or anim 0x20 is set. It sets landing bit 0x8, clears
				// airborne bits 0x4 and 0x1000, and cancels jump input and vertical speed.
				if( m_ChrMove.m_YSpd < 0.0001f && Utility.tstFLAG( m_PrgF , 0x4u )  || Utility.tstFLAG( m_AnmF , 0x20u ) )
				{
					Utility.clrFLAG( ref m_AnmF , 0x8u );
					Utility.orFLAG ( ref m_PrgF , 0x8u );
					Utility.clrFLAG( ref m_PrgF , 0x1004u );

					InputJump( false );
					m_ChrMove.m_YSpd = 0;
				}
			}
			else
			{
				
				// In the air, anim bit 0x8 becomes 0x20 on the first frame off the ground.
				if( Utility.tstFLAG( m_AnmF , 0x8u ) )
				{
					Utility.clrFLAG( ref m_AnmF , 0x8u );
					Utility.orFLAG ( ref m_AnmF , 0x20u );
				}
				
				// While anim bit 0x2000 is set, the airborne bits are not updated at all.
				if( Utility.tstFLAG( m_AnmF , 0x2000u ) )
				{
					return;
				}

				Utility.orFLAG( ref m_PrgF , 0x4u );
				// 0x1000 marks descending (velocity y at or below 0.0001). IsAnmWait's FALL case
				// reads it.
				if( m_ChrMove.movement.velocity.y > 0.0001f )
				{
					Utility.clrFLAG( ref m_PrgF , 0x1000u );
				}
				else
				{
					Utility.orFLAG( ref m_PrgF , 0x1000u );
				}
			}

		}

		private bool CheckPreGround()
		{
			// Runs only while moving down. It casts a line from the position along
			// MoveFallVelocity × DeltaTime; vy −10 at dt 0.02 tests roughly 0.2 below the pivot.
			if( MoveVelocity.y > -0.0001f )
			{
				return false;
			}
			RaycastHit	hit;
			if( Physics.Linecast( Position , Position + MoveFallVelocity * DeltaTime , out hit , ObjectLayerMask.Everything ) )
			{
				return true;
			}
			return false;
		}

		public void MotionPlay( string name, int layer = 0, float hokanTime = 0.2f , float speed = 1.0f )
		{
			if( string.IsNullOrEmpty(name) )
			{
				return;
			}

			if( m_Animator == null )
			{
				DebugLog.PrintError("MotionPlay error animator conpoment not found: name={0}, hokanTime={1}, speed={2}", name, hokanTime, speed );
			}

			m_Animator.speed = speed;

			// An Animator that is mid-transition gets an immediate PlayInFixedTime instead of a
			// cross-fade. Otherwise a positive blend time cross-fades over that many seconds. The
			// speed applies to the whole Animator, not just this state.
			if( m_Animator.IsInTransition( layer ) )
			{
				hokanTime = 0.0f;
			}
			if( hokanTime > 0.0f )
			{
				m_Animator.CrossFadeInFixedTime( name, hokanTime, layer );
			}
			else
			{
				m_Animator.PlayInFixedTime( name, layer );
			}
		}

		public void MotionPlay( int nameHash, int layer = 0, float hokanTime = 0.2f , float speed = 1.0f )
		{
			// A hash of 0 is treated as no animation.
			if( nameHash == 0 )
			{
				return;
			}

			if( m_Animator == null )
			{
				DebugLog.PrintError("MotionPlay error animator conpoment not found: nameHash={0}, hokanTime={1}, speed={2}", nameHash.ToString(), hokanTime, speed );
			}

			m_Animator.speed = speed;

			if( m_Animator.IsInTransition( layer ) )
			{
				hokanTime = 0.0f;
			}
			if( hokanTime > 0.0f )
			{
				m_Animator.CrossFadeInFixedTime( nameHash, hokanTime, layer );
			}
			else
			{
				m_Animator.PlayInFixedTime( nameHash, layer );
			}
		}
		public void MotionPlayTimeOfs( string name, int layer = 0, float time = 0.0f , float speed = 1.0f )
		{
			if( string.IsNullOrEmpty(name) )
			{
				return;
			}

			if( m_Animator == null )
			{
				DebugLog.PrintError("MotionPlayTime error animator conpoment not found: name={0}, time={1}", name, time );
			}

			m_Animator.speed = speed;

			// time is Animator.Play's normalized time, so 0.5 starts the state halfway through.
			// There is no blending.
			m_Animator.Play( name , layer , time );
		}
		public void MotionPlayTimeOfs( int nameHash, int layer = 0, float time = 0.0f , float speed = 1.0f )
		{
			if( nameHash == 0 )
			{
				return;
			}

			if( m_Animator == null )
			{
				DebugLog.PrintError("MotionPlayTime error animator conpoment not found: nameHash={0}, time={1}", nameHash.ToString(), time );
			}

			m_Animator.speed = speed;

			m_Animator.Play( nameHash , layer , time );
		}

		/// <summary>
		/// 子キャラクターのアニメーション再生
		/// </summary>
		/// <param name="name"></param>
		/// <param name="child"></param>
		/// <param name="hokanTime"></param>
		/// <param name="speed"></param>
		/// <param name="layer"></param>
		public void MotionPlayChild( string name, CharacterCore child, float hokanTime = 0.0f , float speed = 1.0f, int layer = -1 )
		{
			// The default layer −1 lets the Animator use the first state with that name. The
			// child's speed is left unchanged.
			if( child.m_Animator == null )
			{
				DebugLog.PrintError("MotionPlayChild error animator conpoment not found: name={0}, hokanTime={1}, speed={2}", name, hokanTime, speed );
			}
			
			if( hokanTime > 0.0f )
			{
				child.m_Animator.CrossFadeInFixedTime( name, hokanTime, layer );
			}
			else
			{
				child.m_Animator.PlayInFixedTime( name, layer );
			}
		}
		
		/// <summary>
		/// 指定モーションのフレームが最後になっているかを返す
		/// </summary>
		/// <param name="stateName">stateName</param>
		/// <returns>true 指定したモーションのフレームが最後</returns>
		public bool IsMotionEnd( string stateName , int layer = 0 )
		{
			// The next state of a transition is checked first, then the current state. A state
			// that is not playing in either, or a missing Animator, counts as ended; otherwise
			// normalizedTime ≥ 1 means at least one full play.
			if( m_Animator != null )
			{
				AnimatorStateInfo	info;
				info = m_Animator.GetNextAnimatorStateInfo( layer );
				if( !info.IsName( stateName ) )
				{
					info = m_Animator.GetCurrentAnimatorStateInfo( layer );
				}
				if( !info.IsName(stateName) )
				{
					return true;
				}

				if( info.normalizedTime < 1.0f )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 再生モーションが判定用のモーションと同じかどうか
		/// </summary>
		/// <param name="stateNameHash"></param>
		/// <param name="layer"></param>
		/// <returns></returns>
		public bool IsSameMotion( int stateNameHash , int layer = 0 )
		{
			if( m_Animator != null || stateNameHash != 0)
			{
				AnimatorStateInfo	info;
				info = m_Animator.GetNextAnimatorStateInfo( layer );
				if( info.fullPathHash != stateNameHash)
				{
					info = m_Animator.GetCurrentAnimatorStateInfo( layer );
				}
				if( info.fullPathHash != stateNameHash)
				{
					return false;
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Prefers the next state, whose fullPathHash is 0 outside a transition, then falls back to
		/// the current state. Returns false when both are 0.
		/// </summary>
		public bool GetCurrentAnmtStateInfo( ref AnimatorStateInfo oInfo , int layer = 0 )
		{
			if( m_Animator == null )
			{
				return false;
			}

			AnimatorStateInfo	info;
			info = m_Animator.GetNextAnimatorStateInfo( layer );
			if( info.fullPathHash == 0 )
			{
				info = m_Animator.GetCurrentAnimatorStateInfo( layer );
				if( info.fullPathHash == 0 )
				{
					return false;
				}
			}

			oInfo = info;
			return true;
		}
		/// <summary>
		/// When no state is found, the default struct is returned, so the result is 0.
		/// </summary>
		public float GetCurrentAnmStateNormTime( int layer = 0 )
		{
			AnimatorStateInfo	info	= new AnimatorStateInfo();
			GetCurrentAnmtStateInfo( ref info , layer );

			return info.normalizedTime;
		}

		public void RollDir( Vector3 dir )
		{
			// Faces dir with world up. A dir with a vertical component also pitches the character.
			Quaternion	qt	= new Quaternion();
			qt.SetLookRotation( dir , Vector3.up );
			transform.rotation = qt;
		}
		
		public bool IsDead( bool bLifeCulc = false )
		{
			// Death is the m_ChrF 0x10 bit. ExecDead sets it, and ExecRecovery's mask 0x128039
			// clears it.
			if( Utility.tstFLAG( m_ChrF ,	0x10u ) )
			{
				return true;
			}
			return false;
		}

		public bool IsActive()
		{
			bool	bActive = false;
			// Returns false when the object has no child named "model".
			Transform trans = this.gameObject.transform.FindChild("model");
			if( trans != null )
			{
				bActive = trans.gameObject.activeSelf;
			}
			return bActive;
		}

		public void SetVisible( bool b )
		{
			gameObject.SetActive( b );
		}

		public void SetDraw( bool b ,bool skillEnable = true)
		{
			Renderer[] rends;
			// GetComponentsInChildren skips inactive children by default, so renderers under
			// inactive objects keep their state.
			rends = this.gameObject.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in rends)
			{
				r.enabled = b;
			}

			if( !this.IsActive() )
			{
				return;
			}
		}

		public void ExecDead( CharacterCore attackChr = null , BimParam bimParam = null )
		{
			// The dead bit is set before the virtual hook runs, so OnExecDead implementations
			// already see IsDead as true.
			Utility.orFLAG( ref m_ChrF ,	0x10u );

			OnExecDead( attackChr , bimParam );

			AppDebug.Debug.Log("============================================= Exec Dead : "+gameObject );
		}

		public void ForceExecDead()
		{
			//強制死亡
			Utility.orFLAG( ref m_PrgF ,	0x80u );
			m_BattleRecord.AddUsedLife(Status.Life);
			Status.Life = 0;

			ExecDead( null );
		}

		/// <summary>
		/// 復活処理
		///        処理内容の記載を忘れずに！！
		/// </summary>
		public virtual void ExecRecovery()
		{
			m_StaminaCtrl.Reset();	// スタミナのリセット
			m_LifeCtrl.Reset();	    // 体力のリセット

			m_LPassiveSkillCtrl.Reset();// スキルのリセット
			m_ActiveSkillCtrl.Reset();	// スキルのリセット
			m_EffectiveCtrl.Reset();		// 効果スキルのリセット
			m_TriggerCtrl.Reset();		// トリガー効果のリセット
			m_ResidentEftCtrl.Reset();	// 常駐エフェクトのリセット

			Status.ResetFluid();	// 各流動項目（ライフ、スタミナ、ダウン値など）のゲームプレイ中に増減する値のリセット

			GetHideStateCtrl.Reset();// 見えなくなる処理をリセット
			GetInvisibleCtrl.Reset();// 目に見えない設定をリセット

			ResetFallParam();		// 落下距離のリセット(無いと落下ダメージを受けてしまう為)

			AnimReq( AnimBase.eANIMNO.IDLE );
			MOVE_STOP();

			CHRWAIT_SET_STIFFWATCH(ChrDefine.eSTIFF.NONE);	// ダメージ硬直の削除

			// 0x128039 includes the 0x10 death bit and the 0x8 force bit.
			Utility.clrFLAG ( ref m_ChrF    , 0x128039u );

			AnmDamageRecover( true );
			AnmInit();

			// A revived character gets awakeNDamageTime seconds of invulnerability, which
			// IsDamagable honours.
			SET_NDMGTIMER( GetBattleParam().awakeNDamageTime );

			AppDebug.Debug.Log("============================================= Exec Recovery : "+gameObject );
		}

		protected virtual void OnExecDead( CharacterCore attackChr = null, BimParam bimParam = null ){}

		public Vector3 GetModelDir()
		{
			// Horizontal facing from yaw only; yaw 90 gives (1, 0, 0).
			return Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up) * Vector3.forward;
		}

		/// <summary>
		/// 着地アニメ指定
		/// </summary>
		/// <param name="no"></param>
		public void CHRCTRL_SET_TAKEONTYPE( int no )
		{
			m_AnmNoTakeon = no;
		}

		/// <summary>
		/// 被ダメージ無効時間設定
		/// </summary>
		/// <param name="timer"></param>
		public void SET_NDMGTIMER( float timer )
		{
			m_NDmgTimer = timer;
		}

		/// <summary>
		/// 被ダメージ硬直遅延設定
		/// </summary>
		/// <param name="type"></param>
		public void CHRWAIT_SET_STIFFWATCH( ChrDefine.eSTIFF type )
		{
			// Starting a wait also clears the pending value written by SetDamageStiff.
			m_StiffWait = type;
			m_StiffWaitRes = ChrDefine.eSTIFF.NONE;
		}


		/// <summary>
		/// ダメージ許可設定
		/// </summary>
		/// <returns>true:ダメージを与えられる,false:ダメージを与えられない</returns>
		public bool IsDamagable()
		{
			// Any one of four conditions blocks damage: being dead, m_NotF 0x4 (set when down
			// stiffness ends), invulnerability above 0.0001 seconds, or skill flag 0x4.
			if( IsDead() )
			{
				return false;
			}
			if( Utility.tstFLAG( m_NotF , 0x4u ) )
			{
				return false;
			}

			// 被ダメージ無効時間中
			if( m_NDmgTimer > 0.0001f )
			{
				return false;
			}

			if( Utility.tstFLAG( ParamCurrent.SklF , 0x4u ) )
			{
				return false;
			}

			return true;
		}

		//----------------------------------------------------
		// 当たり判定の更新
		//----------------------------------------------------
		protected void UpdateCollision()
		{
			// Each frame, each sphere list is refreshed, the subclass hook adjusts it, and the
			// reused CollisionInfo is registered again with the team id as its group. A null list
			// registers nothing.
			if( this.m_ColAtkList != null )
			{
				for( int i = 0; i < m_ColAtkList.Count; i++ )
				{
					m_ColAtkList[i].Update();
				}
				UpdateAtkCol();

				m_AtkColInfo.Init();

				m_AtkColInfo.m_Owner = this.gameObject;

				m_AtkColInfo.m_Attr = CollisionInfo.eAttr.CHR_ATTACK;

				m_AtkColInfo.m_Sphere = m_ColAtkList;

				m_AtkColInfo.m_AtkCtrl = m_AtkCtrl;

				m_AtkColInfo.m_Group = m_TeamId;

				LocalSystem<CollisionManager>.Instance.AddCollisionAtk( m_AtkColInfo );
			}
			if( this.m_ColDmgList != null )
			{
				for( int i = 0; i < m_ColDmgList.Count; i++ )
				{
					m_ColDmgList[i].Update();
				}
				UpdateDmgCol();

				m_DmgColInfo.Init();

				m_DmgColInfo.m_Owner = this.gameObject;

				m_DmgColInfo.m_Attr = CollisionInfo.eAttr.CHR_DAMAGE;

				m_DmgColInfo.m_Sphere = m_ColDmgList;

				m_DmgColInfo.m_Group = m_TeamId;

				LocalSystem<CollisionManager>.Instance.AddCollisionDef( m_DmgColInfo );
			}
		}

		protected virtual void UpdateAtkCol()
		{
		}

		protected virtual void UpdateDmgCol()
		{
		}

		protected void AddCollisionSphere( List<AppCollision.GeomSphere> list, HumanBodyBones _joint, float _radius, Vector3 _ofs )
		{
			// A bone the Animator cannot resolve falls back to the root transform through
			// GetBoneTransform.
			AppCollision.AddCollisionSphere( this.gameObject , list , GetBoneTransform(_joint) , _radius , _ofs );
		}

		/// <summary>
		/// 通常攻撃開始
		/// </summary>
		public void StartNearAttack()
		{
			// Reads m_ResAtkParam, so Initialize must have run first.
			m_AtkCtrl.Start( this.gameObject , m_ResAtkParam.Get("btm_atk_9999" ), this );
		}

		public void LookAngle( float angle )
		{
			transform.rotation = Quaternion.Euler( 0, angle, 0 );
		}

		/// <summary>
		/// 指定されたキャラを検知
		/// KillerStateCtrlで使用。中味はなくてもInvisibleCtrlが機能するように実装してます
		/// </summary>
		/// <returns>検知上限に達する前に検知した場合はtrue</returns>
		public virtual bool IsRadarDetect()
		{
			return false;
		}

		/// <summary>
		/// 指定されたキャラを検知
		/// KillerStateCtrlで使用。中味はなくてもInvisibleCtrlが機能するように実装してます
		/// </summary>
		public virtual void RadarDetect( int targetId , float rate, double requestTime , bool isInverse = false )
		{
		}
		
		/// <summary>
		/// 指定されたキャラを検知
		/// KillerStateCtrlで使用。中味はなくてもInvisibleCtrlが機能するように実装してます
		/// </summary>
		public virtual void InverseDetect( int sendChrId , bool isSendChrHide )
		{
		}

		public bool IsStandAvailable()
		{
			// Sphere-casts upward from half a radius above the feet, with half the original
			// radius, over the original height minus half a radius. For example, height 1.8 and
			// radius 0.4 cast a 0.2 sphere from 0.2 up for 1.6. Any hit means there is no room to
			// stand.
			m_CrouchRay.origin		= transform.position + Vector3.up*OrgCapsuleRadius*0.5f;
			m_CrouchRay.direction	= Vector3.up;
			float	dist	= OrgCapsuleHeight-OrgCapsuleRadius*0.5f;
			if( Physics.SphereCast( m_CrouchRay , OrgCapsuleRadius*0.5f , dist ) )
			{
				return false;
			}

			return true;
		}

		public bool IsTired()
		{
			return Status.EmptyTired;
		}

		public bool IsEscape()
		{
			return Utility.tstFLAG( m_AnmF , 0x20000000u );
		}

		public bool IsDash()
		{
			// Counts only during MOVE_NORMAL with the Animator's Forward parameter at least 0.6,
			// so backward movement never counts.
			if( this.CurrentAnimNo != AnimBase.eANIMNO.MOVE_NORMAL )
			{
				return false;
			}

			// 後退ダッシュはダッシュ中と判断させない
			float forward = this.Anmt.GetFloat( ChrDefine.APROP.Forward );

			return forward >= 0.6f;
		}

		/// <summary>
		/// 落下距離算出フラグ初期化
		/// </summary>
		public void ResetFallParam()
		{
			// These sentinels make UpdateFallStart and UpdateFallEnd replace both values on their
			// first call.
			m_FallStart	= -3.4028235e+37f;
			m_FallEnd	= 3.4028235e+37f;
		}

		/// <summary>
		/// 落下開始座標の更新
		/// </summary>
		public void UpdateFallStart()
		{
			// Keeps the highest y seen since the last reset.
			if( m_FallStart < transform.position.y )
			{
				m_FallStart = transform.position.y;
			}
		}

		/// <summary>
		/// 落下終了座標の更新
		/// </summary>
		public void UpdateFallEnd()
		{
			// Keeps the lowest y seen since the last reset.
			if( m_FallEnd > transform.position.y )
			{
				m_FallEnd = transform.position.y;
			}
		}

		/// <summary>
		/// 落下距離の取得
		/// </summary>
		public float GetFallDistance()
		{
			// For example, start 12 and end 4 give 8. While either value is still a sentinel, end
			// is not below start, so the result is 0.
			if( m_FallEnd < m_FallStart )
			{
				return Mathf.Abs( m_FallStart - m_FallEnd );
			}
			return 0.0f;
		}

		/// <summary>
		/// 落下ダメージ処理
		/// </summary>
		AnimBase.eANIMNO CheckAndApplyFallDamage()
		{
			//落下ダメージが有効か確認
			if( Utility.tstFLAG( m_NotF , 0x10u ) )
			{
				return AnimBase.eANIMNO.NONE;
			}

			//落下のパラメータが規定値以内ならダメージを受けない
			float fallDmgMinLength = GetBattleParam().fallDmgMinLength;
			float fallDmgPerLengthDmg = GetBattleParam().fallDmgPerLengthDmg;
			float fallLength = GetFallDistance();
			if( fallDmgMinLength > fallLength )
			{
				return AnimBase.eANIMNO.NONE;
			}

			bool death = false;
			

			//ダメージ計算式：(落下距離 - 最小距離) × 距離当たりダメージ × 落下ダメージ倍率
			float fallParam = (fallLength - fallDmgMinLength);
			float damage = fallParam * fallDmgPerLengthDmg * ParamCurrent.FallDmgRate;

			AppDebug.Debug.Log ( "Fall Damage : " + fallLength +",DMG : " + damage+","+gameObject );
			// Passing a null attacker means no scoring and no hit voice. The result is true only
			// when this damage killed the character.
			death = AddDamage( damage, null );
			//落下で死んだ場合は死亡用の着地アニメ
			if( death )
			{
				return AnimBase.eANIMNO.DAMAGE_CMN_TAKEON_DEAD;
			}
			else
			{
				ReqVoice("PB_0007");//落転
				return AnimBase.eANIMNO.DAMAGE_CMN_TAKEON;
			}
		}

		/// <summary>
		/// 被ダメージを計算する（ダメージを計算する前に防御計算が必要なら加味する事）
		/// </summary>
		/// <param name="damage"></param>
		public bool AddDamage( float damage, CharacterCore attackChr, BimParam bimParam = null )
		{
			// Only the owner applies damage, and only while GameFlowManager reports a battle.
			if( IsOnline() && !IsMine() )
			{
				return false;
			}

			if( IsBattle() == false )
			{
				// バトルフェーズ以外は、ダメージを受けない
				return false;
			}

			bool death = false;

			// The scaled damage is rounded to an int; 33.4 × 0.5 = 16.7 becomes 17. The full
			// amount is subtracted and recorded, but the attacker's credited score is capped at
			// the remaining life, so 17 against 10 left credits 10.
			float rate = GetBimTypeDmgRate( bimParam );

			float realIncrementValue = Mathf.RoundToInt( damage * rate );

			int resultLife = Mathf.RoundToInt(realIncrementValue);
			
			int incrementValue = resultLife;
			//残り体力を超える分は加算しない
			if ( resultLife > (int)Status.Life ) {
				incrementValue	= (int)Status.Life;
			}

			float prevLife = Status.Life;

			//体力を減少
			Status.AddLife( -resultLife );
			m_BattleRecord.AddUsedLife(resultLife);
			if( resultLife >= 1 )
			{
				// Only damage of at least 1 notifies the life controller, requests the damage
				// camera for the main character, and scores for an attacker on another team.
				m_LifeCtrl.GetDamage();
				if( LocalSystem<CharacterManager>.Instance.IsMainChr( this.gameObject ) == true )
				{
					LocalSystem<CameraManager>.Instance.ReqCameraDamage();	// ダメージカメラ
				}
				if( attackChr != null && UniqueId != attackChr.UniqueId && TeamId != attackChr.TeamId )
				{
					Character attackc = LocalSystem<CharacterManager>.Instance.GetCharacter( attackChr.UniqueId ) as Character;
					if( attackc != null )
					{
						attackc.scoreCtrl.AddDamagePoint( incrementValue , transform.position );
						if( IsBattleAlone() && LocalSystem<CharacterManager>.Instance.IsMainChr( attackChr.gameObject ) == true )
						{
							LocalSystem<PointMessageManager>.Instance.AddMassageAddDamage( "pnt_msg_add_dmg" , ChrName , resultLife );
						}
					}
				}
			}

			// 死亡判定
			if( Status.Life <= 0 )
			{
				// ExecDead runs only on the transition to dead, so further damage to a dead
				// character does not repeat it.
				if( IsDead() == false )
				{
					ExecDead( attackChr , bimParam );
					death = true;
				}
			}
			else
			{
				if( attackChr != null )
				{
					// With an attacker, damage under 70 plays one voice and 70 or more plays
					// another.
					if( resultLife < 70 )
					{
						ReqVoice("PB_0008");
					}
					else
					{
						ReqVoice("PB_0011");
					}
				}

				// ダメージが入っていて、警告発動前なら警告を出す
				if( resultLife >= 1 && prevLife >= Status.LifeMax*DefaultHokan && Status.Life < Status.LifeMax*DefaultHokan )
				{
					// The warning fires only when this hit crosses the DefaultHokan fraction (0.2)
					// of max life. With max 100, going from 25 to 15 warns, but going from 18 to
					// 10 does not.
					LocalSystem<BattleNavVoiceManager>.Instance.ReqVoice( BattleNavVoice.Warning );
				}
			}
			
			return death;
		}

		/// <summary>
		/// 被ダメージを計算する際のBIMダメージ倍率値の解析
		/// </summary>
		/// <param name="bimParam">BIMのダメージ倍率値</param>
		/// <returns>解析結果の倍率値</returns>
		float GetBimTypeDmgRate( BimParam bimParam )
		{
			// With no bim the rate is 1. Otherwise it is the general bim resistance times the
			// type's resistance, for example 0.9 × 0.5 = 0.45. STRANGE adds only the flame
			// resistance, for FLAME, and unlisted types use the general rate alone.
			if( bimParam == null )
			{
				return 1f;
			}
			
			float rate	= ParamCurrent.BimResist;
			switch( bimParam.EBimType )
			{
				case BimDefine.eBimType.CRACKER :
				{
					rate*=ParamCurrent.BimCrackerResist;
					break;
				}
				case BimDefine.eBimType.TIMER :
				{
					rate*=ParamCurrent.BimTimerResist;
					break;
				}
				case BimDefine.eBimType.HOMING :
				{
					rate*=ParamCurrent.BimHomingResist;
					break;
				}
				case BimDefine.eBimType.FIXING :
				{
					rate*=ParamCurrent.BimFixinggResist;
					break;
				}
				case BimDefine.eBimType.STRANGE :
				{
					switch( bimParam.ESpType )
					{
						case BimDefine.eSpType.FLAME :
						{
							rate*=ParamCurrent.BimFlameResist;
							break;
						}
					}
					break;
				}
			}

			return rate;
		}

		/// <summary>
		/// アクション開始処理と処理開始時の消費スタミナを渡す
		/// </summary>
		/// <param name="index">アクションのindex</param>
		public void SetupStaminaFromAction( string index , float staminaRate = 1.0f )
		{
			m_StaminaCtrl.SetupStaminaFromAction( index , staminaRate );
		}

		public bool IsGettingGoods()
		{
			// True when any relief goods item reports this character (IsGettingMyself returns 1)
			// and is currently being collected.
			if( LocalSystem<ReliefGoodsManager>.Instance == null )
			{
				return false;
			}

			//対となったReliefGoodsを検索
			for( int i=0; i<LocalSystem<ReliefGoodsManager>.Instance.ReliefGoodsList.Count; i++ )
			{
				ReliefGoods goods = LocalSystem<ReliefGoodsManager>.Instance.ReliefGoodsList[i];
				if( goods.IsGettingMyself(m_UniqueId) == 1 )
				{
					// 取得中ならば
					if( goods.IsGetting() )
					{
						return true;
					}
				}
			}
			return false;
		}

		public void SetAccumulateStaminaRecover( float val )
		{
		}

		// アイテム取得者限定機能：体力を回復させる処理
		public void SetLifeRecover( float val )
		{
			// val is a fraction of initial life; 0.25 with LifeInit 200 adds 50.
			Status.AddLife(Status.LifeInit * val);
		}

		[PunRPC]
		public void KillDeathMessageRPC( int reason, int myId, int atkChrId, string bimName )
		{
			// Invoked as an RPC, with reason as an eCauseOfDeath int. Kill shows a message naming
			// both characters and, outside solo battle, plays the victim's death voice on every
			// client (isMineOnly false). Suicide and Fall share one message with no attacker id
			// (−1).
			if( LocalSystem<EventMessageManager>.Instance == null )
			{
				return;
			}

			switch( (eCauseOfDeath)reason )
			{
				case eCauseOfDeath.Kill:
				{
					LocalSystem<EventMessageManager>.Instance.AddGlobalMassage( "btm_msg_kill_01" , atkChrId, myId, bimName );

					//死亡ボイス
					if( LocalSystem<GameFlowManager>.Instance.IsBattleAlone() == false )
					{
						CharacterCore c = LocalSystem<CharacterManager>.Instance.GetCharacter( myId );
						if( c != null )
						{
							c.ReqVoice("PB_0013", false);
						}
					}
					break;
				}
				case eCauseOfDeath.Suicide:
				{
					LocalSystem<EventMessageManager>.Instance.AddGlobalMassage( "btm_msg_suicide_01" , myId , -1, bimName );
					break;
				}
				case eCauseOfDeath.Fall:
				{
					LocalSystem<EventMessageManager>.Instance.AddGlobalMassage( "btm_msg_suicide_01" , myId , -1, bimName );
					break;
				}
			}
		}

		/// <summary>
		/// 助けに行けるかどうか
		/// </summary>
		/// <param name="rescuerChr">助けに来たキャラ</param>
		/// <returns></returns>
		public bool IsRescuerOK( Character rescuerChr )
		{
			// All five conditions must hold: same team, different ids, this character dead, the
			// rescuer alive, and within RESCUER_RADIUS.
			if( m_TeamId == rescuerChr.TeamId &&
				m_UniqueId != rescuerChr.UniqueId &&
				IsDead() &&
				!rescuerChr.IsDead() &&
				Vector3.Distance( this.transform.position , rescuerChr.transform.position ) <= RESCUER_RADIUS )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// サウンドリクエスト処理
		/// </summary>
		/// <param name="index"></param>
		/// <param name="isMineOnly"></param>
        /// <returns></returns>
		public SoundPlayBack ReqSound( string index , bool isMineOnly = true )
		{
			// By default only the owner plays the sound. A missing SoundCtrl or an empty index
			// returns the default playback.
			if( isMineOnly && !IsMine() )
			{
				return default(SoundPlayBack);
			}
			if( null == GetSoundCtrl )
			{
				return default(SoundPlayBack);
			}
			if( string.IsNullOrEmpty( index ) )
			{
				AppDebug.Debug.LogWarning( "ReqSound index is null" );
				return default(SoundPlayBack);
			}
			return GetSoundCtrl.ReqSE( index );
		}

		/// <summary>
		/// Also returns the default playback when VoiceId is empty, so characters without a voice
		/// id stay silent.
		/// </summary>
		public SoundPlayBack ReqVoice( string index , bool isMineOnly = true )
		{
			if( isMineOnly && !IsMine() )
			{
				return default(SoundPlayBack);
			}
			if( null == GetSoundCtrl )
			{
				return default(SoundPlayBack);
			}
			if( string.IsNullOrEmpty( index ) )
			{
				AppDebug.Debug.LogWarning( "ReqVoice index is null" );
				return default(SoundPlayBack);
			}
			if( string.IsNullOrEmpty( VoiceId ) )
			{
				return default(SoundPlayBack);
			}
			return GetSoundCtrl.ReqVoice( index, VoiceId );
		}

		/// <summary>
		/// 現在バトル中かどうか
		/// </summary>
		/// <returns></returns>
		public bool IsBattle()
		{
			// Without a GameFlowManager, nothing counts as battle, so AddDamage deals no damage.
			if( LocalSystem<GameFlowManager>.Instance == null )
			{
				return false;
			}
			return LocalSystem<GameFlowManager>.Instance.IsBattle();
		}

		/// <summary>
		/// 対戦をひとりで体験しているかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsBattleAlone()
		{
			if( LocalSystem<GameFlowManager>.Instance == null )
			{
				return false;
			}
			return LocalSystem<GameFlowManager>.Instance.IsBattleAlone();
		}

		/// <summary>
		/// プレビュー中
		/// </summary>
		/// <returns></returns>
		public bool IsPreview()
		{
			return false;
		}

		/// <summary>
		/// バトル前かどうか
		/// NOTE: バトル中に使用する分には IsBattle() のほうを参照
		/// </summary>
		/// <returns></returns>
		public bool IsPreBattle()
		{
			if( LocalSystem<GameFlowManager>.Instance == null )
			{
				return false;
			}
			// Depends on eGameStep's numeric order: every step at or after STANDBY counts.
			return LocalSystem<GameFlowManager>.Instance.GameStep >= GameFlowManager.eGameStep.STANDBY;
		}

		public Transform GetBoneTransform( HumanBodyBones bone )
		{
			// Falls back to the root transform when there is no Animator or the bone cannot be
			// resolved.
			if( null == m_Animator )
			{
				return transform;
			}

			Transform	tran = m_Animator.GetBoneTransform( bone );
			return (null != tran) ? tran : transform;
		}

		/// <summary>
		/// ボーンにゲームオブジェクトをアタッチする
		/// </summary>
		/// <param name="bone"></param>
		/// <param name="go"></param>
		public void AttachToBone( HumanBodyBones bone , GameObject go )
		{
			// Attaching also registers the object to be destroyed with this character. SetParent
			// keeps the world position, which is why OnDamageExec resets the local position and
			// rotation afterwards.
			if( null == go )
			{
				return;
			}
			if( null == m_Animator )
			{
				return;
			}
			
			Transform	tranBone	= GetBoneTransform( bone );

			if( null == tranBone )
			{
				AppDebug.Debug.LogWarning( "Bone Not Found : " + bone );
				return;
			}

			AddAttachGo( go );
			go.transform.SetParent( tranBone );
		}

		/// <summary>
		/// キャラクターの終了処理が行われても削除されないオブジェクトを登録する。
		/// 登録されたオブジェクトはキャラクターが存在しなくなった時にキャラクターが破棄する
		/// </summary>
		/// <param name="go"></param>
		public void AddAttachGo( GameObject go )
		{
			// A linear scan keeps each object in the list only once.
			if( null == go )
			{
				return;
			}

			for( int i=0 ; i<m_AttachGoList.Count ; i++ )
			{
				if( m_AttachGoList[i] == go )
				{
					return;
				}
			}

			m_AttachGoList.Add( go );
		}

		private void UpdateAttachGo()
		{
			// Unity's == treats destroyed objects as null, so their entries are removed. The index
			// advances only when nothing was removed at that position.
			for( int i=0; i<m_AttachGoList.Count; )
			{
				if( m_AttachGoList[i] == null )
				{
					m_AttachGoList.RemoveAt( i );
				}
				else
				{
					i++;
				}
			}
		}

		private void DestroyAttachGo()
		{
			// i never advances, so each pass removes the first entry until the list is empty.
			for( int i=0; i<m_AttachGoList.Count; )
			{
				if( m_AttachGoList[i] != null )
				{
					UnityEngine.Object.Destroy( m_AttachGoList[i] );
				}
				m_AttachGoList.RemoveAt( i );
			}
		}

		/// <summary>
		/// セキュア値の改ざんチェックを行う
		/// </summary>
		private void CheckIllegal()
		{
			bool isIlligal = Utility.CheckCryptValueIllegal( m_IllegalCheckList );
			if( isIlligal )
			{
				// どこかで改ざんが検知された
				LocalSystem<BattleCacheManager>.Instance.Cache.illegal_num += 1;
			}
		}

		/// <summary>
		/// スタミナの表示上の現在値を最大値へ設定する
		/// 通常は描画直後にフラグは自動で落ちる。
		/// スタミナが減り、増えるで現在値と定数の往復を操作手動以外で
		/// 違和感なく行いたい特殊な処理向け
		/// </summary>
		public void ForceIndicateMax()
		{
			// Only raises the stamina controller's flag; the controller acts on it.
			m_StaminaCtrl.ForceIndicationMax = true;
		}

		/// <summary>
		/// ネットプレイヤー
		/// </summary>
		public PhotonPlayer NetPlayer
		{
			get
			{
				// Null without a PhotonView; otherwise the view's owning player.
				if( null == m_PhotonView )
				{
					return null;
				}
				return m_PhotonView.owner;
			}
		}

		/// <summary>
		/// オンライン通信の初期化
		/// </summary>
		void SetUpNetWork()
		{
			// When a transform sync component exists, it is switched to UseSelfUpdate.
			m_Net				= GetComponent( typeof(NetChara) ) as NetChara;
			m_PhotonView		= PhotonView.Get( this );
			m_TransformSync		= GetComponent( typeof(ObjectTransformSync) ) as ObjectTransformSync;

			if( m_TransformSync != null )
			{
				m_TransformSync.UseSelfUpdate();
			}

		}

		protected void CallOwnerRPC( string methodName, params object[] parameters )
		{
			// Sends to the player who owns this PhotonView.
			m_PhotonView.RPC( methodName, NetPlayer, parameters );
		}

		protected void CallRPC( string methodName, PhotonTargets target, params object[] parameters )
		{
			m_PhotonView.RPC( methodName, target, parameters );
		}

		protected void CallRPC( string methodName, PhotonPlayer targetPlayer, params object[] parameters )
		{
			m_PhotonView.RPC( methodName, targetPlayer, parameters );
		}

		/// <summary>
		/// オンラインかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsOnline()
		{
			// Online requires both that PUNUtil reports online and that a NetChara component is
			// present.
			if( PUNUtil.IsOnline() && m_Net != null )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 自分のか(オンライン時はネット上同期された状態で独立して存在するものなので、自分だとわかるのはこの処理)
		/// </summary>
		/// <returns></returns>
		public bool IsMine()
		{
			// Without a PhotonView, every character counts as local, so such scenes treat all
			// characters as owned.
			if( null == m_PhotonView )
			{
				return true;
			}
			if( m_PhotonView != null )
			{
				if( m_PhotonView.isMine )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// マスターかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsMaster()
		{
			return PUNUtil.IsMaster();
		}

		/// <summary>
		/// キャラネット データを設定
		/// </summary>
		public void NetSetChara()
		{
			// Only the owner sends, and only while online.
			if( IsOnline() == false || IsMine() == false )
			{
				return;
			}
			m_Net.SendNetCharaCore( this );
		}

		/// <summary>
		/// 現在アクションナンバーを設定（オンライン時に情報を飛ばす）
		/// </summary>
		public void NetSetActionNo( AnimBase.eANIMNO no )
		{
			//ネット専用なので常時送る
			m_Net.SetActionNo( no );
		}

		/// <summary>
		/// キャラネット情報を設定
		/// </summary>
		public void NetSetChara( ChrBehaviour chrBehaviour )
		{
			//オン時は送る
			if( IsOnline() == false || IsMine() == false )
			{
				return;
			}
			m_Net.SendNetChara( chrBehaviour );
		}

		/// <summary>
		/// 他人のキャラネット情報を取得
		/// </summary>
		public void NetGetStateFlags()
		{
			// Overwrites m_ChrF, m_AnmF, m_PrgF and m_DmgF with the owner's values; the other flag
			// words keep their local values.
			m_ChrF	= m_Net.GetStateFlagChr();
			m_AnmF	= m_Net.GetStateFlagAnm();
			m_PrgF	= m_Net.GetStateFlagPrg();

			m_DmgF	= m_Net.GetStateFlagDmg();
		}

		/// <summary>
		/// （ネット情報）リクエストアニメの取得（自身か他キャラの判定はメソッド内で行っている為、MODEに依存しなくて良い）
		/// </summary>
		public AnimBase.eANIMNO NetReceiveActionNo()
		{
			// Returns the animation number most recently received in NetChara.
			return m_Net.GetAnimNo();
		}
	}
}
