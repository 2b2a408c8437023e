namespace Zenlavan
{
	using UnityEngine;
	using UnityEngine.EventSystems;

    /// <summary>
    /// ListView Item の 基底クラス
    /// </summary>
    public abstract class ListItemBase : UIComponentBase, IEventPointerClick, IEventPointerPress, IEventPointerCursor, IEventDrag, IEventSelect
    {
        /// <summary>
        /// 所属する ListView
        /// </summary>
        protected ListViewBase _ownerListView;
        
        /// <summary>
        /// アイテムに渡される情報
        /// </summary>
        protected object _itemData;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected ListItemBase()
            : base()
        {
        }

        /// <summary>
        /// Hook run from InitializeItem after the owner list view is assigned, so overrides can
        /// already read _ownerListView.
        /// </summary>
        protected virtual void initializeItem()
        {
        }

        /// <summary>
        /// 毎フレームのUpdate処理
        /// </summary>
        /// <param name="dt">経過時間.</param>
        protected virtual void updateItem(float dt)
        {
        }

        /// <summary>
        /// OnDestroy時の処理
        /// </summary>
        protected virtual void destroyItem()
        {
        }

        /// <summary>
        /// 情報変更時に呼ばれる
        /// </summary>
        protected virtual void onItemDataChanged()
        {
        }

        /// <summary>
        /// カリング状態変更時に呼ばれる
        /// </summary>
        /// <param name="isCulling">カリング中: true / 表示中: false.</param>
        protected virtual void onItemCullChanged(bool isCulling)
        {
        }

        /// <summary>
        /// カリングの更新処理
        /// </summary>
        /// <param name="offset">オフセット.</param>
        /// <param name="viewMin">View左下.</param>
        /// <param name="viewMax">View右上.</param>
        public virtual void updateCulling(Vector2 offset, Vector2 viewMin, Vector2 viewMax)
        {
        }

        /// <summary>
        /// コンポーネント毎の個別の更新処理
        /// </summary>
        /// <param name="dt">Deltatime.</param>
        protected override void updateComponent(float dt)
        {
            // Per-frame work is delegated to updateItem; the owning list view drives this through
            // CallUpdate, after updateCulling for the same item.
            this.updateItem(dt);
        }

        /// <summary>
        /// ポインターが上に乗った時の処理
        /// </summary>
        /// <param name="go">カーソルが乗ったオブジェクト.</param>
        public virtual void OnPointerEnterHandler(GameObject go)
        {
        }

        /// <summary>
        /// ポインターが上から降りた時の処理
        /// </summary>
        /// <param name="go">カーソルが離れたオブジェクト.</param>
        public virtual void OnPointerExitHandler(GameObject go)
        {
        }

        /// <summary>
        /// ポインターが押下された時の処理
        /// </summary>
        /// <param name="go">クリックされたオブジェクト.</param>
        public virtual void OnPointerDownHandler(GameObject go)
        {
        }

        /// <summary>
        /// ポインターが離された時の処理
        /// </summary>
        /// <param name="go">離された場所にあるオブジェクト.</param>
        public virtual void OnPointerUpHandler(GameObject go)
        {
        }

        /// <summary>
        /// ポインターがクリックされた時の処理
        /// </summary>
        /// <param name="go">クリックしてるオブジェクト.</param>
        public virtual void OnPointerClickHandler(GameObject go)
        {
        }

        /// <summary>
        /// ドラッグ開始時の処理
        /// </summary>
        /// <param name="go">ドラッグ対象オブジェクト.</param>
        public virtual void OnDragStartHandler(GameObject go)
        {
        }

        /// <summary>
        /// ドラッグ中の処理
        /// </summary>
        /// <param name="go">ドラッグ中オブジェクト.</param>
        /// <param name="delta">変化位置.</param>
        public virtual void OnDragHandler(GameObject go, Vector2 delta)
        {
        }

        /// <summary>
        /// ドラッグ終了時の処理
        /// </summary>
        /// <param name="go">ドラッグ終了時のオブジェクト.</param>
        public virtual void OnDragEndHandler(GameObject go)
        {
        }

        /// <summary>
        /// ItemBaseの選択時の処理
        /// </summary>
        /// <param name="go">ターゲットオブジェクト.</param>
        /// <param name="selected">選択中フラグ(true:選択 false:解除).</param>
        public virtual void OnSelectHandler(GameObject go, bool selected)
        {}

        /// <summary>
        /// Item の初期化処理
        /// </summary>
        /// <param name="ownerListView">所属している List.</param>
        public void InitializeItem(ListViewBase ownerListView)
        {
            // The owner is stored before the hook runs so initializeItem overrides can depend on
            // it.
            _ownerListView = ownerListView;

            this.initializeItem();
        }

        /// <summary>
        /// アイテムをリセット
        /// </summary>
        public virtual void ResetItem()
        {
        }
        
        /// <summary>
        /// _itemData を T にキャストして返す
        /// </summary>
        /// <returns>_itemData が キャスト可能なら_itemData / それ以外ならnull.</returns>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetItemData<T>() where T : class
        {
            // Returns null both when no data is set and when the data is not a T, so callers
            // cannot tell those two cases apart.
            return _itemData as T;
        }

        /// <summary>
        /// _itemData プロパティ
        /// </summary>
        public object ItemData
        {
            get { return _itemData; }
            set 
            {
                // The old value is kept so the change callback fires only when the reference
                // actually changes; assigning the same object again does not call
                // onItemDataChanged.
                var temp = _itemData;
                _itemData = value;
                // This is a reference comparison on object, so a value type boxed twice compares
                // as different and still triggers the callback.
                if (temp != _itemData)
                {
                    this.onItemDataChanged();
                }
            }
        }

        /// <summary>
        /// 表示領域の取得
        /// </summary>
        public virtual Rect VisibleRect
        {
            // The base class reports an empty rect at the origin; the toolkit subclasses override
            // it with real bounds.
            get { return Rect.MinMaxRect(0f, 0f, 0f, 0f); }
        }

        /// <summary>
        /// カリング状態取得
        /// </summary>
        public virtual bool IsCulling
        {
            // Starts true from initializeObject, so the first updateCulling that finds the item on
            // screen reports a change to false.
            get;
            protected set;
        }

        /// <summary>
        /// ピボット位置
        /// </summary>
        public virtual Vector2 PivotOffset
        {
            // Zero means the item's position is treated as its lower-left corner when
            // RepositionItem adds the pivot offset.
            get { return Vector2.zero; }
        }
        
        /// <summary>
        /// このItem の OwnerListView プロパティ
        /// </summary>
        public ListViewBase OwnerListView
        {
            get { return _ownerListView; }
            set { _ownerListView = value; }
        }
        
        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void initializeObject()
        {
            base.initializeObject();

            // Items begin culled, so the first visibility check raises onItemCullChanged(false)
            // for any item that starts inside the view.
            this.IsCulling = true;
        }
        
        /// <summary>
        /// Destroy時の処理
        /// </summary>
        protected override void OnDestroy()
        {
            // Only destroyItem runs here; the base OnDestroy is not called.
            this.destroyItem();
        }
    }
}
