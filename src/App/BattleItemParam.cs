/*
 * Holds an item's name, type string and UI sprite name, and exposes the type as an
 * ItemManager.eItemType.
 */
namespace App
{
	public class BattleItemParam : LocalParamBase
	{
		public string ItemName = null;
		public string ItemType = null;
		public string UISpriteName = null;

		private ItemManager.eItemType m_EItemType;
		private bool m_EItemTypeInit = false;

		public ItemManager.eItemType EItemType
		{
			get
			{
				// The type is parsed once and cached; a null or empty ItemType gives NONE without
				// parsing.
				if (!m_EItemTypeInit)
				{
					var type = ItemManager.eItemType.NONE;
					if (!string.IsNullOrEmpty(ItemType))
					{
						Utility.TryParse<ItemManager.eItemType>(ItemType, out type);
					}
					m_EItemType = type;
					m_EItemTypeInit = true;
				}
				return m_EItemType;
			}
		}
	}
}
