/*
 * Holds one character's per-battle statistics: lives spent, stamina, hiding time, distance moved,
 * beam damage, item pickups and similar counts. Each value lives in a Utility.CheckInt or
 * Utility.CheckFloat wrapper, and every public property reads and writes the wrapper's Param, so
 * callers never touch the wrappers themselves. A few Add methods accumulate only positive amounts,
 * and the rest of the counters are set directly through their properties. Per-beam figures sit in
 * a ChrBimRecord owned by each record, and Reset zeroes every wrapper in place and then clears
 * that per-beam record.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App
{
	//-------------------------------------------------------------
	// 戦闘記録
	//-------------------------------------------------------------
	[System.Serializable]
	public class BattleRecordCtrl
	{
		public BattleRecordCtrl()
		{
		}

		// 持ち主設定
		public void SetOwner(CharacterCore owner)
		{
		}

		///	<summary>
		///	アップデート
		///	</summary>
		public void Update( float fDeltaTime )
		{
		}
	}

	//-------------------------------------------------------------
	// 戦闘記録
	//-------------------------------------------------------------
	[System.Serializable]
	public class ChrBattleRecord
	{
		/// <summary>
		/// Every counter starts at zero through its field initializer, so the constructor has
		/// nothing left to set.
		/// </summary>
		public ChrBattleRecord()
		{
		}

		/// <summary>
		/// Raised only through AddUsedLife, which also bumps m_UsedLifeCount; writing either
		/// property directly can make the pair disagree.
		/// </summary>
		Utility.CheckFloat	m_UsedLife = new Utility.CheckFloat( 0.0f );			//!< 使用命回復量
		public float UsedLife														//!< 使用した命回復量
					{ get { return m_UsedLife.Param; } set { m_UsedLife.Param = value; } }
		Utility.CheckInt	m_UsedLifeCount = new Utility.CheckInt( 0 );			//!< 命を使った回数
		public int UsedLifeCount													//!< 命を使った回数
					{ get { return m_UsedLifeCount.Param; } set { m_UsedLifeCount.Param = value; } }
		/// <summary>
		/// Grows through AddUsedStamina, which ignores non-positive amounts, or through direct
		/// assignment.
		/// </summary>
		Utility.CheckFloat	m_UsedStamina = new Utility.CheckFloat( 0.0f );				//!< 使用したスタミナ
		public float UsedStamina													//!< 使用したスタミナ
					{ get { return m_UsedStamina.Param; } set { m_UsedStamina.Param = value; } }
		/// <summary>
		/// Counters from here on, apart from the totals with Add methods, change only through their
		/// property setters, so callers are responsible for incrementing them.
		/// </summary>
		Utility.CheckInt	m_UsedBim = new Utility.CheckInt( 0 );					//!< ビームキャノン使用回数
		public int UsedBim															//!< ビームキャノン使用回数
					{ get { return m_UsedBim.Param; } set { m_UsedBim.Param = value; } }
		Utility.CheckInt	m_GetGoodsCount = new Utility.CheckInt( 0 );			//!< アイテム取得回数
		public int GetGoodsCount													//!< アイテム取得回数
					{ get { return m_GetGoodsCount.Param; } set { m_GetGoodsCount.Param = value; } }
		Utility.CheckInt	m_CombineCount = new Utility.CheckInt( 0 );				//!< 合成回数
		public int CombineCount														//!< 合成回数
					{ get { return m_CombineCount.Param; } set { m_CombineCount.Param = value; } }
		/// <summary>
		/// Accumulated by AddTotalHideTime, typically with a time step; zero or negative steps are
		/// dropped.
		/// </summary>
		Utility.CheckFloat	m_TotalHideTime = new Utility.CheckFloat( 0.0f );		//!< 隠れの累積時間
		public float TotalHideTime													//!< 隠れの累積時間
					{ get { return m_TotalHideTime.Param; } set { m_TotalHideTime.Param = value; } }
		/// <summary>
		/// Accumulated by AddTotalMoveDistance under the same positive-only rule.
		/// </summary>
		Utility.CheckFloat	m_TotalMoveDistance = new Utility.CheckFloat(0.0f);		//!< 累積移動距離
		public float TotalMoveDistance												//!< 累積移動距離
					{ get { return m_TotalMoveDistance.Param; } set { m_TotalMoveDistance.Param = value; } }
		/// <summary>
		/// Kept separately from the per-beam damage in m_BimRecord; nothing here keeps the two
		/// totals in step.
		/// </summary>
		Utility.CheckFloat	m_TotalAddDmg = new Utility.CheckFloat( 0.0f );			//!< 累積ビームダメージ
		public float TotalAddDmg													//!< 累積ビームダメージ
					{ get { return m_TotalAddDmg.Param; } set { m_TotalAddDmg.Param = value; } }
		Utility.CheckInt	m_TotalAddDmgCount = new Utility.CheckInt( 0 );			//!< ビーム当たった回数
		public int TotalAddDmgCount													//!< ビーム当たった回数
					{ get { return m_TotalAddDmgCount.Param; } set { m_TotalAddDmgCount.Param = value; } }
		Utility.CheckInt	m_RespawnCount = new Utility.CheckInt( 0 );				//!< 独活から生き返った回数
		public int RespawnCount														//!< 独活から生き返った回数
					{ get { return m_RespawnCount.Param; } set { m_RespawnCount.Param = value; } }
		Utility.CheckInt	m_UsedActSklCount = new Utility.CheckInt( 0 );			//!< Ability枠スキル使用回数
		public int UsedActSklCount													//!< Ability枠スキル使用回数
					{ get { return m_UsedActSklCount.Param; } set { m_UsedActSklCount.Param = value; } }
		Utility.CheckInt	m_UsedRadarCount = new Utility.CheckInt( 0 );			//!< レーダーの使用回数
		public int UsedRadarCount													//!< レーダーの使用回数
					{ get { return m_UsedRadarCount.Param; } set { m_UsedRadarCount.Param = value; } }

		/// <summary>
		/// A separate counter from m_GetGoodsCount despite the matching description; each is
		/// written only through its own property.
		/// </summary>
		Utility.CheckInt	m_GetItemCount = new Utility.CheckInt( 0 );				//!< アイテム取得回数
		public int GetItemCount														//!< アイテム取得回数
					{ get { return m_GetItemCount.Param; } set { m_GetItemCount.Param = value; } }
		Utility.CheckInt	m_GetPwItemCount = new Utility.CheckInt( 0 );			//!< 電池取得回数
		public int GetPwItemCount													//!< 電池取得回数
					{ get { return m_GetPwItemCount.Param; } set { m_GetPwItemCount.Param = value; } }
		Utility.CheckInt	m_GetCtgItemCount = new Utility.CheckInt( 0 );			//!< 猫砂取得回数
		public int GetCtgItemCount													//!< 猫砂取得回数
					{ get { return m_GetCtgItemCount.Param; } set { m_GetCtgItemCount.Param = value; } }
		Utility.CheckInt	m_GetPouchCount = new Utility.CheckInt( 0 );			//!< 次元袋buy回数（noneからの）
		public int GetPouchCount													//!< 次元袋buy回数（noneからの）
					{ get { return m_GetPouchCount.Param; } set { m_GetPouchCount.Param = value; } }
		Utility.CheckInt	m_GetGoodsSCount = new Utility.CheckInt( 0 );			//!< 小物の取得回数
		public int GetGoodsSCount													//!< 小物の取得回数
					{ get { return m_GetGoodsSCount.Param; } set { m_GetGoodsSCount.Param = value; } }
		Utility.CheckInt	m_GetGoodsLCount = new Utility.CheckInt( 0 );			//!< 大物の取得回数
		public int GetGoodsLCount													//!< 大物の取得回数
					{ get { return m_GetGoodsLCount.Param; } set { m_GetGoodsLCount.Param = value; } }
		Utility.CheckInt	m_LChipConvCount = new Utility.CheckInt( 0 );			//!< Lチップ交換回数
		public int LChipConvCount													//!< Lチップ交換回数
					{ get { return m_LChipConvCount.Param; } set { m_LChipConvCount.Param = value; } }
		Utility.CheckInt	m_CreateLv3Count = new Utility.CheckInt( 0 );			//!< Lv3アイテム作成回数
		public int CreateLv3Count													//!< Lv3アイテム作成回数
					{ get { return m_CreateLv3Count.Param; } set { m_CreateLv3Count.Param = value; } }
		Utility.CheckInt	m_FindRadarCount = new Utility.CheckInt( 0 );			//!< レーダー周辺でアイテム取得した回数
		public int FindRadarCount													//!< レーダー周辺でアイテム取得した回数
					{ get { return m_FindRadarCount.Param; } set { m_FindRadarCount.Param = value; } }
		Utility.CheckInt	m_KilledReachCount = new Utility.CheckInt( 0 );			//!< 追い詰めた敵をキルできた回数
		public int KilledReachCount													//!< 追い詰めた敵をキルできた回数
					{ get { return m_KilledReachCount.Param; } set { m_KilledReachCount.Param = value; } }
		Utility.CheckInt	m_KilledGoodsGetCount = new Utility.CheckInt( 0 );		//!< 敵を倒した直後又は30秒以内にアイテム取得できた回数
		public int KilledGoodsGetCount												//!< 敵を倒した直後又は30秒以内にアイテム取得できた回数
					{ get { return m_KilledGoodsGetCount.Param; } set { m_KilledGoodsGetCount.Param = value; } }
		/// <summary>
		/// A float total, so callers add elapsed time to it directly through the setter.
		/// </summary>
		Utility.CheckFloat	m_Total1stTime = new Utility.CheckFloat( 0.0f );		//!< 1st状態でいた時間
		public float Total1stTime													//!< 1st状態でいた時間
					{ get { return m_Total1stTime.Param; } set { m_Total1stTime.Param = value; } }
		Utility.CheckInt	m_GetCDataCount = new Utility.CheckInt( 0 );			//!< c_dataのアイテム取得回数
		public int GetCDataCount													//!< c_dataのアイテム取得回数
					{ get { return m_GetCDataCount.Param; } set { m_GetCDataCount.Param = value; } }
		Utility.CheckInt	m_GetQuarterCardCount = new Utility.CheckInt( 0 );		//!< 四半カード取得回数
		public int GetQuarterCardCount												//!< 四半カード取得回数
					{ get { return m_GetQuarterCardCount.Param; } set { m_GetQuarterCardCount.Param = value; } }

		/// <summary>
		/// Created once with the record and never replaced, since Reset clears it in place;
		/// references taken from BimRecord stay valid across resets.
		/// </summary>
		ChrBimRecord	m_BimRecord = new ChrBimRecord();
		public ChrBimRecord BimRecord { get { return m_BimRecord; } }

		/// <summary>
		/// Zero or negative amounts change nothing: 2.5 adds 2.5 to UsedLife and 1 to
		/// UsedLifeCount, while 0 adds to neither.
		/// </summary>
		public void AddUsedLife( float val )
		{
			if( 0.0f >= val ) return;
			m_UsedLife.Param += val;
			m_UsedLifeCount.Param++;
		}

		/// <summary>
		/// Same rule as AddUsedLife but with no companion count.
		/// </summary>
		public void AddUsedStamina( float val )
		{
			if( 0.0f >= val ) return;
			m_UsedStamina.Param += val;
		}
	
		public void AddTotalHideTime( float val )
		{
			if( 0.0f >= val ) return;
			m_TotalHideTime.Param += val;
		}
	
		public void AddTotalMoveDistance( float val )
		{
			if( 0.0f >= val ) return;
			m_TotalMoveDistance.Param += val;
		}

		public void RegistIllegalCheckList(ref List<Utility.ISecureValue> list)
		{
		}

		/// <summary>
		/// Writes zero through each wrapper's Param instead of creating new wrappers, so any
		/// reference to them stays in use.
		/// </summary>
		public void Reset()
		{
			m_UsedLife.Param = 0.0f;
			m_UsedLifeCount.Param = 0;
			m_UsedStamina.Param = 0.0f;
			m_UsedBim.Param = 0;
			m_GetGoodsCount.Param = 0;
			m_CombineCount.Param = 0;
			m_TotalHideTime.Param = 0.0f;
			m_TotalMoveDistance.Param = 0.0f;
			m_TotalAddDmg.Param = 0.0f;
			m_TotalAddDmgCount.Param = 0;
			m_RespawnCount.Param = 0;
			m_UsedActSklCount.Param = 0;
			m_UsedRadarCount.Param = 0;
			m_GetItemCount.Param = 0;
			m_GetPwItemCount.Param = 0;
			m_GetCtgItemCount.Param = 0;
			m_GetPouchCount.Param = 0;
			m_GetGoodsSCount.Param = 0;
			m_GetGoodsLCount.Param = 0;
			m_LChipConvCount.Param = 0;
			m_CreateLv3Count.Param = 0;
			m_FindRadarCount.Param = 0;
			m_KilledReachCount.Param = 0;
			m_KilledGoodsGetCount.Param = 0;
			m_Total1stTime.Param = 0.0f;
			m_GetCDataCount.Param = 0;
			m_GetQuarterCardCount.Param = 0;
			// The per-beam arrays are cleared last, in place.
			m_BimRecord.Reset();
		}
	};
}
