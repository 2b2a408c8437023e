using UnityEngine;
using Zenlavan;

namespace App
{
	/// <summary>
	/// Recycled uGUI list view of ListItem rows; the menus hook rows through UIManager-style callbacks
	/// (target = the row's GameObject, cbParams[0] = the ListItem, cbParams[1] = its ListItemData).
	/// </summary>
	public class ListView : ListViewBase_uGUI
	{
		private UIManager.EventCallback m_InitializeItemCallback;
		private UIManager.EventCallback m_ItemDataChangedCallback;
		private UIManager.EventCallback m_PointerClickCallback;
		private UIManager.EventCallback m_UpdateItemCallback;

		/// <summary>While true, row clicks are not passed on.</summary>
		public bool InputDisabled { get; set; }

		/// <summary>Called once for each row object when it is made.</summary>
		public void SetInitializeItemCallback(UIManager.EventCallback cb) { m_InitializeItemCallback = cb; }

		/// <summary>Called when a row is given other data (recycling).</summary>
		public void SetItemDataChangedCallback(UIManager.EventCallback cb) { m_ItemDataChangedCallback = cb; }

		/// <summary>Called when a row is clicked.</summary>
		public void SetPointerClickCallback(UIManager.EventCallback cb) { m_PointerClickCallback = cb; }

		/// <summary>Called for each row every frame.</summary>
		public void SetUpdateItemCallback(UIManager.EventCallback cb) { m_UpdateItemCallback = cb; }

		protected override void createItemCallback(ListItemBase item)
		{
			Call(m_InitializeItemCallback, item);
		}

		internal void OnItemDataChanged(ListItem item) { Call(m_ItemDataChangedCallback, item); }

		internal void OnItemUpdate(ListItem item) { Call(m_UpdateItemCallback, item); }

		internal void OnItemClick(ListItem item)
		{
			if (!InputDisabled) Call(m_PointerClickCallback, item);
		}

		private static void Call(UIManager.EventCallback cb, ListItemBase item)
		{
			if (null == cb || null == item) return;
			cb(item.gameObject, new object[] { item, item.ItemData as ListItemData });
		}
	}
}
