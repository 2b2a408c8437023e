/*
 * Serializable record of one costume: its id, master id, part, type, rarity, gender, growth
 * values, equip and status flags, and an AvatarParam in m_MstAvatar.
 */
using UnityEngine;
using Zenlavan;

namespace App
{
    [System.Serializable]
    public class CostumeData
    {
        public int costumeId;

        public string masterId;
        public string part;
        public int type;
        public int rariry;
        public string gender;
        public int exp;
        public int level;
        public int cp;

        public int status;
        public int equip;
        public int priority;
        public int showyPoint;
        public int recycleTicket;
        public int moveFlag;

        /// <summary>
        /// The only field that is an object rather than a number or a string.
        /// </summary>
        public AvatarParam m_MstAvatar;
    }
}
