/*
 * Gives access to gacha master data: the reward, ticket and gacha record types, the payload that
 * carries them, and lookups by ID. When master data arrives, _createDataInfo builds a
 * GachaDataInfo with two dictionaries, gacha records and ticket records, filling each through
 * setDataInfoDictionary and passing every step of that coroutine to its caller before yielding an
 * EndEnumerator with the result. GetGachaInfo and GetGachaInfoList then read the first entry of
 * _masterDataList as that GachaDataInfo, and return null or an empty array when nothing is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
#pragma warning disable 0219, 0414

    /// <summary>ガシャ情報.</summary>
    public class Gacha : Zenlavan.MasterDataAccess<Gacha.GachaData>
    {
        /// <summary>報酬情報</summary>
        [Serializable]
        public class RewardInfo
        {
            /// <summary>
            /// The enum is nested here while the type field below is a plain int, so callers must
            /// cast between them; none is 0 and each later name counts up by one, so ticket is 5.
            /// </summary>
            public enum Type			///< 0:NONE 1:有償ガチャＰＴ 2:無償ガチャＰＴ 3:ゴールド 4:モンスター 5:汎用アイテム
            {
                none = 0,
                paidPoint,
                freePoint,
                gold,
                monster,
                ticket,
            };
            public int rewardId;
            public int ratio;
            public int type;
            public int quantity;
            public int ticketId;
        };

        /// <summary>ガシャチケット情報.</summary>
        [Serializable]
        public class TicketInfo : Zenlavan.WebAPI.Response.MasterDataRecord
        {
            public int ticketId;
            public string nameId;
            public int rarity;
            public int stockCount;
            public Zenlavan.WebAPI.DateTimePHP startDate;
            public Zenlavan.WebAPI.DateTimePHP endDate;
            /// <summary>
            /// The key is ticketId boxed as object, so ticket lookups must use an int key for the
            /// boxed values to compare equal.
            /// </summary>
            public override object PrimaryKey
            {
                get
                {
                    return ticketId;
                }
            }
        };

        /// <summary>ガシャ情報.</summary>
        [Serializable]
        public class GachaInfo : Zenlavan.WebAPI.Response.MasterDataRecord
        {
            public int gachaId;
            public string name;
            public int type;
            public int gachaOrder;
            public Zenlavan.WebAPI.DateTimePHP startDate;
            public Zenlavan.WebAPI.DateTimePHP endDate;
            public int costType;
            public int cost;
            public int ticketId;
            public int dischargeNumber;         // n:通常以外の抽選がしようされる回数
            public int rarityRetryMax;          // -1:無制限(しない場合は0)
            public int rarityRetryCostType;
            public int skillRetryMax;           // -1:無制限(しない場合は0)
            public int skillRetryCostType;
            public int attribute;               //○:基本攻撃力1.3倍
            public string bannerImageFile;      //バナー画像名
            public Zenlavan.WebAPI.DateTimePHP createDate;
            public Zenlavan.WebAPI.DateTimePHP updateDate;
            public string rewardTableId;
            public int rewardMax;
            public int rewardMin;
            public int gachaRewardNum;
            /// <summary>
            /// gachaRewardNum and gachaRewardList are separate fields; nothing here keeps the count
            /// in line with the array length.
            /// </summary>
            public RewardInfo[] gachaRewardList;
            public string salesComment;
            public int topicGroup;
            public bool isDiscount;
            public int userStockCount;          // 特定ガチャの購入回数
            public int discountUserCount;       // 割引が適用される購入可能回数
            public int discountCount;           // 特定回数以上引くと割引が発生する回数(任意回数n回)
            public int discountCost;            // discountCountの引数分を引くと適用される割引量
            public int stock;                   // n個以上になっていたら使用不可(現在所持数でチェックするため)
            public int resetType;               // 0(なし) 1(週単位) 2(曜日単位)
            public string resetTime;
            public string stepGroup;
            public int stepNumber;
            public Zenlavan.WebAPI.DateTimePHP limitDate;
            public int maxRetryCount;
            public int conditionNum;
            public string bannerDetailImageFile;
            public string topMessage;
            public string bottomMessage;
            public override object PrimaryKey
            {
                get
                {
                    return gachaId;
                }
            }
        };

        /// <summary>ガチャデータ.</summary>
        [Serializable]
        public class GachaData : Zenlavan.WebAPI.Response.MasterDataBase
        {
            // ガチャ情報
            public int gachaNum;
            public GachaInfo[] gachaList;
            // ガシャチケット情報
            public int gachaTicketNum;
            public TicketInfo[] gachaTicketInfoList;

            public GachaData() { }
            public GachaData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

            /// <summary>
            /// Counts only gachaList, so tickets add nothing to the record count; a null list
            /// counts as 0.
            /// </summary>
            public override int RecordCount() { return (gachaList != null) ? gachaList.Length : 0; }
            public override Zenlavan.WebAPI.Response.MasterDataRecord[][] GetMultiRecords()
            {
                // The order matters: _createDataInfo reads index 0 as gacha records and index 1 as
                // ticket records.
                return new Zenlavan.WebAPI.Response.MasterDataRecord[][] { gachaList, gachaTicketInfoList };
            }
        };

        /// <summary>ガチャデータ情報.</summary>
        protected class GachaDataInfo : Zenlavan.MasterDataAccessBase.DataInfo
        {
            /// <summary>
            /// The inherited dictionary holds gacha records and ticketDic holds ticket records, and
            /// both are looked up with the int ID boxed as object.
            /// </summary>
            public System.Collections.Generic.Dictionary<object, object> ticketDic;
            public GachaInfo GetGachaInfo(int gachaId)
            {
                object retObj;
                // TryGetValue leaves retObj null on a miss, and the as cast also gives null when
                // the stored record has another type.
                dictionary.TryGetValue(gachaId, out retObj);
                return retObj as GachaInfo;
            }
            public TicketInfo GetTicketInfo(int ticketId)
            {
                object retObj;
                ticketDic.TryGetValue(ticketId, out retObj);
                return retObj as TicketInfo;
            }
        };

        /// <summary>IDでガチャ情報を検索.</summary>
        /// <returns>見つからない場合はnull</returns>
        public GachaInfo GetGachaInfo(int gachaId)
        {
            // Only the first loaded entry is consulted; an empty list, or a first entry that is
            // not a GachaDataInfo, gives null.
            if (0 >= _masterDataList.Count)
            {
                return null;
            }
            GachaDataInfo gachaDataInfo = _masterDataList[0] as GachaDataInfo;
            if (null != gachaDataInfo)
            {
                return gachaDataInfo.GetGachaInfo(gachaId);
            }
            return null;
        }

        /// <summary>ガチャ情報リストを取得</summary>
        public GachaInfo[] GetGachaInfoList()
        {
            // Returns an empty array rather than null when nothing is loaded, so a loop over the
            // result needs no null check.
            if (0 >= _masterDataList.Count)
            {
                return new GachaInfo[] { };
            }
            GachaDataInfo gachaDataInfo = _masterDataList[0] as GachaDataInfo;
            var gachaDic = (gachaDataInfo != null) ? gachaDataInfo.dictionary : null;
            var cnt = (gachaDic != null) ? gachaDic.Count : 0;
            var retGachaInfo = new GachaInfo[cnt];
            if (0 < cnt)
            {
                int idx = 0;
                // Entries are copied in dictionary enumeration order, not sorted by gachaOrder or
                // ID; with three gachas loaded the array has length 3 and idx runs 0 to 2.
                foreach (var key in gachaDic.Keys)
                {
                    retGachaInfo[idx++] = gachaDic[key] as GachaInfo;
                }
            }
            return retGachaInfo;
        }

        protected override System.Collections.IEnumerator _createDataInfo(Zenlavan.WebAPI.Response.MasterDataBase masterData, Func<object[], object, Zenlavan.EnhancedEnumerator> secureFunc, object funcArg)
        {
            GachaData data = masterData as GachaData;
            if (null == data)
            {
                yield return new Zenlavan.EndEnumerator(null);
            }

            Zenlavan.WebAPI.Response.MasterDataRecord[][] recordArray = masterData.GetMultiRecords();
            GachaDataInfo info = new GachaDataInfo();
            // Capacities are set from the record counts, so neither dictionary has to grow while
            // it is filled.
            var gachaDic = new Dictionary<object, object>(recordArray[0].Length);    // マスタレコードデータ(Dictionary<id, MasterDataRecord>)
            var ticketDic = new Dictionary<object, object>(recordArray[1].Length);    // マスタレコードデータ(Dictionary<id, MasterDataRecord>)

            // The payload version is copied onto the info object, and both dictionaries are
            // attached before they are filled.
            info.version = masterData.version;
            info.dictionary = gachaDic;
            info.ticketDic = ticketDic;

            // ガチャ情報リストを設定
            var coroutine = setDataInfoDictionary(gachaDic, recordArray[0], secureFunc, funcArg);
            // Each step of setDataInfoDictionary is passed on, so the caller drives the fill one
            // step at a time; ticket records are filled only after all gacha records.
            while (coroutine.MoveNext()) { yield return coroutine.Current; }
            // チケット情報リストを設定
            coroutine = setDataInfoDictionary(ticketDic, recordArray[1], secureFunc, funcArg);
            while (coroutine.MoveNext()) { yield return coroutine.Current; }

            // The final EndEnumerator carries the finished GachaDataInfo as the result of the
            // whole coroutine.
            yield return new Zenlavan.EndEnumerator(info);
        }
        /// <summary>
        /// Selects the PriorityJson proxy type for this table.
        /// </summary>
        protected override Zenlavan.WebAPI.ProxyType useProxyType { get { return Zenlavan.WebAPI.ProxyType.PriorityJson; } }
    }

#pragma warning restore 0219, 0414
}
