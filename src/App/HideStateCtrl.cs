/*
 * Runs a per-character hide state machine. While not hidden, a timer fills as long as the owner is
 * idle or crouching in battle with no blocking condition, and entering hide fires ON_HIDE_MODE.
 * While hidden, hidden time is added to the battle record, and any cancel condition drops hide and
 * fires ON_HIDE_MODE_END. Update must run each frame after SetOwner. Reset does the same cleanup
 * as a cancel.
 */
using UnityEngine;
using System;

namespace App
{
	/// <summary>
	/// 隠密状態を制御
	/// </summary>
	[Serializable]
	public class HideStateCtrl {
		/// 隠密終了インジケーションのランク
		const int HIDE_END_INDICATION = 2;

		/// 所属キャラクター
		CharacterCore	m_Owner			= null;

		/// 隠密中か
		bool			m_IsHide		= false;

		/// 隠密になるまでのタイマー
		float			m_ToHideTimer	= 0.0f;

		/// 隠密してからの時間
		float			m_HidTime		= 0.0f;
		
		/// 集中中か
		bool			m_IsConcentrate	= false;

		/// ------------------------------------------------
		/// <summary>
		/// 所属キャラクターを登録
		/// </summary>
		public void SetOwner(CharacterCore owner){
			m_Owner = owner;
		}

		/// ------------------------------------------------
		/// <summary>
		/// 隠密状態の有効無効
		/// </summary>
		public bool IsHide{
			get{ return m_IsHide; }
			set{ m_IsHide = value; }
		}

		/// ------------------------------------------------
		/// <summary>
		/// 隠密している時間
		/// </summary>
		public float HidTime{
			get{ return m_HidTime; }
		}
		
		/// ------------------------------------------------
		/// <summary>
		/// 集中状態か
		/// </summary>
		public bool IsConcentrate{
			get{ return m_IsConcentrate; }
		}

		/// ------------------------------------------------
		/// <summary>
		/// 更新
		/// </summary>
		public void Update(float fDeltaTime) {

			if( IsHide ){
				UpdateHide(fDeltaTime);
			}else{
				UpdateNotHide(fDeltaTime);
			}

		}
		
		void UpdateHide(float fDeltaTime){

			m_HidTime += fDeltaTime;

			// 総隠密時間
			m_Owner.BattleRecord.AddTotalHideTime( fDeltaTime );

			// Hidden time is recorded before the cancel checks, so the frame in which hide ends is
			// still counted.
			if( IsCancelHideImm() || IsCancelHide() ){
				CancelHide();
				return;
			}
		}
		
		void UpdateNotHide(float fDeltaTime){
			// Any blocking condition resets the timer to zero, so the wait has to be
			// uninterrupted.
			if( IsNotHideStandby() ){
				m_ToHideTimer = 0.0f;
				return;
			}

			// The wait is the base hideTime scaled by the owner's rate, floored at 0. Example:
			// hideTime 3 with rate 0.5 gives 1.5 s. A value of 0 hides on the first eligible
			// frame. The timer is capped at this value.
			float toHideTime = Mathf.Max( m_Owner.GetBattleParam().hideTime * m_Owner.ParamCurrent.HideTimeRate, 0.0f );

			m_ToHideTimer = Mathf.Min( m_ToHideTimer + fDeltaTime, toHideTime );

			if( m_ToHideTimer >= toHideTime ){
				StartHide();
			}
		}

		void CancelHide(){

			// The end trigger fires only if the owner was actually hidden. Otherwise the fields
			// are just cleared.
			if( m_IsHide ){
				m_Owner.GetTriggerCtrl.SetTrg( SkillDefine.Trigger.ON_HIDE_MODE_END );
			}

			m_IsHide		= false;
			m_ToHideTimer	= 0.0f;
			m_HidTime		= 0.0f;
			m_IsConcentrate	= false;
		}

		void StartHide(){
			//暗殺無効の場合
			if( Utility.tstFLAG( m_Owner.m_NotF, 32u ) ){
				return;
			}

			m_IsHide = true;
			m_Owner.GetTriggerCtrl.SetTrg( SkillDefine.Trigger.ON_HIDE_MODE );
		}

		/// ------------------------------------------------
		/// <summary>
		/// リセット.
		/// </summary>
		public void Reset(){

			CancelHide();

		}

		/// ------------------------------------------------
		/// <summary>
		/// 隠密待機状態
		/// </summary>
		bool IsNotHideStandby(){

			// Having no current animation counts as not ready.
			if( null == m_Owner.CurrentAnim ) return true;

			//--------------------------------
			// バトル中でない
			if( !m_Owner.IsBattle() )							return true;

			//--------------------------------
			// 隠密ステートフラグ
			if( !Utility.tstFLAG( m_Owner.m_ChrF, 1048576u ) ) return true;

			//--------------------------------
			// 移動中
			if( m_Owner.CurrentAnimNo != AnimBase.eANIMNO.IDLE &&
				m_Owner.CurrentAnimNo != AnimBase.eANIMNO.CROUCH )				return true;

			//--------------------------------
			// インジケーター有効
			if( m_Owner.Status.IndicationRank != 0 )								return true;

			//--------------------------------
			// ホークアイ
			if( Utility.tstFLAG( m_Owner.ParamCurrent.SklF, 512u ) )	return true;

			//--------------------------------
			// レーダー
			Character chr = (m_Owner as Character);
			// The radar check applies only when the owner is a Character.
			if( null != chr && chr.IsUsingRadar ) return true;

			return false;
		}

		/// ------------------------------------------------
		/// <summary>
		/// 隠密解除
		/// </summary>
		bool IsCancelHide(){

			//暗殺無効の場合
			if( Utility.tstFLAG( m_Owner.m_NotF, 32u ) ){
				return true;
			}

			if( null == m_Owner.CurrentAnim ) return false;

			//--------------------------------
			// 移動中
			if( m_Owner.CurrentAnimNo == AnimBase.eANIMNO.MOVE_NORMAL ) return true;

			//--------------------------------
			// 構え中
			if( m_Owner.CurrentAnimNo == AnimBase.eANIMNO.GOODS_GET_READY ) return true;

			return false;
		}

		/// ------------------------------------------------
		/// <summary>
		/// 即キャンセル用
		/// </summary>
		bool IsCancelHideImm(){

			// A missing animation cancels here, while IsCancelHide returns false for the same
			// case. Since this check runs first, hide still ends.
			if( null == m_Owner.CurrentAnim ) return true;

			//--------------------------------
			// インジケーター
			if( m_Owner.Status.IndicationRank >= HIDE_END_INDICATION ) return true;

			//--------------------------------
			// 疲れ切り
			if( m_Owner.IsTired() ) return true;

			//--------------------------------
			// 球のアニメーション中
			if( Utility.tstFLAG( m_Owner.m_AnmF, 131072u ) ) return true;

			//--------------------------------
			// ホークアイ
			if( Utility.tstFLAG( m_Owner.ParamCurrent.SklF, 512u ) ) return true;

			return false;
		}

	}
}
