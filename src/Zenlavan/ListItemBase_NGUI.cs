/*
 * Adapts list items to NGUI. An item can be wired to a UIScrollView for drag scrolling, and its
 * hidden or shown state comes from a widget's box tested against the list's view rectangle.
 * InitializeItem picks the item's own UIWidget as the culling widget. The owning list calls
 * updateCulling each frame, and onItemCullChanged fires only when the state changes.
 */
namespace Zenlavan
{
    using System;

    using UnityEngine;

    /// <summary>
    /// ListView に表示するアイテムオブジェクトのNGUI用ベース
    /// </summary>
    public class ListItemBase_NGUI : ListItemBase
    {
        /// <summary>
        /// ドラッグスクロール用コンポーネントをセットする
        /// </summary>
        public void SetDraggable(UIScrollView scrollView)
        {
            // UIScrollView からのドラッグ操作を受けるために UIDragScrollView コンポーネント追加
            
            var widgets = this.GetComponentsInChildren<UIWidget>(true);
            // Adds a UIDragScrollView bound to the given scroll view to a widget's object. An
            // object that already has one keeps it with its existing scrollView, so visiting the
            // root widget a second time through the children array does nothing.
            Action<UIWidget> setAction = (w) =>
                {
                    if (null == w)
                    {
                        return;
                    }
                    
                    UIDragScrollView dragScrollView = w.GetComponent<UIDragScrollView>();
                    if (null == dragScrollView)
                    {
                        dragScrollView = w.gameObject.AddComponent<UIDragScrollView>();
                        dragScrollView.scrollView = scrollView;
                    }
                };
            // 自身に Widget があれば追加する
            setAction(this.GetComponent<UIWidget>());

            // 子オブジェクトから全部処理
            foreach (var w in widgets)
            {
                setAction(w);
            }
        }

        /// <summary>
        /// カリング判定用 Widget コンポーネント参照
        /// </summary>
        public virtual UIWidget CullingWidget { get; set; }
        
        /// <summary>
        /// ピボットオフセット
        /// </summary>
        public override Vector2 PivotOffset
        {
            get
            {
                var widget = this.CullingWidget;
                // Without a culling widget the Center pivot's offset is used. RepositionItem
                // multiplies this offset by the cell width and height when placing the item.
                return NGUIMath.GetPivotOffset( (null != widget) ? widget.pivot : UIWidget.Pivot.Center );
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void initializeItem()
        {
            // Only the root object's widget is used. When it has none, updateCulling returns at
            // once and IsCulling keeps the true set in initializeObject.
            this.CullingWidget = this.GetComponent<UIWidget>();
        }
        
        /// <summary>
        /// カリングの更新処理
        /// </summary>
        /// <param name="offset">オフセット.</param>
        /// <param name="viewMin">View左下.</param>
        /// <param name="viewMax">View右上.</param>
        public override void updateCulling(Vector2 offset, Vector2 viewMin, Vector2 viewMax)
        {
            var widget = this.CullingWidget;
            if (null == widget)
            {
                return;
            }

            Vector2 center  = this.cachedTransform.localPosition;
            Vector2 size    = new Vector2(widget.width * 0.5f, widget.height * 0.5f);
            Vector2 vMin    = (center + offset) - size;
            Vector2 vMax    = (center + offset) + size;
            
            // The item counts as visible on any overlap, edges touching included, and is culled
            // only when it lies wholly past one side. For example, local position (0, 300), zero
            // offset and a 100x80 widget give the box (-50, 260)-(50, 340). Against a view of
            // (-200, -150)-(200, 150), vMin.y 260 > 150, so the item is culled.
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
            // Comparing with the state from before this call makes onItemCullChanged run once per
            // transition, not every frame.
            if (isCull != this.IsCulling)
            {
                this.onItemCullChanged(this.IsCulling);
            }
        }

        /// <summary>
        /// Destroy 時の処理
        /// </summary>
        protected override void destroyItem()
        {
        }
    }
}
