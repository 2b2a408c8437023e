/*
 * Declares an empty MonoBehaviour component kept out of the Lua bindings.
 */
using UnityEngine;
using SLua;

namespace Zenlavan
{

    [DoNotToLua]
    public class CameraRange : MonoBehaviour
    {
        
    }

}
