/*
 * Describes a stamina action: how stamina is consumed, how much, and the indicator decay rate,
 * with the consume type parsed into eType on first read.
 */
using UnityEngine;
using System;

namespace App {
    public class StaminaActionParam : LocalParamBase
    {
        public String consumeType;       // 消費種別
        public float consumeVal;         // 消費量
        public float indicationVal;      // インジケータ減衰速度

        /// 消費種別
        public enum eType
        {
            none,
            keep_consume,        /// 消費を無視した行動
            fix_consume,         /// 消費量が決まっている行動
        }

        private eType m_EConsumeType;
        private bool m_EConsumeTypeInit = false;
        public eType EConsumeType
        {
            get
            {
                // Parsing happens once; after the flag is set, later changes to consumeType are
                // not picked up. A null or empty consumeType skips parsing and caches none.
                if (!m_EConsumeTypeInit)
                {
                    eType type = eType.none;
                    if (!string.IsNullOrEmpty(consumeType))
                    {
                        Utility.TryParse<eType>(consumeType, out type);
                    }
                    m_EConsumeType = type;
                    m_EConsumeTypeInit = true;
                }
                return m_EConsumeType;
            }
        }
    }
}
