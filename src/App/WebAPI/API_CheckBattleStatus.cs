/*
 * Sends the "CheckBattleStatus" request with a battle log id, chip value and time-clear flag. It
 * returns decreasePoint and assuranceFlag through OnComplete, or the failure info and code through
 * OnError.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI {
	public class API_CheckBattleStatus : API_Base<API_CheckBattleStatus.ResultData> {

		private int m_BattleLogId;
		private int m_Lchip;
		private int m_TimeFlag;

		#region プロパティ

		public override string APIName {
			get {
				return "CheckBattleStatus";
			}
		}

		#endregion

		#region コンストラクタ

		public API_CheckBattleStatus(): base(){}

		/// <summary>
		/// The this() chain builds the request id before the three request values and the callbacks
		/// are stored.
		/// </summary>
		public API_CheckBattleStatus(int battleLogId, int chip, int timeFlag,
			Action<string, int, ResultData> cbComplete, Func<string, int, EnhancedEnumerator> cbError
			) : this() {
			m_BattleLogId = battleLogId;
			m_Lchip = chip;
			m_TimeFlag = timeFlag;
			OnComplete = cbComplete;
			OnError = cbError;
		}

		#endregion

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);
			request.SetParam("battle_log_id",m_BattleLogId);
			request.SetParam("l_chip", m_Lchip);
			// The flag is an int, not a bool, and it is sent as the time_clear_flag parameter.
			request.SetParam("time_clear_flag", m_TimeFlag);
		}

		#region 構造体

		//-----------------------------------------------------------------------
		///	"result_data"を表現した構造体.
		/// APIごとに構造が違うので適宜作成してください.
		//-----------------------------------------------------------------------
		[SerializeField]
		public class ResultData
		{
			/** 最終Bリコ値 */
			public int decreasePoint = 0;

			/** アシュアランス */
			public bool assuranceFlag = false;
		}

		#endregion

		public struct ERR
		{
			/// <summary>
			/// 232001 and 232004 carry the same meanings as in EndBattle, so one handler can cover
			/// these codes from both requests.
			/// </summary>
			public const int _ERR00 = 232001;	//戦闘解放日時を過ぎています
			public const int _ERR01 = 232004;	//戦闘ログとユーザIDが一致していません
			public const int _ERR02 = 232007;	//現在地を確認できませんでした
		}
	}
}
