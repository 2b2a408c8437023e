/*
 * Defines the skill unit record and an accessor that serves records by index and grouped lists by
 * role. While loading, _createDataInfo runs the base load to completion, takes its final DataInfo
 * and files each SkillUnitInfo under its role in m_StyleDic. GetSkillUnitInfoList then reads that
 * grouping with a style number, which is compared against role. On the record, Connect parses the
 * comma-separated connect string into four booleans, and ConnectInt packs those into a 4-bit
 * number; each is computed on first access.
 */
using Zenlavan;
using Zenlavan.WebAPI.Response;
using System;
using System.Collections;
using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// スキルユニット情報
    /// </summary>
    [Serializable]
    public class SkillUnitInfo : MasterDataRecord
    {
        public string index;
        public string name;
        public string type;
        public int role;
        public int rare;
        public int level;
        public int cost;
        public string skillIdx;
        public string connect;
        public string maker;
        public int skillClass;
        public string chipSpriteName;
        public string skillDetail;

        /// <summary>
        /// Stays null until connect holds at least four entries. While it is null, every read of
        /// Connect parses the string again.
        /// </summary>
        bool[] m_Connect;

        /// <summary>
        /// コネクト
        /// </summary>
        public bool[] Connect
        {
            get
            {
                if (null == m_Connect && !String.IsNullOrEmpty(this.connect))
                {
                    // connectをパース
                    var connects = this.connect.Split(',');
                    // Entries past the fourth are ignored, and fewer than four leave the array
                    // null. Boolean.Parse accepts True or False in any letter case and throws
                    // FormatException on anything else.
                    if (4 <= connects.Length)
                    {
                        m_Connect = new bool[]{
                            Boolean.Parse(connects[0]),
                            Boolean.Parse(connects[1]),
                            Boolean.Parse(connects[2]),
                            Boolean.Parse(connects[3])
                        };
                    }
                }

                return m_Connect;
            }
        }

        /// <summary>
        /// Cached bit pattern. It stays 0 and uncached while Connect is null, so it is computed
        /// again once Connect becomes available.
        /// </summary>
        int m_ConnectInt = 0;
        bool m_ConnectIntInit = false;

        /// <summary>
        /// コネクト
        /// </summary>
        public int ConnectInt
        {
            get
            {
                if (!m_ConnectIntInit
                && null != Connect)
                {
                    for (int i = 0; i < Connect.Length; i++)
                    {
                        if (Connect[i])
                        {
                            // The first entry becomes the highest bit: "true,false,true,true"
                            // gives binary 1011, which is 11.
                            m_ConnectInt |= (1 << (Connect.Length - 1 - i));
                        }
                    }

                    m_ConnectIntInit = true;
                }

                return m_ConnectInt;
            }
        }

        /// <summary>
        /// マスターの主キー
        /// </summary>
        public override object PrimaryKey { get { return this.index; } }
    }

    /// <summary>
    /// スキルユニットマスター
    /// </summary>
    public class MstSkillUnit : MasterDataAccess<MstSkillUnit.MstData>
    {
        /// <summary>
        /// Maps a role number to the skill units with that role and is rebuilt on each load.
        /// GetSkillUnitInfoList hands out these same list instances.
        /// </summary>
        Dictionary<int, List<SkillUnitInfo>> m_StyleDic = new Dictionary<int, List<SkillUnitInfo>>();

        /// <summary>
        /// マスターデータのデータ構造
        /// </summary>
        [Serializable]
        public class MstData : MasterDataBase
        {
            public int dataNum;
            public SkillUnitInfo[] dataList;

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

        protected override IEnumerator _createDataInfo(MasterDataBase masterData, System.Func<object[], object, EnhancedEnumerator> secureFunc, object funcArg)
        {
            // Cleared before the base load runs so that records from an earlier load are not kept.
            m_StyleDic.Clear();

            var baseEnumerator = base._createDataInfo(masterData, secureFunc, funcArg).AsEnhanced();
            while (baseEnumerator.MoveNext())
                yield return baseEnumerator.Current;

            // The base enumerator's last value is taken as the loaded DataInfo; any other value
            // leaves the grouping empty.
            var dataInfo = baseEnumerator.Current as DataInfo;
            if (null != dataInfo)
            {
                foreach (var x in dataInfo.dictionary.Keys)
                {
                    var info = dataInfo.dictionary[x] as SkillUnitInfo;

                    // A role seen for the first time gets a new list, and units are added in the
                    // dictionary's key enumeration order.
                    if(!m_StyleDic.ContainsKey(info.role))
                        m_StyleDic[info.role] = new List<SkillUnitInfo>();

                    m_StyleDic[info.role].Add(info);
                }
            }
            yield return new EndEnumerator(dataInfo);
        }

        /// <summary>
        /// スキルユニット情報を取得
        /// </summary>
        /// <returns></returns>
        public SkillUnitInfo GetSkillUnitInfo(string index)
        {
            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo = _masterDataList[0] as DataInfo;
            var dic      = dataInfo.dictionary;

            if (!dic.ContainsKey(index))
                return null;
            return dic[index] as SkillUnitInfo;
        }

        /// <summary>
        /// スキルユニットリストを取得する
        /// </summary>
        /// <returns></returns>
        public List<SkillUnitInfo> GetSkillUnitInfoList(int style)
        {
            // An unknown style logs an error and returns null, while GetSkillUnitInfo returns null
            // for an unknown index without logging.
            if (!m_StyleDic.ContainsKey(style))
            {
                AppDebug.Debug.LogError("Unknown style : {0}", style);
                return null;
            }

            return m_StyleDic[style];
        }
    }
}
