/*
 * Holds battle tuning values as plain public fields on a LocalParamBase: respawn and invincibility
 * timers in seconds, fall, radar and indicator distances in meters, life and stamina percentages,
 * penalty and indicator thresholds, gravity gimmick multipliers and reward point amounts. Fields
 * with an initializer carry that value until assigned; the rest start at 0, or null for the two
 * arrays. The class converts nothing itself, so the units in the comments are for whoever reads
 * the fields.
 */
using UnityEngine;

namespace App {
    public class BattleParam : LocalParamBase {

        public float awakeNDamageTime;            //リスポーン後無敵時間（単位：秒）
        public float fallDmgMinLength;            //落下ダメージ発生下限（単位：メートル）
        public float fallDmgPerLengthDmg;         //継続落下時の1mあたりのダメージ（単位：％）
        public float findIndicationRange;         //インジケーター発生距離（単位：メートル）
        public float findLadarRange;              //レーダー発生距離（単位：メートル）
        public float resurrectionLife;            //体力復地時の復地体力(HPがゼロの時のみ)（単位：％）
        public float respawnWaitTime;             //リスポーン時の復帰までの待ち時間（単位：秒）
        public float respawnRecoverStamina;       //リスポーン時の復帰時のスタミナ（単位：％）
        public float statusInitLife;              //初期化時HP（単位：％）
        public float statusInitStamina;           //初期化時スタミナ（単位：％）
        /// <summary>
        /// raderDetectTime and raderDetectMatTime have counterparts prefixed inverse for the
        /// see-through case; the two pairs are separate fields with no link between them in code.
        /// </summary>
        public float raderDetectTime;             //レーダー検知時間（単位：秒）
        public float raderDetectMatTime;          //レーダー検知マテリアル変更時間（単位：秒）
        public float inverseRaderDetectTime;      //レーダー検知時間（透視）（単位：秒）
        public float inverseRaderDetectMatTime;   //レーダー検知マテリアル変更時間（透視）（単位：秒）
        public float lifeTimeByRec = 10f;         //ライフタイム時体力回復効果時間[秒]
        public float lifeRecover = 1f;            //ライフタイム時体力回復効果量1秒あたりの量[％]/10.0f
        public float lifeRecoverRatio = 1f;       //ライフタイム時体力回復効果倍率
        public float lifeMoveByRecover = 1f;      //ライフタイム中activeCount回復移動量[mm]/10.0f
        public float lifeMoveRecoverRatio = 1f;   //ライフタイム中activeCount回復移動量倍率
        /// <summary>
        /// The stored value is a tenth of the real rate, so the default 1f stands for 10 %/sec,
        /// just as 3.0f stands for 30 %/sec.
        /// </summary>
        public float staminaRecoverFirst = 1f;    //スタミナ回復の初速度（3.0f -> 30[%/sec]）
        public float staminaRecoverAccl = 1f;     //スタミナ回復の1秒あたりの加速度（3.0f -> 30[%/sec^2]）
        public float staminaMoveRecoverFirst = 0.5f;    //移動スタミナ回復の初速度(0.5f -> 5[%/sec])
        public float staminaMoveRecoverAccl = 0.5f; //移動スタミナ回復の1秒あたりの加速度(0.5f -> 5[%/sec2])
        public float emptyRecoverPer = 25f;       //空の時の体力回復割合（単位：％）
        public float escapeNDmgDelay;             //脱出し無敵解除までのディレイ）
        public float escapeNDmgTime;              //脱出し無敵時間）
        public float hideCancelTime;              //隠遁解除可能までの時間（単位：秒）
        public float hideTime;                    //隠遁時間（単位：秒）
        public float concentrateTime;             //集中時間（単位：秒）

        //ペナルティレンジ
        public float penaltyLv1Per = 0.35f;       //ペナルティレンジ１(単位：％)
        /// <summary>
        /// All four penalty levels default to the same range 0.35 and the same rate 3, so they only
        /// differ once other values are assigned.
        /// </summary>
        public float penaltyLv1RecRate = 3f;      //回復レート１(単位：％)
        public float penaltyLv2Per = 0.35f;       //ペナルティレンジ２(単位：％)
        public float penaltyLv2RecRate = 3f;      //回復レート２(単位：％)
        public float penaltyLv3Per = 0.35f;       //ペナルティレンジ３(単位：％)
        public float penaltyLv3RecRate = 3f;      //回復レート３(単位：％)
        public float penaltyLv4Per = 0.35f;       //ペナルティレンジ４(単位：％)
        public float penaltyLv4RecRate = 3f;      //回復レート４(単位：％)

        //インジケーターの段階的閾値上限
        public float indicationLv1Th;             //インジケーターレベル１
        /// <summary>
        /// indicationLv1Th has no initializer and stays 0, so with defaults the four upper bounds
        /// run 0, 20, 30, 40.
        /// </summary>
        public float indicationLv2Th = 20f;       //インジケーターレベル２
        public float indicationLv3Th = 30f;       //インジケーターレベル３
        public float indicationLv4Th = 40f;       //インジケーターレベル４

        //インジケーターの値が1秒あたりカットされる数
        public float indicationRecover = 1f;      //1秒何ずつ減るか

        //重力
        public float gravityMoveSpeed = 1f;       //重力ギミックが掛かっている際の移動速度倍率
        public float gravityThrowPower = 1f;      //重力ギミックが掛かっている際の投擲時の飛距離倍率

        //リワード
        public int winPointSingle;
        public int winPointTeam;

        //クリエイターデータ用
        public int cdataGaugeMax;

        //被撃破時相手に付与するサポートポイント
        public int[] damageNum;       //被撃破回数
        /// <summary>
        /// damageNum and damagePoint are separate arrays under one heading; nothing here checks
        /// that their lengths match, and both stay null until assigned.
        /// </summary>
        public int[] damagePoint;     //付与ポイント

        //物資投下地に入って獲得するポイント
        public int reliefgoodsLargePoint;
        public int reliefgoodsMediumPoint;
        public int reliefgoodsLargeChip;
        public int reliefgoodsMediumChip;

        //索敵で獲得できるポイント
        public int raderDetectPoint;

        //ポーチ入手によって獲得するポイント
        public int getPouchPoint;
        public int getItemPoint;

        /** 投擲スキルを使って敵を別チームボックスアイテムにした際のポイント */
        public int spotSuccessPoint;
    }


}
