/*
 * Builds a stage's point lists from its child hierarchy. BuildStage maps each direct child whose
 * name ends in Area_ plus a key to that key. For each area in the group id table, it turns on the
 * Group_ child whose number equals the area's id and turns off the other group children. PosPoint
 * components under each turned-on group are sorted by PosType into seven lists, and each entry is
 * tagged with its area key and the number at the end of its name. The group id table must be set
 * before BuildStage, and readers such as RespawnPointManager see the lists only after it has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AppDebug;
using Debug = AppDebug.Debug;

namespace App
{
    public class StageObjectManager : LocalSystem<StageObjectManager>
    {
        /// <summary>
        /// m_No is the number parsed from the end of the point's object name; together with m_Area
        /// it forms the lookup key.
        /// </summary>
        public struct PosPointInfo
        {
            public string m_Area;
            public int m_No;
            public PosPoint m_PosPoint;
        }

        /// <summary>
        /// Captures the alphanumeric suffix after a final Area_; e.g. Stage_Area_b gives b.
        /// </summary>
        private static readonly Regex AREA_REGEX = new Regex(@"Area_([a-zA-Z0-9]+)$");
        /// <summary>
        /// Captures the suffix after a final Group_; e.g. Group_2 gives 2, which is later parsed as
        /// an int.
        /// </summary>
        private static readonly Regex GROUP_REGEX = new Regex(@"Group_([a-zA-Z0-9]+)$");
        /// <summary>
        /// Captures the trailing digits after the last underscore; e.g. Point_07 gives 7 once
        /// parsed.
        /// </summary>
        private static readonly Regex NUM_REGEX = new Regex(@"_([0-9]+)$");

        /// <summary>
        /// Maps each area key to its root object; refilled by CreateRootArea.
        /// </summary>
        private Dictionary<string, GameObject> m_AreaRootList = new Dictionary<string, GameObject>();

        /// <summary>
        /// Maps each area key to the group number enabled in it; by default every listed area uses
        /// group 1.
        /// </summary>
        private Dictionary<string, int> m_AreaGroupIds = new Dictionary<string, int>()
        {
            { "cmn", 1 },
            { "a", 1 },
            { "b", 1 },
            { "c", 1 },
            { "d", 1 },
            { "e", 1 },
            { "f", 1 },
            { "g", 1 },
            { "h", 1 },
            { "i", 1 },
        };

        private List<PosPointInfo> m_AreaRespawnList = new List<PosPointInfo>();
        private List<PosPointInfo> m_AreaDropGoodsList = new List<PosPointInfo>();
        private List<PosPointInfo> m_AreaPopItemList = new List<PosPointInfo>();
        private List<PosPointInfo> m_AreaDropChipConvList = new List<PosPointInfo>();
        private List<PosPointInfo> m_AreaNPCRespawnList = new List<PosPointInfo>();
        private List<PosPointInfo> m_AreaNPCRouteList = new List<PosPointInfo>();
        private List<PosPointInfo> m_AreaPracticeList = new List<PosPointInfo>();

        /// <summary>
        /// Each getter returns the live list itself, which the next BuildStage clears and refills.
        /// </summary>
        public List<PosPointInfo> GetAreaRespawnList()
        {
            return m_AreaRespawnList;
        }

        public List<PosPointInfo> GetAreaDropGoodsList()
        {
            return m_AreaDropGoodsList;
        }

        public List<PosPointInfo> GetAreaPopItemList()
        {
            return m_AreaPopItemList;
        }

        public List<PosPointInfo> GetAreaDropChipConvList()
        {
            return m_AreaDropChipConvList;
        }

        public List<PosPointInfo> GetAreaNPCRespawnList()
        {
            return m_AreaNPCRespawnList;
        }

        public List<PosPointInfo> GetAreaNPCRouteList()
        {
            return m_AreaNPCRouteList;
        }

        public List<PosPointInfo> GetAreaPracticeList()
        {
            return m_AreaPracticeList;
        }

        /// <summary>
        /// A null argument is ignored. Otherwise the caller's dictionary object itself is kept, so
        /// later changes to it affect the next BuildStage.
        /// </summary>
        public void SetAreaGroupIds(Dictionary<string, int> areaGroupIds)
        {
            if (null == areaGroupIds) { return; }
            m_AreaGroupIds = areaGroupIds;
        }

        /// <summary>
        /// Sets group 2 for every area except g, which gets 99; the change takes effect only on the
        /// next BuildStage.
        /// </summary>
        public void SetTutorialGroupIds()
        {
            Dictionary<string, int> tutorialGroupIds = new Dictionary<string, int>()
        {
            { "cmn", 2 },
            { "a", 2 },
            { "b", 2 },
            { "c", 2 },
            { "d", 2 },
            { "e", 2 },
            { "f", 2 },
            { "g", 99 },
            { "h", 2 },
            { "i", 2 },
        };
            m_AreaGroupIds = tutorialGroupIds;
        }

        /// <summary>
        /// Each lookup returns the first point in its list with that area and number, or null.
        /// </summary>
        public PosPoint GetAreaRespawnPoint(string area, int num)
        {
            return GetAreaPoint(m_AreaRespawnList, area, num);
        }

        public PosPoint GetAreaDropGoodsPoint(string area, int num)
        {
            return GetAreaPoint(m_AreaDropGoodsList, area, num);
        }

        public PosPoint GetAreamPopItemPoint(string area, int num)
        {
            return GetAreaPoint(m_AreaPopItemList, area, num);
        }

        public PosPoint GetAreaDropChipConvPoint(string area, int num)
        {
            return GetAreaPoint(m_AreaDropChipConvList, area, num);
        }

        public PosPoint GetAreaNPCRespawnPoint(string area, int num)
        {
            return GetAreaPoint(m_AreaNPCRespawnList, area, num);
        }

        public PosPoint GetAreaNPCRoutePoint(string area, int num)
        {
            return GetAreaPoint(m_AreaNPCRouteList, area, num);
        }

        public PosPoint GetAreaPracticeList(string area, int num)
        {
            return GetAreaPoint(m_AreaPracticeList, area, num);
        }

        /// <summary>
        /// Roots must be found before groups can be switched. Both early returns happen before any
        /// list is cleared, so the lists from an earlier build stay as they were. ContextMenu lets
        /// the method be run from the component's menu in the editor.
        /// </summary>
        [ContextMenu("BuildStage")]
        public void BuildStage()
        {
            if (0 == m_AreaGroupIds.Count) {
                Debug.LogError("groupIds is empty!");
                return;
            }

            CreateRootArea();

            if (0 == m_AreaRootList.Count)
            {
                Debug.LogError("area root is empty!");
                return;
            }

            SetupGroupObject();
        }

        private void CreateRootArea()
        {
            m_AreaRootList.Clear();
            // Iterating a Transform visits only direct children, so area roots must sit right
            // under this object; a repeated key is logged and the first object is kept.
            foreach (Transform rootTran in transform)
            {
                if (null == rootTran) { continue; }
                if (rootTran == transform) { continue; }
                Match match = AREA_REGEX.Match(rootTran.name);
                if (null != match && 1 < match.Groups.Count)
                {
                    string key = match.Groups[1].Value;
                    if (m_AreaRootList.ContainsKey(key))
                    {
                        Debug.LogError("Contains Key : {0}", key);
                        continue;
                    }
                    m_AreaRootList[key] = rootTran.gameObject;
                }
            }
        }

        private void SetupGroupObject()
        {
            m_AreaRespawnList.Clear();
            m_AreaDropGoodsList.Clear();
            m_AreaPopItemList.Clear();
            m_AreaDropChipConvList.Clear();
            m_AreaNPCRespawnList.Clear();
            m_AreaNPCRouteList.Clear();
            m_AreaPracticeList.Clear();
            // Areas in the id table that have no root are warned about and skipped; roots that are
            // not in the table are left alone.
            foreach (var pair in m_AreaGroupIds)
            {
                if (!m_AreaRootList.ContainsKey(pair.Key))
                {
                    Debug.LogWarning("Key not found : {0}", pair.Key);
                    continue;
                }

                GameObject root = m_AreaRootList[pair.Key];
                foreach (Transform areaTran in root.transform)
                {
                    if (null == areaTran) { continue; }
                    if (areaTran == root) { continue; }

                    Match match = GROUP_REGEX.Match(areaTran.name);
                    if (null != match && 1 < match.Groups.Count)
                    {
                        string key = match.Groups[1].Value;
                        int groupNum;
                        // A suffix that is not a number parses to 0 through TryParse, e.g.
                        // Group_x1, so it matches no id other than 0 and is turned off.
                        int.TryParse(key, out groupNum);
                        if (groupNum == pair.Value)
                        {
                            if (!areaTran.gameObject.activeSelf)
                            {
                                // The group is turned on before its points are collected, because
                                // GetComponentsInChildren without includeInactive skips inactive
                                // objects; point objects that are themselves inactive are still
                                // skipped.
                                areaTran.gameObject.SetActive(true);
                            }
                            SetupAreaPoint(pair.Key, areaTran);
                        }
                        else
                        {
                            if (areaTran.gameObject.activeSelf)
                            {
                                areaTran.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches every descendant of the group, not just its direct children; a PosPoint on the
        /// group object itself is logged and left out.
        /// </summary>
        private void SetupAreaPoint(string area, Transform parent)
        {
            PosPoint[] points = parent.GetComponentsInChildren<PosPoint>();
            foreach (var point in points)
            {
                if (parent.gameObject == point.gameObject)
                {
                    Debug.LogError("parent asigned PosPoint : {0}, {1}", area, parent);
                    continue;
                }

                // The suffixes 007 and 7 both parse to 7, so such points share a key and
                // GetAreaPoint finds only the first.
                Match match = NUM_REGEX.Match(point.name);
                if (null != match && 1 < match.Groups.Count)
                {
                    string key = match.Groups[1].Value;
                    int num;
                    int.TryParse(key, out num);
                    // PosType values that have no case here are not recorded.
                    switch (point.PosType)
                    {
                        case PosPoint.ePosType.RESPAWN:
                            m_AreaRespawnList.Add(new PosPointInfo() { m_Area = area, m_No = num, m_PosPoint = point });
                            break;
                        case PosPoint.ePosType.DROP_GOODS:
                            m_AreaDropGoodsList.Add(new PosPointInfo() { m_Area = area, m_No = num, m_PosPoint = point });
                            break;
                        case PosPoint.ePosType.POP_ITEM:
                            m_AreaPopItemList.Add(new PosPointInfo() { m_Area = area, m_No = num, m_PosPoint = point });
                            break;
                        case PosPoint.ePosType.DROP_CHIPCONV:
                            m_AreaDropChipConvList.Add(new PosPointInfo() { m_Area = area, m_No = num, m_PosPoint = point });
                            break;
                        case PosPoint.ePosType.NPC_RESPAWN:
                            m_AreaNPCRespawnList.Add(new PosPointInfo() { m_Area = area, m_No = num, m_PosPoint = point });
                            break;
                        case PosPoint.ePosType.NPC_ROUTE:
                            m_AreaNPCRouteList.Add(new PosPointInfo() { m_Area = area, m_No = num, m_PosPoint = point });
                            break;
                        case PosPoint.ePosType.PRACTICE:
                            m_AreaPracticeList.Add(new PosPointInfo() { m_Area = area, m_No = num, m_PosPoint = point });
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the list in order on every lookup, so the cost grows with the list length.
        /// </summary>
        private PosPoint GetAreaPoint(List<PosPointInfo> areaPointInfo, string area, int num)
        {
            for (int i = 0; i < areaPointInfo.Count; ++i)
            {
                var info = areaPointInfo[i];
                if (info.m_Area == area && info.m_No == num)
                {
                    return info.m_PosPoint;
                }
            }
            return null;
        }
    }
}
