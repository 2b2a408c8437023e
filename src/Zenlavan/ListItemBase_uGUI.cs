/*
 * Adapts list items to uGUI: the item's RectTransform supplies its visible rect, its pivot and its
 * culling box. InitializeItem keeps the owner as IListView_uGUI when it implements that interface.
 * The owning list calls updateCulling each frame, which raises onItemCullChanged only when the
 * state changes.
 */
namespace Zenlavan
{
	using UnityEngine;
	using UnityEngine.UI;

    /// <summary>
    /// ListView に表示するアイテムオブジェクトの uGUI 用ベース
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ListItemBase_uGUI : ListItemBase
    {
        /// <summary>
        /// uGUI List ().
        /// </summary>
        protected IListView_uGUI _iListView;

        /// <summary>
        /// uGUI RectTransform.
        /// </summary>
        protected RectTransform _cachedRectTransform;

        /// <summary>
        /// The _parent mask.
        /// </summary>
        protected RectMask2D _parentMask;

        /// <summary>
        /// uGUI RectTransform.
        /// </summary>
        public virtual RectTransform rectTransform
        {
            get
            {
                // The RectTransform is looked up once and then cached; RequireComponent makes sure
                // the object has one.
                if (null == this._cachedRectTransform)
                {
                    this._cachedRectTransform = this.GetComponent<RectTransform>();
                }
                return this._cachedRectTransform;
            }
        }

        /// <summary>
        /// VisibleRect プロパティ
        /// </summary>
        public override Rect VisibleRect
        {
            get
            {
                return rectTransform.rect;
            }
        }

        /// <summary>
        /// ピボットオフセット
        /// </summary>
        public override Vector2 PivotOffset
        {
            get
            {
                RectTransform rectTransform = this.rectTransform;
                // The pivot runs 0..1 on each axis, so RepositionItem shifts each item by that
                // fraction of a cell. For example, pivot (0, 1) with 100x50 cells moves the item
                // by (0, 50).
                return (null != rectTransform) ? rectTransform.pivot : Vector2.zero;
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void initializeItem()
        {
            // This stays null when the owner does not implement IListView_uGUI.
            this._iListView = this._ownerListView as IListView_uGUI;
        }

        /// <summary>
        /// カリングの更新処理
        /// </summary>
        /// <param name="offset">オフセット.</param>
        /// <param name="viewMin">View左下.</param>
        /// <param name="viewMax">View右上.</param>
        public override void updateCulling(Vector2 offset, Vector2 viewMin, Vector2 viewMax)
        {
            var rectTransform = this.rectTransform;
            var rect = rectTransform.rect;

            Vector2 center  = rectTransform.localPosition;
            // These are the rect's half-extents. A 200x60 rect gives (100, 30), so at local
            // position (0, -400) with zero offset the box is (-100, -430)-(100, -370). That box is
            // culled against a view whose min y is -300, because -370 < -300.
            Vector2 size    = rect.size * 0.5f;
            Vector2 vMin    = (center + offset) - size;
            Vector2 vMax    = (center + offset) + size;
            
            // This is the same test as the NGUI item: the item is culled only when it lies wholly
            // outside one side, and onItemCullChanged fires only when the state flips.
            bool isCull         = this.IsCulling;
            this.IsCulling  = false;
            if (vMax.x < viewMin.x)
            {
                this.IsCulling    = true;
            }
            else if (vMax.y < viewMin.y)
            {
                this.IsCulling    = true;
            }
            else if (vMin.x > viewMax.x)
            {
                this.IsCulling    = true;
            }
            else if (vMin.y > viewMax.y)
            {
                this.IsCulling    = true;
            }
            if (isCull != this.IsCulling)
            {
                this.onItemCullChanged(this.IsCulling);
            }
        }
    }
}
