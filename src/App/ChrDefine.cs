/*
 * Defines shared character constants: height and stat limits, Animator parameter ids, several
 * families of 32-bit uint flag sets, and small enums for animation waits, parts, gender, IK, stun
 * and landing. The flag structs hold only const members. Callers combine them with | into uint
 * fields kept elsewhere and test them with &. Each flag family ends with composite masks such as
 * ANMCLEAR, NORMAL or INITCLEAR, built from that struct's own bits. The class is partial, so other
 * declarations of ChrDefine may add members.
 */
namespace App {
	using UnityEngine;

	/// <summary>
	/// キャラ定義.
	/// </summary>
	public partial class ChrDefine {

		public const float MALE_HEIGHT = 1.72f;		//!< 男性キャラの高さ
		public const float FEMALE_HEIGHT = 1.57f;	//!< 女性キャラの高さ

		public const string SAVED_MAIN = "_Main";
		public const string SAVED_NAVI = "_Navi";

		/*!
		 @brief インジケータ一覧
		 インジケータは頭の上に出てくるプレイヤー識別用のマーク
		 */
		public const int INDICATION_MAX = 4;

		/*!
		 @brief 味方プレイヤー最大数.
		 */
		public const int PLAYER_MAX = 8;

		/*!
		 @brief 防御力の最大.
		 */
		public const int DEFENCE_MAX = 999;
		/*!
		 @brief 体力の最大値
		 */
		public const float LIFE_LIMIT_MAX = 999.0f;
		/*!
		 @brief スタミナの最大値
		 */
		public const float STAMINA_LIMIT_MAX = 999.0f;
		/*!
		 @brief ダッシュ移行の速さしきい値
		 */
		public const float DASH_THRESHOLD = 0.6f;
		/*!
		 @brief どれくらいの未達でエフェクト表示.
		 */
		public const float EFT_DISPDIST = 5.0f;

		/*!
		 @brief アニメーション系プロパティ.
		 @sa Anim.
		 */
		public struct APROP {
			/// <summary>
			/// Each field holds the int id that Animator.StringToHash returns for a parameter name.
			/// Because the fields are static readonly, each hash is computed once, when the
			/// struct's statics are first initialized, and not on every call. Passing these ids to
			/// Animator setters and getters avoids hashing a string per call. The hashed string
			/// must match the controller's parameter name exactly, since hashing is case-sensitive.
			/// </summary>
			public static readonly int Forward = Animator.StringToHash("Forward");					//!< 移動
			public static readonly int Turn = Animator.StringToHash("Turn");						//!< 向き調整
			public static readonly int Crouch = Animator.StringToHash("Crouch");					//!< しゃがみ判定
			public static readonly int OnGround = Animator.StringToHash("OnGround");				//!< 地面につずいてるかどうか
			public static readonly int Jump = Animator.StringToHash("Jump");						//!< 今ジャンプ中か
			public static readonly int LegLR = Animator.StringToHash("LegLR");						//!< 足の区別

			public static readonly int Moving = Animator.StringToHash("Moving");					//!< 動いてるか
			public static readonly int Throw = Animator.StringToHash("Throw");						//!< 投げるアニメ中か
			public static readonly int SubAngle = Animator.StringToHash("SubAngle");				//!< 目標角度との差
			public static readonly int TiltAngle = Animator.StringToHash("TiltAngle");				//!< 傾ける角度

			public static readonly int StaminaRate = Animator.StringToHash("StaminaRate");			//!< スタミナの量
			public static readonly int IsTired = Animator.StringToHash("IsTired");					//!< 疲れたかどうか
				
			public static readonly int IsGettingGoods = Animator.StringToHash("IsGettingGoods");	//!< 物資回収中かどうか
			public static readonly int IsAnmfGet = Animator.StringToHash("IsAnmfGet");				//!< 物資回収モーション中かどうか
			public static readonly int DamageDir = Animator.StringToHash("DamageDir");				//!< ダメージ方向
			public static readonly int IsSynthesize = Animator.StringToHash("IsSynthesize");		//!< 合成モーション中かどうか
			public static readonly int IsRescuer = Animator.StringToHash("IsRescuer");				//!< 救助中かどうか

			public static readonly int Indication = Animator.StringToHash("Indication");			//!< インディケータ.
			public static readonly int IdleTime = Animator.StringToHash("IdleTime");				//!< 停止した時間
			public static readonly int IsBattle = Animator.StringToHash("IsBattle");				//!< 戦闘時かどうか
			public static readonly int IsFound = Animator.StringToHash("isFound");					//!< ボスが見つかったどうか
		};

		/*!
		 @brief アニメフラグ.
		 アニメの変化で特殊な動作を行うためのフラグ.
		 */
		public struct ANMF {
			/// <summary>
			/// Each flag is the single bit 1 &lt;&lt; n, so states combine with |. For example,
			/// JUMP | FLOAT = 8 | 32 = 40, and (flags &amp; FLOAT) != 0 tests one state whatever
			/// the other bits are.
			/// </summary>
			public const uint STAND			= (1 <<  0);	//!< 立ち
			public const uint CROUCH		= (1 <<  1);	//!< しゃがみ
			public const uint LOW			= (1 <<  2);	//!< 下半身位置
			public const uint JUMP			= (1 <<  3);	//!< ジャンプ中
			/// <summary>
			/// Bits named only by their number have no meaning of their own in this struct. Some of
			/// them get a meaning below through aliases such as AUTO_CANCEL = _14.
			/// </summary>
			public const uint _04			= (1 <<  4);	//!< -
			public const uint FLOAT			= (1 <<  5);	//!< 空中
			public const uint MOVE			= (1 <<  6);	//!< 移動中
			public const uint AIM			= (1 <<  7);	//!< 構え中(武器の）
			public const uint GET			= (1 <<  8);	//!< 拾い中
			public const uint SYNTHESIZE	= (1 <<  9);	//!< 合成中
			public const uint SCOPE			= (1 << 10);	//!< 遠距離武器構え中
			public const uint ACTION		= (1 << 11);	//!< アクション中
			public const uint NEARATTACK	= (1 << 12);	//!< 近接攻撃中
			public const uint CLIMB			= (1 << 13);	//!< よじ登り中
			public const uint _14			= (1 << 14);	//!< -
			public const uint _15			= (1 << 15);	//!< -
			public const uint _16			= (1 << 16);	//!< -
			public const uint DAMAGE		= (1 << 17);	//!< ダメージを受け中
			public const uint DOWN			= (1 << 18);	//!< ダウン中
			public const uint WAKEUP		= (1 << 19);	//!< 起き上がり中
			public const uint _20			= (1 << 20);	//!< -
			public const uint _21			= (1 << 21);	//!< -
			public const uint DEFAULT		= (1 << 22);	//!< デフォルト状態
			public const uint _23			= (1 << 23);	//!< -
			public const uint _24			= (1 << 24);	//!< -
			public const uint _25			= (1 << 25);	//!< -
			public const uint _26			= (1 << 26);	//!< -
			public const uint _27			= (1 << 27);	//!< -
			public const uint _28			= (1 << 28);	//!< -
			public const uint ESCAPE		= (1 << 29);	//!< 脱出
			public const uint _30			= (1 << 30);	//!< -
			/// <summary>
			/// Bit 31 needs 1u. As an int, 1 &lt;&lt; 31 is negative (int.MinValue), and a negative
			/// constant cannot convert to uint, so the declaration would not compile. The lower
			/// bits are positive int constants, which convert implicitly.
			/// </summary>
			public const uint _31			= (1u << 31);	//!< -
			/// <summary>
			/// Zero sets no bit, so OR-ing it changes nothing and assigning it leaves no flag set.
			/// CHRF, NO2F, NOTF and PRGF reuse the name ANMCLEAR for non-zero masks, so the name
			/// alone does not tell which kind a value is.
			/// </summary>
			public const uint ANMCLEAR		= 0;		//!< クリアして設定
			/// <summary>
			/// An alias has the same value as the placeholder it names. AUTO_CANCEL and _14 are
			/// both 16384, so setting one sets the other. A new flag must not take a bit that an
			/// alias already uses.
			/// </summary>
			public const uint AUTO_CANCEL		= _14;	//!< 入力で自動キャンセル
			public const uint INVINCIBLE		= _15;	//!< 無敵
			public const uint MOTION_REQ		= _16;	//!< モーションリクエスト中
			public const uint WAKEUP_EFF_REQ	= _20;	//!< 起き上がり演出リクエスト
			/// <summary>
			/// NORMAL covers bits 0, 1, 2, 5, 6 and 22: 1 + 2 + 4 + 32 + 64 + 4194304 = 4194407
			/// (0x400067). A state with JUMP, ACTION or any other bit outside this set fails (flags
			/// &amp; ~NORMAL) == 0.
			/// </summary>
			public const uint	NORMAL		= STAND | CROUCH | LOW | FLOAT | MOVE | DEFAULT;
			/// <summary>
			/// This mask covers bits 3, 5, 17 and 29, giving 0x20020028. Any one of JUMP, FLOAT,
			/// DAMAGE or ESCAPE makes (flags &amp; NOIDLE_ABSOLUTE) non-zero.
			/// </summary>
			public const uint	NOIDLE_ABSOLUTE	= JUMP
											| FLOAT
											| DAMAGE
											| ESCAPE;
			/// <summary>
			/// This mask is kept apart from NOIDLE_ABSOLUTE, so ACTION (2048) can be tested on its
			/// own rather than as part of the absolute set.
			/// </summary>
			public const uint NOIDLE_UNTILMOVE = ACTION;
		}

		/*!
		 @brief キャラフラグ.
		 キャラが持つ各種フラグ.
		 */
		public struct CHRF {
			/// <summary>
			/// CHRF reuses the same bit positions as ANMF; for example, NOACTIVE and STAND are both
			/// 1. Flags from different structs must therefore live in separate uint fields, because
			/// one shared field could not tell them apart.
			/// </summary>
			public const uint NOACTIVE		= (1 <<  0);	//!< キャラが動作しない
			public const uint ANMNO			= (1 <<  1);	//!< アニメ再生をしない
			public const uint ANMNOSTD		= (1 <<  2);	//!< 立ち判定アニメ再生をしない
			public const uint ANMCHG		= (1 <<  3);	//!< アニメ変更
			public const uint DEAD			= (1 <<  4);	//!< 死亡中
			public const uint DEADPASS		= (1 <<  5);	//!< 死亡中（強制的に無視
			public const uint ONLYSELF		= (1 <<  6);	//!< 自分にのみ効果を及ぼすもの
			public const uint CHILD			= (1 <<  7);	//!< 子キャラ
			public const uint _08			= (1 <<  8);	//!< -
			public const uint _09			= (1 <<  9);	//!< -
			public const uint _10			= (1 << 10);	//!< -
			public const uint _11			= (1 << 11);	//!< -
			public const uint _12			= (1 << 12);	//!< -
			public const uint _13			= (1 << 13);	//!< -
			public const uint _14			= (1 << 14);	//!< -
			public const uint DANGER        = (1 << 15);	//!< 危険状態
			public const uint _16			= (1 << 16);	//!< -
			public const uint ANMSTARTORDER = (1 << 17);	//!< 始動モーション
			public const uint _18			= (1 << 18);	//!< -
			public const uint _19			= (1 << 19);	//!< -
			public const uint FIRST_MOVE	= (1 << 20);	//!< 初期移動
			public const uint _21			= (1 << 21);	//!< -
			public const uint _22			= (1 << 22);	//!< -
			public const uint _23			= (1 << 23);	//!< -
			public const uint _24			= (1 << 24);	//!< -
			public const uint _25			= (1 << 25);	//!< -
			public const uint _26			= (1 << 26);	//!< -
			public const uint _27			= (1 << 27);	//!< -
			public const uint _28			= (1 << 28);	//!< -
			public const uint _29			= (1 << 29);	//!< -
			public const uint _30			= (1 << 30);	//!< -
			public const uint _31			= (1u << 31);	//!< -
			/// <summary>
			/// CHRF's ANMCLEAR is bits 3 and 17: 8 | 131072 = 131080. It is a real mask, unlike
			/// ANMF.ANMCLEAR, which is 0.
			/// </summary>
			public const uint ANMCLEAR		= ANMCHG | ANMSTARTORDER;
			/// <summary>
			/// This alias sits on bit 8 (256). Reassigning _08 to another meaning would collide
			/// with it.
			/// </summary>
			public const uint REQ_AIM_CAM_INIT	= _08;	//!< 構えカメラ初期化リクエスト
			/// <summary>
			/// The mask is bits 0, 3, 4, 5, 15, 17 and 20, giving 0x128039. Clearing with flags
			/// &amp;= ~INITCLEAR leaves ANMNO, ANMNOSTD, ONLYSELF, CHILD and every unnamed bit as
			/// they were.
			/// </summary>
			public const uint INITCLEAR		= NOACTIVE | ANMCHG | DEAD | DEADPASS | DANGER | ANMSTARTORDER | FIRST_MOVE;	//!< 初期化時ビットクリア対象
		}

		/*!
		 @brief 方向定義.
		 攻撃判定やダメージ判定の方向.
		 */
		public struct DIRECTION {
			/// <summary>
			/// Directions are bits, so one value can hold several. FRONT | RIGHT = 5 means
			/// front-right, and a test such as (dir &amp; BACK) != 0 checks one side only.
			/// </summary>
			public const uint FRONT = (1 << 0);	//!< 前方
			public const uint BACK	= (1 << 1);	//!< 後方
			public const uint RIGHT	= (1 << 2);	//!< 右方
			public const uint LEFT	= (1 << 3);	//!< 左方
		}

		/*!
		 @brief ダメージフラグ.
		 ダメージ判定が持つ各種フラグ. 
		 */
		public struct DMGF {
			/// <summary>
			/// Bit 0 is named only by number here, so the first named damage flag is DMGREV on bit
			/// 1.
			/// </summary>
			public const uint _00		= (1 <<  0);//!< -
			public const uint DMGREV	= (1 <<  1);	//!< ダメージ判定有効か
			public const uint COUNTER	= (1 <<  2);	//!< カウンターか
			public const uint DOWN		= (1 <<  3);	//!< ダウンダメージか
			public const uint _04		= (1 <<  4);	//!< -
			public const uint _05		= (1 <<  5);	//!< -
			public const uint _06		= (1 <<  6);	//!< -
			public const uint _07		= (1 <<  7);	//!< -
			public const uint BACK		= (1 <<  8);	//!< 吹き飛ばし
			public const uint _09		= (1 <<  9);	//!< -
			public const uint _10		= (1 << 10);	//!< -
			public const uint _11		= (1 << 11);	//!< -
			public const uint _12		= (1 << 12);	//!< -
			public const uint FLOAT		= (1 << 13);	//!< 自分浮かせ
			public const uint _14		= (1 << 14);	//!< -
			public const uint NOUKEMI	= (1 << 15);	//!< ダメージによる受け身禁止
			public const uint _16		= (1 << 16);	//!< -
			public const uint STUN		= (1 << 17);	//!< 気絶
			public const uint _18		= (1 << 18);	//!< -
			public const uint _19		= (1 << 19);	//!< -
			public const uint _20		= (1 << 20);	//!< -
			public const uint FLOATCOND = (1 << 21);	//!< 浮き条件
			public const uint _22		= (1 << 22);	//!< -
			public const uint _23		= (1 << 23);	//!< -
			public const uint _24		= (1 << 24);	//!< -
			public const uint _25		= (1 << 25);	//!< -
			public const uint _26		= (1 << 26);	//!< -
			public const uint _27		= (1 << 27);	//!< -
			public const uint _28		= (1 << 28);	//!< -
			public const uint _29		= (1 << 29);	//!< -
			public const uint _30		= (1 << 30);	//!< -
			public const uint _31		= (1u << 31);	//!< -
			public const uint ANMCLEAR	= 0;			//!< クリアして設定
		}

		/*!
		 @brief 持ち上げモーション系フラグ.
		 */
		public struct ET2F {
			public const uint _00			= (1 <<  0);	//!< -
			public const uint _01			= (1 <<  1);	//!< -
			public const uint _02			= (1 <<  2);	//!< -
			public const uint _03			= (1 <<  3);	//!< -
			public const uint _04			= (1 <<  4);	//!< -
			/// <summary>
			/// DMGRECOVER exists in ET2F, NO2F and PRGF, but at bits 5, 11 and 24 respectively.
			/// Each must be tested against the field that holds its own struct's flags.
			/// </summary>
			public const uint DMGRECOVER	= (1 <<  5);	//!< ダメージの回復量引き継ぎ
			public const uint STIFFKEEP		= (1 <<  6);	//!< スタン値の引き継ぎ
			public const uint STIFFENDSTAND	= (1 <<  7);	//!< スタン後の立ち設定
			public const uint _08			= (1 <<  8);	//!< -
			public const uint _09			= (1 <<  9);	//!< -
			public const uint THROWHEIGHT	= (1 << 10);	//!< つかみ高さ使用
			public const uint _11			= (1 << 11);	//!< -
			public const uint _12			= (1 << 12);	//!< -
			public const uint _13			= (1 << 13);	//!< -
			public const uint _14			= (1 << 14);	//!< -
			public const uint THROWDMGFRM	= (1 << 15);	//!< 投げダメージ系決定中か
			public const uint _16			= (1 << 16);	//!< -
			public const uint _17			= (1 << 17);	//!< -
			public const uint _18			= (1 << 18);	//!< -
			public const uint _19			= (1 << 19);	//!< -
			public const uint _20			= (1 << 20);	//!< -
			public const uint _21			= (1 << 21);	//!< -
			public const uint _22			= (1 << 22);	//!< -
			public const uint _23			= (1 << 23);	//!< -
			public const uint _24			= (1 << 24);	//!< -
			public const uint _25			= (1 << 25);	//!< -
			public const uint _26			= (1 << 26);	//!< -
			public const uint _27			= (1 << 27);	//!< -
			public const uint _28			= (1 << 28);	//!< -
			public const uint _29			= (1 << 29);	//!< -
			public const uint _30			= (1 << 30);	//!< -
			public const uint _31			= (1u << 31);	//!< -
			public const uint ANMCLEAR		= 0;//!< クリアして設定
		}

		/*!
		 @brief 持ち上げモーション系フラグ.
		 */
		public struct ETCF {
			/// <summary>
			/// ETCF's ANMCLEAR is 0 like ANMF's, so assigning it empties every ETCF bit, including
			/// REVERSAL on bit 29.
			/// </summary>
			public const uint AOMUKE	= (1 << 0);	//!< 見下ろし行為専用状態
			public const uint UTUBUSE	= (1 << 1);	//!< うつぶせ状態かどうか
			public const uint THROW		= (1 << 2);	//!< 投げ中
			public const uint TDOWN		= (1 << 3);	//!< 下投げ

			public const uint HIJUMP		= (1 <<  4);	//!< -
			public const uint FLY			= (1 <<  5);	//!< -
			public const uint _06			= (1 <<  6);	//!< -
			public const uint _07			= (1 <<  7);	//!< -
			public const uint _08			= (1 <<  8);	//!< -
			public const uint THROWCOMBO	= (1 <<  9);	//!< 投げ中にコンボ入力があったかどうか
			public const uint AERIALDMG		= (1 << 10);	//!< 空中ダメージ
			public const uint _11			= (1 << 11);	//!< -
			public const uint _12			= (1 << 12);	//!< -
			public const uint _13			= (1 << 13);	//!< -
			public const uint _14			= (1 << 14);	//!< -
			public const uint _15			= (1 << 15);	//!< -
			public const uint _16			= (1 << 16);	//!< -
			public const uint _17			= (1 << 17);	//!< -
			public const uint _18			= (1 << 18);	//!< -
			public const uint _19			= (1 << 19);	//!< -
			public const uint _20			= (1 << 20);	//!< -
			public const uint _21			= (1 << 21);	//!< -
			public const uint _22			= (1 << 22);	//!< -
			public const uint _23			= (1 << 23);	//!< -
			public const uint _24			= (1 << 24);	//!< -
			public const uint _25			= (1 << 25);	//!< -
			public const uint _26			= (1 << 26);	//!< -
			public const uint _27			= (1 << 27);	//!< -
			public const uint _28			= (1 << 28);	//!< -
			public const uint REVERSAL		= (1 << 29);	//!< リバーサル判定中
			public const uint _30			= (1 << 30);	//!< -
			public const uint _31			= (1u << 31);	//!< -
			public const uint ANMCLEAR		= 0;			//!< クリアして設定
		}

		/*!
		 @brief モーション移行用特殊フラグ 2.
		 */
		public struct NO2F {
			/// <summary>
			/// These two IK bits are both part of this struct's ANMCLEAR mask.
			/// </summary>
			public const uint IKLEG		= (1 <<  0);	//!< 足のIK計算をする
			public const uint IKFOLLOW	= (1 <<  1);	//!< bipのIKを元に足を動かす

			public const uint _02		= (1 <<  2);	//!< -
			public const uint _03		= (1 <<  3);	//!< -
			public const uint _04		= (1 <<  4);	//!< -
			public const uint _05		= (1 <<  5);	//!< -
			public const uint _06		= (1 <<  6);	//!< -
			public const uint _07		= (1 <<  7);	//!< -
			public const uint _08		= (1 <<  8);	//!< -
			public const uint TDOWNDEAD	= (1 <<  9);	//!< とっどん死確定
			public const uint _10		= (1 << 10);	//!< -
			public const uint DMGRECOVER		= (1 << 11);	//!< ダメージ引継ぎ
			public const uint _12		= (1 << 12);	//!< -
			public const uint _13		= (1 << 13);	//!< -
			public const uint _14		= (1 << 14);	//!< -
			public const uint _15		= (1 << 15);	//!< -
			public const uint _16		= (1 << 16);	//!< -
			public const uint _17		= (1 << 17);	//!< -
			public const uint _18		= (1 << 18);	//!< -
			public const uint _19		= (1 << 19);	//!< -
			public const uint _20		= (1 << 20);	//!< -
			public const uint _21		= (1 << 21);	//!< -
			public const uint _22		= (1 << 22);	//!< -
			public const uint _23		= (1 << 23);	//!< -
			public const uint _24		= (1 << 24);	//!< -
			public const uint _25		= (1 << 25);	//!< -
			public const uint _26		= (1 << 26);	//!< -
			public const uint _27		= (1 << 27);	//!< -
			public const uint _28		= (1 << 28);	//!< -
			public const uint _29		= (1 << 29);	//!< -
			/// <summary>
			/// SIT is the only named bit above 11 besides _31. It is included in ANMCLEAR, so any
			/// clear by that mask drops it along with the IK and damage-carryover bits.
			/// </summary>
			public const uint SIT		= (1 << 30);	//!< -
			public const uint _31		= (1u << 31);	//!< -
			/// <summary>
			/// The mask is bits 0, 1, 11 and 30: 1 + 2 + 2048 + 1073741824 = 1073743875
			/// (0x40000803). TDOWNDEAD on bit 9 is not included, so it survives a clear by this
			/// mask.
			/// </summary>
			public const uint ANMCLEAR	= IKFOLLOW | IKLEG | DMGRECOVER | SIT;	//!< クリアして設定
		}

		/*!
		 @brief とあるモーション移行用特殊フラグ.
		 */
		public struct NOTF {
			public const uint _00		= (1 <<  0);	//!< -
			public const uint _01		= (1 <<  1);	//!< -
			public const uint DMG		= (1 <<  2);	//!< ダメージ受付
			public const uint TDOWN		= (1 <<  3);	//!< 下投げ
			public const uint FALLDMG	= (1 <<  4);	//!< 落下ダメージ
			public const uint HIDE		= (1 <<  5);	//!< 隠れる
			public const uint _06		= (1 <<  6);	//!< -
			public const uint _07		= (1 <<  7);	//!< -
			public const uint _08		= (1 <<  8);	//!< -
			public const uint _09		= (1 <<  9);	//!< -
			public const uint _10		= (1 << 10);	//!< -
			public const uint _11		= (1 << 11);	//!< -
			public const uint _12		= (1 << 12);	//!< -
			public const uint _13		= (1 << 13);	//!< -
			public const uint ACTION	= (1 << 14);	//!< アクション
			public const uint INPUTMOVE	= (1 << 15);	//!< 操作入力による移動状態
			public const uint MOVE		= (1 << 16);	//!< 強制移動状態
			public const uint _17		= (1 << 17);	//!< -
			public const uint _18		= (1 << 18);	//!< -
			public const uint _19		= (1 << 19);	//!< -
			public const uint _20		= (1 << 20);	//!< -
			public const uint _21		= (1 << 21);	//!< -
			public const uint _22		= (1 << 22);	//!< -
			public const uint UKEMI		= (1 << 23);	//!< 受身
			public const uint _24		= (1 << 24);	//!< -
			public const uint DEFAULT	= (1 << 25);	//!< 
			public const uint _26		= (1 << 26);	//!< -
			public const uint _27		= (1 << 27);	//!< -
			public const uint GUARDFRM	= (1 << 28);	//!< ガード
			public const uint _29		= (1 << 29);	//!< -
			public const uint _30		= (1 << 30);	//!< -
			/// <summary>
			/// TAKEON takes bit 31, so it needs the unsigned literal 1u. Any mask containing it,
			/// such as ANMCLEAR, only fits in a uint.
			/// </summary>
			public const uint TAKEON	= (1u << 31);	//!< -
			/// <summary>
			/// TDOWNALL is just TDOWN (8) for now. Adding bits to it would widen every test written
			/// against TDOWNALL without touching those tests.
			/// </summary>
			public const uint TDOWNALL		= TDOWN;
			/// <summary>
			/// The mask is bits 2, 3, 14, 15, 16, 25, 28 and 31, giving 0x9201C00C. HIDE, FALLDMG,
			/// UKEMI and OPEN_CLOSE_AIM are left out and survive a clear by it.
			/// </summary>
			public const uint ANMCLEAR		= DEFAULT | DMG | TDOWN | ACTION | INPUTMOVE | MOVE | TAKEON | GUARDFRM;	//!< クリアして設定
			/// <summary>
			/// This alias takes the placeholder bit 6 (64). It is declared after ANMCLEAR and is
			/// not part of it.
			/// </summary>
			public const uint OPEN_CLOSE_AIM	= _06;	//!< 構えの開閉中
		}

		/*!
		 @brief アクション中の動作フラグ.
		 */
		public struct PRGF {
			/// <summary>
			/// PRGF values share bit positions with the other flag structs but belong to a separate
			/// field. For example, PRGF.FLOAT is bit 2 while ANMF.FLOAT is bit 5.
			/// </summary>
			public const uint DEFAULT		= (1 <<  0);	//!< デフォルトポーズ中
			public const uint ACTIVE		= (1 <<  1);	//!< 行動中
			public const uint FLOAT			= (1 <<  2);	//!< 空中位置
			public const uint TAKEON		= (1 <<  3);	//!< 持ち上げ中
			public const uint HIT			= (1 <<  4);	//!< 攻撃が当たったらこのフラグがon
			public const uint HITFRM		= (1 <<  5);	//!< 当たり判定有効中
			public const uint GHIT			= (1 <<  6);	//!< 攻撃がガードされたらこのフラグがon
			public const uint DAMAGE		= (1 <<  7);	//!< ダメージを受けたらこのフラグがon
			public const uint DMGFRM		= (1 <<  8);	//!< ダメージ判定有効中
			public const uint GUARD			= (1 <<  9);	//!< ガード状態
			public const uint _10			= (1 << 10);	//!< -
			public const uint CLOSEBIM		= (1 << 11);	//!< 接近して戦闘する種別のビーム中
			public const uint FALL			= (1 << 12);	//!< 落下中
			public const uint CROUCH		= (1 << 13);	//!< しゃがみ
			public const uint _14			= (1 << 14);	//!< -
			public const uint HOLEDBIM		= (1 << 15);	//!< ビーム拾われ中
			public const uint _16			= (1 << 16);	//!< -
			public const uint _17			= (1 << 17);	//!< -
			public const uint _18			= (1 << 18);	//!< -
			public const uint _19			= (1 << 19);	//!< -
			public const uint _20			= (1 << 20);	//!< -
			public const uint _21			= (1 << 21);	//!< -
			public const uint _22			= (1 << 22);	//!< -
			public const uint _23			= (1 << 23);	//!< -
			public const uint DMGRECOVER	= (1 << 24);	//!< ダメージ回復状態
			public const uint ANMCHGFRM		= (1 << 25);	//!< アニメ変更タイミング(フレーム)
			public const uint _26			= (1 << 26);	//!< -
			public const uint _27			= (1 << 27);	//!< -
			public const uint _28			= (1 << 28);	//!< -
			public const uint _29			= (1 << 29);	//!< -
			public const uint _30			= (1 << 30);	//!< -
			public const uint _31			= (1u << 31);	//!< -
			/// <summary>
			/// The mask is bits 4, 6, 7, 11, 13 and 15, giving 0xA8D0. ACTIVE, HITFRM, DMGFRM,
			/// GUARD and FALL stay set when it is cleared.
			/// </summary>
			public const uint ANMCLEAR		= HIT | GHIT | DAMAGE | CLOSEBIM | CROUCH | HOLEDBIM;	//!< クリアして設定
			/// <summary>
			/// GRANADE_CREATE and THROW_CANCEL alias placeholders _16 and _17. Neither is in
			/// ANMCLEAR nor in DMGNOCLEAR.
			/// </summary>
			public const uint GRANADE_CREATE	= _16;	//!< グレネード生成済み
			public const uint THROW_CANCEL		= _17;	//!< 投げキャンセル
			/// <summary>
			/// The mask is bits 2 to 8, plus 12 and 24, giving 0x10011FC. It overlaps ANMCLEAR in
			/// HIT, GHIT and DAMAGE, so those three bits belong to both masks.
			/// </summary>
			public const uint DMGNOCLEAR	= FLOAT | TAKEON | HIT | HITFRM | GHIT | DAMAGE | DMGFRM | FALL | DMGRECOVER;
		}
		/*!
		 @brief アニメの終了待ち指定.
		 */
		public enum eAnmWait {
			/// <summary>
			/// The members after NONE take the implicit values 1 to 10 (STOP = 1 to STIFFDOWN =
			/// 10). Inserting a member mid-list shifts every later value, which matters wherever
			/// these values are stored as numbers.
			/// </summary>
			NONE = 0,
			STOP,		//!< 停止しない
			MOTEND,		//!< モーションの終了
			TAKEON,		//!< 持ち上げられる
			FALL,		//!< 落下した
			ATKEND,		//!< 攻撃後の隙
			ATKHIT,		//!< 攻撃が当たった後
			STIFFDMG,	//!< スタン：ダメージ
			STIFFGUARD,	//!< スタン：ガード
			STIFFUKEMI,	//!< スタン：受け身
			STIFFDOWN,	//!< スタン：ダウン
		}

		/// @brief 武器に当たり判定が付与するタイプ.
		public enum eAvtType {
			NONE = 0,	//!< 付与なし.ヌンチャクなどの場合.
			SMALL,		//!< 小型.小刀タイプ.
			MIDDLE,		//!< 中型.主に標準装備.
			LARGE,		//!< 大型.大剣タイプ.
		}

		/// @brief ゲンダー.
		/// 性別.
		public enum eGender {
			/// <summary>
			/// BOTH is 2, a third value and not a bit combination. MALE | FEMALE is 0 | 1 = 1,
			/// which is FEMALE, not BOTH.
			/// </summary>
			MALE = 0,	//!< 男.
			FEMALE,		//!< 女.
			BOTH,		//!< 共用.
		}

		/*!
		 @brief 接地エフェクトの種別.
		 */
		public enum eGroundEftType {
			RUN_DUST,		//!< ダッシュ時の塵
			TAKEON_DUST_S,	//!< 着地時の塵(小)
			TAKEON_DUST_L,	//!< 着地時の塵(大)
		}

		/// @brief IK計算のタイプ.
		public enum eIKType {
			/// <summary>
			/// ALL's value 3 equals GROUND | LOOKAT (1 | 2). The enum has no Flags attribute,
			/// though, so its members are distinct values.
			/// </summary>
			NONE = 0,	//!< IKを使わない.
			GROUND,		//!< 接地するIK計算.
			LOOKAT,		//!< 見るのIK計算.
			ALL,		//!< GROUND+LOOKATのIK.
		}

		/// @brief パーツ定数.
		/// 装備パーツの定数.
		public enum ePart {
			/// <summary>
			/// INVALID lies below NON, so a loop starting at NON never meets it. HAR to ACC take
			/// the values 1 to 5.
			/// </summary>
			INVALID = -1,
			NON = 0,	//!< なし
			HAR,		//!< ハーネス.
			FAC,		//!< 頭部.
			TOP,		//!< 上半身.
			BTM,		//!< 下半身.
			ACC,
		}

		/// @brief 行動の強制キャンセル種別.
		/// スタン行動の種別.
		public enum eSTIFF {
			/// <summary>
			/// MAX is 5, one past NONE, so it equals the number of members before it. It can size
			/// an array indexed by eSTIFF.
			/// </summary>
			DMG = 0,		//!< ダメージ受け
			GUARD,			//!< ガード(ダメージ受けと同じ)
			UKEMI,			//!< 受身
			DOWN,			//!< ダウン
			NONE,			//!< なし
			MAX,
		}

		/*!
		 @brief 持ち上げ状態が変わるタイミング.
		 モーション内でフレームや判定の時間を設定しなくても中でやっちゃう.
		 */
		public enum eTAKEON {
			/// <summary>
			/// The negative members are markers, while the positive ones carry a direct number.
			/// Code must tell the two apart by sign, not by name.
			/// </summary>
			DEFAULT = -1,			//!< ANMICの値になる.
			NONE	= -2,			//!< 何も変更しなので途中で何か設定した場合はそのまま使うの場合向け.
			FLOATOFF = -3,			//!< 空中補正を切る.
			DISABLE = -4,			//!< 常時持ち上げ状態禁止.
			DEAD_DEFAULT = 13,	//!< 浮きからの着地はダウン(AnimBase.eANIMNO.DAMAGE_CMN_UKI_DOWN).
			FALL = 4,			//!< 落下からの着地(AnimBase.eANIMNO.TAKEON).
			/// <summary>
			/// NUTCRACKER equals NONE, so both are -2 and compare equal. ToString on that value may
			/// return either name, and a switch cannot have case labels for both.
			/// </summary>
			NUTCRACKER = NONE,						//!< 回避中の着地は遷移しない.
		}
	}
}
