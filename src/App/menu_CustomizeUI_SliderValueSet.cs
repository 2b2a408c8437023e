/*
 * Copies the root's seven body-scale values into a set of sliders. It pairs m_sliders with m_types
 * by position, so the UI matches the stored scales whenever valueSet is called.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// menu_CustomizeUI_SliderValueSet
	/// </summary>
    public class menu_CustomizeUI_SliderValueSet : MonoBehaviour
    {
        public enum scaleType
        {
            Base,
            Head,
            Breast,
            Waist,
            Hip,
            Arm,
            Leg,
        }
        public menu_CustomizeUI_Root m_root;

        public List<Slider> m_sliders;
        /// <summary>
        /// Needs at least as many entries as m_sliders; entry i decides which scale slider i shows.
        /// For example, types [Head, Leg] put m_Scale_Head in the first slider and m_Scale_Leg in
        /// the second.
        /// </summary>
        public List<scaleType> m_types;
        public void valueSet()
        {
            int l_count = 0;
            foreach(Slider l_slider  in m_sliders)
            {
                switch (m_types[l_count])
                {
                    case scaleType.Base:  
                        // Setting Slider.value clamps it to the slider's range and raises
                        // onValueChanged, so listeners on the slider run as well.
                        l_slider.value = m_root.m_Scale_Base;
                        break;
                    case scaleType.Head:  
                        l_slider.value = m_root.m_Scale_Head; 
                        break;
                    case scaleType.Breast:
                        l_slider.value = m_root.m_Scale_Breast;
                        break;
                    case scaleType.Waist:
                        l_slider.value = m_root.m_Scale_Waist;
                        break;
                    case scaleType.Hip:
                        l_slider.value = m_root.m_Scale_Hip;
                        break;
                    case scaleType.Arm:
                        l_slider.value = m_root.m_Scale_Arm;
                        break;
                    case scaleType.Leg:
                        l_slider.value = m_root.m_Scale_Leg;
                        break;
                    default:
                        break;
                }
                ++l_count;
            }
        }
    }
}
