/*
 * Holds inspector-set data for a menu: lists of objects to hide and to show, a list of transforms
 * beside a list of positions, and an animation state name.
 */
namespace App
{
    using System.Collections.Generic;
    using UnityEngine;

    public class menu_BetaHideShow : MonoBehaviour
    {
        public List<GameObject>     m_Beta_HideObjs;
        public List<GameObject>     m_Beta_ShowObjs;
        public List<Transform>      m_ChangePosition_Objs;
        public List<Vector3>        m_ChangePosition_Pos;
        public string               m_BetaPlayAnim;

        void Awake()
        {
        }

        void Start()
        {
        }
    }
}
