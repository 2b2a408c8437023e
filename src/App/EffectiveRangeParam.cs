/*
 * Holds an effect text with its parameter range, a separate display range and a display flag.
 */
using UnityEngine;

namespace App
{
    public class EffectiveRangeParam : LocalParamBase
    {

        public string effectText;
        public float paramMax;
        public float paramMin;
        public bool displayFlag;
        public float dispMax;
        public float dispMin;
    }
}
