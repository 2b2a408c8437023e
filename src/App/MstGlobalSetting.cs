/*
 * Reads global settings keyed by a string index, each with an int parameter and a string
 * parameter. GetSetting returns the record, or null when nothing is loaded or the key is absent.
 * IsFlag reduces a setting to a boolean based on its iParam.
 */
using Zenlavan;
using Zenlavan.WebAPI.Response;
using System;

namespace App
{
    /// <summary>
    /// グローバル設定情報
    /// </summary>
    [Serializable]
    public class GlobalSetting : MasterDataRecord
    {
        public string index;
        public int iParam;
        public string sParam;

        /// <summary>
        /// マスターの主キー
        /// </summary>
        public override object PrimaryKey { get { return this.index; } }
    }

    /// <summary>
    /// グローバルセッティングマスター
    /// </summary>
    public class MstGlobalSetting : MasterDataAccess<MstGlobalSetting.MstData>
    {
        /// <summary>
        /// マスターデータのデータ構造
        /// </summary>
        [Serializable]
        public class MstData : MasterDataBase
        {
            public int dataNum;
            public GlobalSetting[] dataList;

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
        /// 設定を取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public GlobalSetting GetSetting(string index)
        {
            // Returns null without a log in both failure cases, so IsFlag cannot tell a missing
            // key from an empty master.
            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo = _masterDataList[0] as DataInfo;
            var dic      = dataInfo.dictionary;

            if (!dic.ContainsKey(index))
                return null;
            return dic[index] as GlobalSetting;
        }

        /// <summary>
        /// 設定されているか取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool IsFlag(string index)
        {
            var setting = GetSetting(index);
            // True only when the setting exists and iParam is nonzero. A missing key and a value
            // of 0 both read as false, while a negative value such as -1 reads as true.
            if (null != setting && 0 != setting.iParam)
            {
                return true;
            }

            return false;
        }
    }
}
