namespace App {

	/// <summary>
	/// キャラ定義: the flag names that the states written for the other AnimBase use, laid on the
	/// same flag words (m_AnmF, m_NotF, m_ChrF, m_PrgF, m_No2F) as ANMF/NOTF/CHRF/PRGF/NO2F: a name
	/// that means what a present flag means shares its bit, the others take free bits.
	/// </summary>
	public partial class ChrDefine {

		/// @brief アニメフラグ(m_AnmF).
		public struct eANMF {
			public const uint FALL					= ANMF._21;	//!< 落下中
			public const uint ANM_INVALID			= ANMF._23;	//!< アニメ無効
			public const uint NO_WAIT_INPUT			= ANMF._24;	//!< 入力待ちしない
			public const uint NO_WAIT_LOOP			= ANMF._25;	//!< ループ待ちしない
			public const uint NO_WAIT_SYSTEM		= ANMF._26;	//!< システム待ちしない
			public const uint NO_WAIT_TRANSITION	= ANMF._27;	//!< 遷移待ちしない
			public const uint NO_WAIT_UPDATE		= ANMF._28;	//!< 更新待ちしない
		}

		/// @brief アニメフラグ(m_AnmF): 姿勢.
		public struct ANIM_F {
			public const uint STAND		= ANMF.STAND;	//!< 立ち
			public const uint CROUCH	= ANMF.CROUCH;	//!< しゃがみ
			public const uint JUMP		= ANMF.JUMP;	//!< ジャンプ中
			public const uint MOVE		= ANMF.MOVE;	//!< 移動中
		}

		/// @brief アクションアニメフラグ(SET_ACTION_ANMF).
		public struct ACTION_F {
			public const uint MOVE_OFF	= ANMF._30;		//!< 移動しない
		}

		/// @brief アニメフラグ(m_AnmF): NPCの行動状態.
		[System.Flags]
		public enum eAnimF_Action : uint {
			IDLE				= ANMF.STAND,		//!< 待機
			JUMPABLE			= ANMF._04,			//!< ジャンプ可能
			BATTLE				= ANMF.AIM,			//!< 戦闘中
			ATTACKING			= ANMF.NEARATTACK,	//!< 攻撃中
			NO_DAMAGE			= ANMF.INVINCIBLE,	//!< ダメージなし
			DIE					= ANMF.DAMAGE,		//!< 死亡中
			DEAD				= ANMF.DOWN,		//!< 死亡
			FALLING				= eANMF.FALL,		//!< 落下中
			WITDRAWABLE			= ANMF.ESCAPE,		//!< 離脱可能
			TALKING_POSSIBLE	= ANMF._30,			//!< 会話可能
			RESCUE_POSSIBLE		= ANMF._31,			//!< 救助可能
		}

		/// @brief 無効フラグ(m_NotF).
		public struct eNOTF {
			public const uint USING					= NOTF._07;	//!< 使用中
			public const uint USING_GIMMCK			= NOTF._08;	//!< ギミック使用中
			public const uint BLOCK_USING_GIMMCK	= NOTF._09;	//!< ギミック使用禁止
			public const uint NEAR_WIRE_USABLE		= NOTF._10;	//!< 近くのワイヤー使用可
			public const uint NO_GRAVITY			= NOTF._11;	//!< 重力なし
			public const uint NO_MOVE				= NOTF._12;	//!< 移動なし
			public const uint TAKEON_ANM_WAIT		= NOTF._13;	//!< 着地アニメ待ち
			public const uint ESCAPE				= NOTF._17;	//!< 回避
		}

		/// @brief 無効フラグ(m_NotF).
		public struct NOT_F {
			public const uint NO_GRAVITY	= eNOTF.NO_GRAVITY;	//!< 重力なし
			public const uint NO_MOVE		= eNOTF.NO_MOVE;	//!< 移動なし
			public const uint LANDING		= NOTF._18;			//!< 着地待ち
			public const uint NO_FAIL		= NOTF._19;			//!< 落下しない
			public const uint NO_TURN		= NOTF._20;			//!< 旋回しない
		}

		/// @brief 無効フラグ(m_NotF): NPC.
		[System.Flags]
		public enum eAnimNotF : uint {
			DISABLE_JUMP	= NOTF._21,	//!< ジャンプ禁止
		}

		/// @brief キャラフラグ(m_ChrF).
		public struct eCHRF {
			public const uint EVADE_MOVE	= CHRF._09;	//!< 回避移動
		}

		/// @brief キャラフラグ(m_ChrF).
		public struct FLAG_CHR {
			public const uint LOCATION		= CHRF._10;	//!< 移動値を位置に反映させる
		}

		/// @brief キャラフラグ(m_ChrF): NPC.
		[System.Flags]
		public enum eAnimChrF : uint {
			NPC_SLOPE_EFFECT	= CHRF._11,	//!< 坂の影響を受ける
		}

		/// @brief 進行フラグ(m_PrgF): NPC.
		[System.Flags]
		public enum ePrgF : uint {
			CANCEL		= PRGF._18,	//!< キャンセル
			NO_CONTROL	= PRGF._19,	//!< 操作不可
		}

		/// @brief 2番目の無効フラグ(m_No2F).
		[System.Flags]
		public enum eAnim2F_Action : uint {
			ONLY_ACTION	= NO2F._02,	//!< アクションのみ
		}

		/// @brief 着地アニメ指定(CHRCTRL_SET_TAKEONTYPE).
		public enum TAKEON_TYPE {
			FREE = eTAKEON.NONE,	//!< 遷移しない(取り付け中).
		}

		/// @brief 着地アニメ指定(CHRCTRL_SET_TAKEONTYPE): NPC.
		public enum eTakeonAnmType {
			PRESS_DOWN = eTAKEON.DEFAULT,	//!< 通常の着地.
		}
	}
}
