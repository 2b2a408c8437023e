/*
 * Reads battle rule (バトルルール) parameters keyed by a string index and derives two integer lists from
 * comma-separated sParam values. GetBattleRuleInfo is the single lookup. GetMatchingLevelList and
 * GetPenaltyLevelList each call it once with a fixed key, parse the result and keep the list in a
 * field. Because each list is built only on its first call, a later reload of the master does not
 * change a list that is already built.
 */
using Zenlavan;
using Zenlavan.WebAPI.Response;
using System;
using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// バトル係数情報
    /// </summary>
    [Serializable]
    public class BattleRuleInfo : MasterDataRecord
    {
        public string index;
        public int iParam;
        public float fParam;
        /// <summary>
        /// GetMatchingLevelList and GetPenaltyLevelList read only this string parameter of their
        /// records.
        /// </summary>
        public string sParam;

        /// <summary>
        /// マスターの主キー
        /// </summary>
        public override object PrimaryKey { get { return this.index; } }
    }

    /// <summary>
    /// バトルルールマスター
    /// </summary>
    public class MstBattleRule : MasterDataAccess<MstBattleRule.MstData>
    {
        /// <summary>
        /// マスターデータのデータ構造
        /// </summary>
        [Serializable]
        public class MstData : MasterDataBase
        {
            public int dataNum;
            public BattleRuleInfo[] dataList;

            public MstData() { }
            public MstData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

            public override int RecordCount()
            {
                return this.dataList != null ? this.dataList.Length : 0;
            }

            public override MasterDataRecord[] GetRecords()
            {
                return this.dataList;
            }
        }

        /// <summary>
        /// バトルルール情報を取得
        /// </summary>
        /// <returns></returns>
        public BattleRuleInfo GetBattleRuleInfo(string index)
        {
            // Returns null both when nothing is loaded and when the index is absent, and logs
            // nothing in either case.
            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo = _masterDataList[0] as DataInfo;
            var dic      = dataInfo.dictionary;

            if (!dic.ContainsKey(index))
                return null;

            return dic[index] as BattleRuleInfo;
        }

        /// <summary>
        /// Set on the first call whether or not parsing succeeds, so this instance never rebuilds
        /// the list afterwards.
        /// </summary>
        private bool m_MatchingLevelListInit = false;
        private List<int> m_MatchLevelList = new List<int>();

        /// <summary>
        /// 選択できるマッチレベルのリストを取得する
        /// </summary>
        /// <returns></returns>
        public List<int> GetMatchingLevelList()
        {
            if (!m_MatchingLevelListInit)
            {
                m_MatchingLevelListInit = true;
                m_MatchLevelList.Clear();

                // For example, an sParam of "1,3,5" yields [1, 3, 5]. A missing record or an empty
                // sParam leaves the list empty.
                var info = this.GetBattleRuleInfo("matching_level_list");
                if (null != info)
                {
                    if (String.IsNullOrEmpty(info.sParam))
                    {
                        return m_MatchLevelList;
                    }

                    var splitCm = info.sParam.Split(',');
                    if (null == splitCm)
                    {
                        AppDebug.Debug.Log("splitCm is null");
                        return m_MatchLevelList;
                    }

                    for (int i = 0; i < splitCm.Length; i++)
                    {
                        var value = splitCm[i];
                        // Int32.Parse throws FormatException on a non-numeric piece, such as the
                        // empty piece in "1,,2". Because the init flag is already set, later calls
                        // return whatever was added before the throw.
                        m_MatchLevelList.Add(Int32.Parse(value));
                    }
                }
            }

            // Each call returns the same list instance, so a caller that edits it changes what
            // later callers see.
            return m_MatchLevelList;
        }

        /// <summary>
        /// Works the same one-time way as the matching list, but reads the penalty_level_list
        /// record.
        /// </summary>
        private bool m_PenaltyLevelListInit = false;
        private List<int> m_PenaltyLevelList = new List<int>();

        /// <summary>
        /// 選択できるペナルティレベルのリストを取得する
        /// </summary>
        /// <returns></returns>
        public List<int> GetPenaltyLevelList()
        {
            if (!m_PenaltyLevelListInit)
            {
                m_PenaltyLevelListInit = true;
                m_PenaltyLevelList.Clear();

                var info = this.GetBattleRuleInfo("penalty_level_list");
                if (null != info)
                {
                    if (String.IsNullOrEmpty(info.sParam))
                    {
                        return m_PenaltyLevelList;
                    }

                    var splitCm = info.sParam.Split(',');
                    if (null == splitCm)
                    {
                        AppDebug.Debug.Log("splitCm is null");
                        return m_PenaltyLevelList;
                    }

                    for (int i = 0; i < splitCm.Length; i++)
                    {
                        var value = splitCm[i];
                        m_PenaltyLevelList.Add(Int32.Parse(value));
                    }
                }
            }

            return m_PenaltyLevelList;
        }
    }
}
