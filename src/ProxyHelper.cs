using Zenlavan; using Zenlavan.WebAPI; using Zenlavan.WebAPI.Response; using System;using System.Collections; using System.Collections.Generic;using UnityEngine;namespace App{public class ProxyHelper{
/// <summary>
/// Reads the response as a DataList of TData and builds each entry with build (one table per ListKey); ends with false when any step fails.
/// </summary>
public static IEnumerator ProxyDataListProcess<TData>(APIResponse response,Func<object[],object,EnhancedEnumerator>secureFunc,object funcArg,Func<MasterDataBase,Func<object[],object,EnhancedEnumerator>,object,EnhancedEnumerator>build)where TData:MasterDataBase{
if(null==response){yield return new EndEnumerator(false);yield break;}
EnhancedEnumerator coroutine=response.GetObjectAsync<DataList<TData>>();while(coroutine.MoveNext())yield return coroutine.Current;
DataList<TData>list=coroutine.Current as DataList<TData>;if(null==list||null==list.dataList){yield return new EndEnumerator(false);yield break;}
foreach(TData data in list.dataList){coroutine=build(data,secureFunc,funcArg);while(coroutine.MoveNext())yield return coroutine.Current;if(false==((coroutine.Current as bool?)??false)){yield return new EndEnumerator(false);yield break;}}
yield return new EndEnumerator(true);}
/// <summary>
/// Generic shape of a server list payload: a count plus the array of data entries.
/// </summary>
public class DataList<TData>where TData:MasterDataBase{public int dataNum;public TData[]dataList;}}}
