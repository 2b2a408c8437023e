/*
 * Runs one character's stamina each frame: drain, recovery, an indication gauge and the rank
 * derived from it. Owner, BattleParam base and action table come in through setters. Update does
 * nothing until an owner is set, and most steps read m_StaminaBase. Update decides recovery from
 * the current animation, adds continuous drain, indication and recovery, and applies the net
 * amount to status and battle record. It then sets or clears the empty-tired state, decays
 * indication toward stamina, and updates the rank and its looping sound. One-off costs go through
 * SetupStaminaFromAction or SetupStaminaFromValue, where stamina pushed below zero becomes HP
 * damage.
 */
using System;
using UnityEngine;

namespace App
{
	[System.Serializable]
	public class StaminaCtrl
	{
		public enum eLv
		{
			NONE = 0,
			LEVEL_1,
			LEVEL_2,
			LEVEL_3,
			LEVEL_4,
		}

		private CharacterCore m_Owner = null;
		private BattleParam m_StaminaBase = null;
		private LocalParamGetter<StaminaActionParam> m_ResStaminaAction = null;

		/// <summary>
		/// Per-second drain, set by keep_consume actions. While it is above 0.0001, recovery is
		/// blocked, and Reset or AnmReset clears it.
		/// </summary>
		private float m_UseStaminaOverTime = 0.0f;			// 継続して、スタミナ消費する場合
		private float m_UseIndicationOverTime = 0.0f;		// 継続して、インジケータ可動する場合

		private bool m_IsRecover = false;
		private float m_RecoverAccl = 0.0f;
		/// <summary>
		/// Per-second recovery speed. It grows by m_RecoverAccl each second and is capped at
		/// RecoverSpdMax.
		/// </summary>
		private float m_RecoverSpd = 0.0f;

		private SoundPlayBack m_IndicationRankSE;
		
		/// <summary>
		/// When true, CalcIndicationRank always returns 4.
		/// </summary>
		private bool m_ForceIndicationMax = false;	// 強制最大
		public bool ForceIndicationMax{
			get{ return m_ForceIndicationMax; }
			set{ m_ForceIndicationMax = value; }
		}

		private const float RecoverSpdMax = 100f;	// 最大回復速度

		public void SetOwner(CharacterCore owner)
		{
			m_Owner = owner;
		}

		public void SetStaminaBase(BattleParam param)
		{
			m_StaminaBase = param;
		}

		public BattleParam GetStaminaBase()
		{
			return m_StaminaBase;
		}

		public void SetStaminaAction(LocalParamGetter<StaminaActionParam> param)
		{
			m_ResStaminaAction = param;
		}

		public void SetUseStaminaOverTime(float val)
		{
			m_UseStaminaOverTime = val;
		}

		public void SetUseIndicationOverTime(float val)
		{
			m_UseIndicationOverTime = val;
		}

		/// <summary>回復を開始する</summary>
		public void StartRecover(float recoverSpdFirst,float recoverAccl)
		{
			// A running continuous drain cancels recovery outright, including any accumulated
			// speed.
			if (m_UseStaminaOverTime > 0.0001f)
			{
				RecoverReset();
				return;
			}

			// UpdateRecover calls this every frame. The first speed is set only when recovery
			// begins, so an ongoing recovery keeps its built-up speed, even across an animation
			// change, while the acceleration is refreshed.
			if (!m_IsRecover)
			{
				m_RecoverSpd = recoverSpdFirst;
			}
			m_RecoverAccl = recoverAccl;

			// 回復中
			m_IsRecover = true;
		}

		/// <summary>すべてリセット</summary>
		public void Reset()
		{
			m_UseStaminaOverTime = 0.0f;
			m_UseIndicationOverTime = 0.0f;

			m_IsRecover = false;
			m_RecoverAccl = 0.0f;
			m_RecoverSpd = 0.0f;
		}

		/// <summary>アニメーション遷移ごとのリセット</summary>
		public void AnmReset()
		{
			// Leaves the recovery state as it is and clears only the per-animation drain rates.
			m_UseStaminaOverTime = 0.0f;
			m_UseIndicationOverTime = 0.0f;
		}

		private void RecoverReset()
		{
			m_IsRecover = false;
			m_RecoverAccl = 0.0f;
			m_RecoverSpd = 0.0f;
		}

		public void Update(float fDeltaTime)
		{
			if (m_Owner == null)
			{
				return;
			}

			// 回復処理は、とりあえずスタミナ更新の前に
			UpdateRecover(fDeltaTime);

			float staminaVal = 0.0f;
			float indicationVal = 0.0f;

			// Both accumulations are skipped while EmptyTired. Exhaustion stops drain and
			// indication growth, but recovery still applies.
			if (m_UseStaminaOverTime > 0.0001f
			&&	!m_Owner.Status.EmptyTired)
			{
				// For example, rate 10, dt 0.02 and StaminaUseRate 1 give -0.2 for this frame.
				staminaVal -= m_UseStaminaOverTime * fDeltaTime * m_Owner.ParamCurrent.StaminaUseRate;
			}

			if (m_UseIndicationOverTime > 0.0001f
			&&	!m_Owner.Status.EmptyTired)
			{
				indicationVal += m_UseIndicationOverTime * fDeltaTime;
			}

			if (m_IsRecover)
			{
				staminaVal += CalcRecover(fDeltaTime) * m_Owner.ParamCurrent.StaminaRecoverRate;
			}

			// スタミナを最後に反映
			m_Owner.BattleRecord.AddUsedStamina(-staminaVal);
			m_Owner.Status.AddStamina(staminaVal);
			
			// インジケータ
			AddIndication(indicationVal);

			// 空疲労のチェックを行う
			CalcEmptyTired();

			// 空疲労の回復処理
			UpdateEmptyRecover();

			// インジケータ
			UpdateIndication();

			// ランク計算
			UpdateIndicationRank();
		}
		
		/// <summary>回復</summary>
		private float CalcRecover(float fDeltaTime)
		{
			// 回復加算変化値を取得する
			eLv level = CalcPenaltyLv();
			float rec_spd_rate = GetRecRateFromPenaltyLv(level);
			// 加速回復
			m_RecoverSpd = Mathf.Min(m_RecoverSpd + m_RecoverAccl * fDeltaTime, RecoverSpdMax);

			// 回復値
			return m_RecoverSpd * fDeltaTime * rec_spd_rate;
		}

		/// <summary>回復処理</summary>
		private void UpdateRecover(float fDeltaTime)
		{
			if (m_Owner.CurrentAnim == null)
			{
				return;
			}
			if (m_StaminaBase == null)
			{
				return;
			}
			// IDLE and CROUCH use the standing recovery parameters, the listed movement and action
			// states use the moving parameters, and any other animation stops recovery.
			switch (m_Owner.CurrentAnimNo)
			{
				// 自然回復
				case AnimBase.eANIMNO.IDLE:
				case AnimBase.eANIMNO.CROUCH:
					StartRecover(m_StaminaBase.staminaRecoverFirst, m_StaminaBase.staminaRecoverAccl);
					break;

				// 自然回復(MOVE_NORMAL)
				case AnimBase.eANIMNO.MOVE_NORMAL:
				case AnimBase.eANIMNO.MOVE_CROUCH:
				case AnimBase.eANIMNO.GOODS_GET_READY:	// 他の回復を停止している間はここを使おう
				case AnimBase.eANIMNO.SYNTHESIZE:	// @Note テストコードにつき、シンセマップシミュレーション中は残しておこう
					StartRecover(m_StaminaBase.staminaMoveRecoverFirst, m_StaminaBase.staminaMoveRecoverAccl);
					break;

				// 回復しないアニメーション
				default:
					RecoverReset();
					break;
			}
		}

		/// <summary>ペナルティ計算</summary>
		public eLv CalcPenaltyLv()
		{
			// 疲労計算
			if (m_StaminaBase.penaltyLv4Per >= m_Owner.Status.StaminaRate)
				return eLv.LEVEL_4;
			// Levels are tested from 4 downward and the first threshold at or above the rate wins.
			// For example, lv4 0.1, lv3 0.25 and rate 0.2 give LEVEL_3.
			if (m_StaminaBase.penaltyLv3Per >= m_Owner.Status.StaminaRate)
				return eLv.LEVEL_3;
			if (m_StaminaBase.penaltyLv2Per >= m_Owner.Status.StaminaRate)
				return eLv.LEVEL_2;
			if (m_StaminaBase.penaltyLv1Per >= m_Owner.Status.StaminaRate)
				return eLv.LEVEL_1;
			return eLv.NONE;
		}

		/// <summary>ペナルティから回復量レートへ変換</summary>
		private float GetRecRateFromPenaltyLv(eLv level)
		{
			switch (level)
			{
				case eLv.LEVEL_4: return m_StaminaBase.penaltyLv4RecRate;
				case eLv.LEVEL_3: return m_StaminaBase.penaltyLv3RecRate;
				case eLv.LEVEL_2: return m_StaminaBase.penaltyLv2RecRate;
				case eLv.LEVEL_1: return m_StaminaBase.penaltyLv1RecRate;
				default: break;
			}
			// With no penalty, recovery runs at full rate.
			return 1.0f;
		}

		/// <summary>アクションからスタミナ設定</summary>
		public void SetupStaminaFromAction(string index,float staminaRate)
		{
			// 設定ファイが読み込まれていない
			if (m_ResStaminaAction == null)
			{
				return;
			}

			StaminaActionParam param = m_ResStaminaAction.Get(index);
			
			// 対象のindexが見つからない
			if (param == null)
			{
				return;
			}

			// Consume types other than these two change nothing.
			switch (param.EConsumeType)
			{
				case StaminaActionParam.eType.keep_consume:		// 継続的に消費するスタミナ
					// staminaRate scales only the stamina drain. The indication rate is taken from
					// the table unscaled.
					SetUseStaminaOverTime(param.consumeVal * staminaRate);
					SetUseIndicationOverTime(param.indicationVal);
					break;

				case StaminaActionParam.eType.fix_consume:		// 固定のスタミナ
					SetupStaminaFromValue(param.consumeVal * staminaRate, param.indicationVal);
					break;
			}
		}

		/// <summary>値からスタミナ設定</summary>
		public void SetupStaminaFromValue(float staminaVal, float indicationVal)
		{
			// The owner's use rate multiplies here on top of any staminaRate the caller already
			// applied.
			staminaVal *= m_Owner.ParamCurrent.StaminaUseRate;

			// 指定値を設定する場合は、値を固定する
			float overNegativeStamina =  (m_Owner.Status.Stamina - staminaVal);
			// Keeps only the shortfall below zero. For example, stamina 5 and cost 8 give -3,
			// while stamina 10 and cost 8 give 0.
			if (overNegativeStamina > 0)
			{
				overNegativeStamina = 0.0f;
			}

			// ステータスに反映
			m_Owner.Status.AddStamina(-staminaVal);
			
			// データを送る
			m_Owner.BattleRecord.AddUsedStamina(staminaVal);
			
			// インジケータ反映
			AddIndication(indicationVal);
			
			// 空疲労のチェックを行う
			CalcEmptyTired();
			
			// スタミナが底を尽いてしまった場合は、超過したスタミナをHPから減らす
			ApplyNegativeStaminaDamage(overNegativeStamina);

			// A one-off cost stops recovery, so it restarts from its first speed.
			RecoverReset();
		}

		/// <summary>アクションのスタミナ情報を取得</summary>
		public StaminaActionParam GetStaminaActionParam(string index)
		{
			if (m_ResStaminaAction == null)
			{
				return null;
			}
			return m_ResStaminaAction.Get(index);
		}

		/// <summary>空疲労のチェック</summary>
		private void CalcEmptyTired()
		{
			if (m_Owner.Status.EmptyTired)
				return;

			if (m_Owner.Status.IsEmptyStamina())
			{
				m_Owner.Status.EmptyTired = true;
			}
		}

		/// <summary>空疲労の回復とフラグ値処理</summary>
		private void UpdateEmptyRecover()
		{
			// 空疲労以下の場合はそのまま
			if (!m_Owner.Status.EmptyTired)
				return;

			// 回復が終わっていない状態ならそのまま
			if ( (m_Owner.Status.StaminaInitRate + 0.0001f) >= m_StaminaBase.emptyRecoverPer)
			{
				// EmptyTired clears once StaminaInitRate reaches emptyRecoverPer, with 0.0001 of
				// tolerance.
				m_Owner.Status.EmptyTired = false;
			}
		}
		
		/// <summary>インジケータからランクを計算する</summary>
		public int CalcIndicationRank()
		{
			if (m_ForceIndicationMax)
			{
				// Forced and empty-tired states both report the top rank, 4, ahead of any
				// threshold check.
				return 4;
			}

			// 空疲労
			if (m_Owner.Status.EmptyTired)
			{
				return 4;
			}

			// インジケータ
			float indicate = m_Owner.Status.GetIndicateVal();
			// Thresholds are tested from highest to lowest, and the first one at or below the
			// gauge value sets the rank.
			if (m_StaminaBase.indicationLv4Th <= indicate)
			{
				return 4;
			}
			else if (m_StaminaBase.indicationLv3Th <= indicate)
			{
				return 3;
			}
			else if (m_StaminaBase.indicationLv2Th <= indicate)
			{
				return 2;
			}
			else if (m_StaminaBase.indicationLv1Th <= indicate)
			{
				return 1;
			}
			return 0;
		}

		private void UpdateIndication()
		{
			// 一体化なら更新しない
			if (Utility.tstFLAG(m_Owner.ParamCurrent.SklF, 1u))
			{
				// With bit 1 of SklF set, the gauge is reset from stamina instead of decaying.
				m_Owner.Status.ResetIndicationFromStamina();
				return;
			}

			// 回復
			float fRate = m_StaminaBase.indicationRecover * m_Owner.ParamCurrent.IndicationRecRate * Time.deltaTime;
			float indicate = m_Owner.Status.Indication - fRate;
			// The gauge drops by indicationRecover × IndicationRecRate per second but never falls
			// below current stamina.
			m_Owner.Status.Indication = Mathf.Max(indicate, m_Owner.Status.Stamina);
		}
		
		/// <summary>インジケータランクを計算し、通知する</summary>
		private void UpdateIndicationRank()
		{
			int indicateRank = CalcIndicationRank();

			// ベース側にあるステータスパラメータへ、レート設定
			m_Owner.Status.IndicationRank = indicateRank;

			// インジケータ点滅の場合はSEを鳴らす
			if (indicateRank != 0)
			{
				// The looped sound is requested only when it is stopped, so it is not retriggered
				// every frame.
				if( m_IndicationRankSE.IsStop() )
				{
					m_IndicationRankSE = m_Owner.ReqSound( "Indication" , true );
				}
			}
			else
			{
				m_IndicationRankSE.Stop();
			}
		}

		/// <summary>マイナス値のスタミナによるダメージ</summary>
		private void ApplyNegativeStaminaDamage(float overNegativeStamina)
		{
			if (overNegativeStamina >= 0.0f)
			{
				return;
			}

			// スタミナをマイナスした状態からダメージ量を計算する
			int damage = Mathf.RoundToInt(-overNegativeStamina * m_Owner.Status.LifePerRate);

			// 負の値でないなら処理しない
			if (damage <= 0)
			{
				return;
			}

			// スタミナを底を尽いて余った値は、HPを超過して
			// スタミナを測る場合はスタミナが最終的にhp-1となるように
			int hpZero = Mathf.RoundToInt(m_Owner.Status.Life) - damage;
			// For example, Life 10 and damage 15 give hpZero -5, so damage becomes 9 and leaves 1
			// HP. The drain never kills.
			if (hpZero <= 0)
			{
				damage = Mathf.RoundToInt(m_Owner.Status.Life) - 1;
			}

			// ダメージを受けていない
			if (damage <= 0)
			{
				// Reached when Life rounds to 1 or less, so no damage is applied.
				return;
			}

			// ダメージを受けてしまうことに
			AppDebug.Debug.Log("UpdateNegativeStaminaDrain : " + damage);
			m_Owner.AddDamage(damage, null, null);
		}

		/// <summary>インジケータを加算する</summary>
		private void AddIndication(float val)
		{
			// Zero or negative amounts are ignored, and the result is clamped to IndicationMax.
			if (val <= 0.0f)
				return;

			// 最大値を超える場合は最大値で止める
			m_Owner.Status.Indication = Mathf.Clamp(m_Owner.Status.Indication + val, 0.0f, m_Owner.Status.IndicationMax);
		}
	}
}
