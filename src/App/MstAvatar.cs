/*
 * Loads the avatar master through MasterDataAccess and, while it loads, groups every AvatarParam
 * by its EPart so that the list for one part can be fetched without a scan. _createDataInfo fills
 * m_PartAvatarDic once the base load has finished. GetAvatarList reads that grouping, and
 * GetAvatarParam reads the base dictionary held in the first entry of _masterDataList. Both
 * getters log an error and return null for an unknown key.
 */
using Zenlavan;
using Zenlavan.WebAPI.Response;
using System;
using System.Collections;
using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// アバターマスター
    /// </summary>
    public class MstAvatar : MasterDataAccess<MstAvatar.MstData>
    {
        /// <summary>
        /// Per-part index rebuilt on each load. GetAvatarList hands out these same list instances,
        /// so a caller that edits a returned list also edits this index.
        /// </summary>
        private Dictionary<ChrDefine.ePart, List<AvatarParam>> m_PartAvatarDic = new Dictionary<ChrDefine.ePart, List<AvatarParam>>();

        /// <summary>
        /// マスターデータのデータ構造
        /// </summary>
        [Serializable]
        public class MstData : MasterDataBase
        {
            public int dataNum;
            public AvatarParam[] dataList;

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

        protected override IEnumerator _createDataInfo(MasterDataBase masterData, Func<object[], object, EnhancedEnumerator> secureFunc, object funcArg)
        {
            // Cleared before the base load runs so that a reload does not append records onto
            // lists left from an earlier load.
            m_PartAvatarDic.Clear();

            var baseEnumerator = base._createDataInfo(masterData, secureFunc, funcArg).AsEnhanced();
            while (baseEnumerator.MoveNext())
                yield return baseEnumerator.Current;

            // The last value the base enumerator produced is taken as the loaded DataInfo; if it
            // is not a DataInfo, the index stays empty.
            var dataInfo = baseEnumerator.Current as DataInfo;
            if (dataInfo != null)
            {
                foreach (var x in dataInfo.dictionary.Keys)
                {
                    var avatarParam = dataInfo.dictionary[x] as AvatarParam;

                    // A part seen for the first time gets a new list, and records are added in the
                    // dictionary's key enumeration order.
                    if (!m_PartAvatarDic.ContainsKey(avatarParam.EPart))
                        m_PartAvatarDic[avatarParam.EPart] = new List<AvatarParam>();

                    m_PartAvatarDic[avatarParam.EPart].Add(avatarParam);
                }
            }

            yield return new EndEnumerator(dataInfo);
        }

        public List<AvatarParam> GetAvatarList(ChrDefine.ePart part)
        {
            if (!m_PartAvatarDic.ContainsKey(part))
            {
                AppDebug.Debug.LogError("Unknown part : {0}", part);
                return null;
            }
            return m_PartAvatarDic[part];
        }

        public AvatarParam GetAvatarParam(string id)
        {
            // Returns null without a log when _masterDataList is empty; only an unknown id is
            // logged.
            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo = _masterDataList[0] as DataInfo;
            if (!dataInfo.dictionary.ContainsKey(id))
            {
                AppDebug.Debug.LogError("Unknown id : {0}", id);
                return null;
            }

            return dataInfo.dictionary[id] as AvatarParam;
        }
    }
}
