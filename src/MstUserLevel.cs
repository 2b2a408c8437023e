/*
 * Defines per-level player stat records keyed by their string index and looks them up in the first
 * loaded master table. The field initializers set every multiplier to 1.0, lifeMax and staminaMax
 * to 100, and pouchMax to 4 on construction, and these values hold unless deserialized data
 * overwrites them. Lookups return null when no table is loaded or the key is absent.
 */
using Zenlavan; using Zenlavan.WebAPI.Response; using System;using System.Collections.Generic;namespace App{[Serializable]public class UserLevelInfo:MasterDataRecord{public int electLv;public int electPw;public int exp;public int defense;public string index;public float moveRate=1.0f;public float dashMoveRate=1.0f;public float tiredMoveRate=1.0f;public float crouchMoveRate=1.0f;public float aimMoveRate=1.0f;public float climbRate=1.0f;public float throwRate=1.0f;public int lifeMax=100;public float lifeRecoverRate=1.0f;public int staminaMax=100;public float staminaUseRate=1.0f;public float staminaRecoverRate=1.0f;public float fatigueRate=1.0f;public float combineRate=1.0f;public float getGoodsRate=1.0f;public float indicationRecRate=1.0f;public float radarRangeRate=1.0f;public float radarCatchRate=1.0f;public float radarDetectRate=1.0f;public int pouchMax=4;public UserLevelInfo(){}public override object PrimaryKey { get {return index; } }}
/// <summary>
/// Keys are strings because PrimaryKey returns index. A boxed int never equals a string key, so
/// callers must pass the level in its string form.
/// </summary>
public class MstUserLevel:MasterDataAccess<MstUserLevel.MstData>{public MstUserLevel(){}public UserLevelInfo GetUserLevelInfo(string index){if(0>= _masterDataList.Count){return null;}var dataInfo=_masterDataList[0]as global::Zenlavan.MasterDataAccessBase.DataInfo;var dic=dataInfo.dictionary;if(!dic.ContainsKey(index)){return null;}return dic[index]as UserLevelInfo;}
[Serializable]public class MstData:MasterDataBase{public int dataNum;public UserLevelInfo[]dataList;public MstData(){}public MstData(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context)
:base(info,context){}public override int RecordCount(){return dataList!=null?dataList.Length:0;}public override MasterDataRecord[]GetRecords(){return dataList; }}}}
