/*
 * Holds four pairs of a distance in meters and an attack power in percent; nothing here orders or
 * checks the four ranges.
 */
using UnityEngine;

namespace App {
    public class PerRAttackParam : LocalParamBase {

        public float rangeR1;        //カウント範囲１（単位：メートル）
        public float powerR1;        //攻撃力１（単位：％）
        public float rangeR2;        //カウント範囲２（単位：メートル）
        public float powerR2;        //攻撃力２（単位：％）
        public float rangeR3;        //カウント範囲３（単位：メートル）
        public float powerR3;        //攻撃力３（単位：％）
        public float rangeR4;        //カウント範囲４（単位：メートル）
        public float powerR4;        //攻撃力４（単位：％）
    }
}
