/*
 * Sets both result images to the time-up sprite when isTimeUp is true and to the finish sprite
 * otherwise, so after a call the two images always show the same sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// menu_ResultSpriteChange
	/// </summary>
    public class menu_ResultSpriteChange : MonoBehaviour
    {
        public Image m_Image00;
        public Image m_Image01;
        public Sprite m_timeUPImage;
        public Sprite m_finishImage;


        public void TextChange(bool isTimeUp)
        {
            if (isTimeUp)
            {
                m_Image00.sprite = m_timeUPImage;
                m_Image01.sprite = m_timeUPImage;
            }
            else
            {
                m_Image00.sprite = m_finishImage;
                m_Image01.sprite = m_finishImage;
            }
        }
    }
}
