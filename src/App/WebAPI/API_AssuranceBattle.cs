/*
 * Sends the "AssuranceBattle" request with a battle log id and chip value added to the common
 * parameters. It hands the decoded decreasePoint to OnComplete, or the failure info and code to
 * OnError through API_Base.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using UnityEngine;

namespace App.WebAPI {
	public class API_AssuranceBattle : API_Base<API_AssuranceBattle.ResultData> {

		private int m_BattleLogId;
		private int m_Lchip;

		#region プロパティ

		public override string APIName {
			get {
				return "AssuranceBattle";
			}
		}

		#endregion

		#region コンストラクタ

		public API_AssuranceBattle(): base(){}

		/// <summary>
		/// Chaining to this() runs the base constructor, which computes the request id, before
		/// these fields and callbacks are set.
		/// </summary>
		public API_AssuranceBattle(int battleLogId, int chip,
			Action<string, int, ResultData> cbComplete, Func<string, int, EnhancedEnumerator> cbError
			) : this() {
			m_BattleLogId = battleLogId;
			m_Lchip = chip;
			OnComplete = cbComplete;
			OnError = cbError;
		}

		#endregion

		protected override void setRequestParam(APIRequest request)
		{
			// Calling the base first keeps the common app, session, KPI and request id parameters
			// in every request.
			base.setRequestParam(request);
			request.SetParam("battle_log_id",m_BattleLogId);
			request.SetParam("l_chip", m_Lchip);
		}

		#region 構造体

		//-----------------------------------------------------------------------
		///	"result_data"を表現した構造体.
		/// APIごとに構造が違うので適宜作成してください.
		//-----------------------------------------------------------------------
		[SerializeField]
		public class ResultData
		{
			/** 変更前のBリコ値 */
			public int decreasePoint = 0;
		}

		#endregion

		public struct ERR
		{
			/// <summary>
			/// These values can be compared with the integer code that OnError receives. 232004 is
			/// also used by the CheckBattleStatus and EndBattle requests.
			/// </summary>
			public const int _ERR00 = 232004;	//戦闘ログとユーザIDが一致していません
			public const int _ERR01 = 232006;	//停止位置が設定値を超えています
		}
	}
}
