/*
 * Describes one bullet record: raw columns for its type, attribute, range, target point, timers,
 * motion and spawning, plus typed views of some of them. The enum properties parse bimType, spType
 * and targetPointType through a Utility helper, and FRangeType turns rangeType into a uint value
 * using the BimDefine.RANGEF type, each with its own cache field and init flag.
 */
using UnityEngine;

namespace App {
    public class BimParam : LocalParamBase {

        public string bimName;          //弾の名前
        public int bimLevel;            //弾の強さレベル
        public string bimType;          //弾の種類

        /// <summary>
        /// spType defaults to the string NONE, so ESpType parses NONE whenever the field is not
        /// assigned.
        /// </summary>
        public string spType = "NONE";            //弾の属性

        public string rangeType;        //範囲種別
        public string attackParam;      //攻撃力一定
        public string perRangeAtkId;    //範囲別攻撃力
        public string uiSpriteName;     //アイコン画像
        public string cartridgeSpriteName;  //カートリッジ画像名
        public string modelName;        //モデル名
        public int partsNo;             //キャラクタースキルのパーツNo
        public string targetPointType;  //ターゲットポイント種別
        public bool isTouchExecute;     //接触で実行するかどうか
        public float timerCount;        //タイマーカウント
        public bool countStartOnGround; //着地後カウントダウンを開始するかどうか
        public float triggerRange;      //トリガー範囲
        public float maxLife;           //弾の最大ライフ
        public float speed;             //初期速度
        public float accel;             //加速度
        public bool isThrow;            //投擲かどうか
        public string powerUpBimId;     //溜め動作に使用する弾ID
        public int needCreateItemNum;   //必要生成アイテム数
        public float needCreateTime;    //次弾発射に必要な時間
        public int createNum;           //生成数
        public string reqSE;            //弾を発射した時に鳴らすSE
        public bool isLifeEndExplode;   //寿命到達時に爆発させるか

        public bool isCountStartOnCharacter;        //キャラ接触でタイマー起動を開始するか
        public float lockonRange;                   //ターゲット検知範囲
        public float lockonTime;                    //ロックオン速度

        // イベント『カートフェスタ 2nd anniversary』用寸法調整
        public float modelScaleRate = 1f;

        /// <summary>
        /// Each init flag is declared after its property; declaration order makes no difference
        /// here, and every flag starts false.
        /// </summary>
        private BimDefine.eBimType m_EBimType;
        public BimDefine.eBimType EBimType
        {
            get
            {
                return Utility.GetEnumParse(this.bimType, ref this.m_EBimType, ref this.m_EBimTypeInit);
            }
        }
        private bool m_EBimTypeInit = false;

        private BimDefine.eSpType m_ESpType;
        public BimDefine.eSpType ESpType
        {
            get
            {
                return Utility.GetEnumParse(this.spType, ref this.m_ESpType, ref this.m_ESpTypeInit);
            }
        }
        private bool m_ESpTypeInit = false;

        private uint m_FRangeType;
        public uint FRangeType
        {
            get
            {
                // Unlike the enum properties, this one hands the helper typeof(BimDefine.RANGEF)
                // and a uint cache, so the range type comes back as a flag value rather than an
                // enum.
                return Utility.GetFlagFromStr(this.rangeType, typeof(BimDefine.RANGEF), ref this.m_FRangeType, ref this.m_FRangeTypeInit);
            }
        }
        private bool m_FRangeTypeInit = false;

        private BimDefine.eTargetPointType m_ETargetPointType;
        public BimDefine.eTargetPointType ETargetPointType
        {
            get
            {
                return Utility.GetEnumParse(this.targetPointType, ref this.m_ETargetPointType, ref this.m_ETargetPointTypeInit);
            }
        }
        private bool m_ETargetPointTypeInit = false;
    }
}
