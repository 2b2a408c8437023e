namespace Zenlavan
{
    using UnityEngine;

    /// <summary>
    /// ListItem に渡される情報
    /// </summary>
    public class ListItemData
    {
        /// <summary>
        /// Name プロパティ
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// LocalPosition プロパティ
        /// </summary>
        public Vector2 LocalPosition { get; set; }

        /// <summary>
        /// OwnerListView プロパティ
        /// </summary>
        public ListViewBase OwnerListView { get; set; }

        /// <summary>
        /// UsingItem プロパティ
        /// </summary>
        public ListItemBase UsingItem { get; set; }

        /// <summary>
        /// ItemData プロパティ
        /// </summary>
        public object ItemData { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ListItemData()
        {
        }
    }
}
