/*
 * Defines the award (称号) record read from master data and an accessor that returns every award or
 * one award by its string index. Both getters read the DataInfo stored as the first entry of
 * _masterDataList and return null when that list is empty. ECheck turns the raw check string into
 * an AwardDefine.CheckType through Utility.GetEnumParse.
 */
using Zenlavan;
using Zenlavan.WebAPI.Response;
using System;

namespace App
{
    /// <summary>
    /// 称号情報
    /// </summary>
    [Serializable]
    public class AwardInfo : MasterDataRecord
    {
        public string name;
        public string detail;
        public string check;
        public int reward;
        public string category1;
        public float param1;
        public string opeType1;
        public string category2;
        public float param2;
        public string opeType2;
        public string category3;
        public float param3;
        public string opeType3;
        public string index;

        AwardDefine.CheckType m_ECheck;
        bool m_ECheckInit;

        /// <summary>
        /// チェック種別
        /// </summary>
        public AwardDefine.CheckType ECheck
        {
            // Passes m_ECheck and m_ECheckInit by reference, so Utility.GetEnumParse can store the
            // parsed value and the init flag on this record between calls.
            get { return Utility.GetEnumParse<AwardDefine.CheckType>(this.check, ref m_ECheck, ref m_ECheckInit); }
        }

        /// <summary>
        /// マスターの主キー
        /// </summary>
        public override object PrimaryKey { get { return this.index; } }
    }

    /// <summary>
    /// 称号マスター
    /// </summary>
    public class MstAward : MasterDataAccess<MstAward.MstData>
    {
        /// <summary>
        /// マスターデータのデータ構造
        /// </summary>
        [Serializable]
        public class MstData : MasterDataBase
        {
            public int dataNum;
            public AwardInfo[] dataList;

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
        /// 称号リストの取得
        /// </summary>
        /// <returns></returns>
        public AwardInfo[] GetAwardList()
        {
            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo = _masterDataList[0] as DataInfo;
            var dic      = dataInfo.dictionary;

            // A new array is built on each call, sized to the dictionary count and filled in the
            // dictionary's key enumeration order. A value that is not an AwardInfo is stored as
            // null.
            AwardInfo[] list = new AwardInfo[dic.Count];

            int i = 0;
            foreach (var key in dic.Keys)
                list[i++] = dic[key] as AwardInfo;
            
            return list;
        }

        /// <summary>
        /// 称号情報を取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public AwardInfo GetAward(string index)
        {
            // Null and empty indexes are rejected with an error log before the dictionary is
            // touched, while an index that is simply absent returns null without a log.
            if (String.IsNullOrEmpty(index))
            {
                AppDebug.Debug.LogError("index is empty");
                return null;
            }

            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo = _masterDataList[0] as DataInfo;
            var dic = dataInfo.dictionary;

            if (!dic.ContainsKey(index))
                return null;

            return dic[index] as AwardInfo;
        }
    }
}
