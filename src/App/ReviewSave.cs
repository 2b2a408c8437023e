/*
 * Serializable record of one app_version string with a fixed save name, version and key; unlike
 * most of the save classes it isn't sealed, and Clone shares the immutable string.
 */
using System;

namespace App
{
    /// <summary>
    /// レビュー告知セーブデータ
    /// </summary>
    [Serializable]
    public class ReviewSave : ICloneable, ISaveDataBase
    {
        public string GetFileName() { return "ReviewSave"; }
        public string GetVersion() { return "0.1"; }
        public uint GetCryptKey() { return 0x4F3172B9u; }
        
        /// <summary>
        /// アプリバージョン
        /// </summary>
        public string app_version;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
