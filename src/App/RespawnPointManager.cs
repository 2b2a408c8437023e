/*
 * Hands out respawn positions from the stage's respawn points and holds a short occupancy lock on
 * each point it hands out. Init copies StageObjectManager's respawn list, so it must run after
 * that list is built. Each pick first filters the points through ActivePointIndexListUpdate, then
 * chooses either at random or the point farthest from all living characters. A pick reserves a
 * timer slot for AwakeInterval seconds and raises m_Count; Update, on the master client only,
 * counts the timers down and frees the slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App;

namespace App
{
	public class RespawnPointManager : LocalSystem<RespawnPointManager>
	{
        /// <summary>
        /// Seconds a handed-out point stays occupied; with the capacity of 1 set in
        /// CreatePointList, the filter skips the point for this long after it is chosen.
        /// </summary>
        private const float AwakeInterval = 5f;
        public static readonly float CHECK_RADIUS = 10f;

        private List<RespawnPointInfo> m_InfoList = new List<RespawnPointInfo>();
        /// <summary>
        /// Scratch list of eligible point indices, rebuilt by every ActivePointIndexListUpdate
        /// call.
        /// </summary>
        private List<int> m_ActivePointIndexList = new List<int>();
        /// <summary>
        /// Maps each eligible point index to the distance of its nearest living character; rebuilt
        /// on each GetVacantPointIndex call.
        /// </summary>
        private Dictionary<int, float> m_NearChrDisDic = new Dictionary<int, float>();

        private void Start()
        {
        }

        private void Update()
        {
            RespawnPointInfoUpdate();
        }

        public void Init()
        {
            CreatePointList();
        }

        /// <summary>
        /// Returns 0 when there are no points. When no point passes the filter, it returns a
        /// uniform random index over all points, ignoring filters and capacity and reserving
        /// nothing.
        /// </summary>
        public int GetRandomPointIndex(int teamId = -1, bool isFirstSpawn = false)
        {
            if (m_InfoList.Count == 0)
            {
                return 0;
            }
            ActivePointIndexListUpdate(teamId, isFirstSpawn);
            if (m_ActivePointIndexList.Count == 0)
            {
                return UnityEngine.Random.Range(0, m_InfoList.Count);
            }
            int index = m_ActivePointIndexList[UnityEngine.Random.Range(0, m_ActivePointIndexList.Count)];
            // Occupies the first idle timer slot of the chosen point, which keeps the point out of
            // the filter until RespawnPointInfoUpdate runs that timer down.
            for (int i = 0; i < m_InfoList[index].m_Timer.Length; i++)
            {
                if (m_InfoList[index].m_Timer[i] <= 0.0f)
                {
                    m_InfoList[index].m_Timer[i] = AwakeInterval;
                    m_InfoList[index].m_Count++;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Picks the eligible point whose nearest living character is farthest away; e.g. point 0
        /// with its nearest at 3 and point 2 with its nearest at 12 gives 2.
        /// </summary>
        public int GetVacantPointIndex(int teamId = -1, bool isFirstSpawn = false)
        {
            if (m_InfoList.Count == 0)
            {
                return 0;
            }
            ActivePointIndexListUpdate(teamId, isFirstSpawn);
            if (m_ActivePointIndexList.Count == 0)
            {
                return UnityEngine.Random.Range(0, m_InfoList.Count);
            }
            m_NearChrDisDic.Clear();
            for (int i = 0; i < m_ActivePointIndexList.Count; ++i)
            {
                int pointIdx = m_ActivePointIndexList[i];
                Vector3 pointPos = GetPoint(pointIdx);
                float minDistance = -1.0f;
                for (int chrCnt = 0; chrCnt < LocalSystem<CharacterManager>.Instance.Characters.Count; ++chrCnt)
                {
                    CharacterCore chrCore = LocalSystem<CharacterManager>.Instance.Characters[chrCnt];
                    if (chrCore.IsDead(false))
                    {
                        continue;
                    }
                    float distance = Vector3.Distance(pointPos, chrCore.transform.position);
                    if (minDistance < 0.0f || minDistance > distance)
                    {
                        minDistance = distance;
                    }
                }
                // With no living character, no distance exists, so a random index over all points
                // is returned without reserving a slot.
                if (minDistance < 0.0f)
                {
                    return UnityEngine.Random.Range(0, m_InfoList.Count);
                }
                if(!m_NearChrDisDic.ContainsKey(pointIdx))
                {
                    m_NearChrDisDic[pointIdx] = minDistance;
                }
            }
            // The dictionary is never empty here, so the initial 0 is replaced on the first pass;
            // the strict comparison keeps the first of equal distances in enumeration order.
            int maxDistPointIdx = 0;
            float maxDistance = -1.0f;
            foreach(var kv in m_NearChrDisDic)
            {
                if (maxDistance < 0.0f || maxDistance < kv.Value)
                {
                    maxDistance = kv.Value;
                    maxDistPointIdx = kv.Key;
                }
            }
            for (int j = 0; j < m_InfoList[maxDistPointIdx].m_Timer.Length; j++)
            {
                if (m_InfoList[maxDistPointIdx].m_Timer[j] <= 0.0f)
                {
                    m_InfoList[maxDistPointIdx].m_Timer[j] = AwakeInterval;
                    m_InfoList[maxDistPointIdx].m_Count++;
                    break;
                }
            }
            return maxDistPointIdx;
        }

        /// <summary>
        /// A teamId of -1 means solo and needs m_IsUseSolo; any other id needs m_IsUseTeam and an
        /// equal m_TeamId. First spawns exclude CHARACTER_APPERANCE points, and every point must
        /// have m_Count below m_Capacity.
        /// </summary>
        public void ActivePointIndexListUpdate(int teamId, bool firstSpawn)
        {
            m_ActivePointIndexList.Clear();
            for (int i = 0; i < m_InfoList.Count; i++)
            {
                if (firstSpawn && m_InfoList[i].m_RespawnType == (int)PosPoint.RespawnTagType.CHARACTER_APPERANCE)
                {
                    continue;
                }

                if (teamId == -1)
                {
                    if (!m_InfoList[i].m_IsUseSolo)
                    {
                        continue;
                    }
                }
                else
                {
                    if (!m_InfoList[i].m_IsUseTeam)
                    {
                        continue;
                    }
                    if (m_InfoList[i].m_TeamId != teamId)
                    {
                        continue;
                    }
                }
                if (m_InfoList[i].m_Count < m_InfoList[i].m_Capacity)
                {
                    m_ActivePointIndexList.Add(i);
                }
            }
        }

        /// <summary>
        /// An index at or past the end yields Vector3.zero.
        /// </summary>
        public Vector3 GetPoint(int index)
        {
            if (index >= m_InfoList.Count)
            {
                return Vector3.zero;
            }
            return m_InfoList[index].m_Pos;
        }

        /// <summary>
        /// An index at or past the end yields 0.
        /// </summary>
        public float GetAngle(int index)
        {
            if (index >= m_InfoList.Count)
            {
                return 0f;
            }
            return m_InfoList[index].m_Angle;
        }

        /// <summary>
        /// One respawn point with a timer slot per unit of capacity; m_Count is how many slots are
        /// in use, and m_RespawnType holds a PosPoint.RespawnTagType as an int.
        /// </summary>
        [Serializable]
        public class RespawnPointInfo
        {
            public Vector3 m_Pos;
            public int m_Capacity;
            public int m_Count;
            public float[] m_Timer;
            public int m_RespawnType;
            public float m_Angle;
            public bool m_IsUseSolo;
            public bool m_IsUseTeam;
            public int m_TeamId;
            
            public RespawnPointInfo(Vector3 pos, int cap, int type, float angle, bool useSolo, bool useTeam, int teamId)
            {
                m_Pos = pos;
                m_Capacity = cap;
                m_Count = 0;
                m_Timer = new float[cap];
                m_RespawnType = type;
                m_Angle = angle;
                m_IsUseSolo = useSolo;
                m_IsUseTeam = useTeam;
                m_TeamId = teamId;
            }
        }

        /// <summary>
        /// Replaces the list with one entry per respawn PosPoint, each with capacity 1; if no
        /// StageObjectManager exists, the list stays empty.
        /// </summary>
        private void CreatePointList()
        {
            m_InfoList.Clear();
            if (null == StageObjectManager.Instance) { return; }
            StageObjectManager.PosPointInfo posPointInfo;

            List<StageObjectManager.PosPointInfo> areaRespawnList = StageObjectManager.Instance.GetAreaRespawnList();
            for (int i = 0; i < areaRespawnList.Count; ++i)
            {
                posPointInfo = areaRespawnList[i];
                PosPoint posPoint = posPointInfo.m_PosPoint;
                Vector3 pos = posPoint.Position;
                m_InfoList.Add(new RespawnPointInfo(pos, 1, (int)posPoint.RespawnType, posPoint.Angle, posPoint.UseSolo, posPoint.UseTeam, posPoint.TeamId));
            }
        }

        /// <summary>
        /// e.g. a timer with 0.02 left and a 0.033 frame reaches -0.013, is set to 0, and m_Count
        /// drops by one, never below 0. Non-master clients return early, so their slots are never
        /// freed here.
        /// </summary>
        private void RespawnPointInfoUpdate()
        {
            if (!PUNUtil.IsMaster())
            {
                return;
            }
            for (int i = 0; i < m_InfoList.Count; i++)
            {
                for (int j = 0; j < m_InfoList[i].m_Timer.Length; j++)
                {
                    if (m_InfoList[i].m_Timer[j] > 0.0f)
                    {
                        m_InfoList[i].m_Timer[j] -= Time.deltaTime;
                        if (m_InfoList[i].m_Timer[j] <= 0.0f)
                        {
                            m_InfoList[i].m_Timer[j] = 0.0f;
                            m_InfoList[i].m_Count--;
                            if (m_InfoList[i].m_Count < 0)
                            {
                                m_InfoList[i].m_Count = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entry at position id in the solo, first-spawn filtered list. If id is past
        /// the end or nothing passes the filter, it returns a random entry over all points; it
        /// reserves no slot.
        /// </summary>
        public RespawnPointInfo GetMatchingPoint(int id)
        {
            ActivePointIndexListUpdate(-1, true);
            RespawnPointInfo info;
            int num;
            if (m_ActivePointIndexList.Count == 0 || m_ActivePointIndexList.Count <= id)
            {
                num = UnityEngine.Random.Range(0, m_InfoList.Count);
            }
            else
            {
                num = m_ActivePointIndexList[id];
            }
            info = m_InfoList[num];
            return info;
        }
    }
}
