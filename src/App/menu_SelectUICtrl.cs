using UnityEngine;
using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// menu_SelectUICtrl
	/// </summary>
    public class menu_SelectUICtrl : MonoBehaviour
    {


        //親 アニメーションの計算をやったりだったりは親に任せる
        public List<menu_SelectUIChild>  m_Child;    //子供に持たせているデータ

        /// <summary>
		/// すべての子の選択をリセットする
		/// </summary>
        public void Reset()
        {
            // This only clears the flags. Each child's Update then refreshes its animator on the
            // next frame.
            foreach (menu_SelectUIChild l_boolSet in m_Child)
            {
                l_boolSet.m_isSelect = false;
            }
        }

        /// <summary>
		/// Update
		/// </summary>
        void Update()
        {
        }
    }
}
