/*
 * Holds lists of objects to hide and to show, transforms paired by index with target positions,
 * and an animation name; Awake and Start are empty, so nothing in this class acts on them.
 */
using UnityEngine;
using System.Collections.Generic;
namespace App
{
	/// <summary>
	/// menu_DebugHideShow
	/// </summary>
    public class menu_DebugHideShow : MonoBehaviour
    {
        public List<GameObject> m_Debug_HideObjs;
        public List<GameObject> m_Debug_ShowObjs;

        public List<Transform> m_ChangePosition_Objs;   //移動するオブジェクト
        public List<Vector3> m_ChangePosition_Pos;      //移動するポジション

        public string m_DebugPlayAnim;

        void Awake()
        {
           
        }

        void Start()
        {
        
        }
    }
}
