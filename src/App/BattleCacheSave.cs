/*
 * Serializable record of one battle's state and results, with a fixed save name, version string
 * and 32-bit key returned through ISaveDataBase, and a shallow Clone.
 */
using System;
using Zenlavan;

namespace App
{
    [Serializable]
    public sealed class BattleCacheSave : ICloneable, ISaveDataBase
    {
        public string GetFileName() { return "BattleCacheSave_2"; }
        public string GetVersion()  { return "0.1"; }
        public uint GetCryptKey()   { return 0xFA4201DBu; }

        public bool   is_battle;
        public bool   is_right_reward;
        public bool   is_guarantee;
        public int    had_chip_num;
        public uint   illegal_num;
        public string room_id;
        public int    battle_id;
        public string[] get_award;
        public string[] battle_user_list;
		public int end_condition;


        /// <summary>
        /// MemberwiseClone copies fields shallowly, so the clone shares the get_award and
        /// battle_user_list arrays with this object.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
