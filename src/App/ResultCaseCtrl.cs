/*
 * Shows the case obtained on the result screen: Init finds the case name text, the model root and
 * the sibling ResultCaseModelCtrl, and SetupCaseInfo sets the name and chooses the case model.
 */
using Zenlavan;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class ResultCaseCtrl : MonoBehaviour
	{
		Text m_CaseNameText;
		GameObject m_CaseModel;

		ResultCaseModelCtrl m_ModelCtrl;

		public void Init()
		{
			m_ModelCtrl = GetComponent<ResultCaseModelCtrl>();

			Transform trs;

			trs = transform.FindChild("Text_Genre");
			if (trs != null)
			{
				m_CaseNameText = trs.GetComponent<Text>();
			}

			trs = transform.FindChild("CaseModel");
			if (trs != null)
			{
				m_CaseModel = trs.gameObject;
			}
		}

		/// <summary>
		/// ケースをセットアップ
		/// </summary>
		public void SetupCaseInfo(int index,string caseResult)
		{
			// An index of -1 uses caseResult as a text key and model type -1; otherwise the name
			// and model type come from the MstCase entry, and an unknown index leaves the display
			// unchanged.
			if (index == -1)
			{
				string showText = Utility.GetText(1600, caseResult);
				m_CaseNameText.text = showText;				


				m_ModelCtrl.SetGetCaseType(index);
				m_ModelCtrl.CaseModelChange();
				m_CaseModel.SetActive(true);
			}
			else
			{
				MstCase mstCase = Singleton<MasterDataManager>.Instance.GetAccessObject<MstCase>();

				CaseInfo info = mstCase.GetCaseInfo(index);
				if (info != null)
				{
					m_CaseNameText.text = info.caseName;
					m_ModelCtrl.SetGetCaseType(info.modelDisp);

					m_ModelCtrl.CaseModelChange();
					m_CaseModel.SetActive(true);
				}
			}
		}
	}
}
