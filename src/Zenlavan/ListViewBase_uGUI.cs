/*
 * Fits the recycled list view to a uGUI ScrollRect. Initialization finds the ScrollRect, takes its
 * viewport, its content and the enclosing Canvas, and subscribes to its value changes.
 * RepositionItem places items through the base class, resizes the content to the item extent plus
 * margins, and reclips through a RectMask2D if one has been cached. Along the scroll direction,
 * the content is never smaller than this object's own rect. While AutoPixelPerfect is on, each
 * update turns the Canvas pixel-perfect flag on when the content stands still and off while it
 * moves.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Zenlavan
{
    [RequireComponent(typeof(RectTransform))]
    public class ListViewBase_uGUI : RecycledListViewBase, IListView_uGUI
    {
        // ****************************************
        // Constant
        // ****************************************
        protected const float AUTO_PIXEL_PERFECT_THRESHOLD = 1e-5f;


        // ****************************************
        // Member variable
        // ****************************************
        protected Canvas _canvas;                   // Canvas.

        /// <summary>
        /// Read by calculateContentSize, so it must be assigned in initializeListView before any
        /// content size is computed.
        /// </summary>
        protected RectTransform _rectTransform;     // RectTransform of this.

        protected ScrollRect _scrollView;           // Container of scroll view.

        protected RectTransform _content;           // Container of content.

        protected RectTransform _viewport;          // Container of clip.

        /// <summary>
        /// Filled lazily by the Mask2D property, and stays null until that property has been read
        /// and has found a mask on the viewport.
        /// </summary>
        protected RectMask2D _rectMask2D;           // RectMask2D component.

        
        /// <summary>
        /// Content position from the previous update, compared with the current one to tell whether
        /// the content is still moving.
        /// </summary>
        protected Vector2 _prevContentPosition = Vector2.zero;  // Content position.


        // ****************************************
        // Public property
        // ****************************************
        // Scroll position rate.
        public override Vector2 ScrollPosition
        {
            // Normalized ScrollRect position, 0 to 1 per axis; reads as zero when either the
            // ScrollRect or the content is missing.
            get
            {
                Vector2 pos = Vector2.zero;
                if (null != this._scrollView && null != this._content)
                {
                    pos = this._scrollView.normalizedPosition;
                }
                return pos;
            }
            set
            {
                if (null != this._scrollView)
                {
                    // Setting it moves the content through the ScrollRect; without a ScrollRect
                    // the value is dropped.
                    this._scrollView.normalizedPosition = value;
                }
            }
        }

        // Scroll position.
        public override Vector2 ScrollOffset
        {
            get
            {
                // Content local position with z discarded; the recycling pass adds this offset to
                // each stored item position.
                return (null != this._content) ? this._content.localPosition : Vector3.zero;
            }
        }

        // Gets clipping rectangle of list view.
        public override Rect GetClipRect()
        {
            // With no viewport an empty rect is returned instead of failing.
            return (null != this._viewport) ? this._viewport.rect : new Rect(0f, 0f, 0f, 0f);
        }

        // Set clipping rectangle of list view.
        public override void SetClipRect(Rect rect)
        {
            if (null == this._viewport)
            {
                return;
            }

            // rect.size goes into sizeDelta, which equals the viewport size only when its anchors
            // meet at a single point.
            this._viewport.anchoredPosition = rect.position;
            this._viewport.sizeDelta = rect.size;
        }


        // Content of scroll view.
        public RectTransform Content
        {
            get
            {
                return this._content;
            }
            set
            {
                this._content = value;
                // Also points the base class's _contentRoot at the same transform, so the base
                // class and the ScrollRect share one content object.
                this._contentRoot = value;
                if (null != this._scrollView)
                {
                    this._scrollView.content = value;
                }
            }
        }


        // Viewport of scroll view.
        public RectTransform Viewport
        {
            get
            {
                return this._viewport;
            }
            set
            {
                this._viewport = value;
                if (null != this._scrollView)
                {
                    this._scrollView.viewport = value;
                }
            }
        }


        // RectMask2D component in viewport.
        public virtual RectMask2D Mask2D
        {
            get
            {
                if (null == this._rectMask2D)
                {
                    // The lookup repeats on every read until a RectMask2D is found on the
                    // viewport.
                    this._rectMask2D = (null != this._viewport) ? this._viewport.GetComponent<RectMask2D>() : null;
                }
                return this._rectMask2D;
            }
        }


        // Auto-pixel perfect flag.
        public bool AutoPixelPerfect
        {
            // Set to true by initializeListView; while true, updateListView overwrites
            // PixelPerfect on every update.
            get;
            set;
        }


        // Pixel perfect flag.
        public bool PixelPerfect
        {
            get
            {
                // Goes to the Canvas found in resetViewSetting; without one the getter reports
                // false and the setter does nothing.
                return (null != this._canvas) ? this._canvas.pixelPerfect : false;
            }
            set
            {
                if (null != this._canvas)
                {
                    this._canvas.pixelPerfect = value;
                }
            }
        }


        // ****************************************
        // Public method
        // ****************************************
        // Set margin size of content.
        public override void SetMarginSize(int left, int right, int top, int bottom)
        {
            // Margins change the content size, so the size is recomputed right after the base
            // class stores them.
            base.SetMarginSize(left, right, top, bottom);
            this.UpdateMargin();
        }

        // Update content margin.
        public override void UpdateMargin()
        {
            // Needs _content to be set. Example: a vertical list whose items span 300 high inside
            // a 500-high rect is padded to 500 by calculateContentSize, and top and bottom margins
            // of 10 then make the content 520 high.
            this._contentSize = this.CalculateContentSize(this._listDirection, this._cellWidth, this._cellHeight, this._maxPerLine);

            this._content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                this._contentSize.x + this._margin.left + this._margin.right);
            this._content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                this._contentSize.y + this._margin.top + this._margin.bottom);
        }

        // Reposition items.
        public override void RepositionItem()
        {
            // The base class places items first, so the content is resized to fit the new layout.
            base.RepositionItem();

            this.UpdateMargin();

            // Reads the cached field, not Mask2D, so clipping is refreshed only after Mask2D has
            // found a mask.
            if (null != this._rectMask2D)
            {
                this._rectMask2D.PerformClipping();
            }
        }


        // Calculate size of content.
        protected override Vector2 calculateContentSize(int itemCount, ListViewBase.Direction dir, int cellWidth, int cellHeight, int maxPerLine)
        {
            Vector2 size = base.calculateContentSize(itemCount, dir, cellWidth, cellHeight, maxPerLine);

            // Only the scroll axis is padded up to the view's own size, so a short list still
            // fills the view; the other axis keeps the base size.
            Rect rt = this._rectTransform.rect;
            switch (dir)
            {
            case ListViewBase.Direction.Horizontal:
                if (size.x < rt.width) size.x = rt.width;
                break;

            case ListViewBase.Direction.Vertical:
                if (size.y < rt.height) size.y = rt.height;
                break;
            }

            return size;
        }


        // Set scroll bar component.
        public override void SetScrollBar(ScrollBarBase scrollBar, ListViewBase.Direction direction)
        {
            // Scroll bars of other implementations are ignored.
            ScrollBarBase_uGUI uGuiBar = scrollBar as ScrollBarBase_uGUI;
            if (null == this._scrollView || null == uGuiBar)
            {
                return;
            }

            Scrollbar sb = uGuiBar.ScrollBar;
            // Any direction other than horizontal or vertical leaves the ScrollRect unchanged.
            switch (direction)
            {
            case ListViewBase.Direction.Horizontal:
                this._scrollView.horizontalScrollbar = sb;
                break;

            case ListViewBase.Direction.Vertical:
                this._scrollView.verticalScrollbar = sb;
                break;
            }
        }


        // ****************************************
        // Protected method
        // ****************************************
        // ScrollView, View port, Content of list view.
        protected void resetViewSetting()
        {
            // With no ScrollRect known, the current canvas, viewport and content are kept.
            if (null != this._scrollView)
            {
                // GetComponentInParent checks the ScrollRect's own object before its parents.
                this._canvas = this._scrollView.GetComponentInParent<Canvas>();

                this._viewport = this._scrollView.viewport;
                this._content = this._scrollView.content;
                this._contentRoot = this._content;
            }
        }


        // Initialize list view.
        protected override void initializeListView()
        {
            // Cached first because calculateContentSize reads this RectTransform.
            this._rectTransform = this.GetComponent<RectTransform>();

            this._scrollView = this.checkComponent<ScrollRect>(true);
            this._scrollView.onValueChanged.AddListener(this.onValueChanged);

            this.AutoPixelPerfect = true;

            // Runs after the ScrollRect is known, since it reads the viewport and the content from
            // it.
            this.resetViewSetting();
        }

        // Update list view.
        protected override void updateListView()
        {
            base.updateListView();

            if (this.AutoPixelPerfect)
            {
                if (null != this._content)
                {
                    Vector2 pos = this._content.localPosition;
                    // Example: content moving from (0,100) to (0,98) gives a delta of length 2,
                    // above 1e-5, so pixel-perfect turns off for this frame; an unchanged position
                    // on the next update turns it back on.
                    Vector2 delta = this._prevContentPosition - pos;

                    this.PixelPerfect = (AUTO_PIXEL_PERFECT_THRESHOLD > delta.magnitude);
                    this._prevContentPosition = pos;
                }
            }
        }


        // Callback method of changing scroll view.
        protected virtual void onValueChanged(Vector2 delta)
        {
        }
    }
}
