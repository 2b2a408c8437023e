using UnityEngine;

namespace App
{
	/// <summary>
	/// The root of the old start menu's UI ("Menu_Ctrl"): the menu it belongs to, and whether the player is
	/// customizing (the selected child buttons of the customize pages set it).
	/// </summary>
	public class menu_UIRootCtrl : MonoBehaviour
	{
		/// <summary>The old start menu that drives this UI.</summary>
		public OldStartMenu m_Menu;

		/// <summary>True while a customize page's button is selected.</summary>
		public bool m_isCustomize;
	}
}
