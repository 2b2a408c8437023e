/*
 * Holds two constant voice id strings, one starting with M and one with F.
 */
using UnityEngine;

namespace App
{
public class SoundDefine
{
    public const string VoiceInitM = "M_03";
    public const string VoiceInitF = "F_01";
}
}
