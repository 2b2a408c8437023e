/*
 * Sends the "CreateBattleRoom" request with a battle mode. It returns the new battle log id and
 * field id through OnComplete, or the failure info and code through OnError.
 */
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI
{
	public class API_CreateBattleRoom : API_Base<API_CreateBattleRoom.ResultData>
	{
		private int m_BattleMode;

		#region プロパティ

		public override string APIName
		{
			get
			{
				return "CreateBattleRoom";
			}
		}

		#endregion

		#region コンストラクタ

		public API_CreateBattleRoom() : base() { }

		/// <summary>
		/// The base constructor runs first through this(), so the request id is fixed before the
		/// mode and callbacks are stored.
		/// </summary>
		public API_CreateBattleRoom(int battleMode,
			Action<string, int, ResultData> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError 
		) : this() {
			m_BattleMode = battleMode;
			OnComplete = cbComplete;
			OnError = cbError;
		}

		#endregion

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);
			// The mode is added after the common parameters, as an integer.
			request.SetParam("battle_mode", m_BattleMode);
		}

		#region 構造体

		//-----------------------------------------------------------------------
		///	"result_data"を表現した構造体.
		/// APIごとに構造が違うので適宜作成してください.
		//-----------------------------------------------------------------------
		[Serializable]
		public class ResultData
		{
			/** 戦闘ログID */
			public int battleLogId = 0;

			/** フィールドID*/
			public string fieldId = "stg001_001";
		}

		#endregion

		public struct ERR
		{
			/// <summary>
			/// 230002 is the code for the case where no opponent is found.
			/// </summary>
			public const int _ERR00 = 230001; //処理に失敗しました
			public const int _ERR01 = 230002; //対戦相手が見つかりませんでした
		}
	}
}
