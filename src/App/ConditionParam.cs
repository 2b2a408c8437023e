/*
 * Holds up to three condition slots, each a category string, a numeric parameter and an operation
 * type string, plus a trigger string; no logic.
 */
using UnityEngine;

namespace App
{
    public class ConditionParam : LocalParamBase
    {

        public string category1;
        public float param1;
        public string opeType1;
        public string category2;
        public float param2;
        public string opeType2;
        public string category3;
        public float param3;
        public string opeType3;
        public string trigger;
    }
}
