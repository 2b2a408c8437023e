/*
 * Holds the player's account state as plain public fields filled from the server reply, with one
 * date field converted on demand and a helper that spends points from paidPoint first and
 * unpaidPoint second. API_GetUserData sends "GetUserData" with only the base request parameters
 * and is typed so that its completion callback receives a PlayerData.
 */
using System;
using UnityEngine;
using Zenlavan.WebAPI;

namespace App
{
	public class PlayerData
	{
		/// <summary>
		/// Starts at 10 for each new PlayerData unless the loaded data overwrites it.
		/// </summary>
		public int lChipTotal = 10;

		public string		gameuserId;			// ゲームユーザーID
		public string		nickname;			// ニックネーム
		public int			level;				// レベル
		public int			exp;				// 次のレベルまでの必要EXP
		public int			nextExp;			// 次のレベルまでの必要EXP列（100分率）例：350000/1238000
		public int			btooomPoint;		// レアポイント合計
		public int			money;				// 所持金
		public int			maxInventory;		// 最大所持数
		public int			maxCostume;			// 最大所持コスチューム数
		public int			mainDeckId;			// ユニットセットNO
		public int			loginCount;			// ログインカウント
		public DateTimePHP	lastLoginDate;		// 最終ログイン
		public DateTimePHP	lastPaymentDate;	// 最終課金
		public int			periodPaymentPrice;	// 期間中の課金額
		public ulong		userUid;			// スクランブルID
		public int			friendRequest;		// 申請中件数
		public int			maxFriend;			// 最大フレンド数
		public int			recoverElapsedTime;	// 回復時間カウント（秒）
		public int			recoverTime;		// 回復許容時間（分）
		public DateTimePHP	latestNoticeDate;	// お知らせ最終確認
		public DateTimePHP	nowDate;    		// 最新の現在時刻
		public int			newPresentNum;		// 未受け取りの個数
		public bool			shopBadgeFlag;		// 新商品が出ているか
		public int			maxStamina;			// 最大体力
		public int			stage;				// 現在の給料レベル
		public int			mannersPoint;		// マナーポイント
		public DateTimePHP	mannersFullRecoveryDate;	// マナーポイント全回復日時
		public int			maxCost;					// 最大コスト
		public int			paidPoint;					// 有償ポイント
		public int			unpaidPoint;				// 無償ポイント
		public int			lChip;						// Lチップ
		public DateTimePHP	getEnableTime;				// チップ取得可能日時
		/// <summary>
		/// Cache for DGetEnableTime; the flag below records whether the cached value has been
		/// filled.
		/// </summary>
		private System.DateTime m_DGetEnableTime;
		private bool            m_DGetEnableTimeInit;

		public System.DateTime DGetEnableTime
		{
			// Both cache fields are passed by ref so the helper can store the converted
			// getEnableTime once and reuse it on later reads.
			get { return Utility.GetEnumParse( getEnableTime, ref m_DGetEnableTime, ref m_DGetEnableTimeInit ); }
		}

		public int			recycleTicket;
		public int			avatarTicket;
		public int			operatorTicket;
		public int			totalPayment;
		public int			totalCp;

		/// <summary>
		/// Sum of both point pools, e.g. paidPoint 30 and unpaidPoint 50 give 80.
		/// </summary>
		public int totalPaidPoint { get { return paidPoint + unpaidPoint; } }
		/// <summary>
		/// Zero or negative amounts are ignored.
		/// </summary>
		public void SubPaidPoint(int point)
		{
			if (point <= 0)
			{
				return;
			}
			// The part of the cost that paidPoint cannot cover. With paidPoint 30, point 20 gives
			// -10, so only paidPoint drops, to 10.
			int paidSub = point - paidPoint;
			if (paidSub <= 0)
			{
				paidPoint -= point;
				return;
			}

            // With paidPoint 30, unpaidPoint 50 and point 50, paidSub is 20, leaving paidPoint 0
            // and unpaidPoint 30; an overdraw clamps unpaidPoint at 0.
            paidPoint   = 0;
            unpaidPoint = Mathf.Max(unpaidPoint - paidSub, 0);
		}
	}
}


namespace App.WebAPI
{
	/// <summary>
	/// Both constructors add no request parameters of their own.
	/// </summary>
	public class API_GetUserData : API_Base<PlayerData>
	{
		public API_GetUserData() : base() {}
		public API_GetUserData( Action<string, int, PlayerData> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "GetUserData"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );
		}

	}
}
