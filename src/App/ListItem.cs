using UnityEngine;
using Zenlavan;

namespace App
{
	/// <summary>
	/// Row of an App.ListView: passes data changes, per-frame updates and clicks to the owner's callbacks.
	/// </summary>
	public class ListItem : ListItemBase_uGUI
	{
		protected override void initializeItem()
		{
			base.initializeItem();
			// Clicks on the row object reach OnPointerClickHandler.
			AddEventNotifier<UIClickEventNotifier>(gameObject, this);
		}

		protected override void onItemDataChanged()
		{
			var owner = _ownerListView as ListView;
			if (null != owner) owner.OnItemDataChanged(this);
		}

		protected override void updateItem(float dt)
		{
			var owner = _ownerListView as ListView;
			if (null != owner) owner.OnItemUpdate(this);
		}

		public override void OnPointerClickHandler(GameObject go)
		{
			var owner = _ownerListView as ListView;
			if (null != owner) owner.OnItemClick(this);
		}
	}
}
