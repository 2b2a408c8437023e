/*
 * Serializable record of one update_date DateTime with a fixed save name, version and key; a
 * shallow Clone still gives an independent DateTime.
 */
using System;

namespace App
{
    [Serializable]
    public sealed class PolicyDateSave : ICloneable, ISaveDataBase
    {
        public DateTime update_date;
        public string GetFileName() { return "PolicyDateSave_2"; }
        public string GetVersion() { return "0.1"; }
        public uint GetCryptKey() { return 0x0B893604u; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
