/*
 * Holds a character's current life, stamina, Indication and Caution together with their maximum
 * and initial values. The Add and Set methods clamp current values into 0..max, while the plain
 * property setters store any value unchanged. Indication is tied to stamina: setting the stamina
 * maximum also sets the Indication maximum, InitStamina sets both, and GetIndicateVal measures how
 * far Indication exceeds stamina. Only the six life and stamina wrappers are passed to the check
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static App.Utility;

namespace App
{
	// キャラステータス.
	[Serializable]
	public class ChrStatus
	{
		CryptFloat	m_Life		= new CryptFloat( 100f );	// 体力.
		CryptFloat	m_LifeMax	= new CryptFloat( 100f );	// 体力最大値.
		CryptFloat	m_LifeInit	= new CryptFloat( 100f );	// 体力初期値.

		CryptFloat	m_Stamina		= new CryptFloat( 100f );	// スタミナ.
		CryptFloat	m_StaminaMax	= new CryptFloat( 100f );	// スタミナ最大値.
		CryptFloat	m_StaminaInit	= new CryptFloat( 100f );	// スタミナ初期値.

		CheckBool	m_EmptyTired		= new CheckBool( false );	// 空疲れ状態か.
		
		// 認知度.
		CheckFloat	m_Indication	= new CheckFloat( 100 );
		/// <summary>
		/// The Indication maximum starts at 100 and is rewritten whenever the stamina maximum or
		/// initial value is set.
		/// </summary>
		CheckFloat	m_IndicationMax	= new CheckFloat( 100 );
		CheckInt	m_IndicationRank= new CheckInt( 0 );

		// 警戒度.
		CheckFloat	m_Caution		= new CheckFloat( 0 );// 0~1

		//==============================================================================
		// プロパティ(セット用)
		//==============================================================================
		// 体力.
		public float Life		{get{ return m_Life.Param;}		set{ m_Life.Param = value;}}
		public float LifeMax	{get{ return m_LifeMax.Param;}	set{ m_LifeMax.Param = value;}}
		public float LifeInit	{get{ return m_LifeInit.Param;}	set{ m_LifeInit.Param = value;}}
		// スタミナ.
		public float Stamina		{get{ return m_Stamina.Param;}		set{ m_Stamina.Param = value;} }
		public float StaminaMax		{get{ return m_StaminaMax.Param;}		set{ m_StaminaMax.Param = value;}}
		public float StaminaInit	{get{ return m_StaminaInit.Param;}	set{ m_StaminaInit.Param = value;}}
		// 疲れ状態.
		public bool EmptyTired	{get{ return m_EmptyTired.Param;}	set{ m_EmptyTired.Param = value;}}
		// 認知度.
		public float Indication		{get{ return m_Indication.Param;}	set{ m_Indication.Param = value;}}
		public float IndicationMax	{get{ return m_IndicationMax.Param;}	set{ m_IndicationMax.Param = value;}}
		public int IndicationRank	{get{ return m_IndicationRank.Param;}	set{ m_IndicationRank.Param = value;}}
		// 警戒度.
		public float Caution		{get{ return m_Caution.Param;}	set{ m_Caution.Param = value;}}

		//==============================================================================
		// プロパティ(取得用)
		//==============================================================================
		public float LifeRate{get{return m_Life.Param / m_LifeMax.Param; }}
		/// <summary>
		/// Like LifeRate, this is a float division, so a LifeMax of 0 gives infinity or NaN in
		/// LifeRate rather than an exception. For example, a LifeMax of 150 gives 1.5 here.
		/// </summary>
		public float LifePerRate{get{return m_LifeMax.Param / 100f;}}
		
		//==============================================================================
		// func.
		//==============================================================================
		// 体力を加算する.
		public void AddLife( float val )
		{
			// Life is clamped to 0..LifeMax; for example, 80 plus 30 with a maximum of 100 gives
			// 100, and 80 minus 90 gives 0.
			m_Life.Param = Mathf.Clamp( m_Life.Param + val, 0f, m_LifeMax.Param );
		}
		// 体力最大値を設定する.
		public void SetLifeMax( float val )
		{
			m_LifeMax.Param = val;
			// Lowering the maximum pulls current life down with it; for example, life 120 with a
			// new maximum of 100 becomes 100. Raising it does not refill life.
			m_Life.Param = Mathf.Clamp( m_Life.Param, 0, val );
		}

		// スタミナ残量.
		public float StaminaRate{get{return m_Stamina.Param / m_StaminaMax.Param; }}
		// スタミナ初期値割合.
		public float StaminaInitRate{get{return m_Stamina.Param / m_StaminaInit.Param; }}

		// スタミナ加算.
		public void AddStamina( float val )
		{
			m_Stamina.Param = Mathf.Clamp( m_Stamina.Param + val, 0, m_StaminaMax.Param );
		}

		// スタミナ最大値を設定する.
		public void SetStaminaMax( float val )
		{
			m_StaminaMax.Param = val;
			// The Indication maximum follows the stamina maximum, and current Indication is
			// clamped to it in the same way as stamina.
			m_IndicationMax.Param = val;
			m_Stamina.Param = Mathf.Clamp( m_Stamina.Param, 0, val );
			m_Indication.Param = Mathf.Clamp( m_Indication.Param, 0, val );
		}
		// スタミナがきれているか.
		public bool IsEmptyStamina()
		{
			// A small tolerance is used so that stamina drained by floating-point subtraction
			// still counts as empty; for example, 0.00005 is treated as empty.
			return (m_Stamina.Param <= 0.0001f);
		}
		// スタミナを最大値にセット.
		public void ResetStamina()
		{
			m_Stamina.Param = m_StaminaMax.Param;
		}

		public float GetIndicateVal()
		{
			// For example, Indication 100 and stamina 70 give 30, while stamina at or above
			// Indication gives 0.
			return Mathf.Max( m_Indication.Param - m_Stamina.Param, 0 ); 
		}

		// 認知度の値をスタミナに依存する.
		public void ResetIndicationFromStamina()
		{
			m_Indication.Param = m_Stamina.Param;
		}
		// 各値を満タンにしてリセットする(リスポーン時等に使う).
		public void ResetFluid()
		{
			// Refills life, stamina and Indication to their maximums and clears the tired flag.
			// Caution and IndicationRank are left unchanged.
			m_Life.Param = m_LifeMax.Param;
			m_Stamina.Param = m_StaminaMax.Param;
			m_Indication.Param = m_IndicationMax.Param;
			m_EmptyTired.Param = false;
		}
		// 初期値を体力にセット.
		public void InitLife( float val )
		{
			m_LifeInit.Param = val;
			m_LifeMax.Param = val;
			m_Life.Param = val;
		}
		// スタミナの初期値をセット.
		public void InitStamina( float val )
		{
			m_StaminaInit.Param = val;
			m_StaminaMax.Param = val;
			m_Stamina.Param = val;
			m_Indication.Param = val;
			m_IndicationMax.Param = val;
		}

		//==========================================================
		// チート対策.
		//==========================================================
		public void RegistIllegalCheckList( ref List<ISecureValue> list )
		{
			// Only these six CryptFloat values are registered; the Check-typed fields of this
			// class are not added.
			list.Add( m_Life );
			list.Add( m_LifeMax );
			list.Add( m_LifeInit );
			list.Add( m_Stamina );
			list.Add( m_StaminaMax );
			list.Add( m_StaminaInit );
		}
	}
}
