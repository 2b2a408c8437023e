/*
 * Holds up to four effect slots, each a category string, three float parameters and a text value,
 * plus a display value. Each slot duration and the total duration start at -1, so an unassigned
 * duration reads as -1 rather than 0.
 */
using UnityEngine;

namespace App
{
    public class EffectiveParam : LocalParamBase
    {

        public string category1;
        public float param1_1;
        public float param1_2;
        public float param1_3;
        public string str1;

        public string category2;
        public float param2_1;
        public float param2_2;
        public float param2_3;
        public string str2;

        public string category3;
        public float param3_1;
        public float param3_2;
        public float param3_3;
        public string str3;

        public string category4;
        public float param4_1;
        public float param4_2;
        public float param4_3;
        public string str4;

        public float dispParam1;

        public float duration1 = -1f;
        public float duration2 = -1f;
        public float duration3 = -1f;
        public float duration4 = -1f;
        public float totalDuration = -1f;
    }
}
