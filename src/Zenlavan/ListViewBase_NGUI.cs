/*
 * Ties the grid list to an NGUI UIPanel and UIScrollView. The panel's final clip region gives the
 * origin-centred view rect used for culling and per-line counts, and it also gives the scroll
 * offset added to item positions. initializeListView must run first, since most members read
 * _panel or _scrollView. SetMarginSize creates a child widget that UpdateMargin sizes to the
 * content plus margins; the widget is resized again on repositioning and after frames in which
 * items changed. RepositionItem also restricts the scroll view and caches its bounds in
 * _viewBounds, which the ScrollPosition getter turns into a 0..1 position.
 */
namespace Zenlavan
{
	using System;

	using UnityEngine;

	/// <summary>
	/// NGUI 用の ListView .
	/// </summary>
	public class ListViewBase_NGUI : RecycledListViewBase, IListView_NGUI
	{
        #region Serialize Fields

        protected UIPanel _panel;
        protected UIScrollView _scrollView;

        /// <summary>
        /// This is the child widget sized to the content plus margins. It stays null until
        /// SetMarginSize creates it, and UpdateMargin does nothing while it is null.
        /// </summary>
        protected UIWidget _marginObject;
        
        #endregion

        #region Fields

        /// <summary>
        /// margin のデフォルトオブジェクト名
        /// </summary>
        private static readonly string MARGIN_OBJECT_NAME = "MarginObject";

        /// <summary>
        /// View の bounds
        /// </summary>
        protected Bounds _viewBounds;
        #endregion

        #region Properties

        #region IListview_NGUI

        /// <summary>
        /// UIPanel 参照取得用
        /// </summary>
        public UIPanel Panel
        {
            get { return _panel; }
        }

        /// <summary>
        /// UIScrollView 参照取得用
        /// </summary>
        public UIScrollView ScrollView
        {
            get { return _scrollView; }
        }

        #endregion

        #region IListView_UNGUI

        /// <summary>
        /// スクロールビューのコンテンツマージン取得
        /// </summary>
        /// <value>The cache margin object.</value>
        public UIWidget MarginWidget
        {
            get { return _marginObject; }
        }

        #endregion
        #endregion

        /// <summary>
        /// 正規化されたスクロール位置.
        /// </summary>
        /// <value>The scroll position.</value>
        public override Vector2 ScrollPosition
        {
            get 
            {
                Vector2 scrollPos = new Vector2();

                Func<float, float> calcClipRegion = (value) =>
                    {
                        // Turns a clip width or height into a whole half-extent. For example,
                        // 301.4 rounds to 301, drops to the even 300, and halves to 150.
                        int ivalue = Mathf.RoundToInt(value);
                        // 奇数なら 1 を引いておく
                        if ((ivalue & 1) != 0)
                        {
                            // 偶数に揃える
                            ivalue--;
                        }
                        return Mathf.Round(ivalue * 0.5f);
                    };

                Func<Vector2, Vector2, Vector2, Vector2> calcNormailized = (v, cSize, vSize) =>
                    {
                        Vector2 n = Vector2.zero;
                        // Each offset is divided by the content length and clamped to 0..1. When
                        // the clip area is not smaller than the content on an axis, the offset's
                        // sign is flipped first.
                        n.x = Mathf.Clamp01( ( (vSize.x < cSize.x) ? v.x : -v.x ) / cSize.x);
                        n.y = Mathf.Clamp01( ( (vSize.y < cSize.y) ? v.y : -v.y ) / cSize.y);
                        return n;
                    };

                // The result stays (0, 0) until both the panel and the scroll view exist.
                // _viewBounds is only filled by RepositionItem, so this getter reflects the bounds
                // from the last repositioning.
                if (null != _panel && null != _scrollView)
                {
                    // スクロール領域を正規化して返す

                    // スクロールコンテンツ内に含まれる要素の中で端にあるもの同士間の距離
                    // （コンテンツの全長と読み替えても良い.
                    var viewSize = (Vector2)(_viewBounds.max - _viewBounds.min);

                    // 現在の clipRange
                    var vClipRange = _panel.finalClipRegion;
                    var clipPos = (Vector2)vClipRange;
                    var clipSize = new Vector2(calcClipRegion(vClipRange.z), calcClipRegion(vClipRange.w));
                    if (_panel.clipping == UIDrawCall.Clipping.SoftClip)
                    {
                        // initializeListView sets the softness to zero, so this subtracts nothing
                        // unless the softness is changed later.
                        clipSize -= _panel.clipSoftness;
                    }
                    var clipOrg = (Vector2)_viewBounds.min;

                    // clipRegion の左下と右上
                    var vMin = clipPos - clipSize;
                    var vMax = clipPos + clipSize;

                    // These are the distances from the content's lower-left edge to the clip's
                    // lower-left edge, and from the clip's upper-right edge to the content's
                    // upper-right edge.
                    var minOffset = vMin - clipOrg;
                    var maxOffset = (Vector2)_viewBounds.max - vMax;
            
                    minOffset = calcNormailized(minOffset, viewSize, clipSize * 2f);
                    maxOffset = calcNormailized(maxOffset, viewSize, clipSize * 2f);

                    var oSum = minOffset + maxOffset;
                    // x is the share of the slack that lies before the clip. For example, content
                    // spanning -500..500 and a clip 400 wide centred at 100 give offsets of 400
                    // and 200, normalized to 0.4 and 0.2, so x = 0.4 / 0.6 ≈ 0.67. y is flipped so
                    // that the top end reads 0, and an axis with a slack sum of 0.001 or less
                    // reads 0.
                    scrollPos.x = (oSum.x > 0.001f) ? minOffset.x / oSum.x : 0f;
                    scrollPos.y = (oSum.y > 0.001f) ? (1 - (minOffset.y / oSum.y) ): 0f;
                }

                return scrollPos;
            }

            set 
            { 
                // 指定の ScrollPosition へのスクロール
                if (null != _scrollView)
                {
                    // The normalized values go straight to the scroll view, which moves the
                    // content to match.
                    _scrollView.SetDragAmount(value.x, value.y, false);
                }
            }
        }
        
        /// <summary>
        /// .. Container上端/下端と ClipViewの上端/下端の差　（equal ScrollPanel clipOffset).
        /// </summary>
        public override Vector2 ScrollOffset
        {
            get 
            {
                if (null == _panel)
                {
                    return Vector2.zero;
                }

                var offset = new Vector2();
                offset.x = _panel.finalClipRegion.x;
                // This is the clip centre with y negated. updateListView adds it to each item's
                // local position before testing that position against the origin-centred
                // GetClipRect.
                offset.y = _panel.finalClipRegion.y * -1f;
                return offset;
            }
        }
	    
	    #region PublicMethods
        /// <summary>
        /// createItemCallback をオーバーライドして、ドラッグスクロールを設定する
        /// </summary>
        /// <param name="item">Item.</param>
        protected override void createItemCallback(ListItemBase item)
        {
            if (item is ListItemBase_NGUI)
            {
                var nguiItem = item as ListItemBase_NGUI;
                // This lets drags that start on the item's widgets scroll this list.
                nguiItem.SetDraggable(this._scrollView);
            }
        }
        
        /// <summary>
        /// Panel の Clip 範囲を原点中心の Rect として返す.
        /// </summary>
        /// <returns>The clip rect.</returns>
        public override Rect GetClipRect()
        {
            // The rect is centred on the origin, so a 400x300 clip region gives (-200, -150)-(200,
            // 150). With no panel the rect is empty, and calculateMaxPerLine then falls back to 1
            // per line.
            var rangeVec = _panel != null ? _panel.finalClipRegion : Vector4.zero;
            var halfWidth = rangeVec.z * 0.5f;
            var halfHeight = rangeVec.w * 0.5f;
            return Rect.MinMaxRect(-halfWidth, -halfHeight, halfWidth, halfHeight);
        }

        /// <summary>
        /// Sets the clip rect.
        /// </summary>
        /// <param name="rect">Rect.</param>
        public override void SetClipRect(Rect rect)
        {
            _clipRect = rect;
            // This writes the panel's base region, so _panel must already have been set by
            // initializeListView.
            _panel.baseClipRegion = new Vector4(rect.center.x, rect.center.y, rect.width, rect.height);
        }

        /// <summary>
        /// マージンのサイズ (ScrollView の中でリスト出力する際に不可欠.
        /// ListView の SetGridLayout の引数で指定した情報でマージンオブジェクトのサイズを決めている.
        /// </summary>
        /// <param name="left">Left.</param>
        /// <param name="right">Right.</param>
        /// <param name="top">Top.</param>
        /// <param name="bottom">Bottom.</param>
        public override void SetMarginSize(int left, int right, int top, int bottom)
        {
            base.SetMarginSize(left, right, top, bottom);

            // The margin widget is created on the first call and then resized to the current grid
            // on every call.
            createMargin();
            UpdateMargin();
        }

        /// <summary>
        /// Marginの更新処理
        /// </summary>
        public override void UpdateMargin()
        {
            if (null == _marginObject)
            {
                return;
            }

            _contentSize = this.CalculateContentSize(_listDirection, _cellWidth, _cellHeight, _maxPerLine);
            // The content size comes from the item count and the grid settings. For example,
            // Vertical layout, 100x50 cells, 3 per line and 7 items give 3 columns by 3 rows, or
            // 300x150; margins of 10, 10, 20 and 20 then make the widget 320x190. The call also
            // updates the shared _contentSize.
            _marginObject.SetDimensions((int)(_contentSize.x + _margin.left + _margin.right),
                                        (int)(_contentSize.y + _margin.top + _margin.bottom));
        }

        /// <summary>
        /// Itemの再配置処理
        /// </summary>
        public override void RepositionItem()
        {
            base.RepositionItem();

            // The margin is resized before the scroll view is restricted, and _viewBounds is
            // refreshed last so that ScrollPosition works from the bounds after this layout.
            this.UpdateMargin();

            if (null != _scrollView)
            {
                // 親クラスでの処理とあわせてRestrictWithinBounds追加
                _scrollView.RestrictWithinBounds(true);

                // scrollViewのboundを更新
                _viewBounds = _scrollView.bounds;
            }
        }

        /// <summary>
        /// SetScrollBar
        /// </summary>
        public override void SetScrollBar(ScrollBarBase scrollBar, Direction direction)
        {
            var scrollBarNGUI = scrollBar as ScrollBarBase_NGUI;
            // Only NGUI scroll bars are accepted. Any other type, or a missing scroll view, leaves
            // the scroll view unchanged.
            if (null == _scrollView || null == scrollBarNGUI)
            {
                return;
            }
            var nguiScrollBar = scrollBarNGUI.ScrollBar;

            // The direction selects which scroll-bar slot of the scroll view receives the bar.
            switch (direction)
            {
                case Direction.Horizontal:
                _scrollView.horizontalScrollBar = nguiScrollBar;
                break;
                case Direction.Vertical:
                _scrollView.verticalScrollBar = nguiScrollBar;
                break;
            }
        }
        #endregion

        #region OverrideListViewBase
        /// <summary>
        /// ListView の初期化処理
        /// </summary>
        protected override void initializeListView()
        {
            // These references must exist before SetClipRect, SetScrollBar or the scroll
            // properties are used. Soft clipping with zero softness keeps ScrollPosition's clip
            // size equal to the rounded half-region.
            _panel = this.checkComponent<UIPanel>(true);
            _panel.clipping = UIDrawCall.Clipping.SoftClip;
            _panel.clipSoftness = new Vector2(0f, 0f);
            _scrollView = this.checkComponent<UIScrollView>(true);
        }

        /// <summary>
        /// ListView の更新処理
        /// </summary>
        protected override void updateListView()
        {
            base.updateListView();

            // IsHierarchyChanged is set when items are created or removed, and Update clears it
            // right after this call. The margin is therefore resized once in each frame in which
            // the list changed.
            if (IsHierarchyChanged)
            {
                this.UpdateMargin();
            }
        }

        /// <summary>
        /// ListView の破棄処理
        /// </summary>
        protected override void destroyListView()
        {
        }

        #endregion

        #region PrivateMethods
        /// <summary>
        /// myself 配下にMarginオブジェクトを作る
        /// </summary>
        private void createMargin()
        {
            // An existing widget is reused, so repeated SetMarginSize calls keep working with the
            // same margin object.
            _marginObject = _marginObject ?? this.createMarginWidget(MARGIN_OBJECT_NAME, UIWidget.Pivot.Center);
        }

        /// <summary>
        /// HierarchyのセットアップようにWidgetコンポーネントを持ったオブジェクトを作成して返す
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="pivot">Pivot.</param>
        private UIWidget createMarginWidget(string name, UIWidget.Pivot pivot)
        {
            var marginObj = new GameObject(name);
            // The margin takes the panel's layer, or this object's layer when there is no panel.
            // It is parented under this object rather than the content root, and it is not added
            // to the item list.
            marginObj.layer = (null != _panel) ? _panel.gameObject.layer : this.gameObject.layer;
            this.SetParent(marginObj.transform, this.cachedTransform);
            
            var margin = marginObj.AddComponent<UIWidget>();
            // A centre pivot keeps the widget centred on this object's origin as SetDimensions
            // resizes it.
            margin.pivot = pivot;

            return margin;
        }
        #endregion

    }
}
