/*
 * Declares the direction enum and the value and sprite members shared by scroll bar
 * implementations. The defaults are plain stored values and a SetBarSprite that does nothing;
 * subclasses override them to forward to a concrete widget.
 */
namespace Zenlavan
{
    public abstract class ScrollBarBase : UIComponentBase
    {
        // ****************************************
        // Public type define
        // ****************************************
        public enum BarDirection : int
        {
            LeftToRight = 0,
            RightToLeft = 1,
            BottomToTop = 2,
            TopToBottom = 3,
        }


        // Bar direction.
        public virtual BarDirection Direction
        {
            get;
            set;
        }

        // Value(0.0f ~ 1.0f).
        public virtual float Value
        {
            get;
            set;
        }


        // ****************************************
        // Public method
        // ****************************************
        // Set bar's sprite.
        public virtual void SetBarSprite(string barPath, string basePath)
        {
        }
    }
}
