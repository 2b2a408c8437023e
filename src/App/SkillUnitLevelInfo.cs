/*
 * Per-level skill unit table that holds, for each rarity from 1 to 6, a material unit exp (card),
 * a TC gain (tc) and a unit exp gain (exp). The three getters map a rarity to the matching column
 * in the same way. Rarity 0 reads the rarity 1 column, and any value other than 0 to 5 reads the
 * rarity 6 column.
 */
using Zenlavan;
using Zenlavan.WebAPI.Response;
using System;

namespace App
{
    /// <summary>
    /// スキルユニットレベル情報
    /// </summary>
    [Serializable]
    public class SkillUnitLevelInfo : MasterDataRecord
    {
        public int cardR1;
        public int cardR2;
        public int cardR3;
        public int cardR4;
        public int cardR5;
        public int cardR6;
        public int tcR1;
        public int tcR2;
        public int tcR3;
        public int tcR4;
        public int tcR5;
        public int tcR6;
        public int expR1;
        public int expR2;
        public int expR3;
        public int expR4;
        public int expR5;
        public int expR6;
        /// <summary>
        /// Used as PrimaryKey, so the table holds one record per level.
        /// </summary>
        public int level;

        /// <summary>
        /// マスターの主キー
        /// </summary>
        public override object PrimaryKey { get { return this.level; } }

        /// <summary>
        /// 素材ユニット経験値
        /// </summary>
        public int GetUnitExp(int rare)
        {
            // No rarity produces a default or error value. For example, rare 7 and rare -1 both
            // return cardR6.
            switch (rare)
            {
                case 0: //test
                case 1: return this.cardR1;
                case 2: return this.cardR2;
                case 3: return this.cardR3;
                case 4: return this.cardR4;
                case 5: return this.cardR5;
                case 6:
                default: return this.cardR6;
            }
        }
        
        /// <summary>
        /// TC獲得
        /// </summary>
        /// <param name="rare"></param>
        /// <returns></returns>
        public int GetTc(int rare)
        {
            // For example, rare 2 returns tcR2, while rare 9 falls through to the default and
            // returns tcR6.
            switch (rare)
            {
                case 0: //test
                case 1: return this.tcR1;
                case 2: return this.tcR2;
                case 3: return this.tcR3;
                case 4: return this.tcR4;
                case 5: return this.tcR5;
                case 6:
                default: return this.tcR6;
            }
        }

        /// <summary>
        /// ユニット経験値獲得
        /// </summary>
        /// <param name="rare"></param>
        /// <returns></returns>
        public int GetExp(int rare)
        {
            // Same mapping again over the expR columns, so rare 0 gives expR1 and rare 6 or above
            // gives expR6.
            switch (rare)
            {
                case 0: //test
                case 1: return this.expR1;
                case 2: return this.expR2;
                case 3: return this.expR3;
                case 4: return this.expR4;
                case 5: return this.expR5;
                case 6:
                default: return this.expR6;
            }
        }
    }
}
