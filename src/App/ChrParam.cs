/*
 * Holds one character's tunable parameters: mostly rates that start at 1, plus a few absolute
 * values, counts and flags. Each is wrapped in a CryptFloat, CheckFloat, CheckInt or CheckUInt
 * whose Param the public properties read and write. Per-bomb-type values live in a separate
 * BimParam array with one slot per eBimType below NUM, filled by the constructor. Copy overwrites
 * every wrapper and every bomb slot in place from another instance. RegistIllegalCheckList hands
 * only the life-maximum wrapper to a caller's list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static App.Utility;

namespace App
{
	[Serializable]
	public class ChrParam
	{
		// パラメーター.
		CryptFloat	m_LifeMax					= new CryptFloat( 100f );	// 体力最大値.
		/// <summary>
		/// Rates default to 1, the neutral value for a multiplier. A property left untouched
		/// therefore leaves whatever it scales unchanged; for example, a base of 5 times 1 stays 5.
		/// </summary>
		CheckFloat	m_LifeRecoverRate			= new CheckFloat( 1f );	// 体力回復倍率.

		/// <summary>
		/// Unlike the rates around it, the stamina maximum is an absolute amount with a default of
		/// 100. It is held in a CheckFloat, while the life maximum above uses CryptFloat.
		/// </summary>
		CheckFloat	m_StaminaMax				= new CheckFloat( 100f );	// スタミナ最大値.
		CheckFloat	m_StaminaUseRate			= new CheckFloat( 1f );	// スタミナ消費倍率.
		CheckFloat	m_StaminaRecoverRate		= new CheckFloat( 1f );	// スタミナ回復倍率.

		CheckFloat	m_MoveRate					= new CheckFloat( 1f );	// 移動速度倍率.
		CheckFloat	m_MoveDashRate				= new CheckFloat( 1f );	// ダッシュ移動速度倍率.
		CheckFloat	m_MoveTiredRate				= new CheckFloat( 1f );	// 疲れ状態の移動速度倍率.
		CheckFloat	m_MoveAimRate				= new CheckFloat( 1f );	// エイム移動速度倍率.
		CheckFloat	m_MoveCrouchRate			= new CheckFloat( 1f );	// しゃがみ状態の移動速度倍率.
		CheckFloat	m_MoveClimbTimeRate			= new CheckFloat( 1f );	// よじ登る時間倍率.
		/// <summary>
		/// This rate is stored as a float even though it concerns a count, so any rounding to a
		/// whole number is up to the reader of ThrowMaxRate.
		/// </summary>
		CheckFloat	m_ThrowMaxRate				= new CheckFloat( 1f );	// 投擲可能最大回数倍率.
		CheckFloat	m_ThrowSpdRate				= new CheckFloat( 1f );	// 投擲初速倍率.
		CheckFloat	m_ThrowIntervalRate			= new CheckFloat( 1f );	// 投擲管理上の連投間隔倍率.
		CheckFloat	m_ThrowStaminaRate			= new CheckFloat( 1f );	// 投擲行動のスタミナ消費倍率.

		/// <summary>
		/// This is an integer with a neutral default of 0 rather than 1, matching its comment that
		/// it is added.
		/// </summary>
		CheckInt	m_Defence					= new CheckInt( 0 );	// 敵の不審度カウントに対する防御力(加算).
		CheckFloat	m_CombineRate				= new CheckFloat( 1f );	// 情報解析に対する倍率.
		CheckFloat	m_GetGoodsRate				= new CheckFloat( 1f );	// 戦利品の取得数倍率.
		CheckFloat	m_IndicationRecRate			= new CheckFloat( 1f );	// 認知度の回復速度倍率.

		/// <summary>
		/// The radar values follow the same convention as the other rates: each defaults to 1 and
		/// its property exposes the raw stored value without clamping.
		/// </summary>
		CheckFloat	m_RadarRangeRate			= new CheckFloat( 1f );	// レーダー範囲.
		CheckFloat	m_RadarCatchRate			= new CheckFloat( 1f );	// レーダー検知時間.
		CheckFloat	m_RadarDetectRate			= new CheckFloat( 1f );	// レーダーからの逃れやすさ.
		CheckFloat	m_RadarStaminaRate			= new CheckFloat( 1f );	// スタミナが切れたときのレーダー倍率.

		/// <summary>
		/// This is an absolute count with a default of 4, not a rate. The PouchMax setter accepts
		/// any int, including negatives.
		/// </summary>
		CheckInt	m_PouchMax					= new CheckInt( 4 );	// ポーチの最大値.
		CheckFloat	m_CDataGetRate				= new CheckFloat( 1f );	// 端末情報取得効率.
		CheckFloat	m_LChipConvTimeRate			= new CheckFloat( 1f );	// 端末情報をLチップに変換する時間倍率.
		CheckFloat	m_LChipPerPtRate			= new CheckFloat( 1f );	// Lチップ情報取得力倍率.

		/// <summary>
		/// BimResist and the five resistances per bomb type below are independent fields; nothing
		/// in this class combines them.
		/// </summary>
		CheckFloat	m_BimResist					= new CheckFloat( 1.0f );		// BIM抗性.
		CheckFloat	m_BimTimerResist			= new CheckFloat( 1.0f );		// BIM抗性(タイマー式).
		CheckFloat	m_BimCrackerResist			= new CheckFloat( 1.0f );		// BIM抗性(クラッカー).
		CheckFloat	m_BimFlameResist			= new CheckFloat( 1.0f );		// BIM抗性(フレイム).
		CheckFloat	m_BimHomingResist			= new CheckFloat( 1.0f );		// BIM抗性(ホーミング).
		CheckFloat	m_BimFixingResist			= new CheckFloat( 1.0f );		// BIM抗性(固定).

		CheckFloat	m_BimTimerThrowRate			= new CheckFloat( 1.0f );		// タイマー式BIMの投擲倍率.
		CheckFloat	m_BimCrackerThrowRate		= new CheckFloat( 1.0f );		// クラッカーBIMの投擲倍率.
		CheckFloat	m_BimFlameThrowRate			= new CheckFloat( 1.0f );		// フレイムBIMの投擲倍率.

		/// <summary>
		/// The setter stores any int, so nothing here keeps the value within the three codes
		/// listed.
		/// </summary>
		CheckInt	m_EscapeType				= new CheckInt( 0 );	// 脱出するときの残り情報次第で勝つか否か. 0:逃げは負けではない 1:残り情報で勝利を決める 2:勝敗に関わらず同時に終了.
		CheckFloat  m_RespawnTimeRate			= new CheckFloat( 1f );	// リスポーンタイムに影響がある補正値.
		
		/// <summary>
		/// This field is exposed through the property named HideTimeRate, not HideTimeAddRate.
		/// Search for both names when tracing its use.
		/// </summary>
		CheckFloat	m_HideTimeAddRate			= new CheckFloat( 1f );	// 隠れ状態の移動時の時間割合.
		CheckFloat	m_HideCancelTimeRate		= new CheckFloat( 1f );	// 隠れ状態のキャンセル時間割合.
		CheckFloat	m_ConcentrateTimeRate		= new CheckFloat( 1f );	// 気配遮断ジャマー使用時の捜索に必要な時間.
		CheckFloat	m_JumpStaminaRate			= new CheckFloat( 1f );	// ジャンプ時のスタミナ消費量割合.

		CheckFloat	m_FallDmgRate				= new CheckFloat( 1f );	// 落下ダメージ割合.

		CheckFloat	m_BimDmgRate				= new CheckFloat( 1f );	// 爆弾類ダメージ調整割合.

		CheckFloat	m_DiscoverRangeRate			= new CheckFloat( 1f );	// 発見された時の範囲割合(ブービートラップ).

		/// <summary>
		/// SklF holds bit flags as an unsigned int, so 0 means no flag bit is set. Copy transfers
		/// the whole word at once.
		/// </summary>
		CheckUInt	m_SklF						= new CheckUInt( 0 );	// スキルフラグ(計算済み).
		CheckInt	m_PerceptionLv				= new CheckInt( 0 );	// 通常探知のレベル.

		//==========================================================
		// 爆弾ごとのパラメーター.
		//==========================================================
		public BimParam[] m_BimParams = new BimParam[(int)BimDefine.eBimType.NUM];
		/// <summary>
		/// Bomb values are plain public floats, not the wrapper types used above.
		/// RegistIllegalCheckList does not register them, and Copy moves them field by field.
		/// Because BimParam is a class, the array holds references: a BimParam returned by
		/// GetCharBimParam is live, and writing to it changes this ChrParam.
		/// </summary>
		public class BimParam
		{
			public float m_RangeR;
			public float m_PowerR;

			public float m_Power;
			public float m_AddMaxLife;
			public float m_Speed;
			public float m_LockTime;
			public float m_DmgMoveRate;
			public float m_Duration;
			public float m_TriggerRange;

			public BimParam()
			{
				m_RangeR = 1.0f;
				m_PowerR = 1.0f;

				m_Power = 1.0f;
				// The AddMaxLife and Duration fields start at 0, while every other field here
				// starts at 1.
				m_AddMaxLife = 0.0f;
				m_Speed = 1.0f;
				m_LockTime = 1.0f;
				m_DmgMoveRate = 1.0f;
				m_Duration = 0.0f;
				m_TriggerRange = 1.0f;
			}
		};

		//==========================================================
		// ctor.
		//==========================================================
		public ChrParam()
		{
			// The field initializer only allocates the array with NUM null slots, so this loop
			// must run. Without it, GetCharBimParam would return null even for valid types, and
			// Copy would throw when writing into a null destination.
			for( int i = 0; i < m_BimParams.Length; i++ )
			{
				m_BimParams[ i ] = new BimParam();
			}
		}

		//==========================================================
		// プロパティ.
		//==========================================================
		// 体力最大値.
		public float LifeMax{get{return m_LifeMax.Param;} set{m_LifeMax.Param = value;}}
		// 体力回復倍率.
		public float LifeRecoverRate{get{return m_LifeRecoverRate.Param;} set{m_LifeRecoverRate.Param = value;}}
		// スタミナ最大値.
		public float StaminaMax{get{return m_StaminaMax.Param;} set{m_StaminaMax.Param = value;}}
		// スタミナ消費倍率.
		public float StaminaUseRate{get{return m_StaminaUseRate.Param;} set{m_StaminaUseRate.Param = value;}}
		// スタミナ回復倍率.
		public float StaminaRecoverRate{get{return m_StaminaRecoverRate.Param;} set{m_StaminaRecoverRate.Param = value;}}

		// 移動速度倍率
		public float MoveRate{get{return m_MoveRate.Param;} set{m_MoveRate.Param = value;}}
		// ダッシュ移動速度倍率.
		public float MoveDashRate{get{return m_MoveDashRate.Param;} set{m_MoveDashRate.Param = value;}}
		// 疲れ状態の移動速度倍率.
		public float MoveTiredRate{get{return m_MoveTiredRate.Param;} set{m_MoveTiredRate.Param = value;}}
		// エイム移動速度倍率.
		public float MoveAimRate{get{return m_MoveAimRate.Param;} set{m_MoveAimRate.Param = value;}}
		// しゃがみ状態の移動速度倍率.
		public float MoveCrouchRate{get{return m_MoveCrouchRate.Param;} set{m_MoveCrouchRate.Param = value;}}
		// よじ登る時間倍率.
		public float MoveClimbTimeRate{get{return m_MoveClimbTimeRate.Param;} set{m_MoveClimbTimeRate.Param = value;}}
		// 投擲可能最大回数倍率.
		public float ThrowMaxRate{get{return m_ThrowMaxRate.Param;} set{m_ThrowMaxRate.Param = value;}}
		// 投擲初速倍率.
		public float ThrowSpdRate{get{return m_ThrowSpdRate.Param;} set{m_ThrowSpdRate.Param = value;}}
		// 投擲管理上の連投間隔倍率.
		public float ThrowIntervalRate{get{return m_ThrowIntervalRate.Param;} set{m_ThrowIntervalRate.Param = value;}}
		// 投擲行動のスタミナ消費倍率.
		public float ThrowStaminaRate{get{return m_ThrowStaminaRate.Param;} set{m_ThrowStaminaRate.Param = value;}}

		// 敵の不審度カウントに対する防御力(加算).
		public int Defence{get{return m_Defence.Param;} set{m_Defence.Param = value;}}
		// 情報解析に対する倍率.
		public float CombineRate{get{return m_CombineRate.Param;} set{m_CombineRate.Param = value;}}
		// 戦利品の取得数倍率.
		public float GetGoodsRate{get{return m_GetGoodsRate.Param;} set{m_GetGoodsRate.Param = value;}}
		// 認知度の回復速度倍率.
		public float IndicationRecRate{get{return m_IndicationRecRate.Param;} set{m_IndicationRecRate.Param = value;}}

		// レーダー範囲.
		public float RadarRangeRate{get{return m_RadarRangeRate.Param;} set{m_RadarRangeRate.Param = value;}}
		// レーダー検知時間.
		public float RadarCatchRate{get{return m_RadarCatchRate.Param;} set{m_RadarCatchRate.Param = value;}}
		// レーダーからの逃れやすさ.
		public float RadarDetectRate{get{return m_RadarDetectRate.Param;} set{m_RadarDetectRate.Param = value;}}
		// スタミナが切れたときのレーダー倍率.
		public float RadarStaminaRate{get{return m_RadarStaminaRate.Param;} set{m_RadarStaminaRate.Param = value;}}

		// ポーチの最大値(加算).
		public int PouchMax { get { return m_PouchMax.Param; } set { m_PouchMax.Param = value; } }
		// 端末情報取得効率.
		public float CDataGetRate { get { return m_CDataGetRate.Param; } set { m_CDataGetRate.Param = value; } }
		// 端末情報をLチップに変換する時間倍率.
		public float LChipConvTimeRate { get { return m_LChipConvTimeRate.Param; } set { m_LChipConvTimeRate.Param = value; } }
		// Lチップ情報取得力倍率
		public float LChipPerPtRate { get { return m_LChipPerPtRate.Param; } set { m_LChipPerPtRate.Param = value; } }

		// BIM抗性.
		public float BimResist					{ get { return m_BimResist.Param; } set { m_BimResist.Param = value; } }
		// BIM抗性(タイマー式).
		public float BimTimerResist				{ get { return m_BimTimerResist.Param; } set { m_BimTimerResist.Param = value; } }
		// BIM抗性(クラッカー).
		public float BimCrackerResist			{ get { return m_BimCrackerResist.Param; } set { m_BimCrackerResist.Param = value; } }
		// BIM抗性(フレイム).
		public float BimFlameResist				{ get { return m_BimFlameResist.Param; } set { m_BimFlameResist.Param = value; } }
		// BIM抗性(ホーミング).
		public float BimHomingResist			{ get { return m_BimHomingResist.Param; } set { m_BimHomingResist.Param = value; } }
		// BIM抗性(固定).
		public float BimFixinggResist			{ get { return m_BimFixingResist.Param; } set { m_BimFixingResist.Param = value; } }

		// タイマー式BIMの投擲倍率.
		public float BimTimerThrowRate			{ get { return m_BimTimerThrowRate.Param; } set { m_BimTimerThrowRate.Param = value; } }
		// クラッカーBIMの投擲倍率.
		public float BimCrackerThrowRate		{ get { return m_BimCrackerThrowRate.Param; } set { m_BimCrackerThrowRate.Param = value; } }
		// フレイムBIMの投擲倍率.
		public float BimFlameThrowRate			{ get { return m_BimFlameThrowRate.Param; } set { m_BimFlameThrowRate.Param = value; } }

		// 脱出するときの残り情報次第で勝つか否か. 0:逃げは負けではない 1:残り情報で勝利を決める 2:勝敗に関わらず同時に終了.
		public int EscapeType { get { return m_EscapeType.Param; } set { m_EscapeType.Param = value; } }
		// リスポーンタイムに影響がある補正値.
		public float RespawnTimeRate { get { return m_RespawnTimeRate.Param; } set { m_RespawnTimeRate.Param = value; } }

		// 隠れ状態の移動時の時間割合.
		public float HideTimeRate { get { return m_HideTimeAddRate.Param; } set { m_HideTimeAddRate.Param = value; } }
		// 隠れ状態のキャンセル時間割合.
		public float HideCancelTimeRate { get { return m_HideCancelTimeRate.Param; } set { m_HideCancelTimeRate.Param = value; } }
		// 気配遮断ジャマー使用時の捜索に必要な時間.
		public float ConcentrateTimeRate { get { return m_ConcentrateTimeRate.Param; } set { m_ConcentrateTimeRate.Param = value; } }
		// ジャンプ時のスタミナ消費量割合.
		public float JumpStaminaRate { get { return m_JumpStaminaRate.Param; } set { m_JumpStaminaRate.Param = value; } }
		// 落下ダメージ割合.
		public float FallDmgRate { get { return m_FallDmgRate.Param; } set { m_FallDmgRate.Param = value; } }
		// 爆弾類ダメージ調整割合.
		public float BimDmgRate { get { return m_BimDmgRate.Param; } set { m_BimDmgRate.Param = value; } }
		// 発見された時の範囲割合(ブービートラップ).
		public float DiscoverRangeRate { get { return m_DiscoverRangeRate.Param; } set { m_DiscoverRangeRate.Param = value; } }

		// スキルフラグ(計算済み).
		public uint SklF { get { return m_SklF.Param; } set { m_SklF.Param = value; } }
		// 通常探知のレベル
		public int PerceptionLv { get { return m_PerceptionLv.Param; } set { m_PerceptionLv.Param = value; } }
		//==========================================================
		// Func.
		//==========================================================
		// 爆弾パラメーターの取得.
		public BimParam GetCharBimParam( BimDefine.eBimType type )
		{
			// NONE and any value at or above NUM return null, so callers must check the result.
			// For example, passing eBimType.NUM yields null, while a valid type yields the same
			// BimParam instance on every call.
			if( type == BimDefine.eBimType.NONE || (int)type >= (int)BimDefine.eBimType.NUM )
			{
				return null;
			}
			return m_BimParams[ (int)type ];
		}
		public BimParam GetCharBimParam( int i )
		{
			// The int overload casts to the enum only so that it can apply the same NONE and NUM
			// check. It then indexes the array with i directly.
			BimDefine.eBimType type = (BimDefine.eBimType)i;
			if( type == BimDefine.eBimType.NONE || (int)type >= (int)BimDefine.eBimType.NUM )
			{
				return null;
			}
			return m_BimParams[ i ];
		}

		// コピー.
		public void Copy( ChrParam prm )
		{
			// Every wrapper is updated through its own Copy instead of being replaced. Wrapper
			// objects registered earlier through RegistIllegalCheckList therefore stay the ones
			// this instance uses. The prm argument must be non-null.
			m_LifeMax.Copy( prm.m_LifeMax );
			m_LifeRecoverRate.Copy( prm.m_LifeRecoverRate );

			m_StaminaMax.Copy( prm.m_StaminaMax );
			m_StaminaUseRate.Copy( prm.m_StaminaUseRate );
			m_StaminaRecoverRate.Copy( prm.m_StaminaRecoverRate );

			m_MoveRate.Copy( prm.m_MoveRate );
			m_MoveDashRate.Copy( prm.m_MoveDashRate );
			m_MoveTiredRate.Copy( prm.m_MoveTiredRate );
			m_MoveAimRate.Copy( prm.m_MoveAimRate );
			m_MoveCrouchRate.Copy( prm.m_MoveCrouchRate );
			m_MoveClimbTimeRate.Copy( prm.m_MoveClimbTimeRate );
			m_ThrowMaxRate.Copy( prm.m_ThrowMaxRate );
			m_ThrowSpdRate.Copy( prm.m_ThrowSpdRate );
			m_ThrowIntervalRate.Copy( prm.m_ThrowIntervalRate );
			m_ThrowStaminaRate.Copy( prm.m_ThrowStaminaRate );

			m_Defence.Copy( prm.m_Defence );
			m_CombineRate.Copy( prm.m_CombineRate );
			m_GetGoodsRate.Copy( prm.m_GetGoodsRate );
			m_IndicationRecRate.Copy( prm.m_IndicationRecRate );

			m_RadarRangeRate.Copy( prm.m_RadarRangeRate );
			m_RadarCatchRate.Copy( prm.m_RadarCatchRate );
			m_RadarDetectRate.Copy( prm.m_RadarDetectRate );
			m_RadarStaminaRate.Copy( prm.m_RadarStaminaRate );

			m_PouchMax.Copy( prm.m_PouchMax );
			m_CDataGetRate.Copy( prm.m_CDataGetRate );
			m_LChipConvTimeRate.Copy( prm.m_LChipConvTimeRate );
			m_LChipPerPtRate.Copy( prm.m_LChipPerPtRate );

			m_BimResist.Copy( prm.m_BimResist );
			m_BimTimerResist.Copy( prm.m_BimTimerResist );
			m_BimCrackerResist.Copy( prm.m_BimCrackerResist );
			m_BimFlameResist.Copy( prm.m_BimFlameResist );
			m_BimHomingResist.Copy( prm.m_BimHomingResist );
			m_BimFixingResist.Copy( prm.m_BimFixingResist );

			m_BimTimerThrowRate.Copy( prm.m_BimTimerThrowRate );
			m_BimCrackerThrowRate.Copy( prm.m_BimCrackerThrowRate );
			m_BimFlameThrowRate.Copy( prm.m_BimFlameThrowRate );
			
			m_EscapeType.Copy( prm.m_EscapeType );
			m_RespawnTimeRate.Copy( prm.m_RespawnTimeRate );

			m_HideTimeAddRate.Copy( prm.m_HideTimeAddRate );
			m_HideCancelTimeRate.Copy( prm.m_HideCancelTimeRate );
			m_ConcentrateTimeRate.Copy( prm.m_ConcentrateTimeRate );
			m_JumpStaminaRate.Copy( prm.m_JumpStaminaRate );
			m_FallDmgRate.Copy( prm.m_FallDmgRate );
			m_BimDmgRate.Copy( prm.m_BimDmgRate );
			m_DiscoverRangeRate.Copy( prm.m_DiscoverRangeRate );
			m_SklF.Copy( prm.m_SklF );
			m_PerceptionLv.Copy( prm.m_PerceptionLv );
			// Each bomb entry's values are copied into this object's own entry, so the two ChrParam
			// objects do not share bomb entries.
			for( int i = 0; i < prm.m_BimParams.Length; i++ )
			{
				// Both arrays are sized NUM by the field initializer, so looping over the source's
				// length also stays within this object's array.
				BimParam src = prm.m_BimParams[ i ];
				BimParam dst = m_BimParams[ i ];
				dst.m_RangeR = src.m_RangeR;
				dst.m_PowerR = src.m_PowerR;
				dst.m_Power = src.m_Power;
				dst.m_AddMaxLife = src.m_AddMaxLife;
				dst.m_Speed = src.m_Speed;
				dst.m_LockTime = src.m_LockTime;
				dst.m_DmgMoveRate = src.m_DmgMoveRate;
				dst.m_Duration = src.m_Duration;
				dst.m_TriggerRange = src.m_TriggerRange;
			}
		}

		//==========================================================
		// チート対策.
		//==========================================================
		public void RegistIllegalCheckList( ref List<ISecureValue> list )
		{
			// Only the life maximum is appended; all other wrappers in this class are left out of
			// the list. The list is added to, never replaced, so entries from other objects remain
			// in it.
			list.Add( m_LifeMax );
		}
	}
}
