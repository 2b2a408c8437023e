/*
 * Defines sponsor records keyed by sponsorId and looks them up by that id in the first loaded
 * master table, returning null when no table is loaded or the id is absent. MstData exposes the
 * deserialized record array through GetRecords.
 */
using Zenlavan; using Zenlavan.WebAPI.Response; using System;using System.Collections.Generic;namespace App{[Serializable]public class SponsorInfo:MasterDataRecord{public int sponsorId;public int stage;public int rarity;public int ratio;public string sponsorName;public string iconName;public int caseId;public string introduction;public SponsorInfo(){}public override object PrimaryKey { get {return sponsorId; } }}
/// <summary>
/// The parameter is matched against sponsorId keys, not used as an array position.
/// </summary>
public class MstSponsor:MasterDataAccess<MstSponsor.MstData>{public MstSponsor(){}public SponsorInfo GetSponsorInfo(int index){if(0>= _masterDataList.Count){return null;}var dataInfo=_masterDataList[0]as global::Zenlavan.MasterDataAccessBase.DataInfo;var dic=dataInfo.dictionary;if(!dic.ContainsKey(index)){return null;}return dic[index]as SponsorInfo;}
[Serializable]public class MstData:MasterDataBase{public int dataNum;public SponsorInfo[]dataList;public MstData(){}public MstData(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context):base(info,context){}public override int RecordCount(){return dataList!=null?dataList.Length:0;}public override MasterDataRecord[]GetRecords(){return dataList; }}}}
