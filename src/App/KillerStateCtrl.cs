/*
 * Puts the owner into a killer state, shown by the Killer special material, once a request names a
 * character that is dead. The state ends when the request is withdrawn or that character is no
 * longer dead. ReqKillerState records the request, and Update applies or restores the material.
 */
using UnityEngine;
using System;

namespace App
{
	/// <summary>
	/// キラーの状態を管理
	/// </summary>
	[Serializable]
	public class KillerStateCtrl
	{
		/// 所属キャラクター
		CharacterCore	m_Owner			= null;
		
		CharacterCore	m_DeadChr		= null;
		
		[SerializeField]
		bool			m_IsKillerState	= false;
		
		[SerializeField]
		bool			m_ReqKillerState= false;
		
		/// ------------------------------------------------
		/// <summary>
		/// 所属キャラクターを登録
		/// </summary>
		public void SetOwner(CharacterCore owner){
			m_Owner = owner;
		}
		
		/// ------------------------------------------------
		/// <summary>
		/// キラー状態か
		/// </summary>
		public bool IsKillerState{
			get{ return m_IsKillerState; }
		}
		
		/// ------------------------------------------------
		/// <summary>
		/// 更新
		/// </summary>
		public void Update(float fDeltaTime) {
			// A null character counts as not dead, so the state is never entered without one.
			bool bIsDeadChr = (null != m_DeadChr && m_DeadChr.IsDead() );
			
			//リクエストあり, キラー状態ではない, 死亡キャラクターがいる
			if( m_ReqKillerState && !m_IsKillerState && bIsDeadChr ){
				m_Owner.GetSpecialMatCtrl.ChangeMat( SpecialMatCtrl.eType.Killer );
				
				m_IsKillerState = true;
				m_ReqKillerState= true;
			}
			//リクエストなし, キラー状態, 死亡キャラクターなし
			else if( !m_ReqKillerState || !bIsDeadChr ){
				if( m_IsKillerState ){
					m_Owner.GetSpecialMatCtrl.ReverseMat( SpecialMatCtrl.eType.Killer );
					
					m_IsKillerState = false;
					m_ReqKillerState= false;
				}
			}
			
		}
		
		/// ------------------------------------------------
		/// リクエスト開始
		/// @param deadChr 死亡キャラクター
		/// @return none
		/// ------------------------------------------------
		public void ReqKillerState( CharacterCore deadChr ){
			m_DeadChr		= deadChr;
			m_ReqKillerState= true;
		}
		
		/// ------------------------------------------------
		/// リクエスト終了(DEBUG)
		/// @return none
		/// ------------------------------------------------
		public void StopKillerState(){
			m_ReqKillerState= false;
		}
	}
	
}
