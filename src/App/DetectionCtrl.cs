/*
 * Tracks whether a character is currently detected and whether its Detected material is shown,
 * timing both against PhotonNetwork.time. OnDetected or OnDetectedNotChangeMat records the request
 * time and may lengthen the durations. Update, run each frame, compares the elapsed network time
 * with those durations, clears the flags when they run out, and asks the owner's SpecialMatCtrl to
 * apply or restore the Detected material. SetOwner must come before Update, OnDetected or
 * GetDetectedPlayerNum, because each of them reads the owner. While the owner is dead or hidden,
 * detection and the material are cleared at once.
 */
using UnityEngine;
using System;

namespace App
{
	/// <summary>
	/// 捜索管理
	/// </summary>
	[Serializable]
	public class DetectionCtrl
	{
		CharacterCore	m_Owner					= null;

		[SerializeField]
		bool			m_IsDetected			= false;

		bool			m_IsDetectedMat			= false;

		float			m_RecoverMatTime		= 0.0f;

		/// <summary>
		/// Set by OnDetected so that the material is swapped on the next Update instead of inside
		/// the callback. It is cleared once the swap has been applied.
		/// </summary>
		bool			m_ReqDetectedMatChange	= false;

		/** 有効開始時間 */
		[SerializeField]
		double			m_RequestTime			= 0.0;
	
		/** 残り有効時間.デバック用 */
		[SerializeField]
		float			m_RemainTime			= 0.0f;

		/** 残りマテリアル有効時間.デバック用 */
		float			m_RemainMatTime			= 0.0f;

		/** 強制捜索 */
		bool			m_ForceDetected			= false;

		/** 捜索の反転状態か */
		[SerializeField]
		bool			m_IsInverseDetect		= false;

		/** 捜索の時間 */
		[SerializeField]
		float			m_RecoverTime			= 5.0f;
	
		public DetectionCtrl() {}

		/// ------------------------------------------------
		/// <summary>
		/// 所属キャラクターをセット
		/// </summary>
		public void SetOwner(CharacterCore owner)
		{
			m_Owner = owner;
		}

		/// ------------------------------------------------
		/// <summary>
		/// 捜索中か
		/// </summary>
		public bool IsDetected
		{
			// ForceDetected overrides the timed flag, so IsDetected stays true while forced, even
			// after the timer has run out.
			get{ return m_IsDetected || m_ForceDetected; }
		}

		/// ------------------------------------------------
		/// <summary>
		/// 捜索の残り時間取得
		/// </summary>
		public float RecoverTime
		{
			get{ return m_RecoverTime; }
			set{ m_RecoverTime = value; }
		}

		/// ------------------------------------------------
		/// <summary>
		/// マテリアルが変更されているか
		/// </summary>
		public bool IsDetectedMat
		{
			get{ return m_IsDetectedMat; }
		}

		/// ------------------------------------------------
		/// <summary>
		/// 捜索の残り時間取得
		/// </summary>
		public float RecoverMatTime
		{
			get{ return m_RecoverMatTime; }
			set{ m_RecoverMatTime = value; }
		}

		/// ------------------------------------------------
		/// <summary>
		/// 強制捜索
		/// </summary>
		public bool ForceDetected
		{
			get{ return m_ForceDetected; }
			set{ m_ForceDetected = value; }
		}

		/// ------------------------------------------------
		/// <summary>
		/// 捜索の反転状態か
		/// </summary>
		public bool IsInverseDetect
		{
			get{ return m_IsInverseDetect; }
			set{ m_IsInverseDetect = value; }
		}

		/// ------------------------------------------------
		/// <summary>
		/// 更新
		/// </summary>
		public void Update( float fDeltaTime )
		{
			if( m_Owner.IsDead() || m_Owner.IsHide() ){
				m_IsDetected = false;

				if( m_IsDetectedMat ){
					m_Owner.GetSpecialMatCtrl.ReverseMat( SpecialMatCtrl.eType.Detected );

					m_IsDetectedMat = false;
				}

				return;
			}

			double currentTime = PhotonNetwork.time;
			// A network time near zero is taken as not yet synchronized, so no timer or flag
			// changes that frame.
			if( currentTime < 0.0001f )return;

			// This value is the time elapsed since the request, not the time left. Example:
			// request at 100.0, now 103.0, RecoverTime 5: 3 s elapsed and still detected. At 105.1
			// the flag clears.
			double remainTime = currentTime - m_RequestTime;

			m_RemainTime = m_RecoverTime - (float)remainTime;

			m_RemainMatTime = m_RecoverMatTime - (float)remainTime;

			if( m_IsDetected && remainTime > m_RecoverTime ){
				m_IsDetected = false;
			}

			// The material is only handled while its flag is set. A pending change is applied
			// first, and the material is restored once the elapsed time passes RecoverMatTime.
			if( m_IsDetectedMat ){
				if( remainTime > m_RecoverMatTime ){
					m_Owner.GetSpecialMatCtrl.ReverseMat( SpecialMatCtrl.eType.Detected );

					m_IsDetectedMat = false;
				}else if( m_ReqDetectedMatChange ){
					m_Owner.GetSpecialMatCtrl.ChangeMat( SpecialMatCtrl.eType.Detected );

					m_ReqDetectedMatChange = false;
				}
			}
		}

		/// <summary>
		/// 発見された時に呼ばれる.
		/// </summary>
		public void OnDetected(ChrTarget target, float time, float matTime, double requestTime)
		{
			m_IsDetected = true;

			// The duration is replaced only when the new time is longer than what remains. Because
			// m_RequestTime is reset below, the kept or new duration then runs in full from this
			// request. Example: RecoverTime 5 with 3 s left and a new time of 2 keeps 5, which
			// restarts now. A new time of 4 sets 4.
			if( m_RemainTime < time ){
				m_RecoverTime = time;
			}

			// The material is flagged only outside killer state. m_ReqDetectedMatChange is still
			// set, but Update only acts on it while m_IsDetectedMat is true.
			if( !m_Owner.GetKillerStateCtrl.IsKillerState ){
				m_IsDetectedMat = true;
			}

			if( m_RemainMatTime < matTime ){
				m_RecoverMatTime = matTime;
			}

			m_ReqDetectedMatChange = true;

			m_RequestTime = requestTime;
		}

		/// <summary>
		/// 発見された時に呼ばれる.
		/// </summary>
		public void OnDetectedNotChangeMat(float time, double requestTime)
		{
			m_IsDetected = true;

			if( m_RemainTime < time ){
				m_RecoverTime = time;
			}

			m_RequestTime = requestTime;
		}

		/// <summary>
		/// 発見されている敵の数を取得
		/// </summary>
		public int GetDetectedPlayerNum()
		{
			int num = 0;

			// Counts characters on other teams whose detection, timed or forced, is active. Null
			// entries are skipped.
			for( int i = 0; i < LocalSystem<CharacterManager>.Instance.Characters.Count; ++i ){
				CharacterCore cchr = LocalSystem<CharacterManager>.Instance.Characters[i];

				if( null == cchr ) continue;
				if( m_Owner.TeamId == cchr.TeamId ) continue;
				if( !cchr.GetDetectCtrl.IsDetected ) continue;

				++num;
			}

			return num;
		}

	}

}
