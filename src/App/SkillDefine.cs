/*
 * Holds the shared skill definitions: a per-category skill count table, helpers that build and
 * parse a level-suffixed skill index string, the enums for skill type, condition, comparison
 * operator, trigger, effect parameter and category, and two sets of uint bit-flag constants.
 * GetSkillFullIdx and GetSkillLv are a round trip: the first joins a base index and a two-digit
 * level with a dash, and the second splits on the dash and parses the level back.
 * BIM_SKILL_CATEGORY_NUM reads SKILL_CATEGORY_NUM through eSkillCategory values cast to int, so
 * the array order must follow the enum order. In EFTF and SKLF each constant is one distinct bit,
 * so several can be OR-ed into one uint mask.
 */
using UnityEngine;
using System;

namespace App
{
    /// <summary>
    /// スキル定義
    /// </summary>
    public static class SkillDefine
    {
        /// <summary>スキルカテゴリの数</summary>
        public static readonly int[] SKILL_CATEGORY_NUM = new int[]
        {
            6,  // VIT
			6,  // AGI
			6,  // DEX
			0,  // BIM(使用しない)
			7,  // SP
			3,	// クラッカー
			4,  // タイマー
			6,  // ホーミング
			3,  // フレイム
			4	// フィクシング
		};

        /// <summary>
        /// スキルIdxを生成
        /// </summary>
        /// <param name="baseIdx">スキルベースIdx</param>
        /// <param name="level">スキルレベル</param>
        /// <returns>スキルIdx</returns>
        public static string GetSkillFullIdx(string baseIdx, int level)
        {
            // The D2 format pads the level to at least two digits: baseIdx "A1" with level 3 gives
            // "A1-03", and level 12 gives "A1-12". A level of 100 or more keeps all its digits
            // ("A1-100"), and GetSkillLv still parses that back.
            return string.Format("{0}-{1:D2}", baseIdx, level);
        }

        /// <summary>
        /// スキルIdxからスキルレベルを取得
        /// </summary>
        /// <param name="skillIdxFull">スキルレベル込のスキルIdx</param>
        /// <returns>スキルレベル</returns>
        public static int GetSkillLv(string skillIdxFull)
        {
            // The string is split at every dash and only the second piece is read, so a base index
            // must not itself contain a dash. For example, "X-Y-05" would pass "Y" to int.Parse. A
            // null argument throws here, before any of the checks below.
            var work = skillIdxFull.Split('-');
            if (work == null) return 1;
            // A string with no dash, such as "A1", splits into a single piece and is treated as
            // level 1 rather than failing.
            if (work.Length < 2) return 1;
            // Leading zeros are accepted, so "A1-05" returns 5. A non-numeric or empty second
            // piece makes int.Parse throw a FormatException.
            return int.Parse(work[1]);
        }

        /// <summary>
        /// BIMスキル全カテゴリ数
        /// </summary>
        public static int BIM_SKILL_CATEGORY_NUM
        {
            // The sum is recomputed on every read from the current contents of SKILL_CATEGORY_NUM,
            // since the array elements are writable even though the field is readonly.
            get
            {
                // Adds the five BIM-type category counts at indices 5 to 9. With the table as
                // shown this is 3 + 4 + 6 + 3 + 4 = 20. The BIM entry at index 3 (value 0) and the
                // VIT, AGI, DEX and SP entries are not included.
                int sum = 0;
                sum += SKILL_CATEGORY_NUM[(int)eSkillCategory.CRACKER];
                sum += SKILL_CATEGORY_NUM[(int)eSkillCategory.TIMER];
                sum += SKILL_CATEGORY_NUM[(int)eSkillCategory.HOMING];
                sum += SKILL_CATEGORY_NUM[(int)eSkillCategory.FLAME];
                sum += SKILL_CATEGORY_NUM[(int)eSkillCategory.FIXING];
                return sum;
            }
        }

        /// <summary>
        /// スキルの種別
        /// </summary>
        public enum SkillType
        {
            Active, CPassive, LPassive, Bim
        }

        /// <summary>
        /// スキル条件
        /// </summary>
        public enum CondCategory
        {
            NONE,
            ELAPSED_TIME_RATE,              //経過時間率
            TIME_COUNT,                     //TIME_COUNT回毎
            REMAIN_LIFE_RATE,               //残LIFE率
            CDATA,                          //取得CCDATA 量
            CDATA_RATE,                     //取得CCDATA 量(割合)
            LCHIP,                          //取得LED統合データ量
            LCHIP_RATE,                     //取得LED統合データ量(割合)
            REMAIN_STAMINA_RATE,            //残HP率
            USED_LIFE,                      //使用LIFE量
            USED_STAMINA,                   //使用スタミナ量
            REMAIN_BIM,                     //BIM数
            TOTAL_REMAIN_BIM,               //BIM数合計
            USED_BIM,                       //BIM使用
            GET_GOODS,                      //獲得品フラグ
            COMBINE,                        //LED統合フラグ
            TOTAL_HIDE_TIME,                //ハイドモード時間合計
            HIDE_TIME,                      //ハイドモード時間
            TOTAL_MOVE_DISTANCE,            //歩いた距離の合計
            TOTAL_ADD_DMG,                  //攻撃でHPを与えた量
            KILL_COUNT,                     //撃破された人数
            RESPAWN_COUNT,                  //リスポーン回数
            FIND_RADAR_COUNT,               //ステルス状態のプレイヤーの位置をレーダー
                                            //で特定して検知した回数
            USED_ACT_SKL_COUNT,             //アクティブスキルの使用回数
            USED_RADAR_COUNT,               //レーダー使用回数
        }

        /// <summary>
        /// スキル条件のオペレータ
        /// </summary>
        public enum CondOpeType
        {
            /// <summary>
            /// NONE is 0, so an unassigned or default CondOpeType means no comparison operator.
            /// </summary>
            NONE,
            GREATER,                        // >     より大きい
            G_EQUAL,                        // >=    より大きいか等しい
            LESS,                           // <     より小さい
            L_EQUAL,                        // <=    より小さいか等しい
            EQUAL,                          // =     等しい
            NOT_EQUAL,                      // !=    等しくない
        }

        /// <summary>
        /// アクティブスキル・パッシブスキルトリガー種別
        /// </summary>
        public enum Trigger
        {
            /// <summary>
            /// Members have implicit values counted from NONE = 0 in declared order. Each start
            /// trigger sits just before its matching end trigger, for example ON_GOODS_START (9)
            /// and ON_GOODS_END (10).
            /// </summary>
            NONE,
            ON_CONCENTRATION,               // 集中状態
            ON_FIND_RADAR,                  // レーダーに感知
            ON_GET_MATERIAL,                // 獲得品の確保
            ON_THROW_BIM,                   // BIM投擲
            ON_USE_RADAR,                   // レーダー使用
            ON_MOVE,                        // 移動状態
            ON_CROUCH,                      // しゃがみ状態
            ON_CLIMB,                       // 岩登り状態
            ON_GOODS_START,                 // 開始(品物を獲得)
            ON_GOODS_END,                   // 終了
            ON_COMBINE_START,               // 開始(LED合成)
            ON_COMBINE_END,                 // 終了
            ON_HIDE_MODE,                   // 開始(ハイドモード)
            ON_HIDE_MODE_END,               // 終了
            ON_USE_ACTIVE_SKILL,            // アクティブスキル使用
            ON_DIE,                         // 死亡
            ON_CONCENTRATE_MODE,            // 開始(集中モード)
            ON_RESPAWN,                     // リスポーン
        }

        // 効果タイプ
        public enum EftPrmCategory
        {
            /// <summary>
            /// Values are implicit and sequential, so inserting a member shifts the int value of
            /// every later member wherever these are converted to or from numbers.
            /// </summary>
            NONE,
            LIFE_MAX,       // LIFE(最大)
            LIFE_RECOVER_RATE,  // LIFE復帰割合
            LIFE,            // LIFE量
            LIFE_RATE,       // LIFE減少率
            STAMINA_MAX,     // スタミナ(最大)
            STAMINA_USE_RATE,// スタミナ使用率
            STAMINA_RECOVER_RATE,  // スタミナ回復率
            STAMINA,         // スタミナ量
            STAMINA_RATE,    // スタミナ減少率
            MOVE_DASH_RATE,  // ダッシュ時 DS比率
            MOVE_RATE,   // 移動時 DS比率
            MOVE_TIRED_RATE, // 疲労時 DS比率
            MOVE_AIM_RATE,   // AIM時 DS比率
            MOVE_CROUCH_RATE,// しゃがみ時 DS比率
            MOVE_CLIMB_TIME_RATE,// 岩登り時 完了判定時間比率
            THROW_MAX_RATE,  // BIM 投擲回数比率
            THROW_SPD_RATE,  // BIM 投擲初期速度比率
            THROW_INTERVAL_RATE,// BIM 投擲間隔比率
            THROW_STAMINA_RATE,// BIM 投擲回数ぶんのスタミナ量比率
            DEFENCE,         // 被ダメージ時 ダメージ値比率
            COMBINE_RATE,    // LED統合時 LED統合データ獲得比率
            GET_GOOGD_RATE,   // 獲得品 獲得データ比率
            INDICATE_REC_RATE,// 指示受信 スタミナ量比率
            RADAR_RANGE_RATE,// レーダー 索敵範囲比率
            RADAR_CATCH_RATE,// レーダー 追跡範囲比率
            RADAR_DETECT_RATE,// レーダー 検知速度比率
            RADAR_STAMINA_RATE,// レーダー 使用時スタミナ消費量比率
            S_RADAR, // 簡易レーダー 使用可/不可
            POUCH_MAX, // 収容カード数(最大) 増加値
            /// <summary>
            /// This name also exists in CondCategory, but with a different value:
            /// EftPrmCategory.CDATA is 30 while CondCategory.CDATA is 4. The two enums cannot be
            /// cast into each other by name.
            /// </summary>
            CDATA,          //  取得可能CDATA量
            CDATA_RATE,     //  取得可能CDATA量(割合)
            CDATA_GET_RATE, //  CDATA量獲得上昇率
            LCHIP_CONV_TIME_RATE,   //  LED合成時間減少率
            LCHIP_CONV_PER_PT_RATE, //  LED合成時間1ptあたり獲得LED統合データ量上昇率
            BIM_RESIST,         // 各種BIM属性耐性(%)
            BIM_TIMER_RESIST,   // タイマー耐性(%)
            BIM_CRACKER_RESIST, // クラッカー耐性(%)
            BIM_FLAME_RESIST,   // フレイム耐性(%)
            BIM_HOMING_RESIST,  // ホーミング耐性(%)
            BIM_FIXING_RESIST,  // フィクシング耐性(%)
            BIM_TIMER_THROW_RATE,// タイマー投擲時間短縮(%)
            BIM_CRACKER_THROW_RATE,//クラッカー投擲時間短縮
            BIM_FLAME_THROW_RATE,//フレイム投擲時間短縮
            ESCAPE_TYPE,    // 逃走能力効果
            RESPAWN_TIME_RATE, // リスポーン時間短縮(%)
            HIDE_TIME_RATE, // ハイドモード時間増加率
            HIDE_CANCEL_TIME_RATE, // 攻撃時間ハイドモード解除猶予時間増加率
            CONCENTRATE_TIME_RATE, // 集中時間増加率
            STEALTH,        // 光学迷彩付与
            DISCOVER,       // 輪郭明示付与
            CONCENTRATE,    // 集中付与
            INVERSE_DETECT, // 逆探知付与
            JUMP_STAMINA_RATE,  //  ジャンプ時スタミナ減少率
            FALL_DMG_RATE,  //  落下被ダメ減少率
            BIM_DMG_RATE,   //  被BIMダメ減少率
            DISCOVER_RANGE_RATE,    //  集中リティクル範囲拡大率
            NO_DMG,         // 自動回復付与
            PERCEPTION_LV,  // 覗き見取得レベル
            JAMMING,        //  非暗号化機能付与
            FLUSH,          //  通知機能付与
            GRAVITY,        //  簡易重力検知機能付与
            BIM_ATTACKP_RANGE,//  BIMアタックポイント 取得範囲
            BIM_ATTACKP_POWER,//  BIMアタックポイント リソース生成量
            BIM_ATTACK_POWER,//  BIM攻撃力
            BIM_LIFEMAX,//  BIM戦闘力総和算出のLIFE(最大)
            BIM_SPEED,  //  BIM移動速度
            BIM_LOCKON, //  BIMターゲットロックオン可能範囲
            BIM_ATTACK_DMGMOVE,//  BIM攻撃時ダメージ移動量
            BIM_ATTACK_DURATION,//BIM攻撃維持時間
            BIM_TRIGGER_RANGE,//BIM起動範囲
        }

        /// <summary>
        /// Starting NONE at -1 makes VIT equal to 0, so each real category's int value is its index
        /// into SKILL_CATEGORY_NUM.
        /// </summary>
        public enum eSkillCategory
        {
            /// <summary>
            /// Casting NONE to int gives -1, so using it to index SKILL_CATEGORY_NUM throws
            /// IndexOutOfRangeException.
            /// </summary>
            NONE = -1,
            VIT,			// 【剛腕】能力
            AGI,			// 【俊足】能力
            DEX,			// 【巧手】能力
            /// <summary>
            /// BIM has value 3, and its table entry is 0. BIM_SKILL_CATEGORY_NUM instead sums the
            /// five categories that follow SP.
            /// </summary>
            BIM,
            SP,             // スペシャル
            CRACKER,		// 【クラッカー】アサルトカテゴリスキル
            TIMER,			// 【タイマー】サポートカテゴリスキル
            HOMING,			// 【ホーミング】パーセプションカテゴリスキル
            FLAME,			// 【フレイム】ストライカーカテゴリスキル
            FIXING,			// 【フィクシング】バリスタカテゴリスキル
            /// <summary>
            /// NUM evaluates to 10, which equals the number of entries in SKILL_CATEGORY_NUM. It
            /// can therefore serve as the loop bound over real categories.
            /// </summary>
            NUM,			// スキルカテゴリの数
        }

        //  スキルの効果の発動フラグ
        public struct EFTF
        {
            /// <summary>
            /// Bits 0 to 24 are the numbered flags _00 to _24, and bits 25 to 31 are the named
            /// flags below, so all 32 bits of the uint are assigned.
            /// </summary>
            public const uint _00 = 1u << 0;
            public const uint _01 = 1u << 1;
            public const uint _02 = 1u << 2;
            public const uint _03 = 1u << 3;
            public const uint _04 = 1u << 4;
            public const uint _05 = 1u << 5;
            public const uint _06 = 1u << 6;
            public const uint _07 = 1u << 7;
            public const uint _08 = 1u << 8;
            public const uint _09 = 1u << 9;
            public const uint _10 = 1u << 10;
            public const uint _11 = 1u << 11;
            public const uint _12 = 1u << 12;
            public const uint _13 = 1u << 13;
            public const uint _14 = 1u << 14;
            public const uint _15 = 1u << 15;
            public const uint _16 = 1u << 16;
            public const uint _17 = 1u << 17;
            public const uint _18 = 1u << 18;
            public const uint _19 = 1u << 19;
            public const uint _20 = 1u << 20;
            public const uint _21 = 1u << 21;
            public const uint _22 = 1u << 22;
            public const uint _23 = 1u << 23;
            public const uint _24 = 1u << 24;

            //  状態異常受容可
            public const uint JAMMING_RECEIVE = 1u << 25;
            public const uint FLUSH_RECEIVE = 1u << 26;
            /// <summary>
            /// EFTF.GRAVITY is bit 27 (0x08000000), while SKLF.GRAVITY is bit 7 (0x80). Masks built
            /// from one struct must be tested only with that struct's constants.
            /// </summary>
            public const uint GRAVITY = 1u << 27;
            public const uint GRAVITY_RECEIVE = 1u << 28;
            public const uint POSITIVE = 1u << 29;
            public const uint NEGATIVE = 1u << 30;
            /// <summary>
            /// Bit 31 is 0x80000000, which fits only because the constant is uint. The same value
            /// as an int would be negative.
            /// </summary>
            public const uint BARRIER = 1u << 31;
        }

        // スキルの内容
        public struct SKLF
        {
            /// <summary>
            /// Bits 0 to 10 carry names, and bits 11 to 31 are the numbered constants _11 to _31.
            /// </summary>
            public const uint STEALTH = 1u << 0;
            public const uint DISCOVER = 1u << 1;
            public const uint NO_DMG = 1u << 2;
            public const uint CONCENTRATE = 1u << 3;
            public const uint INVERSE_DETECT = 1u << 4;
            public const uint JAMMING = 1u << 5;
            public const uint FLUSH = 1u << 6;
            public const uint GRAVITY = 1u << 7;
            /// <summary>
            /// Here JAMMING_RECEIVE is bit 8 (0x100), whereas EFTF.JAMMING_RECEIVE is bit 25. Flags
            /// with the same name are not interchangeable between the two structs.
            /// </summary>
            public const uint JAMMING_RECEIVE = 1u << 8;
            public const uint FLUSH_RECEIVE = 1u << 9;
            public const uint GRAVITY_RECEIVE = 1u << 10;
            public const uint _11 = 1u << 11;
            public const uint _12 = 1u << 12;
            public const uint _13 = 1u << 13;
            public const uint _14 = 1u << 14;
            public const uint _15 = 1u << 15;
            public const uint _16 = 1u << 16;
            public const uint _17 = 1u << 17;
            public const uint _18 = 1u << 18;
            public const uint _19 = 1u << 19;
            public const uint _20 = 1u << 20;
            public const uint _21 = 1u << 21;
            public const uint _22 = 1u << 22;
            public const uint _23 = 1u << 23;
            public const uint _24 = 1u << 24;
            public const uint _25 = 1u << 25;
            public const uint _26 = 1u << 26;
            public const uint _27 = 1u << 27;
            public const uint _28 = 1u << 28;
            public const uint _29 = 1u << 29;
            public const uint _30 = 1u << 30;
            /// <summary>
            /// This is the highest bit a uint has. In C#, shifting 1u by 32 would wrap to 1u
            /// because the shift count is masked to five bits, so no further flag can be added this
            /// way.
            /// </summary>
            public const uint _31 = 1u << 31;
        }
    }
}
