/*
 * Gives the experience a costume needs at each level in three variants, exp1 to exp3, chosen by a
 * type number. GetExp looks up the level's record through GetCostumeLevelUpInfo, which reads the
 * first DataInfo in _masterDataList. It returns -1 when either the level or the type is unknown.
 */
using Zenlavan;
using Zenlavan.WebAPI.Response;

namespace App
{
    /// <summary>
    /// コスチューム経験値情報
    /// </summary>
    [System.Serializable]
    public class CostumeLevelUpInfo : MasterDataRecord
    {
        /// <summary>
        /// PrimaryKey; GetExp passes its lv argument directly as this key.
        /// </summary>
        public int level;
        public int exp1;
        public int exp2;
        public int exp3;

        /// <summary>
        /// マスターの主キー
        /// </summary>
        public override object PrimaryKey { get { return this.level; } }
    }

    /// <summary>
    /// コスチュームレベルアップマスター
    /// </summary>
    public class MstCostumeLevelUp : MasterDataAccess<MstCostumeLevelUp.MstData>
    {
        /// <summary>
        /// マスターデータのデータ構造
        /// </summary>
        [System.Serializable]
        public class MstData : MasterDataBase
        {
            public int dataNum;
            public CostumeLevelUpInfo[] dataList;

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
        /// コスチューム経験値情報を取得
        /// </summary>
        /// <returns></returns>
        public CostumeLevelUpInfo GetCostumeLevelUpInfo(int index)
        {
            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo = _masterDataList[0] as DataInfo;
            var dic      = dataInfo.dictionary;

            // An absent level returns null, which GetExp turns into -1.
            if (!dic.ContainsKey(index))
                return null;
            return dic[index] as CostumeLevelUpInfo;
        }

        /// <summary>
        /// 必要な経験値を取得する
        /// </summary>
        /// <param name="lv"></param>
        /// <returns></returns>
        public int GetExp(int lv, int type)
        {
            // Example: lv 4 with type 2 returns exp2 of the level-4 record. Type 0 or 4 leaves -1,
            // and so does a level with no record or an empty master list.
            int ret = -1;

            var info = this.GetCostumeLevelUpInfo(lv);
            if (null != info)
            {
                switch (type)
                {
                    case 1:
                        ret = info.exp1;
                        break;
                    case 2:
                        ret = info.exp2;
                        break;
                    case 3:
                        ret = info.exp3;
                        break;
                }
            }

            return ret;
        }
    }
}
