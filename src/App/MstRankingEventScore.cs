/*
 * Holds the ranking-event score master data, with one RankingEventScoreInfo per scoreId.
 * MstRankingEventScore offers lookup by scoreId, a flat list of every record, and eScoreType,
 * which ResultRankingEventPop uses to decide which battle total a bonus is measured against. As
 * with the other master tables here, the list is rebuilt by the _createDataInfo override after the
 * base builds its dictionary, and it is empty until that has run.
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
	*	@brief  ランキングイベントスコアマスタ
	*/
	//=============================================================================
	[Serializable]
	public class RankingEventScoreInfo : MasterDataRecord
	{
		public string scoreId;		//ID
		public int scoreType;		//種類
		public string scoreParam;	//パラメーター
		public int featureType;		//特徴タイプ
		public string featureParam;	//特徴パラメーター
		public string unit;			//単位

		//=========================================================================
		/**
		*   プロパティ
		*/
		//=========================================================================
		public override object PrimaryKey
		{
			// ResultRankingEventPop looks records up with a ranking event's scoreId, so that field
			// has to match this key exactly.
			get { return scoreId; }
		}
	}

	//=============================================================================
	/**
	*	@brief  ランキングイベントスコアマスタ
	*/
	//=============================================================================
	public class MstRankingEventScore : MasterDataAccess<MstRankingEventScore.MstData>
	{
		/// <summary>
		/// The stored scoreType integer maps to these by position: 0 NONE, 1 NORMAL, 2 BP, 3 CHIP.
		/// </summary>
		public enum eScoreType
		{
			NONE,
			NORMAL,
			BP,
			CHIP,
		}

		//=============================================================================
		/**
		*	スコアリスト
		*/
		//=============================================================================
		[Serializable]
		public class MstData : MasterDataBase
		{
			public int						dataNum;
			public RankingEventScoreInfo[]	dataList;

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
		private List<RankingEventScoreInfo> m_RankingEventScoreInfoList = new List<RankingEventScoreInfo>();

		//=============================================================================
		/**
		*	スコア情報を返す
		*/
		//=============================================================================
		public RankingEventScoreInfo GetRankingEventScoreInfo(string index)
		{
			// Returns null when no master data has been loaded.
			if (0 >= _masterDataList.Count)
			{
				return null;
			}

			MasterDataAccessBase.DataInfo dataInfo = _masterDataList[0] as MasterDataAccessBase.DataInfo;
			Dictionary<object, object> dictionary = dataInfo.dictionary;

			// An unknown scoreId gives null, and SetPopText then skips that event.
			if (false == dictionary.ContainsKey(index))
			{
				return null;
			}

			return dictionary[index] as RankingEventScoreInfo;
		}

		//=============================================================================
		/**
		*   全てのスコア情報を返す
		*/
		//=============================================================================
		public List<RankingEventScoreInfo> GetRankingEventScoreInfoList()
		{
			// Returns the live list, not a copy.
			return m_RankingEventScoreInfoList;
		}

		//=============================================================================
		/**
		*   MasterDataRecordの配列からDictionaryを作成
		*/
		//=============================================================================
		protected override IEnumerator _createDataInfo( MasterDataBase masterData, Func<object[], System.Object, EnhancedEnumerator> secureFunc, System.Object funcArg )
		{
			// Clearing first keeps a reload from duplicating entries.
			m_RankingEventScoreInfoList.Clear();
			// The base steps are yielded onward, and after the loop ator.Current holds the base's
			// last value, expected to be the DataInfo.
			var ator = base._createDataInfo( masterData, secureFunc, funcArg ).AsEnhanced();
			while(ator.MoveNext()){ yield return ator.Current; }

			// If the last value is not a DataInfo, the list stays empty.
			MasterDataAccessBase.DataInfo dataInfo = ator.Current as MasterDataAccessBase.DataInfo;
			if (dataInfo != null)
			{
				Dictionary<object, object> dictionary = dataInfo.dictionary;
				// Copies every record in dictionary enumeration order.
				foreach (object index in dictionary.Keys)
				{
					RankingEventScoreInfo recognitionInfo = dictionary[index] as RankingEventScoreInfo;
					m_RankingEventScoreInfoList.Add(recognitionInfo);
				}
			}
			// The coroutine's final value is the base-built DataInfo, wrapped in EndEnumerator.
			;	yield return new EndEnumerator(dataInfo);	// 処理全体の返り値をClone()してはならない( DataInfo)
		}
	}
}
