/*
 * Defines the case (ケース) record and an accessor that looks one up by its integer caseId.
 * GetCaseInfo reads the DataInfo in the first entry of _masterDataList. It returns null either
 * when nothing is loaded or when the id is absent.
 */
using Zenlavan;
using Zenlavan.WebAPI.Response;
using System;

namespace App
{
    /// <summary>
    /// ケース情報
    /// </summary>
    [Serializable]
    public class CaseInfo : MasterDataRecord
    {
        /// <summary>
        /// Returned as PrimaryKey, which is why GetCaseInfo takes an int rather than a string.
        /// </summary>
        public int caseId;
        public int stage;
	public string caseName;
        public int modelDisp;
        public int getNum;
        public int kindNum;
        public int r8Get;
        public int r7Get;
        public int r6Get;
        public int r5Get;
        public int r34Get;
        public int minGetMoney;
        public int maxGetMoney;
        public int openTerm;
        public string iconName;

        /// <summary>
        /// マスターの主キー
        /// </summary>
        public override object PrimaryKey { get { return this.caseId; } }
    }

    /// <summary>
    /// ケースマスター
    /// </summary>
    public class MstCase : MasterDataAccess<MstCase.MstData>
    {
        /// <summary>
        /// マスターデータのデータ構造
        /// </summary>
        [Serializable]
        public class MstData : MasterDataBase
        {
            public int dataNum;
            public CaseInfo[] dataList;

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
        /// ケース情報を取得
        /// </summary>
        /// <returns></returns>
        public CaseInfo GetCaseInfo(int index)
        {
            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo = _masterDataList[0] as DataInfo;
            var dic      = dataInfo.dictionary;

            // An absent id returns null without logging, unlike the avatar and skill unit list
            // getters.
            if (!dic.ContainsKey(index))
                return null;
            return dic[index] as CaseInfo;
        }
    }
}
