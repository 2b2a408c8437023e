/*
 * Record holding a single message string.
 */
using UnityEngine;

namespace App
{
    public class EventMessageParam : LocalParamBase
    {

        public string message;
    }
}
