/*
 * Fades the owner's dither fade rate toward a see-through or opaque value over a fixed transition
 * time. Each Update reads the owner's hide state and the force flag, restarts the countdown when
 * their combined state flips, and lerps from the rate captured at that flip. SetOwner must be
 * called before Update, which dereferences the owner.
 */
using System;
using UnityEngine;

namespace App
{
    /// <summary>
    /// 自機用の透過モデル処理を請け負うクラス
    /// </summary>
    [Serializable]
    public class InvisibleCtrl
    {
        // フェードで使う値
        private const float DefInvisibleRate = 0.4f;

        private CharacterCore m_Owner;
        private bool m_IsInvisible;             // 透明か？
        private bool m_IsForceInvisible;        // 強制透明か？
        private bool m_CurrentInvisible;        // フレーム内での透明状態
        private float m_TimeCounter;            // トランジション時間を取るためのカウンタ変数
        private float m_StartFadeRate;          // フェード開始時の数値
        /// <summary>
        /// With 0.5, a frame 0.25 s after a flip gets totalRate 0.5, so the rate sits halfway
        /// between start and target.
        /// </summary>
        private float m_Timer = 0.5f;           // トランジションをする秒数

        public InvisibleCtrl()
        {
        }

        public void SetOwner( CharacterCore owner )
        {
            m_Owner = owner;
        }

        /// <summary>
        /// 強制的に透明になるか？ゲッター/セッター
        /// </summary>
        public bool IsForceInvisible
        {
            get
            {
                return m_IsForceInvisible;
            }
            set
            {
                m_IsForceInvisible = value;
            }
        }
        
        /// <summary>
        /// フレーム毎の更新関数
        /// </summary>
        /// <param name="fDeltaTime">フレーム毎の時間</param>
        public void Update( float fDeltaTime )
        {
            if ( m_Owner.IsHide() )
            {
                m_IsInvisible = true;
            }
            else
            {
                m_IsInvisible = false;
            }

            // いずれかが真ならば透明にする
            bool bInvi = m_IsInvisible || m_IsForceInvisible;
            // 透明状態が変わているなら
            if ( bInvi != m_CurrentInvisible )
            {
                // Capturing the current rate here lets a reversal mid-fade continue from where it
                // stood instead of jumping.
                m_CurrentInvisible = bInvi;
                m_TimeCounter = m_Timer;
                m_StartFadeRate = m_Owner.GetDitherFadeAnm.DefFadeRate;
            }
            // 全体に対する時間の割合を求める
            float totalRate = 1.0f - ( m_TimeCounter / m_Timer );

            // 現在の状態によって透明度を変更する
            if (m_CurrentInvisible == true)
            {
                // 強制透明なら完全透明になるが、そうでないならデフォルト数値になる
                float toRate = m_IsForceInvisible ? 0.0f : DefInvisibleRate;
                m_Owner.GetDitherFadeAnm.DefFadeRate = Mathf.Lerp( m_StartFadeRate, toRate, totalRate );
            }
            else
            {
                // 不透明にする
                m_Owner.GetDitherFadeAnm.DefFadeRate = Mathf.Lerp( m_StartFadeRate, 1.0f, totalRate );
            }

            // The countdown drops after the lerp, so the frame of a flip uses totalRate 0;
            // clamping at zero then holds totalRate at 1.
            m_TimeCounter = Mathf.Max( m_TimeCounter - fDeltaTime, 0.0f );
        }

        public void Reset()
        {
            // The force flag and start rate are kept; with the counter at zero, the next Update
            // applies its target at once unless the state flips.
            m_IsInvisible = false;
            m_CurrentInvisible = false;
            m_TimeCounter = 0.0f;
        }

    }
}
