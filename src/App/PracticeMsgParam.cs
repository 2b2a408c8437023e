/*
 * Record holding a single message string, message.
 */
using UnityEngine;

namespace App
{
    public class PracticeMsgParam : LocalParamBase
    {

        public string message;
    }
}
