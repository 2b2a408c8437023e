/*
 * Defines two serializable data holders. ChrBehaviour is a set of boolean action flags (throw,
 * radar, cancel, escape, synthesize, four skills) layered on BehaviourBase, reset by Clear and
 * filled from another behaviour by Copy. ScoreInfo keeps kill and death lists, from which counts
 * and a kill ratio are derived. It also keeps survival time, chip and data gauge values stored in
 * CryptFloat/CryptInt wrappers, several of which can be handed to an illegal-check list.
 */
using System;
using System.Collections.Generic;
using static App.Utility;

namespace App
{
	// 挙動設定
	[System.Serializable]
	public class ChrBehaviour : BehaviourBase
	{
		public bool	m_Throw;						// 投てき
		public bool m_ThrowDown;					// ダウン投げ
		public bool	m_NearThrow;					// 近接投てき
		public bool	m_Radar;						// レーダー
		public bool	m_SRadar;						// サーチレーダー
		public bool m_Cancel;						// キャンセル
		public bool m_Escape;						// エスケープ
		public bool m_GetReliefGoods;				// 救助物資入手
		public bool m_Synthesize;					// 合成
		public bool m_Skill1;						// スキル
		public bool m_Skill2;						// スキル
		public bool m_Skill3;						// スキル
		public bool m_Skill4;                       // スキル

		//-----<< 関数 >>----------------------------------------
		// クリア
		public override void Clear()
		{
			// Inherited state is reset first, then every flag here is set to false.
			base.Clear();

			m_Throw = false;
			m_ThrowDown = false;
			m_NearThrow = false;
			m_Radar = false;
			m_SRadar = false;
			m_Cancel = false;
			m_Escape = false;
			m_GetReliefGoods = false;
			m_Synthesize = false;
			m_Skill1 = false;
			m_Skill2 = false;
			m_Skill3 = false;
			m_Skill4 = false;
		}

		// コピー
		public override void Copy(BehaviourBase behav)
		{
			// The base part is copied before the type check, so a behaviour that is not a
			// ChrBehaviour still gets its base fields copied.
			base.Copy(behav);

			ChrBehaviour chrBehav = behav as ChrBehaviour;

			// When the cast fails, the flags here keep their current values.
			if( chrBehav == null )
			{
				return;
			}

			m_Throw				= chrBehav.m_Throw;
			m_ThrowDown			= chrBehav.m_ThrowDown;
			m_NearThrow			= chrBehav.m_NearThrow;
			m_Radar				= chrBehav.m_Radar;
			m_SRadar			= chrBehav.m_SRadar;
			m_Cancel			= chrBehav.m_Cancel;
			m_Escape			= chrBehav.m_Escape;
			m_GetReliefGoods	= chrBehav.m_GetReliefGoods;
			m_Synthesize		= chrBehav.m_Synthesize;
			m_Skill1			= chrBehav.m_Skill1;
			m_Skill2			= chrBehav.m_Skill2;
			m_Skill3			= chrBehav.m_Skill3;
			m_Skill4			= chrBehav.m_Skill4;
		}
	}

	// スコア情報
	[System.Serializable]
	public class ScoreInfo
	{
		public List<int> mKillList = new List<int>();	// キル対象リスト
		public List<int> mDeathList = new List<int>();	// デス実行者リスト

		// 生存時間
		private CryptFloat mSurvivalTimeBase = new CryptFloat( 0.0f );		// ベース
		/// <summary>
		/// Each value is read and written through the wrapper's Param property.
		/// </summary>
		public float SurvivalTimeBase{ get { return mSurvivalTimeBase.Param; } set { mSurvivalTimeBase.Param = value; } }
		
		private CryptFloat mTotalSurvivalTime = new CryptFloat( 0.0f );		// トータル
		public float TotalSurvivalTime { get { return mTotalSurvivalTime.Param; } set { mTotalSurvivalTime.Param = value; } }

		private CryptFloat mTotalSurvivalTimeTemp = new CryptFloat( 0.0f );	// 一時調整
		public float TotalSurvivalTimeTemp { get { return mTotalSurvivalTimeTemp.Param; } set { mTotalSurvivalTimeTemp.Param = value; } }
		
		private CryptInt mChip = new CryptInt( 0 );							// チップ
		public int Chip { get { return mChip.Param; } set { mChip.Param = value; } }
		
		private CryptInt mDataGauge = new CryptInt( 0 );					// データゲージ
		public int DataGauge { get { return mDataGauge.Param; } set { mDataGauge.Param = value; } }

		//-----<< 関数 >>----------------------------------------

		public void Init()
		{
			// SurvivalTimeBase and TotalSurvivalTimeTemp are not reset here and keep their values.
			mKillList.Clear();
			mDeathList.Clear();
			TotalSurvivalTime	= 0.0f;
			Chip				= 0;
			DataGauge			= 0;
		}

		// キルカウントを取得
		public int KillCount{ get{ return mKillList.Count; } }

		// デスカウントを取得
		public int DeathCount{ get{ return mDeathList.Count; } }
		
		// キルレシオを取得
		public float KillRatio
		{
			get
			{
				int deathCnt = DeathCount;
				// A death count of zero is treated as one, so 5 kills with 0 deaths gives 5.0,
				// while 6 kills with 3 deaths gives 2.0.
				if( deathCnt <= 0 )
				{
					deathCnt = 1;
				}

				float ratio = (float)KillCount / (float)deathCnt;

				return ratio;
			}
		}

		/// <summary>
		/// 不正チェックリストに登録
		/// </summary>
		public void RegistIllegalCheckList( ref List<ISecureValue> list )
		{
			// Only chip, data gauge and total survival time are added; the base and temporary
			// survival values are not.
			list.Add( mChip );
			list.Add( mDataGauge );
			list.Add( mTotalSurvivalTime );
		}
	}
}
