/*
 * Keeps one on/off flag per SkillDefine.Trigger value for a character. Init fills the list with
 * one entry per enum value, while SetTrg raises a flag and IsTrg reads it, both by linear search.
 * Update clears every flag, but only once SetOwner has given a non-null owner, so a flag set after
 * the clear stays visible until the next Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    [Serializable]
    public class TriggerCtrl
    {
        /// <summary>
        /// Only checked for null; Update does nothing until it is set.
        /// </summary>
        private CharacterCore m_Owner;


        #region TriggerInfo

        //! トリガー情報
        [Serializable]
        public class TrgInfo
        {
            /// <summary>
            /// Raised by SetTrg and cleared on each Update.
            /// </summary>
            public bool m_Trigger;                          //!< トリガー
            public SkillDefine.Trigger m_Kind;              //!< トリガーの種類
        }

        //! トリガー情報のリスト
        [SerializeField]
        private List<TrgInfo> m_TrgList = new List<TrgInfo>();

        #endregion


        //------------------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------------------
        /**********
         * 公開
        ***********/
        //------------------------------------------------------------------------------------------------

        //!< コンストラクタ
        public TriggerCtrl()
        {
        }

        //!< 所有者の設定
        public void SetOwner(CharacterCore owner)
        {
            this.m_Owner = owner;
        }


        //------------------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------------------
        /**********
         * 初期化・終了
        ***********/
        //------------------------------------------------------------------------------------------------


        //!< 初期化
        public void Init()
        {
            // Cleared first so a second Init does not add a second entry per kind.
            this.m_TrgList.Clear();

            Array trgArray = Enum.GetValues(typeof(SkillDefine.Trigger));
            if (trgArray != null && trgArray.Length != 0)
            {
                // 種類分の格納スペースを作成
                foreach (SkillDefine.Trigger trgKind in trgArray)
                {
                    // Flags start false.
                    this.m_TrgList.Add(new TrgInfo { m_Kind = trgKind });
                }
            }
        }

        public void FirstReset()
        {
        }

        public void Reset()
        {
        }

        //指定アニメ時にリセットするもの。
        public void AnmReset()
        {

        }

        //------------------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------------------
        /**********
         * 更新
        ***********/
        //------------------------------------------------------------------------------------------------

        //!< 更新
        public void Update(float fDeltaTime)
        {
            // Without an owner the flags are never cleared, so raised triggers stay on.
            if (this.m_Owner == null)
            {
                return;
            }

            // 全トリガーのクリア
            this.UpdateTrg(fDeltaTime);
        }

        //------------------------------------------------------------------------------------------------

        //!< 全トリガーのクリア(必ず最初に呼ばれるようにすること)
        private void UpdateTrg(float fDeltaTime)
        {
            this.TrgOffAll();
        }

        //!< トリガーを全てオフにする
        public void TrgOffAll()
        {
            // 全てOFFにする
            for (int i = 0; i < this.m_TrgList.Count; ++i)
            {
                TrgInfo trgInfo = this.m_TrgList[i];
                // TrgInfo is a class, so setting the field through the local changes the list
                // entry itself.
                trgInfo.m_Trigger = false;
            }
        }


        //------------------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------------------
        /**********
         * トリガー関連
        ***********/
        //------------------------------------------------------------------------------------------------

        //!< トリガーが発生しているかどうか
        public bool IsTrg(SkillDefine.Trigger trg)
        {
            // Returns the flag of the first entry of this kind.
            for (int i = 0; i < this.m_TrgList.Count; ++i)
            {
                TrgInfo trgInfo = this.m_TrgList[i];
                if (trgInfo.m_Kind == trg)
                {
                    return trgInfo.m_Trigger;
                }
            }


            // Reached when Init has not run or the kind is missing; the trigger then reads as off.
            AppDebug.Debug.LogError("Trigger Not Found : {0}", trg);
            return false;
        }

        //!< トリガー設定
        public void SetTrg(SkillDefine.Trigger trg)
        {
            for (int i = 0; i < this.m_TrgList.Count; ++i)
            {
                TrgInfo trgInfo = this.m_TrgList[i];
                if (trgInfo.m_Kind == trg)
                {
                    trgInfo.m_Trigger = true;
                    this.m_TrgList[i] = trgInfo;
                    return;
                }
            }


            // An unknown kind is only logged; no flag changes.
            AppDebug.Debug.LogError("Trigger Not Found : {0}", trg);
        }
    }
}
