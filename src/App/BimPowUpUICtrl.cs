using UnityEngine;

namespace App
{
	/// <summary>
	/// The bullet strengthening panel: a tapped tile opens the check window (its values already set by the tile).
	/// </summary>
	public class BimPowUpUICtrl : MonoBehaviour
	{
		public StrengthenCheckWindowUI m_CheckWindow;
		private GameObject m_SelectTile;

		/// <summary>The tile that was chosen.</summary>
		public GameObject SelectTile { get { return m_SelectTile; } }

		/// <summary>Opens the check window for the tapped tile.</summary>
		public void goSynthesize(GameObject tile)
		{
			m_SelectTile = tile;
			if (null != m_CheckWindow)
			{
				m_CheckWindow.gameObject.SetActive(true);
			}
		}
	}
}
