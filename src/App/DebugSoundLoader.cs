/*
 * Declares a component type with no members of its own.
 */
using UnityEngine;
using Zenlavan;

namespace App
{
public class DebugSoundLoader : MonoBehaviour {

}
}
