using Zenlavan; using Zenlavan.WebAPI; using Zenlavan.WebAPI.Response; using System;using System.Collections; using System.Collections.Generic;using UnityEngine;namespace App{public class ProxyHelper{
/// <summary>
/// Generic shape of a server list payload: a count plus the array of data entries.
/// </summary>
public class DataList<TData>where TData:MasterDataBase{public int dataNum;public TData[]dataList;}}}
