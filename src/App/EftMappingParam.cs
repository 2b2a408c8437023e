/*
 * Record holding a single effect name string, eftName.
 */
using UnityEngine;

namespace App
{
    public class EftMappingParam : LocalParamBase
    {

        public string eftName;
    }
}
