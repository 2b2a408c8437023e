/*
 * Holds one set of action inputs (a move vector, button flags, axis values and the camera's
 * forward and right vectors) that AI or user input fills in and that is then read. Clear zeroes
 * every field and Copy overwrites every field from another instance.
 */
using UnityEngine;

namespace App
{
	/// <summary>
	/// AIやユーザーの指示に利用するパラメーター.
	/// </summary>
	[System.Serializable]
	public class BehaviourBase
	{
		// 移動情報( インスペクターから調整できるように中身は public 属性にしておく )
		public Vector3 m_Move;			// 移動方向ベクトル
		/// <summary>
		/// These flags are never reset here on their own; they stay set until Clear or Copy
		/// overwrites them.
		/// </summary>
		public bool m_Jump;				// ジャンプ
		public bool m_Crouch;			// しゃがみ
		public bool m_NearAttack;		// 近接攻撃
		public bool m_UseGimmick;		// gimmick発動

		public float m_Vertical;		// 縦軸
		public float m_AimCamHorizontal;// Aim用Camera操作軸(横)
		public float m_AimCamVertical;	// Aim用Camera操作軸(縦)
		public float m_ForwardAmount;   // キャラクター前進量
		public float m_TurnAmount;		// キャラクター旋回量

		// カメラの向き情報( 行動の方向を決めるベクトル )
		public Vector3 m_CamForward;	// カメラの正面方向
		public Vector3 m_CamRight;		// カメラの右方向


		/// <summary> 空白状態に戻す. </summary>
		public virtual void Clear()
		{
			this.m_Move = Vector3.zero;
			this.m_Jump = false;
			this.m_Crouch = false;
			this.m_NearAttack = false;
			this.m_UseGimmick = false;
			this.m_Vertical = 0.0f;
			this.m_AimCamHorizontal = 0.0f;
			this.m_AimCamVertical = 0.0f;
			// The camera vectors become zero rather than a default facing, so they must be set
			// again before use.
			this.m_CamForward = Vector3.zero;
			this.m_CamRight = Vector3.zero;
			this.m_ForwardAmount = 0.0f;
			this.m_TurnAmount = 0.0f;
		}

		// 情報のコピー.
		public virtual void Copy( BehaviourBase behav )
		{
			// Reads behav directly, so a null argument throws. Vector3 is a struct, so later
			// changes to behav do not affect this copy.
			this.m_Move = behav.m_Move;
			this.m_Jump = behav.m_Jump;
			this.m_Crouch = behav.m_Crouch;
			this.m_NearAttack = behav.m_NearAttack;
			this.m_UseGimmick = behav.m_UseGimmick;
			this.m_Vertical = behav.m_Vertical;
			this.m_AimCamHorizontal = behav.m_AimCamHorizontal;
			this.m_AimCamVertical = behav.m_AimCamVertical;
			this.m_CamForward = behav.m_CamForward;
			this.m_CamRight = behav.m_CamRight;
			this.m_ForwardAmount = behav.m_ForwardAmount;
			this.m_TurnAmount = behav.m_TurnAmount;
		}
	}
}
