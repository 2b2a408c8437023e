/*
 * Tracks which master-data awards one character has earned. Init builds an Info per award with its
 * parsed conditions, SetOwner supplies the character, and the three update methods test each
 * not-yet-complete award of their check types through AwardUtil.CheckCondInfo. UpdatePreBattle and
 * UpdateImmediate also queue each newly completed award for GetComplete and post an award message,
 * while UpdateAll only flags it. The completion flag is shared and is reset only when Init
 * rebuilds the list, so each award completes at most once per list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


namespace App
{
    using AppDebug = AppDebug.Debug;
    [Serializable]
    public class AwardCtrl
    {
        [Serializable]
        public class Info
        {
            /// <summary>
            /// Set only by the update methods and never cleared here; once true, every update skips
            /// the award.
            /// </summary>
            public bool m_IsComplete;
            public AwardInfo m_Param;
            /// <summary>
            /// Built once in Init from m_Param; if it is null, CheckComplete treats the award as
            /// never complete.
            /// </summary>
            public AwardUtil.CondInfo m_ComplateCond;

            public bool IsComplete() { return m_IsComplete; }
            public bool IsImmediate() { return m_Param.ECheck == AwardDefine.CheckType.IMMEDIATE; }
            public bool IsPreBattle() { return m_Param.ECheck == AwardDefine.CheckType.PREBATTLE; }
        }

        CharacterCore m_Owner;
        [SerializeField]
        List<Info> m_AwardList = new List<Info>();
        /// <summary>
        /// Filled only by UpdatePreBattle and UpdateImmediate and drained by GetComplete, in
        /// completion order.
        /// </summary>
        Queue<Info> m_ComplateQueue = new Queue<Info>();

        public AwardCtrl()
        {
        }

        public void SetOwner(CharacterCore owner)
        {
            m_Owner = owner;
        }

        public void Init()
        {
            // If the master data manager or the award table is absent, Init returns before
            // clearing, so any list built earlier stays as it was.
            if (Zenlavan.Singleton<Zenlavan.MasterDataManager>.Instance == null)
                return;

            MstAward mst = Zenlavan.Singleton<Zenlavan.MasterDataManager>.Instance.GetAccessObject<MstAward>(null);
            if (mst == null)
                return;

            AwardInfo[] awardList = mst.GetAwardList();

            // Rebuilding replaces every Info, so calling Init again resets all completion flags;
            // the queue is not cleared.
            m_AwardList.Clear();
            for (int i = 0; i < awardList.Length; ++i)
            {
                AwardInfo param = awardList[i];
                if (param == null)
                    continue;

                m_AwardList.Add(new Info { m_Param = param, m_ComplateCond = AwardUtil.CreateCondInfo(param) });
            }
        }

        public int AwardCount { get { return m_AwardList.Count; } }

        /// <summary>
        /// PREBATTLE and IMMEDIATE awards are checked here. Each is marked complete once, so it is
        /// queued and announced at most once.
        /// </summary>
        public void UpdatePreBattle()
        {
            // Without an owner there is no record to test, so nothing is checked until SetOwner
            // has been called.
            if (m_Owner == null)
                return;

            for (int i = 0; i < m_AwardList.Count; ++i)
            {
                Info pm = m_AwardList[i];
                if (!pm.IsPreBattle() && !pm.IsImmediate())
                    continue;

                if (pm.IsComplete())
                    continue;

                if (!CheckComplete(pm))
                    continue;

                m_ComplateQueue.Enqueue(pm);
                pm.m_IsComplete = true;

                AppDebug.Log("AwardComplete : {0}", pm.m_Param.name);

                LocalSystem<EventMessageManager>.Instance.AddAwardMessage(pm.m_Param);
            }
        }

        public void UpdateImmediate()
        {
            if (m_Owner == null)
                return;

            for (int i = 0; i < m_AwardList.Count; ++i)
            {
                var pm = m_AwardList[i];
                if (!pm.IsImmediate())
                    continue;

                if (pm.IsComplete())
                    continue;

                if (!CheckComplete(pm))
                    continue;

                m_ComplateQueue.Enqueue(pm);
                pm.m_IsComplete = true;

                AppDebug.Log("AwardComplete : {0}", pm.m_Param.name);

                LocalSystem<EventMessageManager>.Instance.AddAwardMessage(pm.m_Param);
            }

        }

        public void UpdateAll()
        {
            if (m_Owner == null)
                return;

            for (int i = 0; i < m_AwardList.Count; ++i)
            {
                Info pm = m_AwardList[i];
                if (pm.IsComplete())
                    continue;

                if (!CheckComplete(pm))
                    continue;

                // Unlike the other two updates, this one also covers FINISH awards and only flags
                // completion: nothing is queued or announced, and an award flagged here is skipped
                // by later updates.
                pm.m_IsComplete = true;

                AppDebug.Log("AwardComplete : {0}", pm.m_Param.name);
            }
        }

        bool CheckComplete(Info param)
        {
            if (param.m_ComplateCond == null)
                return false;

            if (AwardUtil.CheckCondInfo(m_Owner, param.m_ComplateCond))
                return true;

            return false;
        }

        public Info GetComplete()
        {
            // Queue.Dequeue throws InvalidOperationException when empty, so call this only after
            // an update has enqueued an award; each call returns one award in completion order.
            return m_ComplateQueue.Dequeue();
        }

        public string[] GetCompleteIds()
        {
            // Ids come out in master-data list order, not completion order.
            List<string> idList = new List<string>();
            for (int i = 0; i < m_AwardList.Count; ++i)
            {
                Info pm = m_AwardList[i];
                if (!pm.IsComplete())
                    continue;

                idList.Add(pm.m_Param.index);
            }

            return idList.ToArray();
        }

        public AwardInfo[] GetCompleteParams()
        {
            List<AwardInfo> paramList = new List<AwardInfo>();
            for (int i = 0; i < m_AwardList.Count; ++i)
            {
                Info pm = m_AwardList[i];
                if (!pm.IsComplete())
                    continue;

                paramList.Add(pm.m_Param);
            }

            return paramList.ToArray();
        }
    }
}
