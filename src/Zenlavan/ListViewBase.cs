namespace Zenlavan
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;

	/// <summary>
	/// ListView の 基底クラス
	/// </summary>
	public abstract class ListViewBase : UIComponentBase 
	{
        #region Enum

        /// <summary>
        /// ListView の方向
        /// </summary>
        public enum Direction
        {
            Horizontal,
            Vertical,
        }

        #endregion

        /// <summary>
        /// ListView のルートになるオブジェクト(ここに Item以下が表示されていく)
        /// </summary>
        protected Transform _contentRoot;

        /// <summary>
        /// list.
        /// </summary>
        protected List<ListItemBase> _itemList = new List<ListItemBase>();

        /// <summary>
        /// 表示領域用 Rectange .
        /// </summary>
        protected Rect _clipRect;

        /// <summary>
        /// 余白.
        /// </summary>
        protected RectOffset _margin = new RectOffset();

        /// <summary>
        /// リストの並び方向.
        /// </summary>
        protected Direction _listDirection;

        /// <summary>
        /// 一つの Cell の width.
        /// </summary>
        protected int _cellWidth;

        /// <summary>
        /// 一つの Cell の height.
        /// </summary>
        protected int _cellHeight;

        /// <summary>
        /// "リストの並び方向" により、それぞれ横一列、縦一列の最大項目数.
        /// </summary>
        protected int _maxPerLine;

        /// <summary>
        /// The _clip range.
        /// </summary>
        protected Vector4 _clipRange;

        /// <summary>
        /// The _contents size.
        /// </summary>
        protected Vector2 _contentSize;

        /// <summary>
        /// ・"_contentRoot" (リストが生成される TransformのスクロールPosを表す.
        /// </summary>
        /// <value>The scroll position.</value>
        public abstract Vector2 ScrollPosition { get; set; }

        /// <summary>
        /// Container上端/下端と ClipViewの上端/下端の差
        /// </summary>
        public abstract Vector2 ScrollOffset { get; }

        /// <summary>
        /// Gets the clip rect.
        /// </summary>
        /// <returns>The clip rect.</returns>
        public abstract Rect GetClipRect();

        /// <summary>
        /// Sets the clip rect.
        /// </summary>
        /// <param name="rect">Rect.</param>
        public abstract void SetClipRect(Rect rect);
        
        /// <summary>
        /// ItemList の Sort
        /// </summary>
        /// <param name="comparison">カスタム ComparisonDelegate (引数 ＆ 返り値の型は System.Collections.Generic.List<T>.Sort に合わせる).</param>
        public virtual void ExecSort(Comparison<ListItemBase> comparison = null)
        {
            // A null comparison falls back to defaultSortMethod, which orders only by nullness
            // (non-null first). It returns 0 for every pair of non-null items, and List.Sort is
            // not stable, so their relative order may change.
            _itemList.Sort(comparison ?? defaultSortMethod);
        }

        /// <summary>
        /// LocalPosition プロパティ(スクロールしたい場合はこのポジションを書き換える).
        /// </summary>
        public Vector2 LocalPosition
        {
            get { return (Vector2)cachedTransform.localPosition; }
            set { cachedTransform.localPosition = value; }
        }

        /// <summary>
        /// itemの数.
        /// </summary>
        public int ItemCount
        {
            get { return _itemList.Count; }
        }

        /// <summary>
        /// 階層構造が変化したかどうかを返す(変化時には任意で何か表示を調整したくなると思うので.
        /// </summary>
        /// <value><c>true</c> if this instance is hierarchy changed; otherwise, <c>false</c>.</value>
        protected bool IsHierarchyChanged { get; set; }
        
        /// <summary>
        /// OnCreateItem の時に呼ばれる
        /// </summary>
        /// <param name="item">アイテム.</param>
        protected virtual void createItemCallback(ListItemBase item)
        {
        }

        /// <summary>
        /// OnRemoveItem の時に呼ばれる
        /// </summary>
        /// <param name="item">アイテム.</param>
        protected virtual void removeItemCallback(ListItemBase item)
        {
        }

        /// <summary>
        /// Item を生成する .
        /// </summary>
        /// <param name="name">ItemName.</param>
        /// <param name="prefab">ItemPrefab.</param>
        /// <param name="insert">挿入する場所の直前になるItem, null 指定時は末尾に追加.</param>
        [SLua.DoNotToLua]
        public T CreateItem<T>(string name, GameObject prefab, ListItemBase insert = null) where T : ListItemBase
        {
            // Null when T is not a ListItemBase type, and also when the created component is not a
            // T.
            return this.CreateItem(name, prefab, typeof(T), insert) as T;
        }

        /// <summary>
        /// Item を生成する .
        /// </summary>
        /// <param name="name">ItemName.</param>
        /// <param name="prefab">ItemPrefab.</param>
        /// <param name="itemType">アイテムのタイプ.</param>
        /// <param name="insert">挿入する場所の直前になるItem, null 指定時は末尾に追加.</param>
        public ListItemBase CreateItem(string name, GameObject prefab, System.Type itemType, ListItemBase insert = null)
        {
            // The type is checked before the GameObject is instantiated, so a bad type creates no
            // object.
            if (!this.checkListItemType(itemType))
            {
                return null;
            }

            GameObject obj;
            if (null != prefab)
            {
                // The name argument overrides the clone's default name, so RemoveItem(string) can
                // find it by that name.
                obj = UnityEngine.Object.Instantiate(prefab);
                obj.name = name;
            }
            else
            {
                obj = new GameObject(name);
            }

            return createItem(itemType, obj, insert);
        }

        /// <summary>
        /// リスト内の Item を全て取得する
        /// </summary>
        public ListItemBase[] GetItemAll()
        {
            return _itemList.ToArray();
        }

        /// <summary>
        /// 指定した name の Item を破棄し、_itemList からも削除する.
        /// 複数 Exist していた場合には 最初に見つかった Item のみ削除対象とする.
        /// 検索は毎回.
        /// </summary>
        /// <param name="name">Item の name.</param>
        public void RemoveItem(string name)
        {
            // Finds the first item in list order whose GameObject name matches, using a linear
            // search on every call.
            var item = _itemList.Find(obj => name == obj.name);

            if (item != null)
            {
                RemoveItem(item);
            }
        }

        /// <summary>
        /// 指定の Item を破棄し、_itemList からも削除する.
        /// </summary>
        /// <param name="item">ListItemBase.</param>
        public void RemoveItem(ListItemBase item)
        {
            if (item != null)
            {
                // Remove 時に一回呼ぶ.
                removeItemCallback(item);

                _itemList.Remove(item);

                // 親子関係を解消してから破棄
                item.cachedTransform.SetParent(null, false);

                GameObject.Destroy(item.gameObject);

                IsHierarchyChanged = true;
            }
        }

        /// <summary>
        /// 全ての Item を破棄し、内部配列もClear する
        /// </summary>
        public virtual void RemoveItemAll()
        {
            // The list is not changed inside this loop, and is cleared only once afterwards, so
            // the enumeration stays valid.
            foreach (var item in _itemList)
            {
                // Remove 時に一回呼ぶ.
                removeItemCallback(item);

                item.cachedTransform.SetParent(null, false);
                GameObject.Destroy(item.gameObject);
            }

            IsHierarchyChanged = true;

            _itemList.Clear();
        }

        /// <summary>
        /// リスト内の Item に対して指定の処理を行う.
        /// </summary>
        /// <param name="action">Action.</param>
        public void ForEachItem(Action<ListItemBase> action)
        {
            if (action == null)
            {
                return;
            }

            // The count is captured once. Items added by the action are not visited, and removing
            // items during the loop can go out of range.
            int cnt = _itemList.Count;
            for (int i = 0; i < cnt; ++i)
            {
                action(this._itemList[i]);
            }
        }

        /// <summary>
        /// グリッドの並び方向（横一列か縦一列）、１セルあたり幅＆高さ、maxPerLine を登録する.
        /// maxPerLine に 0をセットすると、clipRect情報から算出する.
        /// </summary>
        /// <param name="dir">Dir.</param>
        /// <param name="cellWidth">Cell width.</param>
        /// <param name="cellHeight">Cell height.</param>
        /// <param name="maxPerLine">Max per line.</param>
        public void SetGridLayout(Direction dir, int cellWidth, int cellHeight, int maxPerLine)
        {
            _listDirection = dir;
            _cellWidth = cellWidth;
            _cellHeight = cellHeight;
            // Zero asks for a count derived from the clip rect, which needs GetClipRect to be
            // valid already; negative values are stored as given.
            _maxPerLine = (maxPerLine == 0) ? calculateMaxPerLine(dir, cellWidth, cellHeight) : maxPerLine;
        }

        /// <summary>
        /// リストの表示位置調整用に余白サイズを指定する.
        /// </summary>
        /// <param name="left">Left.</param>
        /// <param name="right">Right.</param>
        /// <param name="top">Top.</param>
        /// <param name="bottom">Bottom.</param>
        public virtual void SetMarginSize(int left, int right, int top, int bottom)
        {
            _margin.left = left;
            _margin.right = right;
            _margin.top = top;
            _margin.bottom = bottom;
        }

        /// <summary>
        /// Marginの更新処理
        /// </summary>
        public virtual void UpdateMargin()
        {
        }

        /// <summary>
        /// リストに登録している Item を再配置する.
        /// </summary>
        public virtual void RepositionItem()
        {
            float width = _cellWidth;
            float height = _cellHeight;
            // Positions are centre-based cell origins; each item is shifted by its own pivot times
            // the cell size so that its pivot lands correctly.
            this.reposition(_itemList.Count, _listDirection, _cellWidth, _cellHeight, _maxPerLine, (idx, pos) =>
            {
                var item = _itemList[idx];
                if (null != item)
                {
                    var pivotOffset = item.PivotOffset;
                    pos.x += width * pivotOffset.x;
                    pos.y += height * pivotOffset.y;
                    item.localPosition = pos;
                }
            });
        }

        /// <summary>
        /// 指定位置に表示要素を再配置する処理
        /// </summary>
        /// <param name="itemCount">表示要素数.</param>
        /// <param name="dir">配置方向.</param>
        /// <param name="cellWidth">左右幅.</param>
        /// <param name="cellHeight">上下高.</param>
        /// <param name="maxPerLine">1行/列最大表示数.</param>
        /// <param name="positionCallback">位置反映</param>
        protected virtual void reposition(int itemCount, Direction dir, int cellWidth, int cellHeight, int maxPerLine, Action<int, Vector2> positionCallback)
        {
            int x = 0;
            int y = 0;
            int idx;
            // Sign of the cell size, ±1, so negative sizes lay items out in the opposite
            // direction. A zero cell size is treated as positive.
            var signX = cellWidth < 0 ? -1 : 1;
            var signY = cellHeight < 0 ? -1 : 1;
            float offsetX = cellWidth * 0.5f * -signX;
            float offsetY = cellHeight * 0.5f * -signY;
            Vector2 pos = Vector2.zero;
            Action loopIncrement = null;

            if (null == positionCallback) return;
            _contentSize = calculateContentSize(itemCount, dir, cellWidth, cellHeight, maxPerLine);

            // 配置方針を切り替えて反映
            if (dir == Direction.Vertical)
            {
                // Vertical fills a row across first and then moves down a row. When maxPerLine is
                // 0 or less, everything stays on one row.
                loopIncrement = () => { if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; } };
            }
            else
            {
                loopIncrement = () => { if (++y >= maxPerLine && maxPerLine > 0) { y = 0; x++; } };
            }

            // Centres the grid on the origin. For example, a content width of 300 with a positive
            // cellWidth gives offsetX -150, so x runs from -150 onward. These values replace the
            // offsets computed above.
            offsetX = _contentSize.x * 0.5f * -signX;
            offsetY = _contentSize.y * 0.5f * -signY;

            for (idx = 0; idx < itemCount; ++idx)
            {
                // The first item sits at the lower-left of the grid, before the pivot offset is
                // applied; the callback adds the pivot shift.
                pos.x = x * cellWidth + offsetX;
                pos.y = y * cellHeight + offsetY;
                positionCallback(idx, pos);
                loopIncrement();
            }
        }

        /// <summary>
        /// Contentのサイズを計算する処理
        /// </summary>
        /// <returns>計算結果.</returns>
        /// <param name="dir">The direction.</param>
        /// <param name="cellWidth">Cell width.</param>
        /// <param name="cellHeight">Cell height.</param>
        /// <param name="maxPerLine">Max per line.</param>
        public virtual Vector2 CalculateContentSize(Direction dir, int cellWidth, int cellHeight, int maxPerLine)
        {
            return calculateContentSize(_itemList.Count, dir, cellWidth, cellHeight, maxPerLine);
        }

        /// <summary>
        /// Contentのサイズを計算する処理
        /// </summary>
        /// <returns>計算結果.</returns>
        /// <param name="itemCount">表示要素数.</param>
        /// <param name="dir">配置方向.</param>
        /// <param name="cellWidth">左右幅.</param>
        /// <param name="cellHeight">上下高.</param>
        /// <param name="maxPerLine">1行/列最大表示数.</param>
        protected virtual Vector2 calculateContentSize(int itemCount, Direction dir, int cellWidth, int cellHeight, int maxPerLine)
        {
            // x:Width 
            // y:Height
            Vector2 size = Vector2.zero;

            // DivByZero!
            if (cellWidth == 0 || cellHeight == 0)
            {
                // A zero cell size would break the later layout, so an empty size is returned
                // instead.
                AppDebug.DebugLog.PrintErrorZenlavan("cell size is 0 ( {0}, {1} )", cellWidth, cellHeight);
                return size;
            }

            cellWidth = Mathf.Abs(cellWidth);
            cellHeight = Mathf.Abs(cellHeight);
            if (maxPerLine == 0)
            {
                maxPerLine = this.calculateMaxPerLine(dir, cellWidth, cellHeight);
            }

            int columns = 0, rows = 0;
            switch (dir)
            {
                case Direction.Horizontal:
                // Ceiling division. For example, 7 items with maxPerLine 3 give 3 columns. The
                // full maxPerLine is reserved on the other axis even when fewer items exist.
                columns = (itemCount + (maxPerLine - 1)) / maxPerLine;
                rows = maxPerLine;
                break;
                case Direction.Vertical:
                columns = maxPerLine;
                rows = (itemCount + (maxPerLine - 1)) / maxPerLine;
                break;
            }
            // Sizes are always non-negative because the cell sizes were made absolute above.
            size.x = cellWidth * columns;
            size.y = cellHeight * rows;

            return size;
        }
        
        /// <summary>
        /// 1行/列辺りの要素数を算出する
        /// </summary>
        /// <returns>表示領域から算出した要素数(最低1).</returns>
        /// <param name="dir">配置方向.</param>
        /// <param name="cellWidth">左右.</param>
        /// <param name="cellHeight">上下.</param>
        protected int calculateMaxPerLine(Direction dir, int cellWidth, int cellHeight)
        {
            var clipRect = GetClipRect();
            // Horizontal lists stack along the height, vertical lists along the width. The value
            // is truncated and is at least 1, so a clip of 250 with cells of 100 gives 2.
            int maxPerLine = dir == Direction.Horizontal ? (int)(clipRect.height / Mathf.Abs(cellHeight)) : 
                (int)(clipRect.width / Mathf.Abs(cellWidth));
            
            return Mathf.Max(1, maxPerLine);
        }

        /// <summary>
        /// リストに表示領域用のスクロールバーを設定する
        /// </summary>
        public virtual void SetScrollBar(ScrollBarBase scrollBar, Direction direction)
        {
        }

        /// <summary>
        /// ListView の初期化処理
        /// </summary>
        protected override void initializeObject()
        {
            this.initializeListView();
        }
        
        /// <summary>
        /// ListViewBase の各環境での初期化処理
        /// </summary>
        protected virtual void initializeListView()
        {
        }
        
        /// <summary>
        /// ListView の更新処理
        /// </summary>
        protected virtual void updateListView()
        {
            // ViewBaseのUpdate処理をItemに伝播させてます
            float dt            = Time.deltaTime;
            // Offset and view bounds are read once per frame and shared by every item.
            Vector2 offset      = this.ScrollOffset;
            var viewRect        = this.GetClipRect();
            Vector2 viewMin     = viewRect.min;
            Vector2 viewMax     = viewRect.max;
            var count           = _itemList.Count;
            for (int i = 0; i < count; ++i)
            {
                // Culling is updated before the item's update, so updateItem sees the current
                // IsCulling.
                _itemList[i].updateCulling(offset, viewMin, viewMax);
                _itemList[i].CallUpdate(dt);
            }
        }

        /// <summary>
        /// ListView の破棄処理
        /// </summary>
        protected virtual void destroyListView()
        {
        }

        /// <summary>
        /// 毎フレームの更新処理.
        /// </summary>
        protected void Update()
        {
            this.updateListView();

            // Cleared after the update, so subclasses see a hierarchy change for exactly one
            // updateListView call.
            IsHierarchyChanged = false;
        }


        /// <summary>
        /// Destroy 時に呼ばれるメソッド.
        /// </summary>
        protected sealed override void OnDestroy()
        {
            this.destroyListView();
        }

        /// <summary>
        /// Item を生成する .
        /// </summary>
        /// <param name="itemType">アイテムのタイプ.</param>
        /// <param name="obj">The game object.</param>
        /// <param name="insert">挿入したい場所のアイテム.</param>
        private ListItemBase createItem(System.Type itemType, GameObject obj, ListItemBase insert = null)
        {
            if (!this.checkListItemType(itemType))
            {
                return null;
            }

            // Content ルート配下に配置する
            this.SetParent(obj.transform, this._contentRoot ?? this.cachedTransform);
            
            // AddComponent runs the item's Unity lifecycle first; InitializeItem then supplies the
            // owner.
            ListItemBase item = obj.AddComponent(itemType) as ListItemBase;
            item.InitializeItem(this);

            // Itemの末尾に追加 or 指定の位置（inset）の直前
            if (null == insert)
            {
                _itemList.Add(item);
            }
            else
            {
                // LastIndexOf picks the last occurrence; the new item is placed in front of it.
                int insertIdx = _itemList.LastIndexOf(insert);
                if (0 <= insertIdx)
                {
                    _itemList.Insert(insertIdx, item);
                }
                else
                {
                    // insert に入ってくるアイテムが null じゃない & this._itemList に含まれてない 状態なので、フェイルセーフ含めて末尾に入れる
                    _itemList.Add(item);
                }
            }

            IsHierarchyChanged = true;

            return item;
        }

        /// <summary>
        /// ListItemBase として生成可能なタイプかどうかを返す
        /// </summary>
        /// <param name="itemType">アイテムのタイプ.</param>
        private bool checkListItemType(System.Type itemType)
        {
            if (!typeof(ListItemBase).IsAssignableFrom(itemType))
            {
                AppDebug.DebugLog.PrintErrorZenlavan("`{0}` is not assignable from `ListItemBase`", (null != itemType ? itemType.FullName : "(null)"));
                return false;
            }
            return true;

        }

        /// <summary>
        /// List.Sort の割り当て用のデフォルトメソッド.
        /// </summary>
        /// <param name="x">List.Item.</param>
        /// <param name="y">List.Item.</param>
        private int defaultSortMethod(ListItemBase x, ListItemBase y)
        {
            int result;
            sortComparisonNullCheck(x, y, out result);
            return result;
        }

        /// <summary>
        /// List.Sort の NullCheck 処理.
        /// </summary>
        /// <returns><c>true</c>, If 比較対象の一つ以上が null.</returns>
        /// <param name="x">比較オブジェクト1.</param>
        /// <param name="y">比較オブジェクト2.</param>
        /// <param name="result">List.Sort の result.</param>
        /// <typeparam name="T">比較の対象オブジェクトのクラス.</typeparam>
        protected bool sortComparisonNullCheck<T>(T x, T y, out int result) where T : class
        {
            // Nulls sort after non-null values; the return value says whether the comparison is
            // already decided.
            if((x == null) && (y == null)){
                // どっちもnull
                result = 0;
                return true;
            } else if(y == null){
                // yがnull
                result = -1;
                return true;
            } else if(x == null){
                // xがnull
                result = 1;
                return true;
            } else {
                result = 0;
                return false;
            }
        }
    }
}
