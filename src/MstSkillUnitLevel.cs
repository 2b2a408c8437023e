/*
 * Serves skill unit level records by level from the first loaded master table, returning null if
 * no table is loaded or the level is missing, and sums the experience left to reach the last
 * level.
 */
using Zenlavan; using Zenlavan.WebAPI.Response; using System;using System.Collections.Generic;namespace App{public class MstSkillUnitLevel:MasterDataAccess<MstSkillUnitLevel.MstData>{public MstSkillUnitLevel(){}public SkillUnitLevelInfo GetSkillUnitLevelInfo(int level){if(0>= _masterDataList.Count){return null;}var dataInfo=_masterDataList[0]as global::Zenlavan.MasterDataAccessBase.DataInfo;var dic=dataInfo.dictionary;if(!dic.ContainsKey(level)){return null;}return dic[level]as SkillUnitLevelInfo;}
/// <summary>
/// Counting starts above level, so that level's own entry is excluded, and stops at the first
/// missing level or negative requirement. For example, level 3 with levels 4 and 5 needing 100 and
/// 150 and no level 6 gives 250 plus the rarity's MaxStockNum.
/// </summary>
public int GetTotalExp(int level,int rare){int exp=0;int nextLevel=level;while(true){++nextLevel;SkillUnitLevelInfo skillInfo=GetSkillUnitLevelInfo(nextLevel);if(null==skillInfo){break;}int needExp=skillInfo.GetUnitExp(rare);if(needExp<0){break;}exp+=needExp;}exp+=ShopDefine.UnitPrm[rare].MaxStockNum;return exp; }
[Serializable]public class MstData:MasterDataBase{public int dataNum;public SkillUnitLevelInfo[]dataList;public MstData(){}public MstData(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context)
:base(info,context){}public override int RecordCount(){return dataList!=null?dataList.Length:0;}public override MasterDataRecord[]GetRecords(){return dataList; }}}}
