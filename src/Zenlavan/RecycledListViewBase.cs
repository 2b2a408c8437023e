/*
 * Keeps one data entry per list row and a pool of item views, and gives views only to rows inside
 * the recycle rectangle. Each update first returns to a queue the views of rows whose position
 * plus scroll offset lies outside that rectangle. Then every visible row without a view gets one
 * from the queue or a newly created one, up to the maximum item count. Layout positions are stored
 * on the data entries, so a row keeps its place while it has no view. Initialize must supply the
 * prefab, item type, cap and rectangle before the first update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Zenlavan
{
    public abstract class RecycledListViewBase : ListViewBase
    {
        // ****************************************
        // Member variable
        // ****************************************
        protected GameObject _usePrefab;                     // Using prefab.

        protected Type _listItemType;                        // Item type of list view.

        /// <summary>
        /// Compared with each row position plus the scroll offset; rows inside it, edges included,
        /// keep a view.
        /// </summary>
        protected Rect _recycleRect = new Rect();            // Recycle area.

        protected List<ListItemData> _itemDataList           // List of item data.
            = new List<ListItemData>();

        /// <summary>
        /// Views not attached to any row, waiting for reuse; markAsUnusedListItem fills the queue
        /// and getUnusedListItem drains it.
        /// </summary>
        protected Queue<ListItemBase> _unusedListItem        // Unused item of list view.
            = new Queue<ListItemBase>();

        /// <summary>
        /// Cap on created views; any negative value means no cap.
        /// </summary>
        protected int _maxListItem = -1;                     // Maximum number of list item.


        // ****************************************
        // Public method
        // ****************************************
        // Initialize recycled list view.
        public void Initialize(GameObject prefab, Type itemType, int maxItem, Rect recycleRect)
        {
            this._usePrefab = prefab;
            this._listItemType = itemType;
            this._maxListItem = maxItem;
            this._recycleRect = recycleRect;
        }


        // Add item data.
        public TData AddItemData<TData>(string dataName, object itemData) where TData : ListItemData, new()
        {
            return this.AddItemData(dataName, itemData, typeof(TData)) as TData;
        }

        // Add item data.
        public ListItemData AddItemData(string dataName, object itemData, Type dataType)
        {
            // A null type falls back to ListItemData; a type not derived from it is refused with
            // an error and null.
            dataType = dataType ?? typeof(ListItemData);
            if (!typeof(ListItemData).IsAssignableFrom(dataType))
            {
                AppDebug.DebugLog.PrintErrorZenlavan("`{0}` is not assignable from `ListItemData` class", (null != dataType) ? dataType.FullName : "(null)");
                return null;
            }

            // Activator needs the type to have a public parameterless constructor.
            ListItemData data = Activator.CreateInstance(dataType) as ListItemData;
            if (null != data)
            {
                data.Name = dataName;
                // The position stays zero until RepositionItem lays the rows out.
                data.LocalPosition = Vector3.zero;
                data.OwnerListView = this;
                data.UsingItem = null;
                data.ItemData = itemData;
                this._itemDataList.Add(data);
            }

            return data;
        }

        // Remove item data.
        public void RemoveItemData(string dataName)
        {
            // Only the first entry with this name is removed; with no match, Find yields null and
            // nothing happens.
            ListItemData data = this._itemDataList.Find((i) => {
                return (dataName == i.Name);
            });
            this.RemoveItemData(data);
        }

        // Remove item data.
        public void RemoveItemData(ListItemData data)
        {
            if (null == data)
            {
                return;
            }

            // The row's view goes back to the pool before the row itself is dropped.
            this.markAsUnusedListItem(data);
            this._itemDataList.Remove(data);
        }

        // Remove all item data.
        public void RemoveItemDataAll()
        {
            // Empties the pool and the row list without touching the views themselves.
            this._unusedListItem.Clear();
            this._itemDataList.Clear();
        }


        // Reposition items.
        public override void RepositionItem()
        {
            // Integer halves: a 75-wide cell adds 37, not 37.5.
            int halfW = this._cellWidth / 2;
            int halfH = this._cellHeight / 2;

            ListItemData itemData;
            // Each position from the base layout is shifted by half a cell, so a 100x40 cell moves
            // (0,0) to (50,20); a row that currently has a view moves that view too.
            this.reposition(this._itemDataList.Count, this._listDirection, this._cellWidth, this._cellHeight, this._maxPerLine,
                (idx, pos) => {
                    pos.x += halfW;
                    pos.y += halfH;

                    itemData = this._itemDataList[idx];
                    itemData.LocalPosition = pos;
                    if (null != itemData.UsingItem)
                    {
                        itemData.UsingItem.localPosition = pos;
                    }
                }
            );
        }

        // Calculate size of content.
        public override Vector2 CalculateContentSize(ListViewBase.Direction dir, int cellWidth, int cellHeight, int maxPerLine)
        {
            return this.calculateContentSize(this._itemDataList.Count, dir, cellWidth, cellHeight, maxPerLine);
        }


        // ****************************************
        // Protected method
        // ****************************************
        // Get item which is not using.
        protected ListItemBase getUnusedListItem(ListItemData itemData)
        {
            if (null == itemData)
            {
                return null;
            }

            // A pooled view is reused first; a new one is created only when the pool is empty.
            ListItemBase item = (0 < this._unusedListItem.Count) ? this._unusedListItem.Dequeue() : null;
            if (null == item)
            {
                // Creation is allowed while fewer views than the cap exist, or always with a
                // negative cap; otherwise null is returned and the row waits for a later update.
                if (this._itemList.Count < this._maxListItem || 0 > this._maxListItem)
                {
                    item = this.CreateItem(string.Empty, this._usePrefab, this._listItemType) as ListItemBase;
                    if (null != item)
                    {
                        // Switching the new object off and then on makes Unity run its OnEnable
                        // handlers.
                        item.gameObject.SetActive(false);
                        item.gameObject.SetActive(true);
                    }

                    // Called after each creation attempt, with its result.
                    this.createItemCallback(item);
                }
            }

            if (null != item)
            {
                // The view takes the row's name, stored position and data, so a reused view shows
                // its new row.
                item.name = itemData.Name;
                item.localPosition = itemData.LocalPosition;
                item.ItemData = itemData;
            }

            return item;
        }

        // Mark item as unused.
        protected void markAsUnusedListItem(ListItemData itemData)
        {
            ListItemBase item = (null != itemData) ? itemData.UsingItem : null;
            // The link is cleared on both sides before the view enters the pool.
            itemData.UsingItem = null;

            if (null != item)
            {
                item.ItemData = null;
                this._unusedListItem.Enqueue(item);
            }
        }


        // Check whether item is visible.
        protected bool checkItemDataVisible(ListItemData data, Vector2 offset, Vector2 rangeMin, Vector2 rangeMax)
        {
            Vector2 pos = data.LocalPosition + offset;
            // Bounds are inclusive. Example: with a recycle rect from (0,-600) to (400,100), a row
            // at (50,-650) and an offset of (0,100) lands at (50,-550), which is inside.
            if (pos.x < rangeMin.x || pos.y < rangeMin.y || pos.x > rangeMax.x || pos.y > rangeMax.y)
            {
                return false;
            }

            return true;
        }

        // Culling item data if item is invisible.
        protected virtual void cullingItemData(Vector2 offset, Vector2 rangeMin, Vector2 rangeMax)
        {
            ListItemData data;
            // Rows that already have no view pass through markAsUnusedListItem without effect,
            // since only a non-null view is pooled.
            for (int i = 0, count = this._itemDataList.Count; i < count; ++i)
            {
                data = this._itemDataList[i];
                if (!this.checkItemDataVisible(data, offset, rangeMin, rangeMax))
                {
                    this.markAsUnusedListItem(data);
                }
            }
        }

        // Update item data.
        protected void updateItemData(Vector2 offset, Vector2 rangeMin, Vector2 rangeMax)
        {
            ListItemData data;
            for (int i = 0, count = this._itemDataList.Count; i < count; ++i)
            {
                data = this._itemDataList[i];
                if (!this.checkItemDataVisible(data, offset, rangeMin, rangeMax))
                {
                    continue;
                }

                // A visible row that already holds a view keeps it, so views are not reassigned
                // while they stay in range.
                if (null == data.UsingItem)
                {
                    data.UsingItem = this.getUnusedListItem(data);
                }
            }
        }


        // Update list view.
        protected override void updateListView()
        {
            // Culling runs before assignment, so views freed by rows that scrolled out can go to
            // rows that scrolled in during the same update.
            Vector2 offset = this.ScrollOffset;
            Vector2 rangeMin = this._recycleRect.min;
            Vector2 rangeMax = this._recycleRect.max;

            // Culling item data if item is invisible.
            this.cullingItemData(offset, rangeMin, rangeMax);

            // Update item data.
            this.updateItemData(offset, rangeMin, rangeMax);

            // Update list view.
            base.updateListView();
        }


        // Draw recycled range.
        protected virtual void drawRecycledRange(Vector2 offset, Vector2 rangeMin, Vector2 rangeMax)
        {
        }
    }
}
