/*
 * Holds the mission reward master data. Each RewardInfo describes one item of a reward; it is
 * keyed by rewardId and grouped with other records by groupId. GetRewardList scans every record in
 * the first loaded DataInfo and gathers those whose groupId equals the given string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using Zenlavan;
using Zenlavan.WebAPI.Response;
using ItemType = System.Int32;

namespace App
{
	//=============================================================================
	/**
	*	@brief  ミッション報酬の１アイテムに対応したマスタ
	*/
	//=============================================================================
	[Serializable]
	public class RewardInfo : MasterDataRecord
	{
		public string		rewardId;			//ID
		public string		groupId;			//ID
		public int			itemType;			//アイテムタイプ
		public string		itemId;				//アイテムID
		public int			itemCount;			//数
		public string		optionParam;		//オプ

		//=========================================================================
		/**
		*   プロパティ
		*/
		//=========================================================================
		public override object PrimaryKey
		{
			// rewardId must be unique per record; groupId may repeat and is what GetRewardList
			// filters on.
			get { return rewardId; }
		}
	}

	//=============================================================================
	/**
	*	@brief  ミッション報酬マスタ
	*/
	//=============================================================================
	public class MstMissionReward : MasterDataAccess<MstMissionReward.MstData>
	{
		//=============================================================================
		/**
		*	ミッション報酬マスタ
		*/
		//=============================================================================
		[Serializable]
		public class MstData : MasterDataBase
		{
			public int			dataNum;
			public RewardInfo[] dataList;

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
				// A null dataList counts as zero records.
				return dataList != null ? dataList.Length : 0;
			}
			public override MasterDataRecord[] GetRecords()
			{
				// Returns the array itself, which may be null.
				return dataList;
			}
		}

		//=============================================================================
		/**
		*   指定されたindexのIDリストを返す
		*/
		//=============================================================================
		public RewardInfo[] GetRewardList(string index)
		{
			// No loaded data gives null, while a group with no matches gives an empty array.
			if (0 >= _masterDataList.Count)
			{
				return null;
			}

			List<RewardInfo> rewardList = new List<RewardInfo>();

			MasterDataAccessBase.DataInfo dataInfo = _masterDataList[0] as MasterDataAccessBase.DataInfo;
			Dictionary<object, object> dictionary = dataInfo.dictionary;

			// Each call is a linear scan over all records, and results come out in dictionary
			// enumeration order.
			foreach (object key in dictionary.Keys)
			{
				RewardInfo rewardInfo = dictionary[key] as RewardInfo;
	
				// String equality is by value, so records with groupId "A" and rewardIds r1 and r2
				// give a two-element array for "A". A null index matches only records whose
				// groupId is null.
				if(rewardInfo.groupId == index)
				{
					rewardList.Add(rewardInfo);
				}
			}

			return rewardList.ToArray();
		}
	}
}
