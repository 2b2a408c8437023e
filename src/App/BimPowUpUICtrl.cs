using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// The bullet strengthening panel: a tapped tile opens the check window (its values already set by the tile) for the
	/// main character; the check window's OK button runs the synthesis.
	/// </summary>
	public class BimPowUpUICtrl : MonoBehaviour
	{
		public StrengthenCheckWindowUI m_CheckWindow;
		private GameObject m_SelectTile;

		/// <summary>The tile that was chosen.</summary>
		public GameObject SelectTile { get { return m_SelectTile; } }

		/// <summary>The tiles' and the OK button's clicks, as the prefab's button events give them.</summary>
		private void Start()
		{
			foreach (BimPowUpUIPram tile in GetComponentsInChildren<BimPowUpUIPram>(true))
			{
				tile.GetComponent<Button>().onClick.AddListener(() => { tile.tapStart(); tile.Select(); });
			}
			if (null != m_CheckWindow && null != m_CheckWindow.m_okWindow)
			{
				m_CheckWindow.m_okWindow.onClick.AddListener(m_CheckWindow.GoSynthesis);
			}
		}

		/// <summary>Opens the check window for the tapped tile.</summary>
		public void goSynthesize(GameObject tile)
		{
			m_SelectTile = tile;
			if (null != m_CheckWindow)
			{
				m_CheckWindow.m_MainChr = LocalSystem<CharacterManager>.Instance.MainChrCore as Character;
				m_CheckWindow.gameObject.SetActive(true);
			}
		}
	}
}
