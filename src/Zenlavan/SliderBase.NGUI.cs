/*
 * Implements the slider abstraction on an NGUI UISlider found on the same object. Direction, Value
 * and Interactable forward to that component, falling back to LeftToRight, 0 and false when it is
 * missing. Direction goes through UIProgressBar.FillDirection, the fill type UISlider inherits
 * from UIProgressBar. SetBarSprite only stores the sprites it finds and does not assign them to
 * the slider.
 */
using UnityEngine;


namespace Zenlavan
{
    public class SliderBase_NGUI : SliderBase
    {
        // ****************************************
        // Member variable
        // ****************************************
        protected UISlider _slider;             // UISlider component.

        /// <summary>
        /// Filled only by SetBarSprite and read nowhere else in this class.
        /// </summary>
        protected UIBasicSprite _background;    // Background sprite.
        protected UIBasicSprite _foreground;    // Foreground sprite.


        // ****************************************
        // Public property
        // ****************************************
        public UISlider SliderBar
        {
            get
            {
                return this._slider;
            }
        }


        public override SliderBase.BarDirection Direction
        {
            get
            {
                // Converts the slider's fill direction through convertDirection; with no slider
                // the getter gives LeftToRight and the setter drops the value.
                return (null != this._slider) ? this.convertDirection(this._slider.fillDirection) : BarDirection.LeftToRight;
            }
            set
            {
                if (null == this._slider)
                {
                    return;
                }

                this._slider.fillDirection = this.convertDirection(value);
            }
        }

        public override float Value
        {
            get
            {
                return (null != this._slider) ? this._slider.value : 0.0f;
            }
            set
            {
                if (null == this._slider)
                {
                    return;
                }

                this._slider.value = value;
            }
        }


        public override bool Interactable
        {
            get
            {
                // Maps to the component's enabled flag, so turning it off disables the UISlider
                // component itself.
                return (null != this._slider) ? this._slider.enabled : false;
            }
            set
            {
                if (null != this._slider)
                {
                    this._slider.enabled = value;
                }
            }
        }


        // ****************************************
        // Public method
        // ****************************************
        // Set bar's sprite.
        public override void SetBarSprite(string barPath, string basePath)
        {
            // Without a slider no sprites are looked up.
            if (null == this._slider)
            {
                return;
            }

            // In order to accessing sprite component.
            this._foreground = this.findComponent<UIBasicSprite>(barPath);
            // In order to accessing sprite component.
            this._background = this.findComponent<UIBasicSprite>(basePath);
        }


        // ****************************************
        // Protected method
        // ****************************************
        protected override void initializeObject()
        {
            // No direction is forced here, so the slider keeps the fill direction it was set up
            // with.
            this._slider = this.checkComponent<UISlider>(true);
        }

        /// <summary>
        /// Empty per-frame hook.
        /// </summary>
        protected override void updateComponent(float deltaTime)
        {
        }


        // Change direction.
        protected SliderBase.BarDirection convertDirection(UIProgressBar.FillDirection dir)
        {
            // The four named directions map one to one; other values fall back to LeftToRight.
            SliderBase.BarDirection result = SliderBase.BarDirection.LeftToRight;

            switch (dir)
            {
            case UIProgressBar.FillDirection.LeftToRight:
                result = SliderBase.BarDirection.LeftToRight;
                break;

            case UIProgressBar.FillDirection.RightToLeft:
                result = SliderBase.BarDirection.RightToLeft;
                break;

            case UIProgressBar.FillDirection.BottomToTop:
                result = SliderBase.BarDirection.BottomToTop;
                break;

            case UIProgressBar.FillDirection.TopToBottom:
                result = SliderBase.BarDirection.TopToBottom;
                break;

            default:
                break;
            }

            return result;
        }

        // Change direction.
        protected UIProgressBar.FillDirection convertDirection(SliderBase.BarDirection dir)
        {
            // Inverse mapping, chosen over the other overload by the argument's enum type; unknown
            // values also give LeftToRight.
            UIProgressBar.FillDirection result = UIProgressBar.FillDirection.LeftToRight;

            switch (dir)
            {
            case SliderBase.BarDirection.LeftToRight:
                result = UIProgressBar.FillDirection.LeftToRight;
                break;

            case SliderBase.BarDirection.RightToLeft:
                result = UIProgressBar.FillDirection.RightToLeft;
                break;

            case SliderBase.BarDirection.BottomToTop:
                result = UIProgressBar.FillDirection.BottomToTop;
                break;

            case SliderBase.BarDirection.TopToBottom:
                result = UIProgressBar.FillDirection.TopToBottom;
                break;

            default:
                break;
            }

            return result;
        }
    }
}
