/*
 * Implements the scroll bar abstraction on an NGUI UIProgressBar found on the same object during
 * initializeObject. Direction and Value forward to that bar, converting between the shared
 * BarDirection enum and the bar's FillDirection. They fall back to LeftToRight and 0 when no bar
 * was found. SetBarSprite wires foreground and background sprites by path, then resets the bar.
 */
namespace Zenlavan
{
    public class ScrollBarBase_NGUI : ScrollBarBase
    {
        // ****************************************
        // Member variable
        // ****************************************
        private UIProgressBar _scrollBar;       // ProgressBar component.


        // ****************************************
        // Public property
        // ****************************************
        public UIProgressBar ScrollBar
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
                // Without a bar the getter reports LeftToRight and the setter is ignored.
                return (null != this._scrollBar) ? this.convertDirection(this._scrollBar.fillDirection) : ScrollBarBase.BarDirection.LeftToRight;
            }
            set
            {
                if (null == this._scrollBar)
                {
                    return;
                }
                this._scrollBar.fillDirection = this.convertDirection(value);
            }
        }

        public override float Value
        {
            get
            {
                // Without a bar the value reads as 0 and writes are dropped.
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

            this._scrollBar.foregroundWidget = this.findComponent<UISprite>(barPath);
            this._scrollBar.backgroundWidget = this.findComponent<UISprite>(basePath);
            // Alpha and value are reset to 0, so after new sprites are set the bar starts fully
            // transparent and at its start position.
            this._scrollBar.alpha = 0.0f;
            this._scrollBar.value = 0.0f;
        }


        // ****************************************
        // Protected method
        // ****************************************
        protected override void initializeObject()
        {
            this._scrollBar = this.checkComponent<UIProgressBar>(true);
            // The bar fills top to bottom until Direction is set.
            this._scrollBar.fillDirection = UIProgressBar.FillDirection.TopToBottom;
        }


        // Change direction.
        protected ScrollBarBase.BarDirection convertDirection(UIProgressBar.FillDirection dir)
        {
            // The four named directions map one to one; any other value gives LeftToRight.
            ScrollBarBase.BarDirection result = ScrollBarBase.BarDirection.LeftToRight;

            switch (dir)
            {
            case UIProgressBar.FillDirection.LeftToRight:
                result = ScrollBarBase.BarDirection.LeftToRight;
                break;

            case UIProgressBar.FillDirection.RightToLeft:
                result = ScrollBarBase.BarDirection.RightToLeft;
                break;

            case UIProgressBar.FillDirection.BottomToTop:
                result = ScrollBarBase.BarDirection.BottomToTop;
                break;

            case UIProgressBar.FillDirection.TopToBottom:
                result = ScrollBarBase.BarDirection.TopToBottom;
                break;

            default:
                break;
            }

            return result;
        }

        // Change direction.
        protected UIProgressBar.FillDirection convertDirection(ScrollBarBase.BarDirection dir)
        {
            // Inverse mapping; the overload is picked by the enum type of the argument, and
            // unknown values also give LeftToRight.
            UIProgressBar.FillDirection result = UIProgressBar.FillDirection.LeftToRight;

            switch (dir)
            {
            case ScrollBarBase.BarDirection.LeftToRight:
                result = UIProgressBar.FillDirection.LeftToRight;
                break;

            case ScrollBarBase.BarDirection.RightToLeft:
                result = UIProgressBar.FillDirection.RightToLeft;
                break;

            case ScrollBarBase.BarDirection.BottomToTop:
                result = UIProgressBar.FillDirection.BottomToTop;
                break;

            case ScrollBarBase.BarDirection.TopToBottom:
                result = UIProgressBar.FillDirection.TopToBottom;
                break;

            default:
                break;
            }

            return result;
        }
    }
}
