/*
 * Holds the home item master data. HomeItemInfo is one record keyed by itemId. MstData is the
 * serializable container whose dataList supplies records to the MasterDataAccess base. MstItem
 * offers lookups of a single item and of the whole set. Both lookups read only the first DataInfo
 * in _masterDataList and its dictionary, and both return null when nothing has been loaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using UnityEngine;
using Zenlavan;
using AppDebug;
using Zenlavan.WebAPI.Response;


namespace App
{
	//=============================================================================
	/**
	*	拠点のアイテムマスタ
	*/
	//=============================================================================
	[Serializable]
	public class HomeItemInfo : MasterDataRecord
	{
		public string	itemId;					//	アイテムID
		public string	name;					//	アイテム名
		public int  	category;				//	カテゴリ時
		public string	caption;				//	説明
		public string	iconName;				//	アイコンファイル名
		public string	optionParam;				//	オプ
		/// <summary>
		/// The base dictionary is keyed by this string, so GetHomeItem must be given exactly the
		/// same itemId text.
		/// </summary>
		public override object PrimaryKey{
			get { return itemId; }
		}
	}
	//=============================================================================
	/**
	*	拠点のアイテムマスタ
	*/
	//=============================================================================
	public class MstItem : MasterDataAccess<MstItem.MstData>{
		//=============================================================================
		/**
		*	拠点のアイテムマスタ
		*/
		//=============================================================================
		[Serializable]
		public class MstData : MasterDataBase
		{
			public int              dataNum;
			public HomeItemInfo[]   dataList;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public MstData() : base() {}

			/// <summary>
			/// シリアライズストリームからの復元用コンストラクタ
			/// </summary>
			public MstData( SerializationInfo info, StreamingContext context ) : base( info, context ) {}

			public override int RecordCount()
			{
				// A null dataList counts as zero records rather than failing.
				return dataList != null ? dataList.Length : 0;
			}
			public override MasterDataRecord[] GetRecords()
			{
				// Returns the array itself, which may be null when dataList was never filled.
				return dataList;
			}
		}

        /// <summary>
        /// 持っているアイテム全部
        /// </summary>
        public HomeItemInfo[] GetHomeItemList()
        {
            // With no loaded data this returns null, not an empty array, so callers must
            // null-check.
            if (0 >= _masterDataList.Count)
            {
                return null;
            }

            MasterDataAccessBase.DataInfo dataInfo = _masterDataList[0] as MasterDataAccessBase.DataInfo;
            Dictionary<object, object> dictionary = dataInfo.dictionary;
            // The array is sized from the dictionary count and filled in key enumeration order,
            // which need not match the order of dataList.
            HomeItemInfo[] itemArray = new HomeItemInfo[dictionary.Count];

            int i = 0;
            foreach (object index in dictionary.Keys)
            {
                itemArray[i++] = dictionary[index] as HomeItemInfo;
            }
            return itemArray;
        }

		//=============================================================================
		/**
		*   該当のIndexを持つアイテムを取得
		*/
		//=============================================================================
		public HomeItemInfo GetHomeItem(string index)
		{
            // A null or empty id is logged as an error and yields null before any dictionary
            // access.
            if(string.IsNullOrEmpty(index))
            {
                AppDebug.Debug.LogError("index is empty");
                return null;
            }

			if (0 >= _masterDataList.Count)
			{
				return null;
			}

			MasterDataAccessBase.DataInfo dataInfo = _masterDataList[0] as MasterDataAccessBase.DataInfo;
			Dictionary<object, object> dictionary = dataInfo.dictionary;

			// An unknown id returns null quietly, unlike the empty-id case above.
			if (false == dictionary.ContainsKey(index))
			{
				return null;
			}

			return dictionary[index] as HomeItemInfo;

        }
    }
}
