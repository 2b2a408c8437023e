/*
 * Handles natural life regeneration for one character. GetDamage sets a delay counter from
 * lifeTimeByRec. Each Update drains that counter at a speed set by the current animation, and once
 * it is near zero, life is added at a BattleParam ratio times the owner's LifeRecoverRate.
 * SetOwner and SetLifeBase must be called first, and GetDamage needs SetLifeBase to have been
 * called.
 */
using UnityEngine;
using System;

namespace App
{
	/// <summary>
	/// 体力管理
	/// </summary>
	[Serializable]
	public class LifeCtrl {
		CharacterCore	m_Owner			= null;
		
		BattleParam		m_LifeBase		= null;

		/// ダメージを受けない時間
		float			m_ByRecoverCount	= 0.0f;

		/// 回復した値
		float			m_RecoverValue		= 0.0f;

		/// ------------------------------------------------
		/// <summary>
		/// 所属キャラクターを登録
		/// </summary>
		public void SetOwner(CharacterCore owner){
			m_Owner = owner;
		}

		/// ------------------------------------------------
		/// <summary>
		/// 体力パラメータを登録
		/// </summary>
		public void SetLifeBase(BattleParam param){
			m_LifeBase = param;
		}

		/// ------------------------------------------------
		/// <summary>
		/// 体力パラメータを取得
		/// </summary>
		public BattleParam GetLifeBase(){
			return m_LifeBase;
		}
		
		/// ------------------------------------------------
		/// <summary>
		/// リセット.
		/// </summary>
		public void Reset()
		{
			m_ByRecoverCount = 0.0f;
			m_RecoverValue	 = 0.0f;
		}

		/// ------------------------------------------------
		/// <summary>
		/// アニメーションが切り変わった時の呼び出し
		/// </summary>
		public void AnmReset()
		{
		}

		/// ------------------------------------------------
		/// <summary>
		/// 更新
		/// </summary>
		public void Update( float fDeltaTime )
		{
			//--------------------------------
			// 一時的な回復割合

			if( null == m_Owner ) return;

			//死亡時は何もしない
			if( m_Owner.Status.Life <= 0 || m_Owner.IsDead() ) return;

			UpdateByRecover( fDeltaTime );

			//--------------------------------
			// 回復可能か
			if( IsRecover() ){
				UpdateRecover( fDeltaTime );
			}
		}

		void UpdateByRecover( float fDeltaTime )
		{
			if( null == m_Owner.CurrentAnim ) return;

			if( null == m_LifeBase ) return;

			float recoverValue = 0.0f;
			switch( m_Owner.CurrentAnimNo )
			{
				case AnimBase.eANIMNO.IDLE:		
				case AnimBase.eANIMNO.CROUCH:
					recoverValue = m_LifeBase.lifeRecover;
					break;
				case AnimBase.eANIMNO.MOVE_NORMAL:	
				case AnimBase.eANIMNO.MOVE_CROUCH:
					recoverValue = m_LifeBase.lifeMoveByRecover;
					break;
			}

			// Example: a count of 5 with lifeRecover 1 and 0.5 s idle leaves 4.5. Animations other
			// than idle, crouch and the two moves drain nothing, so the delay holds.
			m_ByRecoverCount = Mathf.Max( m_ByRecoverCount - recoverValue * fDeltaTime, 0.0f );
		}

		bool IsRecover()
		{
			return m_ByRecoverCount <= 0.0001f;
		}

		void UpdateRecover( float fDeltaTime ){

			if( null == m_Owner.CurrentAnim ) return;

			if( null == m_LifeBase ) return;

			//--------------------------------
			// ライフ満タン
			if( m_Owner.Status.LifeRate >= 1.0f ) return;

			// Animations outside the four listed keep a ratio of 1.0. Example: ratio 2 with
			// LifeRecoverRate 1.5 gives 3 per second, or 0.3 over a 0.1 s frame.
			float paramRecoverRate = 1.0f;
			switch( m_Owner.CurrentAnimNo )
			{
			case AnimBase.eANIMNO.IDLE:		
			case AnimBase.eANIMNO.CROUCH:
				paramRecoverRate = m_LifeBase.lifeRecoverRatio;
				break;
			case AnimBase.eANIMNO.MOVE_NORMAL:	
			case AnimBase.eANIMNO.MOVE_CROUCH:
				paramRecoverRate = m_LifeBase.lifeMoveRecoverRatio;
				break;
			}
			//--------------------------------
			// 状態フラグによる回復
			m_RecoverValue = paramRecoverRate * m_Owner.ParamCurrent.LifeRecoverRate;
	
			m_Owner.Status.AddLife( m_RecoverValue * fDeltaTime );
		}

		/// ------------------------------------------------
		/// <summary>
		/// ダメージを受けた時に呼ばれる.
		/// </summary>
		public void GetDamage()
		{
			m_ByRecoverCount   = m_LifeBase.lifeTimeByRec;
		}
		
	}
}
