/*
 * Looks up costume point (消費ポイント) costs keyed by a combined rarity-and-level string, where each
 * record gives three values, cp1 to cp3. GetCostumePoint builds the key, fetches the record
 * through GetCostumePointInfo and picks the value for the requested type. It returns -1 when the
 * record or the type is missing.
 */
using Zenlavan;
using Zenlavan.WebAPI.Response;

namespace App
{
    /// <summary>
    /// コスチューム消費ポイント情報
    /// </summary>
    [System.Serializable]
    public class CostumePointInfo : MasterDataRecord
    {
        /// <summary>
        /// PrimaryKey, made of rarity, a hyphen and level, which is the form GetCostumePoint
        /// builds.
        /// </summary>
        public string rarityLevel;
        public int cp1;
        public int cp2;
        public int cp3;

        /// <summary>
        /// マスターの主キー
        /// </summary>
        public override object PrimaryKey { get { return this.rarityLevel; } }
    }

    /// <summary>
    /// コスチューム消費ポイントマスター
    /// </summary>
    public class MstCostumePoint : MasterDataAccess<MstCostumePoint.MstData>
    {
        /// <summary>
        /// マスターデータのデータ構造
        /// </summary>
        [System.Serializable]
        public class MstData : MasterDataBase
        {
            public int dataNum;
            public CostumePointInfo[] dataList;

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
        /// コスチューム消費ポイント情報を取得
        /// </summary>
        /// <returns></returns>
        public CostumePointInfo GetCostumePointInfo(string index)
        {
            if (0 >= _masterDataList.Count)
                return null;

            var dataInfo = _masterDataList[0] as DataInfo;
            var dic      = dataInfo.dictionary;

            if (!dic.ContainsKey(index))
                return null;
            return dic[index] as CostumePointInfo;
        }

        /// <summary>
        /// コスチューム消費ポイント
        /// </summary>
        /// <param name="rare"></param>
        /// <param name="lv"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public int GetCostumePoint(int rare, int lv, int type)
        {
            int ret = -1;

            // The two ints are joined by a hyphen with no padding, so rare 3 and lv 12 give
            // "3-12". Records must use the same unpadded form to match.
            var key  = rare + "-" + lv;
            var info = this.GetCostumePointInfo(key);
            if (null != info)
            {
                // Types 1 to 3 map to cp1 to cp3, and any other type keeps -1.
                switch (type)
                {
                    case 1:
                        ret = info.cp1;
                        break;
                    case 2:
                        ret = info.cp2;
                        break;
                    case 3:
                        ret = info.cp3;
                        break;
                }
            }

            return ret;
        }
    }
}
