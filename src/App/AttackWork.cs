/*
 * Holds the state of one attack and the damage it deals: frame counters since the attack or damage
 * began, attack power, hit and direction flags, how damage is treated on ground and in air, beam
 * parameters, and effect and sound IDs; it has no methods.
 */
using UnityEngine;

namespace App
{
	public class AttackWork
	{
		public uint m_PrgF;										// 攻撃開始からの時間
		public uint m_PrgFT;									// 攻撃開始からの全体時間
		public uint m_DmgF;										// 被ダメ時の開始からの時間
		public uint m_DmgFBuf;                                  // ダメージカウント用バッファ
		public float m_Pow;										// 攻撃威力（ダメージ量ではない）
		public bool m_bHit;										// 当たった
		public bool m_bDirBack;									// 被ダメージ方向が後ろ
		public bool m_bDmgFrm;									// ダメージフレームか

		public AttackCtrl.eDMGSTA m_DmgStaLand;            // 地上でのダメージ扱い
		public AttackCtrl.eDMGSTA m_DmgStaAir;              // 空中でのダメージ扱い

		public BimParam m_BimParam;								// ビーム属性パラメータ

		public string m_EffectiveId = null;						// エフェクトのID

		public string m_DmgSE = null;           				// ダメージ音のID

	}
}
