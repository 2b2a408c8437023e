/*
 * Holds per-level costume (コスチューム) combine data: for each level, an exp value and a cost value for
 * each of the rarities 1 to 5. GetCostumeExpUpInfo fetches a level's record from the first
 * DataInfo in _masterDataList. GetCombineCost and GetCombineExp call it and pick the column that
 * matches the rarity. Both return -1 when the level is missing or the rarity is outside 1 to 5, so
 * callers must treat -1 as no value.
 */
using Zenlavan;
using Zenlavan.WebAPI.Response;
using System;

namespace App
{
    /// <summary>
    /// コスチューム経験値上昇情報
    /// </summary>
    [Serializable]
    public class CostumeExpUpInfo : MasterDataRecord
    {
        /// <summary>
        /// PrimaryKey; GetCombineCost and GetCombineExp pass their lv argument straight through as
        /// this key.
        /// </summary>
        public int level;
        public int expRarity1;
        public int expRarity2;
        public int expRarity3;
        public int expRarity4;
        public int expRarity5;
        public int costRarity1;
        public int costRarity2;
        public int costRarity3;
        public int costRarity4;
        public int costRarity5;

        /// <summary>
        /// マスターの主キー
        /// </summary>
        public override object PrimaryKey { get { return this.level; } }
    }

    /// <summary>
    /// コスチューム経験値上昇マスター
    /// </summary>
    public class MstCostumeExpUp : MasterDataAccess<MstCostumeExpUp.MstData>
    {
        /// <summary>
        /// マスターデータのデータ構造
        /// </summary>
        [Serializable]
        public class MstData : MasterDataBase
        {
            public int dataNum;
            public CostumeExpUpInfo[] dataList;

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
        /// コスチューム経験値上昇情報を取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public CostumeExpUpInfo GetCostumeExpUpInfo(int index)
        {
            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo = _masterDataList[0] as DataInfo;
            var dic = dataInfo.dictionary;

            // A missing level returns null here, and both combine getters turn that into -1.
            if (!dic.ContainsKey(index))
                return null;
            return dic[index] as CostumeExpUpInfo;
        }

        /// <summary>
        /// 合成するのに必要なポイントを取得
        /// </summary>
        /// <param name="lv"></param>
        /// <param name="rare"></param>
        /// <returns></returns>
        public int GetCombineCost(int lv, int rare)
        {
            // The result stays -1 for an unknown level or for a rarity with no case below. For
            // example, lv 10 with rare 3 returns costRarity3 of the level-10 record, while rare 6
            // returns -1.
            int ret = -1;

            var info = this.GetCostumeExpUpInfo(lv);
            if (null != info)
            {
                switch (rare)
                {
                    case 1:
                        ret = info.costRarity1;
                        break;
                    case 2:
                        ret = info.costRarity2;
                        break;
                    case 3:
                        ret = info.costRarity3;
                        break;
                    case 4:
                        ret = info.costRarity4;
                        break;
                    case 5:
                        ret = info.costRarity5;
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// 合成した時のexpを取得する
        /// </summary>
        /// <param name="lv"></param>
        /// <param name="rare"></param>
        /// <returns></returns>
        public int GetCombineExp(int lv, int rare)
        {
            // Same selection as GetCombineCost but over the expRarity columns: lv 10 with rare 5
            // gives expRarity5 of that level, and rare 0 gives -1.
            int ret = -1;

            var info = this.GetCostumeExpUpInfo(lv);
            if (null != info)
            {
                switch (rare)
                {
                    case 1:
                        ret = info.expRarity1;
                        break;
                    case 2:
                        ret = info.expRarity2;
                        break;
                    case 3:
                        ret = info.expRarity3;
                        break;
                    case 4:
                        ret = info.expRarity4;
                        break;
                    case 5:
                        ret = info.expRarity5;
                        break;
                }
            }

            return ret;
        }
    }
}
