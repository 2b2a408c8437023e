/*
 * Implements the slider abstraction on a uGUI Slider found on the same object. Direction, Value
 * and Interactable forward to the Slider's direction, value and interactable, reporting
 * LeftToRight, 0 and false when it is missing. Initialization takes the foreground Image from the
 * Slider's fill rect, and SetBarSprite can later replace both Images by path. Neither Image is
 * handed back to the Slider.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Zenlavan
{
    public class SliderBase_uGUI : SliderBase
    {
        // ****************************************
        // Member variable
        // ****************************************
        protected Slider _slider;               // Slider.

        /// <summary>
        /// Set only by SetBarSprite; the foreground can also come from the fill rect at
        /// initialization.
        /// </summary>
        protected Image _background;             // Background sprite.
        protected Image _foreground;            // Foreground sprite.


        // ****************************************
        // Public property
        // ****************************************
        public Slider SliderBar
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
                // Converts the Slider's direction through convertDirection; with no Slider the
                // getter gives LeftToRight and the setter is ignored.
                return (null != this._slider) ? this.convertDirection(this._slider.direction) : BarDirection.LeftToRight;
            }
            set
            {
                if (null == this._slider)
                {
                    return;
                }

                this._slider.direction = this.convertDirection(value);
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

                // The Slider clamps the value to its own minValue to maxValue range, which need
                // not be 0 to 1.
                this._slider.value = value;
            }
        }


        public override bool Interactable
        {
            get
            {
                // interactable only blocks user input; the value can still be set from code.
                return (null != this._slider) ? this._slider.interactable : false;
            }
            set
            {
                if (null != this._slider)
                {
                    this._slider.interactable = value;
                }
            }
        }


        // ****************************************
        // Public method
        // ****************************************
        // Set bar's sprite.
        public override void SetBarSprite(string barPath, string basePath)
        {
            if (null == this._slider)
            {
                return;
            }

            // In order to accessing sprite component.
            this._foreground = this.findComponent<Image>(barPath);
            // In order to accessing sprite component.
            this._background = this.findComponent<Image>(basePath);
        }


        // ****************************************
        // Protected method
        // ****************************************
        protected override void initializeObject()
        {
            this._slider = this.checkComponent<Slider>(true);

            // When the Slider has no fill rect, no foreground is taken until SetBarSprite supplies
            // one.
            RectTransform rt = this._slider.fillRect;
            if (null != rt)
            {
                this._foreground = rt.GetComponent<Image>();
            }
        }

        /// <summary>
        /// Empty per-frame hook.
        /// </summary>
        protected override void updateComponent(float deltaTime)
        {
        }


        // Change direction.
        protected SliderBase.BarDirection convertDirection(Slider.Direction dir)
        {
            // The four named directions map one to one; any other value gives LeftToRight.
            SliderBase.BarDirection result = SliderBase.BarDirection.LeftToRight;

            switch (dir)
            {
            case Slider.Direction.LeftToRight:
                result = SliderBase.BarDirection.LeftToRight;
                break;

            case Slider.Direction.RightToLeft:
                result = SliderBase.BarDirection.RightToLeft;
                break;

            case Slider.Direction.BottomToTop:
                result = SliderBase.BarDirection.BottomToTop;
                break;

            case Slider.Direction.TopToBottom:
                result = SliderBase.BarDirection.TopToBottom;
                break;

            default:
                break;
            }

            return result;
        }

        // Change direction.
        protected Slider.Direction convertDirection(SliderBase.BarDirection dir)
        {
            // Inverse mapping, picked by the argument's enum type; unknown values also give
            // LeftToRight.
            Slider.Direction result = Slider.Direction.LeftToRight;

            switch (dir)
            {
            case SliderBase.BarDirection.LeftToRight:
                result = Slider.Direction.LeftToRight;
                break;

            case SliderBase.BarDirection.RightToLeft:
                result = Slider.Direction.RightToLeft;
                break;

            case SliderBase.BarDirection.BottomToTop:
                result = Slider.Direction.BottomToTop;
                break;

            case SliderBase.BarDirection.TopToBottom:
                result = Slider.Direction.TopToBottom;
                break;

            default:
                break;
            }

            return result;
        }
    }
}
