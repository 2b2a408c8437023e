/*
 * Drives a thrown projectile that, depending on its master-data type, flies along a scripted arc,
 * chases a target over the navigation mesh, or drops under physics and waits for enemies to come
 * near, and then explodes or disappears. Start loads the parameters through Setup, and
 * SetupBimType fills the slots of a nested BimBehaviour with delegates. Update runs the lifetime
 * slot, LateUpdate runs the post-move checks and then records this frame's position and
 * displacement, and Unity's collision and damage callbacks feed the remaining slots. Each slot is
 * dropped once its delegate returns true. Movement, lifetime and hit handling are registered only
 * on the copy whose PhotonView is ours or that has none, while the homing and fixing proximity
 * checks run on clients that own the characters they test; online, explosions and removal are
 * routed to the owner by RPC and broadcast from there.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using App;

namespace App
{
    /// <summary>
    /// 弾クラス
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(Collider))]
    public class Bim :
        MonoBehaviour,
        UnityEngine.EventSystems.IEventSystemHandler,
        IHitMessage
    {
        //! ダメージサイズ
        private static readonly float m_DamageSize = 0.2f;

        //! 誘導開始までの時間[sec]
        private static readonly float InductionDelay = 2.0f;

        //! 地面を走る事ができるスロープ制限角度
        private const float SLOPE_LIMIT = 45.0f;

        //! 不正な座標判定
        private const float IllegalPos = 1000.0f;

        //! 誘導弾が地面に埋まらないように床より上にオフセットをかける
        private const float NavBaseOfs = 1.0f;

        //! 固有アトリビュート ############################
        public BimParam GetBimParam { get { return m_BimParam; } }
        /// <summary>
        /// Master-data row loaded by Setup from ResourceIndex; if the lookup fails it stays null
        /// and no behaviour is registered.
        /// </summary>
        private BimParam m_BimParam;
        /// <summary>
        /// Key passed to Setup in Start, so it has to be assigned before the object's first frame.
        /// </summary>
        public string ResourceIndex { get; set; }

        private ObjectPool mPool;
        public ObjectPool Pool
        {
            get { return mPool; }
            set { mPool = value; }
        }

        private Rigidbody m_Rigidbody;
        private TrailRenderer m_TrailRenderer;
        private float m_LifeTime;
        private Vector3 mHitCollisionNormal;            //衝突時のノーマル
        private Collider m_Collider;
        /// <summary>
        /// Magnitude of the force ReturnPhysics applies; the direction is normalised first, so only
        /// this value sets the push strength.
        /// </summary>
        private float m_ReflectScale = 100.0f; //床を貫通しないように反射量をスケール
        private PhotonView myPV;
        public PhotonView MyPV { get { return myPV; } }
        /// <summary>
        /// Resolved in Setup from OwnerChrId and retried every Update while null; the movement
        /// coroutines remove the bim once it becomes null, and the proximity checks read its
        /// per-type parameters.
        /// </summary>
        private CharacterCore m_Owner;                  //持ち主のキャラ
        public int OwnerChrId { get; set; }             //オーナーのIDはインスパン後にセットされるので気をつける
        /// <summary>
        /// Launch vector that NormalMove feeds, with the start position and elapsed time, into the
        /// arc calculation.
        /// </summary>
        public Vector3 ThrowForce { get; set; }
        /// <summary>
        /// Rotation handed to the explosions this bim creates; copied from SendFirstRot in Setup,
        /// so SendFirstRot has to be set before Start.
        /// </summary>
        private Quaternion mFirstRot = Quaternion.identity;
        public Quaternion SendFirstRot = Quaternion.identity;

        //! ローカル共通データ
        private LocalParamGetter<BimParam> mResBimParam;

        //! 誘導弾ナビゲーション用
        private NavMeshAgent m_NavAgent;
        /// <summary>
        /// Target used by the homing type; it needs a character before Start, because SetupBimType
        /// removes a homing bim that has no target.
        /// </summary>
        private ChrTarget m_NavTarget = new ChrTarget();
        public ChrTarget NavTarget { get { return m_NavTarget; } }

        //! UpdateCoroutine用
        private Vector3 m_OldForce = Vector3.zero;
        /// <summary>
        /// Position at the end of the previous LateUpdate; together with m_OldForce, the
        /// displacement over the last frame, it lets CheckNormalAfter test the segment travelled
        /// and reflect the motion.
        /// </summary>
        private Vector3 m_OldPos = Vector3.zero;
        /// <summary>
        /// Holds the delegate slots chosen by SetupBimType; each callback below returns true when
        /// it has finished, which empties its slot.
        /// </summary>
        private BimBehaviour m_BimBehaviour = new BimBehaviour();
        private SoundCtrl m_SoundCtrl;
        /// <summary>
        /// Seconds since the bim started updating, advanced in Update; IsInductionOK compares it
        /// with InductionDelay.
        /// </summary>
        private float m_InductionDelayCount;

        //! 寿命オーバーライド用
        private float m_LifeOption = -1.0f;
        /// <summary>
        /// A negative value means no override; Setup uses a non-negative value as the lifetime only
        /// for TIMER bims.
        /// </summary>
        public float LifeOption { get { return m_LifeOption; } set { m_LifeOption = value; } }

        //SE管理
        SoundPlayBack m_MoveSE;

        //! 通常弾の移動後チェック
        private Func<Bim, bool> CheckNormalAfter = self =>
        {
            //埋まった位置を補正 あたる位置ではないのでCheckˇAfterで別に調整する
            RaycastHit hit;
            // The scripted arc moves the bim with its collider disabled, so a line cast over the
            // segment travelled since the last frame stands in for collision detection.
            if (Physics.Linecast(self.m_OldPos, self.transform.position, out hit, ObjectLayerMask.Attackable) == true)
            {
                // Pushes the bim out along the normal by 1.05 times the distance from the segment
                // start to the hit point; a hit at distance 0.4 places it 0.42 units out from the
                // hit point.
                self.transform.position = hit.point + hit.normal * hit.distance * 1.05f;
                self.mHitCollisionNormal = hit.normal;


                // Touch-exploding bims end here; returning true drops this check, and
                // CreateExplosion handles removal.
                if (self.m_BimParam.isTouchExecute == true)
                {
                    self.CreateExplosion();
                    return true;
                }

                // Restarting m_LifeTime with timerCount makes OnUpdate end the bim timerCount
                // seconds after landing; only map surfaces no steeper than SLOPE_LIMIT count, so a
                // 30 degree slope starts the timer and a 60 degree wall does not.
                if (self.m_BimParam.countStartOnGround == true)
                {
                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Map"))
                    {
                        //坂のないところは戻ってこないので対策
                        float angle = Vector3.Angle(self.mHitCollisionNormal, Vector3.up);
                        if (angle <= SLOPE_LIMIT)
                        {
                            self.m_LifeTime = self.m_BimParam.timerCount;
                        }
                    }
                }

                // Hitting a character layer restarts the timer the same way; if both conditions
                // match, the value written is the same.
                if (self.m_BimParam.isCountStartOnCharacter == true)
                {
                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Character") ||
                        hit.collider.gameObject.layer == LayerMask.NameToLayer("CharacterBody"))
                    {
                        self.m_LifeTime = self.m_BimParam.timerCount;
                    }
                }

                self.ReqSound("BimHit", true);
                // Hands the bim over to rigidbody physics from last frame's position, pushed along
                // last frame's displacement mirrored about the surface normal; a displacement of
                // (1,-1,0) against an upward normal becomes (1,1,0).
                self.ReturnPhysics(self.m_OldPos, Vector3.Reflect(self.m_OldForce, self.mHitCollisionNormal));

                // Stops the scripted arc so it no longer overwrites the position set by physics;
                // after this, collisions arrive through HitCollisionNormal because ReturnPhysics
                // enabled the collider.
                self.m_BimBehaviour.StopUpdateCoroutine();
                return true;
            }
            return false;
        };

        //! 誘導弾の移動後チェック
        private Func<Bim, bool> CheckHomingAfter = self =>
        {
            // This check is registered only on the client that owns the target character, so the
            // trigger test uses that client's view of the target.
            CharacterCore target = self.NavTarget.Target;
            if(target == null)
            {
                self.Remove();
                return true;
            }

            // Distance is measured to the hips bone when it exists, otherwise to the character
            // root.
            Transform tgtCol = target.GetBoneTransform(HumanBodyBones.Hips);    //手を離した後でもアタリ判定はごまかす
            if(tgtCol == null)
            {
                tgtCol = target.transform;
            }

            Vector3 pos = self.transform.position;

            bool isTri = false;

            // Trigger radius is the master value scaled by the owner's per-type multiplier when
            // one exists; 2.0 with a multiplier of 1.5 gives 3.0.
            float range = self.m_BimParam.triggerRange;

            ChrParam.BimParam charBimParam = self.m_Owner.ParamCurrent.GetCharBimParam(self.m_BimParam.EBimType);
            if (charBimParam != null)
            {
                range *= charBimParam.m_TriggerRange;
            }

            if (Vector3.Distance(pos, tgtCol.position) <= range)
            {
                isTri = true;
            }

            // A second test measures from a point one unit below the bim to the target's root, so
            // either distance being within range arms the trigger.
            Vector3 bodyPos = pos;
            bodyPos.y = pos.y - 1.0f;
            if (Vector3.Distance(bodyPos, target.transform.position) <= range)
            {
                isTri = true;
            }

            // The blast is armed only when no Map geometry lies between the bim and the measured
            // target point; after arming, the check is dropped even though the explosion waits
            // timerCount seconds.
            if (isTri == true && Physics.Linecast(pos, tgtCol.position, ObjectLayerMask.Map) == false)
            {
                self.TimeLagExplosion(self.m_BimParam.timerCount);
                return true;
            }
            return false;
        };

        //! 固定型徘徊弾の移動後チェック
        private Func<Bim, bool> CheckFixingAfter = self =>
        {
            // This loop tests only characters the local client owns, so each client triggers the
            // bim for its own characters; a character is skipped if it is the owner, dead, hidden,
            // on the owner's team or has IndicationRank 0, and nothing triggers while the bim has
            // no owner.
            for(int i = 0; i < LocalSystem<CharacterManager>.Instance.Characters.Count; i++)
            {
                CharacterCore cchara = LocalSystem<CharacterManager>.Instance.Characters[i];
                if(cchara == null)
                {
                    continue;
                }

                if(cchara.IsMine() == false)
                {
                    continue;
                }

                if (self.m_Owner == null)
                {
                    continue;
                }

                if (cchara.gameObject == self.m_Owner.gameObject)
                {
                    continue;
                }

                //相手が死んでいるとき
                if(cchara.IsDead() == true)
                {
                    continue;
                }

                if (cchara.IsHide() == true)
                {
                    continue;
                }

                //同チームの時
                if (cchara.TeamId == self.m_Owner.TeamId)
                {
                    continue;
                }

                if(cchara.Status.IndicationRank == 0)
                {
                    continue;
                }

                //一定以上近づいたら
                Vector3 tPos = cchara.Position - self.transform.position;

                // Same range scaling as the homing check; the first character found within range
                // arms the delayed explosion and ends the check.
                float range = self.m_BimParam.triggerRange;
                ChrParam.BimParam charBimParam = self.m_Owner.ParamCurrent.GetCharBimParam(self.m_BimParam.EBimType);
                if (charBimParam != null)
                {
                    range *= charBimParam.m_TriggerRange;
                }
                if (tPos.magnitude > range)
                {
                    continue;
                }

                self.TimeLagExplosion(self.m_BimParam.timerCount);
                return true;
            }
            return false;
        };

        //! 通常弾の衝突処理
        private Func<Bim, Collision, bool, bool> HitCollisionNormal = (self, col, isEnter) =>
        {
            //衝突時の座標を記憶しておく
            if (isEnter == true)
            {
                // Only the first contact plays the hit sound; OnCollisionStay passes isEnter as
                // false.
                self.ReqSound("BimHit", true);
            }
            for(int i = 0; i < col.contacts.Length; i++)
            {
                // Each contact overwrites the stored normal, which CreateExplosion later passes on
                // as the hit normal.
                self.mHitCollisionNormal = col.contacts[i].normal;


                if (self.m_BimParam.isTouchExecute == true)
                {
                    self.CreateExplosion();
                    return true;
                }

                // A contact that meets either condition restarts the lifetime countdown and ends
                // the scripted movement and the line-cast check; returning true also stops
                // collision handling, so only the first qualifying contact counts.
                bool isCountStart = false;

                if (self.m_BimParam.countStartOnGround == true)
                {
                    if (col.contacts[i].otherCollider.gameObject.layer == LayerMask.NameToLayer("Map"))
                    {
                        //坂のないところは戻ってこないので対策
                        float angle = Vector3.Angle(self.mHitCollisionNormal, Vector3.up);
                        if (angle <= SLOPE_LIMIT)
                        {
                            isCountStart = true;
                        }
                    }
                }

                if (self.m_BimParam.isCountStartOnCharacter == true)
                {
                    if (col.contacts[i].otherCollider.gameObject.layer == LayerMask.NameToLayer("Character") ||
                        col.contacts[i].otherCollider.gameObject.layer == LayerMask.NameToLayer("CharacterBody"))
                    {
                        isCountStart = true;
                    }
                }

                if(isCountStart == true) {
                    self.m_LifeTime = self.m_BimParam.timerCount;
                    self.m_BimBehaviour.StopUpdateCoroutine();
                    self.m_BimBehaviour.EndCheckAfter();
                    return true;
                }
            }
            return false;
        };

        //! 誘導弾の衝突処理
        private Func<Bim, Collision, bool, bool> HitCollisionHoming = (self, col, isEnter) =>
        {
            //衝突時の座標を記憶しておく
            if (isEnter == true)
            {
                self.ReqSound("BimHit", true);
            }
            // Homing bims react to contacts only when they explode on touch; otherwise this
            // returns false and keeps being called.
            for(int i = 0; i < col.contacts.Length; i++)
            {
                self.mHitCollisionNormal = col.contacts[i].normal;

                if (self.m_BimParam.isTouchExecute == true)
                {
                    self.CreateExplosion();
                    return true;
                }

            }
            return false;
        };

        //! 寿命判定
        private Func<Bim, bool> OnUpdate = self =>
        {
            // Counts down each frame from the value Setup chose; the collision and line-cast
            // checks may reset it to timerCount.
            self.m_LifeTime -= Time.deltaTime;

            if(self.m_LifeTime <= 0.0f)
            {
                // isLifeEndExplode chooses between an explosion and a removal without one, which
                // online shows the vanishing effect through RemoveBimRPC.
                if(self.m_BimParam.isLifeEndExplode == true)
                {
                    self.CreateExplosion();
                }
                else
                {
                    self.NotExplode();
                }
                return true;
            }
            return false;
        };

        //! ダメージ処理
        private Func<Bim, DamegeInfo, bool> OnDamage = (self, damageInfo) =>
        {
            // Only damage carrying a BimParam, that is damage dealt by a bim, is considered; other
            // damage leaves the handler registered.
            if (damageInfo.mAttackWork.m_BimParam == null)
            {
                return false;
            }

            //誘導弾で攻撃できる時間かどうか
            if(self.IsInductionOK() == true)
            {
                // Homing and fixing bims explode once InductionDelay has passed; before that, or
                // for other types, returning false keeps the handler for the next hit.
                self.CreateExplosion();
                return true;
            }
            return false;
        };

        protected void Awake()
        {
            m_Rigidbody = GetComponent<Rigidbody>();
            m_TrailRenderer = GetComponent<TrailRenderer>();
            m_Collider = GetComponent<Collider>();
            m_SoundCtrl = GetComponent<SoundCtrl>();
            // The PhotonView is fetched in Awake so IsMine and the RPC calls can use it from Start
            // onwards.
            myPV = PhotonView.Get(this);
        }

        private void Start()
        {
            if (mResBimParam == null) { mResBimParam = new LocalParamGetter<BimParam>(); }

            // Starts kinematic with no gravity and no trail; each movement type then sets its own
            // physics state, and SetupBimType decides whether the trail shows.
            m_Rigidbody.isKinematic = true;
            m_Rigidbody.useGravity = false;
            m_TrailRenderer.enabled = false;
            // Setup registers the behaviours and the coroutine name, so it must run before
            // StartUpdateCoroutine; if the master data is missing nothing is registered and the
            // start call does nothing.
            Setup(ResourceIndex, OwnerChrId);
            m_BimBehaviour.StartUpdateCoroutine();
        }

        private void Update()
        {
            // The owner may not be resolvable when Setup runs, so the lookup is retried each frame
            // until it succeeds.
            if (m_Owner == null) { m_Owner = LocalSystem<CharacterManager>.Instance.GetCharacter(OwnerChrId); }
            m_NavTarget.CheckDead();
            UpdateCount();
            // Lifetime runs in Update, while the post-move checks run in LateUpdate after the
            // movement coroutines have advanced this frame's position.
            m_BimBehaviour.DoOnUpdate();
        }

        private void LateUpdate()
        {
            m_BimBehaviour.DoCheckAfter();
            m_BimBehaviour.DoCheckAfterSub();
            // UpdateMoveWork runs last so m_OldPos and m_OldForce describe the finished frame when
            // the checks run in the next one.
            UpdateMoveWork();
        }

        /// <summary>
        /// オンラインかチェック
        /// </summary>
        public bool IsOnline()
        {
            if(PUNUtil.IsOnline() == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 自分のものか確認
        /// </summary>
        public bool IsMine()
        {
            // PhotonViewが取得できない場合は自分ののものとする
            if (myPV == null)
            {
                // With no PhotonView the bim counts as local, so SetupBimType still registers the
                // owner-only behaviours.
                return true;
            }
            if(myPV.isMine == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 徘徊弾重要データ更新
        /// </summary>
        private void UpdateMoveWork()
        {
            // Displacement since the last LateUpdate; moving from (0,5,0) to (1,4,0) stores
            // (1,-1,0), which CheckNormalAfter reflects on impact.
            m_OldForce = transform.position - m_OldPos;
            m_OldPos = this.transform.position;

            //座標が不正な時はどうしようもないので消す
            if (Mathf.Abs(transform.position.x) > IllegalPos
                || Mathf.Abs(transform.position.y) > IllegalPos
                || Mathf.Abs(transform.position.z) > IllegalPos)
            {
                // Any coordinate beyond IllegalPos in absolute value, such as y = -1200, removes
                // the bim without an explosion.
                AppDebug.Debug.LogWarning("IllegalPos Check Pos Remove : {0}", name);
                NotExplode();
            }
        }

        /// <summary>
        /// 地面貫通対策に反射用Physicsテスト
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        private void ReturnPhysics(Vector3 pos, Vector3 vec)
        {
            // Switches from scripted to physical motion: the rigidbody becomes dynamic with
            // gravity and gets one AddForce of m_ReflectScale along the normalised direction, and
            // the collider is turned back on so OnCollision callbacks start arriving.
            transform.position = pos;
            m_Rigidbody.isKinematic = false;
            m_Rigidbody.AddForce(vec.normalized * m_ReflectScale);
            m_Rigidbody.useGravity = true;
            m_Collider.enabled = true;
        }

        /// <summary>
        /// 衝突判定
        /// </summary>
        private void OnCollisionStay(Collision col)
        {
            // Stay is forwarded as well because Enter fires once per contact; the current hit
            // handler keeps testing contacts while the bim rests or slides.
            m_BimBehaviour.DoHitCollision(col, false);
        }

        private void OnCollisionEnter(Collision col)
        {
            m_BimBehaviour.DoHitCollision(col, true);

        }

        /// <summary>
        /// 爆発生成要求
        /// </summary>
        [PunRPC]
        private void CreateExplosionRPC(Vector3 pos, Vector3 hitCol, Quaternion rot, string bimId, int chrId)
        {
            // Remote copies may receive this before their own Setup has succeeded or their owner
            // has been found, so the parameters and owner are rebuilt from the ids sent with the
            // call.
            if(mResBimParam == null)
            {
                mResBimParam = new LocalParamGetter<BimParam>();
            }
            if(m_BimParam == null && mResBimParam != null)
            {
                m_BimParam = mResBimParam.Get(bimId);
            }
            if(m_Owner == null)
            {
                m_Owner = LocalSystem<CharacterManager>.Instance.GetCharacter(chrId);
            }
            LocalSystem<LaunchExplosion>.Instance.Create(pos, hitCol, m_BimParam, m_Owner, rot);
        }

        /// <summary>
        /// オーナー爆発生成要求
        /// </summary>
        [PunRPC]
        private void OwnerCreateExplosionRPC()
        {
            // Runs on the owner: every client, this one included, creates the explosion from the
            // owner's position and normal, then Remove deletes the bim everywhere with isExploded
            // true, so no vanishing effect is shown.
            myPV.RPC("CreateExplosionRPC", PhotonTargets.All, transform.position, mHitCollisionNormal, mFirstRot, m_BimParam.index, m_Owner.UniqueId);
            Remove();
        }

        /// <summary>
        /// Bimを消す
        /// </summary>
        public void Remove(bool isExploded = true)
        {
            //ネット中でオーナーなら
            if (IsOnline() && IsMine())
            {
                // AllBuffered makes Photon keep the call for clients that join later, so they drop
                // the bim too; the destroy itself happens inside RemoveBimRPC on each client.
                myPV.RPC("RemoveBimRPC", PhotonTargets.AllBuffered, isExploded);
            }
            //それ以外は削除のみ
            else
            {
                // Offline, or on a copy this client does not own, the object is destroyed only
                // locally and the slots are cleared so no delegate runs again.
                GameObject.Destroy(gameObject);
                m_BimBehaviour.Clear();
                m_MoveSE.Stop();
            }
        }

        /// <summary>
        /// Bim削除RPC
        /// </summary>
        [PunRPC]
        public void RemoveBimOwnerRPC(bool isExploded = true)
        {
            // Owner-side entry point for NotExplode, so the buffered removal is sent from the
            // owner.
            Remove(isExploded);
        }

        /// <summary>
        /// Bim削除RPC
        /// </summary>
        [PunRPC]
        public IEnumerator RemoveBimRPC(bool isExploded)
        {
            // 爆発しないで消滅はインクの消滅エフェクトを発生させる
            if (isExploded == false)
            {
                // The effect is parented to the bim's parent rather than the bim, so it outlives
                // the Destroy below.
                ParticleControl exp = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("eft_explosion_SS", gameObject.transform.parent);
                if (exp != null)
                {
                    exp.transform.position = gameObject.transform.position;
                }
            }

            // Slots are cleared before the one-frame wait so no delegate fires while the bim waits
            // to be destroyed.
            m_BimBehaviour.Clear();
            m_MoveSE.Stop();

            yield return 0;
            // The object is destroyed and its view ID freed one frame later, because a coroutine
            // does not resume once its object has been destroyed.
            GameObject.Destroy(gameObject);
            PhotonNetwork.UnAllocateViewID(myPV.viewID);
        }

        //! セットアップ
        public void Setup(string index, int chrId)
        {
            //マスターデータ
            m_BimParam = mResBimParam.Get(index);
            // An unknown index leaves every slot empty and the lifetime unset, so the bim neither
            // moves by script nor expires on its own.
            if(m_BimParam == null)
            {
                return;
            }

            m_Owner = LocalSystem<CharacterManager>.Instance.GetCharacter(chrId);

            //初速度
            mFirstRot = SendFirstRot;

            // The override applies only to TIMER bims with a non-negative LifeOption; otherwise
            // maxLife plus the owner's m_AddMaxLife is used, so 5 + 1.5 gives 6.5 seconds, while
            // LifeOption 3 on a TIMER bim gives exactly 3.
            if(m_LifeOption < 0.0f || m_BimParam.EBimType != BimDefine.eBimType.TIMER)
            {
                //最大寿命
                m_LifeTime = m_BimParam.maxLife;
                if (m_Owner != null)
                {
                    ChrParam.BimParam charBimParam = m_Owner.ParamCurrent.GetCharBimParam(this.m_BimParam.EBimType);
                    if (charBimParam != null)
                    {
                        m_LifeTime += charBimParam.m_AddMaxLife;
                    }
                }
            }
            else
            {
                m_LifeTime = m_LifeOption;
            }

            // SetupBimType reads m_BimParam, m_Owner and NavTarget, which is why it runs last.
            SetupBimType();
        }

        public void CreateExplosion()
        {
            // Online, the request goes to the PhotonView owner whichever client detected the
            // trigger, and the owner broadcasts the explosion.
            if (IsOnline() == true)
            {
                myPV.RPC("OwnerCreateExplosionRPC", myPV.owner);
            }
            else
            {
                // Offline the explosion is created here at the current position with the last
                // recorded hit normal.
                LocalSystem<LaunchExplosion>.Instance.Create(transform.position, mHitCollisionNormal, this.m_BimParam, m_Owner, mFirstRot);
                GameObject.Destroy(gameObject);
                m_BimBehaviour.Clear();
            }
        }

        /*!
         * @briefBIM消去
         */
        public void NotExplode()
        {
            if (IsOnline() == true)
            {
                // Online, removal is routed through the owner so RemoveBimRPC runs with isExploded
                // false on every client.
                myPV.RPC("RemoveBimOwnerRPC", myPV.owner, false);
            }
            else
            {
                GameObject.Destroy(gameObject);
                m_BimBehaviour.Clear();
            }
        }

        //----- IHitMessage interface ------------------------------------------------------------

        public void OnRegistHitNode(HitInfo hitInfo)
        {
        }

        public void OnAtkExec(HitInfo hitInfo)
        {
        }

        public void OnHitExec(DamegeInfo damageInfo)
        {
        }

        public void OnDamageExec(DamegeInfo damageInfo)
        {
            // Forwards to the registered damage handler, which exists only on the owning copy.
            m_BimBehaviour.DoOnDamage(damageInfo);

        }

        //爆発タイミング調整
        public void TimeLagExplosion(float time, Action cbExpl = null, Func<bool> isCancel = null, Action cbCancel = null)
        {
            // The wait runs as a coroutine on this object, so Unity ends it if the bim is
            // destroyed before the delay is over.
            StartCoroutine(TimeLagExplosionC(time, cbExpl, isCancel, cbCancel));
        }

        private IEnumerator TimeLagExplosionC(float time, Action cbExpl, Func<bool> isCancel, Action cbCancel)
        {
            // A zero or negative delay skips the wait and explodes in the same frame.
            if(time > 0.0f)
            {
                float timeCount = 0.0f;

                // The cancel test runs before the time test on each pass, and time is added after
                // it; with a 1 second delay and 0.25 second frames the explosion fires on the
                // fifth pass.
                while(true)
                {
                    //キャンセル確認
                    if(isCancel != null && isCancel() == true)
                    {
                        if(cbCancel != null)
                        {
                            cbCancel();
                        }
                        yield break;
                    }

                    if(timeCount >= time)
                    {
                        break;
                    }
                    timeCount += Time.deltaTime;
                    yield return true;
                }
            }

            // The callback runs just before the explosion request.
            if (cbExpl != null)
            {
                cbExpl();
            }
        
            CreateExplosion();
        }

        //攻撃範囲の残像エフェクトをつけるか
        private bool CheckUseTrail()
        {
            bool isUseTrail = false;

            //一人用ゲームなら
            if(null != LocalSystem<GameFlowManager>.Instance && LocalSystem<GameFlowManager>.Instance.IsBattleAlone() == true)
            {
                return true;
            }

            GameObject mainChr = LocalSystem<CharacterManager>.Instance.MainCharacter;

            // Otherwise the trail shows only for bims thrown by the local main character or by a
            // character on its team.
            if (mainChr == gameObject.GetComponent<Bim>().m_Owner.gameObject)
            {
                isUseTrail = true;
            }
            else if(null != mainChr)
            {
                CharacterCore mainChrCore = mainChr.GetComponent<CharacterCore>();

                if (null != mainChrCore)
                {
                    // チームプレイなら自分のオペレータ、砲撃にも残像エフェクトをつける
                    if (m_Owner.TeamId == mainChrCore.TeamId)
                    {
                        isUseTrail = true;
                    }
                }
            }

            return isUseTrail;
        }

        public SoundPlayBack ReqSound(string index, bool isMineOnly = true)
        {
            // Each early exit returns a newly constructed SoundPlayBack rather than null.
            if (isMineOnly == true && IsMine() == false)
            {
				return new SoundPlayBack();
            }

            if (null == m_SoundCtrl)
            {
				return new SoundPlayBack();
            }

            if (string.IsNullOrEmpty(index) == true)
            {
                AppDebug.Debug.LogWarning("ReqSound index is null");
				return new SoundPlayBack();
            }

            return m_SoundCtrl.ReqSE(index);
        }

        private void UpdateCount()
        {
            // Accumulates from the first Update, so the induction window opens InductionDelay
            // seconds after the bim starts updating.
            m_InductionDelayCount += Time.deltaTime;
        }

        private bool IsInductionOK()
        {
            // Only homing and fixing types can be set off by damage; for them a count of 1.9
            // returns false and 2.0 returns true.
            switch (m_BimParam.EBimType)
            {
                case BimDefine.eBimType.HOMING:
                case BimDefine.eBimType.FIXING:
                    return m_InductionDelayCount >= InductionDelay;
            }

            return false;
        }

        /// <summary>
        /// Each slot holds one delegate that Bim calls from a Unity callback; a delegate returning
        /// true is removed, so a handler runs each time until it reports it has finished, and the
        /// End methods drop a slot without calling it.
        /// </summary>
        private class BimBehaviour
        {
            private Bim m_Owner;
            /// <summary>
            /// Name of the movement coroutine; it is started by name so StopUpdateCoroutine can
            /// stop it by the same string.
            /// </summary>
            private string m_UpdateCoroutine;
            private Func<Bim, bool> m_CheckAfter;
            private Func<Bim, bool> m_CheckAfterSub;
            private Func<Bim, bool> m_OnUpdate;
            private Func<Bim, Collision, bool, bool> m_HitCollision;
            private Func<Bim, DamegeInfo, bool> m_OnDamage;

            public BimBehaviour()
            {
            }

            public void Clear()
            {
                // Empties every slot and stops the movement coroutine, after which nothing
                // registered by SetupBimType runs again.
                StopUpdateCoroutine();
                EndCheckAfter();
                EndCheckAfterSub();
                EndOnUpdate();
                EndHitCollision();
                EndOnDamage();
            }

            public void SetOwner(Bim owner)
            {
                m_Owner = owner;
            }

            public void SetUpdateCoroutine(string name)
            {
                m_UpdateCoroutine = name;
            }

            public void StartUpdateCoroutine()
            {
                if(string.IsNullOrEmpty(m_UpdateCoroutine) == true)
                {
                    return;
                }

                // m_Owner must be set through SetOwner first; SetupBimType does that before
                // registering anything.
                m_Owner.StartCoroutine(m_UpdateCoroutine);
            }

            public void StopUpdateCoroutine()
            {
                if(string.IsNullOrEmpty(m_UpdateCoroutine) == true)
                {
                    return;
                }

                m_Owner.StopCoroutine(m_UpdateCoroutine);
                // Clearing the name makes later stop and start calls do nothing.
                m_UpdateCoroutine = null;
            }

            public void SetCheckAfter(Func<Bim, bool> cb)
            {
                m_CheckAfter = cb;
            }

            public void DoCheckAfter()
            {
                if(m_CheckAfter == null)
                {
                    return;
                }

                // A true result marks the check as finished and removes it; false keeps it for the
                // next LateUpdate.
                if(m_CheckAfter(m_Owner) == true)
                {
                    m_CheckAfter = null;
                }
            }

            public void EndCheckAfter()
            {
                m_CheckAfter = null;
            }

            public void SetCheckAfterSub(Func<Bim, bool> cb)
            {
                m_CheckAfterSub = cb;
            }

            public void DoCheckAfterSub()
            {
                if(m_CheckAfterSub == null)
                {
                    return;
                }

                // The secondary slot lets the fixing proximity check run beside the primary check
                // slot.
                if(m_CheckAfterSub(m_Owner) == true)
                {
                    m_CheckAfterSub = null;
                }
            }

            public void EndCheckAfterSub()
            {
                m_CheckAfterSub = null;
            }

            public void SetOnUpdate(Func<Bim, bool> cb)
            {
                m_OnUpdate = cb;
            }

            public void DoOnUpdate()
            {
                if(m_OnUpdate == null)
                {
                    return;
                }

                if(m_OnUpdate(m_Owner) == true)
                {
                    m_OnUpdate = null;
                }
            }

            public void EndOnUpdate()
            {
                m_OnUpdate = null;
            }

            public void SetHitCollision(Func<Bim, Collision, bool, bool> cb)
            {
                m_HitCollision = cb;
            }

            public void DoHitCollision(Collision col, bool isEnter)
            {
                if(m_HitCollision == null)
                {
                    return;
                }

                // Both OnCollisionEnter and OnCollisionStay arrive here; once the handler returns
                // true, later contacts are ignored.
                if(m_HitCollision(m_Owner, col, isEnter) == true)
                {
                    m_HitCollision = null;
                }
            }

            public void EndHitCollision()
            {
                m_HitCollision = null;
            }

            public void SetOnDamage(Func<Bim, DamegeInfo, bool> cb)
            {
                m_OnDamage = cb;
            }

            public void DoOnDamage(DamegeInfo damageInfo)
            {
                if(m_OnDamage == null)
                {
                    return;
                }

                // A false result keeps the handler, so damage arriving before the induction delay
                // can still trigger the bim later.
                if(m_OnDamage(m_Owner, damageInfo) == true)
                {
                    m_OnDamage = null;
                }
            }

            public void EndOnDamage()
            {
                m_OnDamage = null;
            }
        }

        private void SetupBimType()
        {
            // SetOwner must precede any slot registration and the coroutine start in Start.
            m_BimBehaviour.SetOwner(this);

            switch(m_BimParam.EBimType)
            {
                // Default covers every type other than HOMING and FIXING, including TIMER;
                // non-owners register nothing and only set the trail.
                default:
                {
                    if(IsMine() == true)
                    {
                        m_BimBehaviour.SetUpdateCoroutine("NormalMove");
                        m_BimBehaviour.SetCheckAfter(CheckNormalAfter);
                        m_BimBehaviour.SetHitCollision(HitCollisionNormal);
                        m_BimBehaviour.SetOnDamage(OnDamage);
                        m_BimBehaviour.SetOnUpdate(OnUpdate);
                    }

                    m_TrailRenderer.enabled = CheckUseTrail();
                    break;
                }
                // Without a target the bim is removed during Start; the owner drives movement and
                // lifetime, while the proximity check goes to the client owning the target, which
                // may be a different one.
                case BimDefine.eBimType.HOMING:
                {
                    CharacterCore target = NavTarget.Target;
                    if (target == null)
                    {
                        Remove();
                        return;
                    }

                    if (IsMine() == true)
                    {
                        m_BimBehaviour.SetUpdateCoroutine("HomingMove");
                        m_BimBehaviour.SetHitCollision(HitCollisionHoming);
                        m_BimBehaviour.SetOnDamage(OnDamage);
                        m_BimBehaviour.SetOnUpdate(OnUpdate);
                    }

                    if (target.IsMine() == true)
                    {
                        m_BimBehaviour.SetCheckAfter(CheckHomingAfter);
                    }
                    // The movement sound is requested on every client, since isMineOnly is false,
                    // and is stopped when the bim is removed.
                    m_MoveSE = ReqSound("MoveHoming", false);
					m_TrailRenderer.enabled = true;
                    break;
                }
                case BimDefine.eBimType.FIXING:
                {
                    if(IsMine() == true)
                    {
                        m_BimBehaviour.SetUpdateCoroutine("FixingMove");
                        m_BimBehaviour.SetHitCollision(HitCollisionNormal);
                        m_BimBehaviour.SetOnDamage(OnDamage);
                        m_BimBehaviour.SetOnUpdate(OnUpdate);
                    }

                    // Registered on every client, not only the owner, because CheckFixingAfter
                    // tests only characters the local client owns.
                    m_BimBehaviour.SetCheckAfterSub(CheckFixingAfter);
                    break;
                }
            }
        }

        //ネットワークで徘徊弾のモーションが乱れないように
        //移動方式のコルーチンを切り替える
        //複数使うのはOnCollisionEnterが一度しか呼ばれない対策と
        //トリガー使わないからMeshCollider非表示ママにする為
        private IEnumerator NormalMove()
        {
            // Start of the arc; each frame's position is recomputed from this point and the total
            // scaled time rather than stepped from the previous frame.
            Vector3 posSt = transform.position;

            m_Rigidbody.isKinematic = true;
            // The collider stays off while the arc is scripted; CheckNormalAfter's line cast
            // detects hits instead.
            m_Collider.enabled = false;
            m_OldPos = transform.position;
            m_OldForce = Vector3.zero;

            float timer = 0.0f;

            ShotCtrl shot = gameObject.AddComponent<ShotCtrl>();
            shot.DamageSet(m_DamageSize, Vector3.zero);

            while (true)
            {
                if (null == m_Owner)
                {
                    Remove();
                    yield break;
                }

                // Time is scaled by the owner's ThrowSpdRate, so a rate of 1.5 moves the bim along
                // its arc 1.5 times faster.
                timer += Time.deltaTime * m_Owner.ParamCurrent.ThrowSpdRate;

                transform.position = Utility.CalcPositionFromForce(posSt, ThrowForce, timer, m_Owner.BimGravity, 1.0f);

                // The coroutine resumes after the next Update, so the new position is in place
                // before LateUpdate's checks.
                yield return true;
            }
        }

        private IEnumerator HomingMove()
        {
            //ナビメッシュエージェント
            m_NavAgent = gameObject.AddComponent<NavMeshAgent>();
            // Speed is the master speed times the owner's per-type multiplier, so 4 with a
            // multiplier of 1.5 gives 6.
            m_NavAgent.speed = m_BimParam.speed; ;
            if (m_Owner != null)
            {
                ChrParam.BimParam charBimParam = m_Owner.ParamCurrent.GetCharBimParam(this.m_BimParam.EBimType);
                if (charBimParam != null)
                {
                    m_NavAgent.speed *= charBimParam.m_Speed;
                }
            }
            m_NavAgent.acceleration = m_BimParam.accel;
            m_NavAgent.angularSpeed = 3000.0f;
            m_NavAgent.baseOffset = 1.0f;
            m_NavAgent.radius = m_DamageSize;
            m_NavAgent.height = m_DamageSize;
            // The agent only plans the route; with position and rotation updates off, the loop
            // below copies nextPosition onto the transform itself.
            m_NavAgent.updatePosition = false;
            m_NavAgent.updateRotation = false;
            m_NavAgent.areaMask = NavMeshAreaMask.Hover;
            m_Rigidbody.isKinematic = true;
            m_Rigidbody.angularDrag = 0.0f;
			m_Collider.enabled = true;

            ShotCtrl shot = gameObject.AddComponent<ShotCtrl>();
            shot.DamageSet(m_DamageSize, Vector3.zero);

            m_OldPos = transform.position;
            m_OldForce = Vector3.zero;
            // Starting from the bim's own position means the destination is set on the first frame
            // unless the target is within 0.2 units of the bim.
            Vector3 oldTargetPos = transform.position;

            while (true)
            {
                CharacterCore targetChr = NavTarget.Target; 
                // The bim is removed as soon as the target is lost or the owner is missing or
                // dead.
                if (targetChr == null || m_Owner == null || m_Owner.IsDead() == true)
                {
                    Remove();
                    yield break;
                }

                //後からターゲットが座標を変えた場合対象の下に行くのでオーバーフロー対策
                if (Vector3.Distance(targetChr.Position, oldTargetPos) > 0.2f)
                {
                    // The destination is re-sent only after the target has moved more than 0.2
                    // units since the last one, so the path is not recomputed every frame.
                    m_NavAgent.SetDestination(targetChr.Position);
                    oldTargetPos = targetChr.Position;
                }

                Vector3 dist = m_NavAgent.nextPosition - transform.position;
                dist.Normalize();
                transform.position = m_NavAgent.nextPosition;

                yield return true;
            }
        }

        private IEnumerator FixingMove()
        {
                // Fixing bims are left to physics: this coroutine sets up the rigidbody and
                // collider once and ends at once, leaving contacts to HitCollisionNormal and the
                // trigger to CheckFixingAfter.
                m_OldPos = transform.position;
                m_OldForce = Vector3.zero;

                ShotCtrl shot = gameObject.AddComponent<ShotCtrl>();
                shot.DamageSet(m_DamageSize, Vector3.zero);

                m_Rigidbody.isKinematic = false;
                m_Rigidbody.useGravity = true;
                m_Collider.enabled = true;

            yield break;
        }
    }
}
