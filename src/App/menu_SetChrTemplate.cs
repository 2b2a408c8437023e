using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// The character type chooser of the customize UI: the list of type names and the chosen one; typeSet
	/// keeps the choice in range and shows its name.
	/// </summary>
	public class menu_SetChrTemplate : MonoBehaviour
	{
		/// <summary>The type names.</summary>
		public List<string> m_template = new List<string>();

		/// <summary>The chosen type (an index of m_template).</summary>
		public int m_typeID;

		/// <summary>Where the chosen type's name is shown.</summary>
		public Text m_typeText;

		/// <summary>Applies the chosen type: clamps it to the list and shows its name.</summary>
		public void typeSet()
		{
			if (0 == m_template.Count)
			{
				m_typeID = 0;
				return;
			}
			m_typeID = Mathf.Clamp(m_typeID, 0, m_template.Count - 1);
			if (null != m_typeText)
			{
				m_typeText.text = m_template[m_typeID];
			}
		}
	}
}
