using UnityEngine;

namespace App
{
    /// <summary>
    /// Check timing, condition categories and comparison operators for awards, parsed by name from
    /// master data.
    /// </summary>
    public class AwardDefine
    {
        // 判定のタイミング
        public enum CheckType
        {
            /// <summary>
            /// Checked by UpdatePreBattle; UpdateAll covers it as well.
            /// </summary>
            PREBATTLE = 0,          // BattleState終了前
            IMMEDIATE,              // 上記に加えて、取得時

            /// <summary>
            /// Checked only by UpdateAll, which marks completion without queuing or announcing.
            /// </summary>
            FINISH,                 // 以下はバトルが終わるまで判定されない
        }

        // チェック条件項目
        public enum CondCategory
        {
            /// <summary>
            /// Zero is what a failed parse produces, so NONE marks an unknown or empty category and
            /// that condition is dropped.
            /// </summary>
            NONE = 0,

            USED_LIFE,              // 使用したライフ
            USED_STAMINA,           // 使用したスタミナ
            USED_BIM,               // 使用したビーコン
            GET_GOODS,              // 宝箱
            COMBINE,                // 合体回数
            TOTAL_HIDE_TIME,        // 総隠れ時間
            TOTAL_MOVE_DISTANCE,    // 総移動距離
            TOTAL_ADD_DMG,          // 総与えたダメージ
            KILL_COUNT,             // 倒した人数
            DEATH_COUNT,            // 倒された回数
            RESPAWN_COUNT,          // リスポーン回数
            USED_ACT_SKL_COUNT,     // アクティブスキル回数
            USED_RADAR_COUNT,       // プレイヤー認識能力使用回数
            GET_ITEM,               // アイテム取得回数
            GET_PW_ITEM,            // 性能強化アイテム取得回数
            GET_CTG_ITEM,           // カテゴリ系アイテム取得回数
            GET_POUCH,              // ポーチ獲得回数
            GET_GOODS_S,            // 宝箱（S級）獲得回数
            GET_GOODS_L,            // 宝箱（L級）獲得回数
            LCHIP_CONV,             // Lチップ回収回数
            COMB_CRACKER,           // クラッカー生成回数
            COMB_TIMER,             // 地雷生成回数
            COMB_FLAME,             // 炎生成回数
            COMB_HOMING,            // ホーミング生成回数
            COMB_FIXING,            // 固定生成回数
            CREATE_LV3,             // Lv3を作った回数
            FIND_RADAR,             // プレイヤー認識能力を取得した回数
            KILLED_REACH,           // 追い込みのキルカウント
            KILLED_GOODS_GET,       // 宝箱獲得キルカウント
            TOTAL_1ST_TIME,         // 総１位取得時間(秒）
            GET_CDATA,              // 強化チップ取得回数
            RANK_TOP,               // 1位（サドンデス基準）
            RANK_HIGHER,            // 上位（サドンデス基準）
            QUARTER_CARD,           // 規制解除カード使用回数取得
            CP_BONUS,               // 協力ポイント取得ボーナス
        }

        // 条件演算子
        public enum CondOpeType
        {
            /// <summary>
            /// Conditions with an operator that parses to NONE are dropped when the list is built.
            /// </summary>
            NONE = 0,

            /// <summary>
            /// With float statistics every operator tolerates a 0.0001 difference, so GREATER also
            /// passes on equal values.
            /// </summary>
            GREATER,                      // より大きい
            G_EQUAL,                // 以上
            LESS,                   // より小さい
            L_EQUAL,                // 以下
            EQUAL,                  // と等しい
            NOT_EQUAL,              // と等しくない
        }
    }
}
