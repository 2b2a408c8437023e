using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// The skill log on screen: one row per effect category with its summed value; a row goes when
	/// the category's last effect ends.
	/// </summary>
	public class SkillLogCtrl : MonoBehaviour
	{
		public GameObject m_RowPrefab;
		private Dictionary<string, GameObject> m_Rows = new Dictionary<string, GameObject>();

		/// <summary>An effect of the category started; dispNum is the category's sum now.</summary>
		public void InsertSkillLog(string category, float dispNum)
		{
			GameObject row;
			if (!m_Rows.TryGetValue(category, out row))
			{
				row = null != m_RowPrefab ? Instantiate(m_RowPrefab, transform) : new GameObject(category);
				row.name = category;
				row.transform.SetParent(transform, false);
				m_Rows.Add(category, row);
			}
			SetText(row, category, dispNum);
		}

		/// <summary>An effect of the category ended; deleteFlag: it was the last one.</summary>
		public void RemoveSkillLog(string category, float dispNum, bool deleteFlag)
		{
			GameObject row;
			if (!m_Rows.TryGetValue(category, out row))
			{
				return;
			}
			if (deleteFlag)
			{
				m_Rows.Remove(category);
				Destroy(row);
				return;
			}
			SetText(row, category, dispNum);
		}

		private void SetText(GameObject row, string category, float dispNum)
		{
			Text text = row.GetComponentInChildren<Text>();
			if (null != text)
			{
				text.text = string.Format("{0} {1:+0;-0;0}", Utility.GetText(category), dispNum);
			}
		}
	}
}
