/*
 * Serializable record of a single last_date DateTime, with a fixed save name, version "0.11" and
 * key, and a shallow Clone; since DateTime is a value type, the clone is independent.
 */
using System;
using Zenlavan;

namespace App
{
    [Serializable]
    public sealed class InfomationSave : ICloneable, ISaveDataBase
    {
        public DateTime last_date;
        
        public string GetFileName() { return "InfomationSave_2"; }
        public string GetVersion()  { return "0.11"; }
        public uint GetCryptKey()   { return 0xE765761Fu; }
        
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
