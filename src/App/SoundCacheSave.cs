/*
 * Serializable string-to-string map file_list, created empty, with a fixed save name, version and
 * key.
 */
using System;
using System.Collections.Generic;

namespace App
{
    [Serializable]
    public sealed class SoundCacheSave : ICloneable, ISaveDataBase
    {
        public string GetFileName() { return "SoundCacheSave_2"; }
        public string GetVersion()  { return "0.1"; }
        public uint GetCryptKey()   { return 0xD116177Cu; }
        
        public Dictionary<string, string> file_list = new Dictionary<string, string>();
        
        /// <summary>
        /// Shallow copy: the clone and this object share one file_list dictionary, so edits through
        /// either show in both.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
