/*
 * Breakable gimmick that, while active, registers its damage sphere with the collision manager
 * every frame. A bim hit whose power is at least its defence breaks it: one object list is
 * switched on, smoke may spawn near the camera target, another list is switched off, an optional
 * sound plays, and the gimmick deactivates itself. Offline the break runs at once, while online
 * the damage handler only asks GimmickSyncManager to disable it. SyncDisable and SyncEnable break
 * or repair only when the active state differs, so a repeated request has no effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


namespace App
{
    //! 破壊可能なギミック
    public class GimmickBreakable : GimmickBase, IHitMessage
    {
        /// <summary>
        /// Damage greater than or equal to this breaks the gimmick; with the default 0, any bim hit
        /// of non-negative power that passes the filters breaks it.
        /// </summary>
        [SerializeField]
        [Tooltip("防御力(値以上のダメージの時に壊れる)")]
        private float m_Defence = 0.0f;

        /// <summary>
        /// Sound name passed to SoundCtrl on break; null or empty plays nothing.
        /// </summary>
        [SerializeField]
        [Tooltip("SE指定")]
        private string m_SE = null;
        /// <summary>
        /// Added in Start; OnBreak uses it when m_SE is set.
        /// </summary>
        SoundCtrl m_SoundCtrl = null;

        // 破壊時にアクティブになるオブジェクト
        [Tooltip("破壊時にアクティブになるオブジェクト")]
        [SerializeField]
        private List<GameObject> m_OnBreakActive = new List<GameObject>();

        // 破壊時に非アクティブになるオブジェクト
        [SerializeField]
        [Tooltip("破壊時に非アクティブになるオブジェクト")]
        private List<GameObject> m_OnBreakNonActive = new List<GameObject>();

        /// <summary>
        /// Filled in Start only when judgeRadius is nonzero; while empty, RegisterDamage returns
        /// early.
        /// </summary>
        private List<AppCollision.GeomSphere> m_ColDmgList = new List<AppCollision.GeomSphere>();
        /// <summary>
        /// One instance reused for every frame's submission.
        /// </summary>
        private CollisionInfo m_DmgColInfo = new CollisionInfo();

        public override GimmickBase.eGimmickType GetGimmickType()
        {
            return eGimmickType.BREAKABLE;
        }

        protected override void Start()
        {
            base.Start();

            // A radius within 0.0001 of zero counts as none, so no sphere is made.
            if (Mathf.Abs(this.judgeRadius) > 0.0001f)
            {
                AppCollision.AddCollisionSphere(gameObject, m_ColDmgList, this.transform, this.judgeRadius, Vector3.zero);
            }

            m_SoundCtrl = this.gameObject.AddComponent<SoundCtrl>();
        }

        protected override void Update()
        {
            base.Update();

            this.RegisterDamage();

            if (m_ColDmgList != null)
            {
                for (int i = 0; i < m_ColDmgList.Count; ++i)
                {
                    m_ColDmgList[i].Update();
                }
            }
        }

        //
        // 公開メソッド
        //
        public override bool RequireSyncManage()
        {
            // Returns true over the base default of false, so this gimmick takes part in sync
            // management.
            return true;
        }

        /// <summary>
        /// 攻撃判定の登録
        /// </summary>
        private void RegisterDamage()
        {
            // Nothing to register when Start made no sphere.
            if (m_ColDmgList.Count == 0)
            {
                return;
            }


            if (null == LocalSystem<App.CollisionManager>.Instance)
            {
                return;
            }

            // Reset before refilling, since the same instance is submitted every frame.
            m_DmgColInfo.Init();

            m_DmgColInfo.m_Owner = this.gameObject;
            m_DmgColInfo.m_Attr = CollisionInfo.eAttr.GMK_DAMAGE;
            // The list is a reference, so the collision info sees the live spheres.
            m_DmgColInfo.m_Sphere = this.m_ColDmgList;

            LocalSystem<App.CollisionManager>.Instance.AddCollisionDef(m_DmgColInfo);
        }

        //
        // 公開メソッド
        //

        // !< 当たり登録成功
		public void OnRegistHitNode ( HitInfo hitInfo )
		{
		}

		// !< ヒット(攻撃側)
		public void OnAtkExec ( HitInfo hitInfo )
		{
		}

		// !< ヒット
		public void OnHitExec ( DamegeInfo damageInfo )
		{
		}

        /// <summary>
        /// 被ダメージ側の処理
        /// </summary>
		public void OnDamageExec( DamegeInfo damageInfo )
		{
		    AppDebug.Debug.Log("GimmickBreakable [{0}] : Def {1}, Dmg {2}", this.name, m_Defence, damageInfo.mAttackWork.m_Pow);

            // Hits without a bim parameter never break the gimmick.
            if (null == damageInfo.mAttackWork.m_BimParam)
            {
                AppDebug.Debug.Log("[{0}] : Not Bim", this.name);
                return;
            }

            // Flame-type bim hits are ignored as well.
            if (damageInfo.mAttackWork.m_BimParam.ESpType == BimTableData.SP.FLAME)
            {
                AppDebug.Debug.Log("[{0}] : Flame Bim", this.name);
                return;
            }


		    // Example: defence 10 breaks on power 10 or more and ignores power 9.9.
		    if (this.m_Defence <= damageInfo.mAttackWork.m_Pow)
		    {
		        // Online, the hit only sends RequestDisable; with no sync manager it has no
		        // effect.
		        if (this.IsOnline())
		        {
		            //!< ギミックマネージャがあるなら占有者に問い合わせる
		            if (null != LocalSystem<GimmickSyncManager>.Instance)
		            {
		                LocalSystem<GimmickSyncManager>.Instance.RequestDisable(this);
		            }
		        }
		        else
		        {
		            this.OnBreak();
		        }
		    }
		}

        public void OnBreak()
        {
            // Break-time objects are switched on first, before the effect request and before this
            // object is deactivated; null entries are skipped.
            for (int i = 0; i < this.m_OnBreakActive.Count; ++i)
            {
                GameObject obj = this.m_OnBreakActive[i];
                if (null == obj)
                {
                    continue;
                }

                obj.SetActive(true);
            }

            // Runs while the m_OnBreakNonActive objects are still active, since effects are placed
            // at their positions.
            ReqBreakEft();

            for (int i = 0; i < this.m_OnBreakNonActive.Count; ++i)
            {
                GameObject obj = this.m_OnBreakNonActive[i];
                if (null == obj)
                {
                    continue;
                }

                obj.SetActive(false);
            }

            if (!string.IsNullOrEmpty(m_SE)) {
                m_SoundCtrl.ReqSE(m_SE);
			}
            // Deactivating self last leaves IsActive false, so a later SyncDisable does nothing.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// 開発用修復処理
        /// </summary>
        [ContextMenu("OnRepair")]
        public void OnRepair()
        {
            // Reactivated first, which makes IsActive true again for SyncEnable.
            this.gameObject.SetActive(true);

            for (int i = 0; i < this.m_OnBreakActive.Count; ++i)
            {
                GameObject obj = this.m_OnBreakActive[i];
                if (null == obj)
                {
                    continue;
                }
                // Objects with a BreakObjFadeCtrl are reset through it rather than switched off
                // here.
                BreakObjFadeCtrl fadeCtrl = obj.GetComponent<BreakObjFadeCtrl>();
                if (null != fadeCtrl)
                {
                    fadeCtrl.reSet();
                }
                else
                {
                    obj.SetActive(false);
                }
            }

            for (int i = 0; i < this.m_OnBreakNonActive.Count; ++i)
            {
                GameObject obj = this.m_OnBreakNonActive[i];
                if (null == obj)
                {
                    continue;
                }

                // Restores the objects the break switched off.
                obj.SetActive(true);
            }
        }

        public override void SyncEnable()
        {
            // Already active means not broken, so there is nothing to repair.
            if (this.IsActive)
            {
                return;
            }

            this.OnRepair();
        }

        public override void SyncDisable()
        {
            // Already inactive means already broken, which keeps OnBreak from running twice.
            if (!this.IsActive)
            {
                return;
            }

            this.OnBreak();
        }

        //------------------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------------------

        public bool IsOnline()
        {
            // Passes on the PUNUtil online state unchanged.
            if (PUNUtil.IsOnline())
            {
                return true;
            }
            return false;
        }

        /*
        * 破壊時エフェクト要求 仮置きコード。
        */
        public void ReqBreakEft()
        {
            // Distances are measured from the camera target; without one no smoke appears.
            Transform camTarget = LocalSystem<CharacterManager>.Instance.CameraTarget;
            if (camTarget == null)
            {
                return;
            }

            //エフェクト用オブジェクトは不活性化しているのでやや不格好に
            //オンにしてあげるかんじに
            for (int i = 0; i < this.m_OnBreakNonActive.Count; ++i)
            {
                GameObject obj = this.m_OnBreakNonActive[i];
                if (null == obj)
                {
                    continue;
                }

                //一定以上近かったら再生。
                float len = Vector3.Distance(camTarget.position, obj.transform.position);
                // Example: an object 6 units from the camera target gets no smoke, one at 4 units
                // does.
                if (len > 5)
                {
                    continue;
                }

                // Smoke is parented to this object's parent, so deactivating this object right
                // after does not hide it.
                ParticleControl eft = LocalSystem<EffectManager>.Instance.CmnEft.CreateEft("eft_smoke_AfterBroken", gameObject.transform.parent);
                if (eft == null)
                {
                    // A failed creation ends the loop, leaving any later objects without smoke.
                    return;
                }
                //一応 今回のオブジェクトは一つでやるつもりなので。。大丈夫とおもう
                eft.transform.position = obj.transform.position;
            }
        }
    }
}
