/*
 * Sends the "GetAchievementList" request with only the common parameters. It returns a count and
 * an array of achievement entries through OnComplete, or the failure info and code through
 * OnError.
 */
using Zenlavan.WebAPI;
using System;
using UnityEngine;
using Zenlavan;

namespace App.WebAPI {
	public class API_GetAchievementList : API_Base<API_GetAchievementList.ResultList> {
		#region プロパティ

		public override string APIName {
			get {
				return "GetAchievementList";
			}
		}

		#endregion

		#region コンストラクタ

		public API_GetAchievementList() : base() { }
		
		public API_GetAchievementList(
			Action<string, int, ResultList> cbComplete, Func<string, int, EnhancedEnumerator> cbError
		) : this() {
			OnComplete = cbComplete;					//リクエスト完了時
			OnError = cbError;                          //リクエスト失敗時
		}

		#endregion

		protected override void setRequestParam(APIRequest request)
		{
			// No request-specific parameters are added.
			base.setRequestParam(request);
		}

		//=================================================================================================//
		//Response受け取り用定義

		[Serializable]
		public class ResultData {
            /// <summary>
            /// The index arrives as a string, not an int.
            /// </summary>
            public string index;						/* ← 配列インデックス */
            public int achievementId;					//◆< 実績ID
            public string name;							//◆< 実績名
            public int category;						//◆< カテゴリID
            public int count;							//◆< 達成度
            /// <summary>
            /// count and countTotal hold the progress and the required value.
            /// </summary>
            public int countTotal;						//◆< 必要値	
		};

		[Serializable]
		public class ResultList {
			/// <summary>
			/// This count is sent separately from the array, so loops should rely on
			/// dataList.Length.
			/// </summary>
			public uint dataNum;				        //◆< 実績数

			public ResultData[] dataList;		        /*◆< 実績リスト
													        連想配列からクライアント上で構造体変換
													        配列に格納される順番はもとの連想配列に準じます。
													        配列名:dataList; 
													        dataList[0].変数名=変数		*/
		}
	}
}
