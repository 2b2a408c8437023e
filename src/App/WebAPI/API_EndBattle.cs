/*
 * Sends the "EndBattle" request. The battle log id, chip value and end condition are sent as
 * integers, while the per-player log list and award list are each joined with "*" into one string.
 * The reply holds points, stage and case information for OnComplete; failures go to OnError
 * through API_Base.
 */
using Zenlavan;
using Zenlavan.WebAPI;
using System;
using System.Text;
using UnityEngine;

namespace App.WebAPI {
	public class API_EndBattle : API_Base<API_EndBattle.ResultData> {

		private int m_BattleLogId;
		private string[] m_UserDataList;        // ◆<(動的) 各プレイヤーの戦闘ログ情報リスト
		private int m_Lchip;
		/// <summary>
		/// A null award list leaves out the award_list parameter entirely.
		/// </summary>
		private string[] m_AwardList = null;    // ◆<(動的) 褒賞リスト
		private int m_EndCondition;             // ◆<(動的) 終了経緯

		#region プロパティ

		public override string APIName {
			get {
				return "EndBattle";
			}
		}

		#endregion

		#region コンストラクタ

		public API_EndBattle() : base() { }

		/// <summary>
		/// The caller's arrays are stored as-is and are read only when the request parameters are
		/// built, so changing them in between changes what is sent.
		/// </summary>
		public API_EndBattle(int battleLogId, string[] battleResultInfo, int chip, string[] awardList, int endCondition,
			Action<string, int, ResultData> cbComplete, Func<string, int, EnhancedEnumerator> cbError
			) : this() {
			m_BattleLogId = battleLogId;
			m_UserDataList = battleResultInfo;
			m_Lchip = chip;
			m_AwardList = awardList;
			m_EndCondition = endCondition;
			OnComplete = cbComplete;
			OnError = cbError;
		}

		#endregion

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);

			request.SetParam("battle_log_id", m_BattleLogId);

			// A null list sends no user_data_list. An empty array sends an empty string.
			if (null != m_UserDataList)
			{//シリアライズ
				var strPtns = new StringBuilder();
				for (int i = 0; i < m_UserDataList.Length; ++i)
				{
					// The separator goes before every element except the first. For example,
					// {"a","b","c"} becomes "a*b*c".
					if (0 != i) { strPtns.Append("*"); }
					strPtns.Append(m_UserDataList[i]);
				}
				request.SetParam("user_data_list", strPtns.ToString(),false);
			}

			request.SetParam("l_chip", m_Lchip);

			if ((null != m_AwardList))
			{//リストシリアライズ
				var strPtns = new StringBuilder();
				for (int i = 0; i < m_AwardList.Length; ++i)
				{
					if (0 != i) { strPtns.Append("*"); }
					// Elements are joined the same way as the user list. A single entry "x" is
					// sent as "x" with no separator.
					strPtns.Append(m_AwardList[i]);
				}
				request.SetParam("award_list", strPtns.ToString(),false);
			}

			request.SetParam("end_condition", m_EndCondition);
		}

		#region 構造体

		//-----------------------------------------------------------------------
		///	"result_data"を表現した構造体.
		/// APIごとに構造が違うので適宜作成してください.
		//-----------------------------------------------------------------------
		[Serializable]
		public class ResultData
		{
			/** Bリコ獲得数 */
			public int getBtooomPoint = 0;

			/** 現在のBリコ数 */
			public int beforeBtooomPoint = 0;

			/** ステージ名 */
			public int stage = 0;

			/** ケース結果文言 */
			public string caseResult;

			/** 初回転機判定 */
			public bool firstStageUp = false;

			/** ケースID*/
			public int caseId = -1;
		}

		/// <summary>Ranking event points gained in the battle, per event.</summary>
		[Serializable]
		public class GetPointData
		{
			public int eventId;
			public int point;
		}

		#endregion

		public struct ERR
		{
			/// <summary>
			/// There is no _ERR03. 232001 and 232004 mean the same as in CheckBattleStatus.
			/// </summary>
			public const int _ERR00 = 231002;	//リクエスト内容が不正です		不正通信
			public const int _ERR01 = 232001;	//戦闘解放日時を過ぎています
			public const int _ERR02 = 232002;	//戦闘ログが既に存在していません
			public const int _ERR04 = 232004;   //戦闘ログとユーザIDが一致していません
			public const int _ERR05 = 232005;	//獲得Bリッチが不正値です
		}
	}
}
