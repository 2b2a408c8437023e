/*
 * Turns an award's master-data row into a CondInfo of up to three conditions and tests that
 * CondInfo against a character. CreateCondInfo parses each (category, threshold, operator) slot
 * through CreateCondPrm, dropping unusable slots; CheckCondInfo then requires every kept condition
 * to pass. CheckCondPrm maps each category to a current value from the owner's BattleRecord, the
 * character's score info, the rank managers or stored player data, and CompCondOpe compares that
 * value with the threshold using the operator, in an int or a float overload.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


namespace App
{
    using AppDebug = AppDebug.Debug;
    public class AwardUtil
    {
        #region createCondInfo
        [Serializable]
        public class CondInfo
        {
            /// <summary>
            /// Holds the parsed conditions of one award in slot order, at most three; all must hold
            /// for the award to count as met.
            /// </summary>
            public List<CondPrm> m_CondList = new List<CondPrm>();
        }

        [Serializable]
        public class CondPrm
        {
            public AwardDefine.CondCategory m_Category;
            /// <summary>
            /// Threshold from master data; most categories truncate it to int before comparing,
            /// e.g. 2.9 becomes 2.
            /// </summary>
            public float m_Param;
            public AwardDefine.CondOpeType m_OpeType;
        }

        public static CondInfo CreateCondInfo(AwardInfo param)
        {
            if (param == null)
                return null;

            CondInfo result = new CondInfo();
            CondPrm cond1 = CreateCondPrm(param.category1, param.param1, param.opeType1);
            CondPrm cond2 = CreateCondPrm(param.category2, param.param2, param.opeType2);
            CondPrm cond3 = CreateCondPrm(param.category3, param.param3, param.opeType3);
            if (cond1 != null)
                result.m_CondList.Add(cond1);
            if (cond2 != null)
                result.m_CondList.Add(cond2);
            if (cond3 != null)
                result.m_CondList.Add(cond3);

            // An award whose three slots are all dropped still gets a non-null, empty CondInfo;
            // CheckCondInfo then finds 0 of 0 passing and returns true.
            if (result.m_CondList.Count == 0)
                AppDebug.LogError("Cond Info Empty!!");

            return result;
        }

        private static CondPrm CreateCondPrm(string category, float param, string opeType)
        {
            // An empty category marks an unused slot and is skipped without a log.
            if (string.IsNullOrEmpty(category))
                return null;

            CondPrm result = new CondPrm();
            Utility.TryParse<AwardDefine.CondCategory>(category, out result.m_Category);
            // A category that ends up NONE after parsing is reported and its slot dropped.
            if (result.m_Category == AwardDefine.CondCategory.NONE)
            {
                AppDebug.LogError("UnknownCategory : {0}", category);
                return null;
            }

            result.m_Param = param;

            Utility.TryParse<AwardDefine.CondOpeType>(opeType, out result.m_OpeType);
            // An operator that ends up NONE drops the slot silently, unlike a bad category.
            if (result.m_OpeType == AwardDefine.CondOpeType.NONE)
                return null;

            return result;
        }
        #endregion

        #region checkCondInfo
        public static bool CheckCondInfo(CharacterCore owner, CondInfo cond)
        {
            // maxCnt counts the conditions checked and checkCnt those that passed; e.g. three
            // conditions with two passing gives 3 against 2 and returns false.
            int maxCnt = 0;
            int checkCnt = 0;
            for (int i = 0; i < cond.m_CondList.Count; ++i)
            {
                CondPrm pm = cond.m_CondList[i];
                // NONE entries are skipped and not counted, so they neither pass nor fail the
                // award.
                if (pm.m_Category == AwardDefine.CondCategory.NONE)
                    continue;

                // Every condition is evaluated even after an earlier one has failed.
                if (CheckCondPrm(owner, pm.m_Category, pm.m_OpeType, pm.m_Param))
                    checkCnt += 1;

                maxCnt += 1;
            }

            if (maxCnt == checkCnt)
                return true;

            return false;
        }

        private static bool CheckCondPrm(CharacterCore owner, AwardDefine.CondCategory category, AwardDefine.CondOpeType opeType, float param)
        {
            // Null when owner is not a Character; only the kill and death categories need it, and
            // they return false in that case.
            Character chara = owner as Character;
            switch (category)
            {
                case AwardDefine.CondCategory.NONE:
                    return false;

                case AwardDefine.CondCategory.USED_LIFE:
                    // Passing the float threshold unconverted selects the float overload, with its
                    // 0.0001 tolerance; the same holds for stamina, hide time, move distance and
                    // damage.
                    return CompCondOpe(opeType, owner.BattleRecord.UsedLife, param);

                case AwardDefine.CondCategory.USED_STAMINA:
                    return CompCondOpe(opeType, owner.BattleRecord.UsedStamina, param);

                case AwardDefine.CondCategory.USED_BIM:
                    // The (int) cast truncates toward zero, e.g. 2.9 becomes 2, so G_EQUAL 2.9
                    // passes at a count of 2.
                    return CompCondOpe(opeType, owner.BattleRecord.UsedBim, (int)param);

                case AwardDefine.CondCategory.GET_GOODS:
                    return CompCondOpe(opeType, owner.BattleRecord.GetGoodsCount, (int)param);

                case AwardDefine.CondCategory.COMBINE:
                    return CompCondOpe(opeType, owner.BattleRecord.CombineCount, (int)param);

                case AwardDefine.CondCategory.TOTAL_HIDE_TIME:
                    return CompCondOpe(opeType, owner.BattleRecord.TotalHideTime, param);

                case AwardDefine.CondCategory.TOTAL_MOVE_DISTANCE:
                    return CompCondOpe(opeType, owner.BattleRecord.TotalMoveDistance, param);

                case AwardDefine.CondCategory.TOTAL_ADD_DMG:
                    return CompCondOpe(opeType, owner.BattleRecord.TotalAddDmg, param);

                case AwardDefine.CondCategory.KILL_COUNT:
                    if (null != chara)
                    {
                        // Kills come from the character's score info rather than from
                        // BattleRecord.
                        int count = chara.scoreCtrl.m_Info.KillCount;
                        return CompCondOpe(opeType, count, (int)param);
                    }
                    break;

                case AwardDefine.CondCategory.DEATH_COUNT:
                    if (null != chara)
                    {
                        int count = chara.scoreCtrl.m_Info.DeathCount;
                        return CompCondOpe(opeType, count, (int)param);
                    }
                    break;

                case AwardDefine.CondCategory.RESPAWN_COUNT:
                    return CompCondOpe(opeType, owner.BattleRecord.RespawnCount, (int)param);

                case AwardDefine.CondCategory.USED_ACT_SKL_COUNT:
                    return CompCondOpe(opeType, owner.BattleRecord.UsedActSklCount, (int)param);

                case AwardDefine.CondCategory.USED_RADAR_COUNT:
                    return CompCondOpe(opeType, owner.BattleRecord.UsedRadarCount, (int)param);

                case AwardDefine.CondCategory.GET_ITEM:
                    return CompCondOpe(opeType, owner.BattleRecord.GetItemCount, (int)param);

                case AwardDefine.CondCategory.GET_PW_ITEM:
                    return CompCondOpe(opeType, owner.BattleRecord.GetPwItemCount, (int)param);

                case AwardDefine.CondCategory.GET_CTG_ITEM:
                    return CompCondOpe(opeType, owner.BattleRecord.GetCtgItemCount, (int)param);

                case AwardDefine.CondCategory.GET_POUCH:
                    return CompCondOpe(opeType, owner.BattleRecord.GetPouchCount, (int)param);

                case AwardDefine.CondCategory.GET_GOODS_S:
                    return CompCondOpe(opeType, owner.BattleRecord.GetGoodsSCount, (int)param);

                case AwardDefine.CondCategory.GET_GOODS_L:
                    return CompCondOpe(opeType, owner.BattleRecord.GetGoodsLCount, (int)param);

                case AwardDefine.CondCategory.LCHIP_CONV:
                    return CompCondOpe(opeType, owner.BattleRecord.LChipConvCount, (int)param);

                case AwardDefine.CondCategory.COMB_CRACKER:
                    // Each combine category counts conversions of one bim type; COMB_FLAME reads
                    // the STRANGE type.
                    return CompCondOpe(opeType, owner.BattleRecord.BimRecord.GetConvCount(BimDefine.eBimType.CRACKER), (int)param);

                case AwardDefine.CondCategory.COMB_TIMER:
                    return CompCondOpe(opeType, owner.BattleRecord.BimRecord.GetConvCount(BimDefine.eBimType.TIMER), (int)param);

                case AwardDefine.CondCategory.COMB_FLAME:
                    return CompCondOpe(opeType, owner.BattleRecord.BimRecord.GetConvCount(BimDefine.eBimType.STRANGE), (int)param);

                case AwardDefine.CondCategory.COMB_HOMING:
                    return CompCondOpe(opeType, owner.BattleRecord.BimRecord.GetConvCount(BimDefine.eBimType.HOMING), (int)param);

                case AwardDefine.CondCategory.COMB_FIXING:
                    return CompCondOpe(opeType, owner.BattleRecord.BimRecord.GetConvCount(BimDefine.eBimType.FIXING), (int)param);

                case AwardDefine.CondCategory.CREATE_LV3:
                    return CompCondOpe(opeType, owner.BattleRecord.CreateLv3Count, (int)param);

                case AwardDefine.CondCategory.FIND_RADAR:
                    return CompCondOpe(opeType, owner.BattleRecord.FindRadarCount, (int)param);

                case AwardDefine.CondCategory.KILLED_REACH:
                    return CompCondOpe(opeType, owner.BattleRecord.KilledReachCount, (int)param);

                case AwardDefine.CondCategory.KILLED_GOODS_GET:
                    return CompCondOpe(opeType, owner.BattleRecord.KilledGoodsGetCount, (int)param);

                case AwardDefine.CondCategory.TOTAL_1ST_TIME:
                    // The threshold is truncated to whole seconds and then passed as float, so the
                    // float overload compares, e.g. 12.7 becomes 12.0.
                    return CompCondOpe(opeType, owner.BattleRecord.Total1stTime, (float)(int)param);

                case AwardDefine.CondCategory.GET_CDATA:
                    return CompCondOpe(opeType, owner.BattleRecord.GetCDataCount, (int)param);

                case AwardDefine.CondCategory.RANK_TOP:
                    // Ignores the operator and threshold; MyRank is zero-based here, so 0 is first
                    // place.
                    return LocalSystem<PointManager>.Instance.MyRank == 0;

                case AwardDefine.CondCategory.RANK_HIGHER:
                    if (LocalSystem<GameFlowManager>.Instance == null)
                        return false;
                    int memberCount = LocalSystem<GameFlowManager>.Instance.RankingList.Count;
                    // Integer halving: with 7 ranked members higherMin is 3, so MyRank 0 to 2
                    // qualify; with 1 member it is 0 and none do.
                    int higherMin = memberCount / 2;
                    return LocalSystem<PointManager>.Instance.MyRank + 1 <= higherMin;

                case AwardDefine.CondCategory.QUARTER_CARD:
                    return CompCondOpe(opeType, owner.BattleRecord.GetQuarterCardCount, (int)param);

                case AwardDefine.CondCategory.CP_BONUS:
                    // Reads the stored player data rather than the battle record; missing data
                    // means the condition is not met.
                    UDPlayerData udPdata = Zenlavan.SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
                    if (udPdata == null)
                        return false;
                    return CompCondOpe(opeType, udPdata.PlayerData.totalCp, (int)param);


                default:
                    // Categories with no case here are logged and fall through to false.
                    AppDebug.LogError("unknown category : {0}", category);
                    break;
            }

            return false;
        }


        private static bool CompCondOpe(AwardDefine.CondOpeType opeType, int param1, int param2)
        {

            // NONE or any operator without a case yields false, so a condition with such an
            // operator can never pass.
            switch (opeType)
            {
                case AwardDefine.CondOpeType.EQUAL:
                    return param1 == param2;

                case AwardDefine.CondOpeType.GREATER:
                    return param1 > param2;

                case AwardDefine.CondOpeType.G_EQUAL:
                    return param1 >= param2;

                case AwardDefine.CondOpeType.LESS:
                    return param1 < param2;

                case AwardDefine.CondOpeType.L_EQUAL:
                    return param1 <= param2;

                case AwardDefine.CondOpeType.NOT_EQUAL:
                    return param1 != param2;
            }
            return false;
        }

        private static bool CompCondOpe(AwardDefine.CondOpeType opeType, float param1, float param2)
        {
            switch (opeType)
            {
                case AwardDefine.CondOpeType.EQUAL:
                    // Every comparison allows a 0.0001 tolerance: EQUAL holds within it and
                    // NOT_EQUAL outside it.
                    return Mathf.Abs(param1 - param2) <= 0.0001f;
                case AwardDefine.CondOpeType.GREATER:
                    // The tolerance loosens strict comparisons: 5.0 GREATER 5.0 tests 5.0 > 4.9999
                    // and passes, so GREATER and LESS accept equal values.
                    return param1 > param2 - 0.0001f;
                case AwardDefine.CondOpeType.G_EQUAL:
                    return param1 >= param2 - 0.0001f;
                case AwardDefine.CondOpeType.LESS:
                    return param1 < param2 + 0.0001f;
                case AwardDefine.CondOpeType.L_EQUAL:
                    return param1 <= param2 + 0.0001f;
                case AwardDefine.CondOpeType.NOT_EQUAL:
                    return Mathf.Abs(param1 - param2) > 0.0001f;
            }
            return false;
        }
        #endregion
    }
}
