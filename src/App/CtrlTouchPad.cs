/*
 * Binds one slider to one TouchPad tuning value, chosen by m_ctrlType. Start copies that value
 * into the label and then into the slider. The ChangeSlider_* methods either write a new value or
 * add a step to the current one in the TouchPad, then refresh the label with a Japanese caption
 * and the value to two decimals. They are public, so UI events can call them directly.
 */
using UnityEngine;
using App.CrossPlatformInput;
using UnityEngine.UI;

namespace App
{
    public class CtrlTouchPad : MonoBehaviour
    {
        public enum ctrlType
        {
            XRate = 0,
            YRate,
            Xsensitivity,
            Ysensitivity,
            XMax,
            YMax,
        }

        public TouchPad m_TouchPad;

        public Text m_Text;
        public ctrlType m_ctrlType;

        /// <summary>
        /// Copy of the TouchPad value read in Start, handed to the Slider afterwards.
        /// </summary>
        float m_value;
        void Start()
        {
            // Each case runs the matching setter with the value the TouchPad already holds, which
            // leaves the TouchPad unchanged but fills in the label.
            switch (m_ctrlType)
            {
                case (ctrlType.XRate):
                    ChangeSlider_XRate(m_TouchPad.XRate);
                    m_value = m_TouchPad.XRate;
                    break;
                case (ctrlType.YRate):
                    ChangeSlider_YRate(m_TouchPad.YRate);
                    m_value = m_TouchPad.YRate;
                    break;
                case (ctrlType.Xsensitivity):
                    ChangeSlider_Xsensitivity(m_TouchPad.Xsensitivity);
                    m_value = m_TouchPad.Xsensitivity;
                    break;
                case (ctrlType.Ysensitivity):
                    ChangeSlider_Ysensitivity(m_TouchPad.Ysensitivity);
                    m_value = m_TouchPad.Ysensitivity;
                    break;
                case (ctrlType.XMax):
                    ChangeSlider_XMax(m_TouchPad.XMax);
                    m_value = m_TouchPad.XMax;
                    break;
                case (ctrlType.YMax):
                    ChangeSlider_YMax(m_TouchPad.YMax);
                    m_value = m_TouchPad.YMax;
                    break;
            }

            // Needs a Slider on this same object; its value is set last, after the label is up to
            // date.
            gameObject.GetComponent<Slider>().value = m_value;
        }

        /// <summary>
        /// Sets the value outright; "f2" formats with two decimals, so 0.5 shows as 0.50.
        /// </summary>
        public void ChangeSlider_XRate(float value)
        {
            m_TouchPad.XRate = value;
            m_Text.text = "左右強度/" + value.ToString("f2");
        }
        public void ChangeSlider_YRate(float value)
        {
            m_TouchPad.YRate = value;
            m_Text.text = "上下強度/" + value.ToString("f2");
        }
        public void ChangeSlider_Xsensitivity(float value)
        {
            m_TouchPad.Xsensitivity = value;
            m_Text.text = "左右感度/" + value.ToString("f2");
        }
        public void ChangeSlider_Ysensitivity(float value)
        {
            m_TouchPad.Ysensitivity = value;
            m_Text.text = "上下感度/" + value.ToString("f2");
        }
        public void ChangeSlider_XMax(float value)
        {
            m_TouchPad.XMax = value;
            m_Text.text = "左右最大/" + value.ToString("f2");
        }
        public void ChangeSlider_YMax(float value)
        {
            m_TouchPad.YMax = value;
            m_Text.text = "上下最大/" + value.ToString("f2");
        }

        //加算
        public void ChangeSlider_XRateAdd(float value)
        {
            // Adds a step instead of replacing: XRate 1.25 with value 0.1 becomes 1.35, and the
            // label shows 1.35. A negative value steps down. None of the Add methods moves the
            // Slider itself.
            m_TouchPad.XRate += value;
            m_Text.text = "左右強度/" + m_TouchPad.XRate.ToString("f2");
        }
        public void ChangeSlider_YRateAdd(float value)
        {
            m_TouchPad.YRate += value;
            m_Text.text = "上下強度/" + m_TouchPad.YRate.ToString("f2");
        }
        public void ChangeSlider_XsensitivityAdd(float value)
        {
            m_TouchPad.Xsensitivity += value;
            m_Text.text = "左右感度/" + m_TouchPad.Xsensitivity.ToString("f2");
        }
        public void ChangeSlider_YsensitivityAdd(float value)
        {
            m_TouchPad.Ysensitivity += value;
            m_Text.text = "上下感度/" + m_TouchPad.Ysensitivity.ToString("f2");
        }
        public void ChangeSlider_XMaxAdd(float value)
        {
            m_TouchPad.XMax += value;
            m_Text.text = "左右最大/" + m_TouchPad.XMax.ToString("f2");
        }
        public void ChangeSlider_YMaxAdd(float value)
        {
            m_TouchPad.YMax += value;
            m_Text.text = "上下最大/" + m_TouchPad.YMax.ToString("f2");
        }
    }

}
