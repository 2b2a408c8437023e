/*
 * Serializable holder for the chosen main deck id, which starts at 1, with a fixed save name,
 * version and key and a shallow Clone.
 */
using System;
using Zenlavan;

namespace App
{
    [Serializable]
    public sealed class BattleSettingSave : ICloneable, ISaveDataBase
    {
        public int main_deck_id = 1;
        
        public string GetFileName() { return "BattleSettingSave"; }
        public string GetVersion()  { return "0.1"; }
        public uint GetCryptKey()   { return 0xE103386Bu; }
        
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
