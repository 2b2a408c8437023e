/*
 * Scene entry object: once Start has initialized the app and entered the boot scene, it destroys
 * its own GameObject.
 */
namespace App
{
    using Zenlavan;
    using Zenlavan.WebAPI;
    using App.Scene;
    using UnityEngine;
    using SLua;
    [DoNotToLua]
    public class Bootstrap: MonoBehaviour
    {
        void Awake()
        {
        }
        void Start()
        {
            App.AppInterface.AppInitialize();

            App.AppInterface.EntryBootScene();

            Destroy(this.gameObject);
        }
    }
}
