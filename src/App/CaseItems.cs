/*
 * Serializable data record for one item that holds no logic of its own: other code fills and reads
 * its type, sprite, four side-connection flags, counts, overflow, skill info, level and experience
 * fields.
 */
using UnityEngine;

namespace App
{
    [System.Serializable]
    public class CaseItems
    {
        /// <summary>
        /// Unity serializes enums as their integer values, so renumbering these members changes how
        /// already saved data is read back.
        /// </summary>
        public enum ItemType
        {
            TC          = 0,
            Gem         = 1,
            UnitActive  = 2,
            UnitPassive = 3,
        }

        public enum UnitType
        {
            None    = 0,
            Finder  = 1,
            Tracker = 2,
            Walker  = 3,
            Cmn     = 4,
        }

        public ItemType m_ItemType;
        public UnitType m_UnitType;
        public string m_SpriteName;
        /// <summary>
        /// Each side is a separate flag, and nothing here ties the four together.
        /// </summary>
        public bool m_conect_top;
        public bool m_conect_down;
        public bool m_conect_right;
        public bool m_conect_left;

        public Texture2D m_LoadedTex;
        public int m_GetCount;
        public int m_NowCount;
        public bool m_IsNew;

        public bool m_IsOverFlow;

        /// <summary>
        /// 超えた分数
        /// </summary>
        public int m_OverFlowTC;

        public SkillUnitInfo m_SkillUnitInfo;

        public int m_Level;

        /// <summary>
        /// ここまであと何経験値
        /// </summary>
        public int m_NextExp;
    }
}
