/*
 * Holds the success-rate master data, with one HustleSuccessInfo per stage condition keyed by
 * needStage. MstHustleSuccess keeps two views of the same records: the base class's dictionary,
 * used by GetHustleSuccessInfo, and a flat list. The _createDataInfo override runs the base build
 * step by step and then copies every dictionary value into that list. The list is empty until a
 * build has finished, and each rebuild clears it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using Zenlavan;
using Zenlavan.WebAPI.Response;

namespace App
{
	//=============================================================================
	/**
	*	@brief  成功率マスタ
	*/
	//=============================================================================
	[Serializable]
	public class HustleSuccessInfo : MasterDataRecord
	{
		public int needStage;			//ステージ条件
		public int hustle;				//条件毛色数数
		public int needTime;			//消費時間
		public int cost;				//消費有料石
		public int r1Rate;				//1位確率
		public int r2Rate;				//2位確率
		public int r3Rate;				//3位確率
		public int r4Rate;				//4位確率

		//=========================================================================
		/**
		*   プロパティ
		*/
		//=========================================================================
		public override object PrimaryKey
		{
			// The key is needStage boxed as an int, so GetHustleSuccessInfo(3) finds the record
			// whose needStage is 3, because boxed ints compare by value in the dictionary.
			get { return needStage; }
		}
	}

	//=============================================================================
	/**
	*	@brief  成功率マスタ
	*/
	//=============================================================================
	public class MstHustleSuccess : MasterDataAccess<MstHustleSuccess.MstData>
	{
		//=============================================================================
		/**
		*	成功率リスト
		*/
		//=============================================================================
		[Serializable]
		public class MstData : MasterDataBase
		{
			public int					dataNum;
			public HustleSuccessInfo[]	dataList;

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
				return dataList != null ? dataList.Length : 0;
			}
			public override MasterDataRecord[] GetRecords()
			{
				return dataList;
			}
		}

		/// <summary>
		/// Filled only by _createDataInfo and cleared at the start of each rebuild.
		/// </summary>
		private List<HustleSuccessInfo> m_HustleSuccessInfoList = new List<HustleSuccessInfo>();

		//=============================================================================
		/**
		*   指定されたindexの成功率情報を返す
		*/
		//=============================================================================
		public HustleSuccessInfo GetHustleSuccessInfo(int index)
		{
			// Returns null when no master data has been loaded.
			if (0 >= _masterDataList.Count)
			{
				return null;
			}

			MasterDataAccessBase.DataInfo dataInfo = _masterDataList[0] as MasterDataAccessBase.DataInfo;
			Dictionary<object, object> dictionary = dataInfo.dictionary;

			// A stage with no matching record gives null, so callers must handle stages missing
			// from the table.
			if (false == dictionary.ContainsKey(index))
			{
				return null;
			}

			return dictionary[index] as HustleSuccessInfo;
		}

		//=============================================================================
		/**
		*   全ての成功率情報を返す
		*/
		//=============================================================================
		public List<HustleSuccessInfo> GetHustleSuccessInfoList()
		{
			// Returns the live list rather than a copy, so a caller that changes it changes what
			// every later caller sees.
			return m_HustleSuccessInfoList;
		}

		//=============================================================================
		/**
		*   MasterDataRecordの配列からDictionaryを作成
		*/
		//=============================================================================
		protected override IEnumerator _createDataInfo( MasterDataBase masterData, Func<object[], System.Object, EnhancedEnumerator> secureFunc, System.Object funcArg )
		{
			// Clearing before the build keeps a reload from appending a second copy of each
			// record.
			m_HustleSuccessInfoList.Clear();
			// Each step of the base coroutine is yielded onward so the caller drives it. After the
			// loop, ator.Current still holds the base's last value, which is expected to be the
			// DataInfo.
			var ator = base._createDataInfo( masterData, secureFunc, funcArg ).AsEnhanced();
			while(ator.MoveNext()){ yield return ator.Current; }

			// If that last value is not a DataInfo, the cast gives null and the list stays empty.
			MasterDataAccessBase.DataInfo dataInfo = ator.Current as MasterDataAccessBase.DataInfo;
			if (dataInfo != null)
			{
				Dictionary<object, object> dictionary = dataInfo.dictionary;
				// The list follows dictionary enumeration order, not the order of dataList.
				foreach (object index in dictionary.Keys)
				{
					HustleSuccessInfo recognitionInfo = dictionary[index] as HustleSuccessInfo;
					m_HustleSuccessInfoList.Add(recognitionInfo);
				}
			}
			// The coroutine's final value is the DataInfo the base built, wrapped in
			// EndEnumerator.
			;	yield return new EndEnumerator(dataInfo);	// 処理全体の返り値をClone()してはならない( DataInfo)
		}
	}
}
