/*
 * Keeps quest records in a separate table per category and returns the quests of one category. The
 * constructor seeds empty tables for categories 1, 2 and 3. Loading passes the response to
 * ProxyHelper, which reads a list of QuestData chunks and builds each one with
 * buildRawMasterDataInfo. Each chunk's category, exposed as ListKey, selects its table, and
 * GetQuestList unwraps the SecureValue entries stored there.
 */
using Zenlavan; using Zenlavan.WebAPI; using Zenlavan.WebAPI.Response; using AppDebug; using System;using System.Collections;using System.Collections.Generic;namespace App{public class Quest:MasterDataAccess<Quest.QuestData>{public Quest(){int[]categoryArray={1,2,3,};
// Because of this seeding, GetQuestList on these categories yields an empty array before any data
// is loaded.
foreach(int category in categoryArray){var dataInfo=new MasterDataAccessBase.DataInfo();dataInfo.version=string.Empty;dataInfo.dictionary=new Dictionary<object, object>();_masterDataList[category]=dataInfo;}}
[Serializable]public class QuestInfo:MasterDataRecord{public string questId;public int questOrder;public string mapId;public string nodeId;public string buttonName;public string modelId;public uint monsterId;public float modelScale;public int category;public uint flag;public int minDifficulty;public int maxDifficulty;public int attribute;public int matchingType;public int maxPlayerBitData;public QuestInfo(){}public override object PrimaryKey { get {return questId; } }}
/// <summary>
/// The array order follows the dictionary's key enumeration, not questOrder, and each stored value
/// must be a SecureValue&lt;QuestInfo&gt;.
/// </summary>
public QuestInfo[]GetQuestList(int category){var dataInfo=_masterDataList[category]as MasterDataAccessBase.DataInfo;var dic=dataInfo.dictionary;QuestInfo[]questArray=new QuestInfo[dic.Count];int index=0;foreach(object key in dic.Keys){questArray[index++]=(dic[key]as SecureValue<QuestInfo>).Value;}return questArray; }
protected override ProxyType useProxyType { get {return ProxyType.PriorityJson; } }protected override IEnumerator _ProxyDataProcess(APIResponse response,Func<object[],object,EnhancedEnumerator>secureFunc,object funcArg) { return ProxyHelper.ProxyDataListProcess<QuestData>(response,secureFunc,funcArg,buildRawMasterDataInfo); }
[Serializable]public class QuestData:ListedMasterDataBase{public int category;public int questNum;public QuestInfo[]questList;public QuestData(){}public QuestData(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context)
:base(info,context){}public override object ListKey { get {return category; } }public override int RecordCount(){return questList!=null?questList.Length:0;}public override MasterDataRecord[]GetRecords(){return questList; }}}}
