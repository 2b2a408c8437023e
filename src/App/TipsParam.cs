/*
 * Record holding one tip, with a title and a message string.
 */
using UnityEngine;

namespace App
{
    public class TipsParam : LocalParamBase
    {

        public string title;
        public string message;
    }
}
