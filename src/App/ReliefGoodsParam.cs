using UnityEngine;

namespace App {
    /// <summary>支援物資.</summary>
    public class ReliefGoodsParam : LocalParamBase {

        /// <summary>支援物資：出現間隔（単位：秒）</summary>
        public float startTime;
        /// <summary>支援物資：落下時間（単位：秒）</summary>
        public float fallTime;
        /// <summary>支援物資：種別</summary>
        public int type;
        /// <summary>支援物資：回復アイテムID</summary>
        public string contentId;
        /// <summary>体力回復量[ｍｓ]</summary>
        public float convertLife;
        /// <summary>変換に必要な時間[秒]</summary>
        public float convertNeedTime;
        /// <summary>変換に必要なポイント</summary>
        public int convertNeedPoint;
        /// <summary>変換時に手に入るチップ数</summary>
        public int convertGetChip;
    }
}
