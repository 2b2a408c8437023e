/*
 * One voice choice with a name and a gender string; EGender parses the gender through a Utility
 * helper, and ChrCreateParamCtrl splits voice records by it.
 */
using UnityEngine;

namespace App
{
    public class VoiceParam : LocalParamBase
    {
        public string gender;
        public string name;

        private ChrDefine.eGender m_EGender;
        private bool m_EGenderInit = false;
        public ChrDefine.eGender EGender
        {
            get
            {
                return Utility.GetEnumParse(gender, ref this.m_EGender, ref this.m_EGenderInit);
            }
        }
    }
}
