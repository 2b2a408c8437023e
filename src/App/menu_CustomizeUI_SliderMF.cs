/*
 * Each frame resets the range of the Slider on the same object. The debug range applies when the
 * root's debug flag is on; otherwise the male or female range applies by the gender flag. x is the
 * minimum and y the maximum.
 */
using UnityEngine;
using UnityEngine.UI;


namespace App
{
	/// <summary>
	/// menu_CustomizeUI_SliderMF
	/// </summary>
    public class menu_CustomizeUI_SliderMF : MonoBehaviour
    {

        public menu_CustomizeUI_Root m_root;

        /// <summary>
        /// Both genders default to 0.5 to 1.5 and differ only if set otherwise in the inspector.
        /// </summary>
        public Vector2 m_maleMinMax = new Vector2(0.5f,1.5f);
        public Vector2 m_femaleMinMax = new Vector2(0.5f, 1.5f);
        public Vector2 m_debugMinMax = new Vector2(0.2f, 2.5f);

        private Slider m_slider;

        void Awake()
        {
            m_slider = gameObject.GetComponent<Slider>();
        }

        // Update is called once per frame
        void Update()
        {
            //男性
            if (m_root.m_debugScale == true)
            {
                m_slider.minValue = m_debugMinMax.x;
                m_slider.maxValue = m_debugMinMax.y;
            }
            else if (m_root.m_isMale == true)
            {
                m_slider.minValue = m_maleMinMax.x;
                m_slider.maxValue = m_maleMinMax.y;
            }
            //女性
            else
            {
                m_slider.minValue = m_femaleMinMax.x;
                m_slider.maxValue = m_femaleMinMax.y;
            }
        }
    }
}
