/*
 * Implements the scroll bar abstraction on a uGUI Scrollbar taken from the same object during
 * initializeObject. Direction and Value forward to that Scrollbar, translating between the shared
 * BarDirection enum and Scrollbar.Direction. They report LeftToRight and 0 when no Scrollbar was
 * found. SetBarSprite looks up foreground and background Images by path and makes the foreground
 * the Scrollbar's handle.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Zenlavan
{
    public class ScrollBarBase_uGUI : ScrollBarBase
    {
        // ****************************************
        // Member variable
        // ****************************************
        protected Scrollbar _scrollBar;     // Scrollbar component.

        /// <summary>
        /// Both are stored by SetBarSprite, but only the foreground is passed to the Scrollbar.
        /// </summary>
        protected Image _background;        // Background image.
        protected Image _foreground;        // Foreground image.
        

        // ****************************************
        // Public property
        // ****************************************
        public Scrollbar ScrollBar
        {
            get
            {
                return this._scrollBar;
            }
        }


        public override ScrollBarBase.BarDirection Direction
        {
            get
            {
                // Without a Scrollbar the getter reports LeftToRight and the setter is ignored.
                return (null != this._scrollBar) ? this.convertDirection(this._scrollBar.direction) : BarDirection.LeftToRight;
            }
            set
            {
                if (null == this._scrollBar)
                {
                    return;
                }
                this._scrollBar.direction = this.convertDirection(value);
            }
        }

        public override float Value
        {
            get
            {
                // The value reads as 0 and writes are ignored when no Scrollbar exists.
                return (null != this._scrollBar) ? this._scrollBar.value : 0.0f;
            }
            set
            {
                if (null == this._scrollBar)
                {
                    return;
                }
                this._scrollBar.value = value;
            }
        }


        // Set bar's sprite.
        public override void SetBarSprite(string barPath, string basePath)
        {
            if (null == this._scrollBar)
            {
                return;
            }

            // In order to accessing sprite component.
            this._foreground = this.findComponent<Image>(barPath);
            // In order to accessing sprite component.
            this._background = this.findComponent<Image>(basePath);

            // The handle becomes the foreground Image's RectTransform; if no foreground was found
            // the handle is cleared, leaving the Scrollbar nothing to move.
            this._scrollBar.handleRect = (null != this._foreground) ? this._foreground.rectTransform : null;
        }


        // ****************************************
        // Protected method
        // ****************************************
        protected override void initializeObject()
        {
            this._scrollBar = this.checkComponent<Scrollbar>(true);
            // The bar runs top to bottom until Direction is set.
            this._scrollBar.direction = Scrollbar.Direction.TopToBottom;
        }


        /// <summary>
        /// Empty override; nothing here is updated per frame.
        /// </summary>
        protected override void updateComponent(float deltaTime)
        {
        }


        // Change direction.
        protected ScrollBarBase.BarDirection convertDirection(Scrollbar.Direction dir)
        {
            // Any direction outside the four named ones maps to LeftToRight.
            ScrollBarBase.BarDirection result = BarDirection.LeftToRight;

            switch (dir)
            {
            case Scrollbar.Direction.LeftToRight:
                result = BarDirection.LeftToRight;
                break;

            case Scrollbar.Direction.RightToLeft:
                result = BarDirection.RightToLeft;
                break;

            case Scrollbar.Direction.BottomToTop:
                result = BarDirection.BottomToTop;
                break;

            case Scrollbar.Direction.TopToBottom:
                result = BarDirection.TopToBottom;
                break;

            default:
                break;
            }

            return result;
        }

        // Change direction.
        protected Scrollbar.Direction convertDirection(ScrollBarBase.BarDirection dir)
        {
            // Inverse mapping; the overload is picked by the argument's enum type, and unknown
            // values also give LeftToRight.
            Scrollbar.Direction result = Scrollbar.Direction.LeftToRight;

            switch (dir)
            {
            case BarDirection.LeftToRight:
                result = Scrollbar.Direction.LeftToRight;
                break;

            case BarDirection.RightToLeft:
                result = Scrollbar.Direction.RightToLeft;
                break;

            case BarDirection.BottomToTop:
                result = Scrollbar.Direction.BottomToTop;
                break;

            case BarDirection.TopToBottom:
                result = Scrollbar.Direction.TopToBottom;
                break;

            default:
                break;
            }

            return result;
        }
    }
}
