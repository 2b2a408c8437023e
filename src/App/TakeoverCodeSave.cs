/*
 * Serializable record of one code string with a fixed save name, version and key; Clone copies it
 * shallowly, sharing the immutable string.
 */
using System;
using Zenlavan;

namespace App
{
    [Serializable]
    public sealed class TakeoverCodeSave : ICloneable, ISaveDataBase
    {
        public string GetFileName() { return "TakeoverCodeSave_2"; }
        public string GetVersion()  { return "0.1"; }
        public uint GetCryptKey()   { return 0x828B295Eu; }
        
        public string code;
        
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
