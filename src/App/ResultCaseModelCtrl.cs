/*
 * Keeps at most one case model active: SetGetCaseType stores a type number, and CaseModelChange
 * deactivates every active model and then activates the one for that type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	public class ResultCaseModelCtrl : MonoBehaviour
	{
		/// <summary>
		/// ケースの種類
		/// </summary>
		private enum CaseType
		{
			None			= -1,
			Silver		= 0,
			Gold			= 1,
			Platinum	= 2,
			Black		= 3,	
		}

		CaseType m_GetCaseType;
		public List<GameObject> m_CaseModelList;

		// ケースの種類決定
		public void SetGetCaseType(int type)
		{
			m_GetCaseType = (CaseType)type;
		}

		/// <summary>
		/// それぞれのケースを表示
		/// </summary>
		public void CaseModelChange()
		{
			for (int cnt = 0; cnt < m_CaseModelList.Count; ++cnt)
			{
				if (m_CaseModelList[cnt].activeSelf)
				{
					m_CaseModelList[cnt].SetActive(false);
				}
			}

			// Each type maps to the list slot one above its value, so Gold (1) shows
			// m_CaseModelList[2] and all cases need five entries; a number outside -1 to 3 leaves
			// every model hidden.
			switch (m_GetCaseType)
			{
				case CaseType.None:
					m_CaseModelList[0].SetActive(true);
					break;
				case CaseType.Silver:
					m_CaseModelList[1].SetActive(true);
					break;
				case CaseType.Gold:
					m_CaseModelList[2].SetActive(true);
					break;
				case CaseType.Platinum:
					m_CaseModelList[3].SetActive(true);
					break;
				case CaseType.Black:
					m_CaseModelList[4].SetActive(true);
					break;
			}
		}
	}
}
