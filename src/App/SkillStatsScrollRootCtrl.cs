/*
 * Manages several SkillStatsScrollCtrl tabs: at start it marks all of them inactive and resolves
 * their parents. On a tab change it sets the animator's Type and flags only the chosen tab as
 * active.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace App
{
public class SkillStatsScrollRootCtrl : MonoBehaviour {

	public List<SkillStatsScrollCtrl> m_SkillStatsScrollCtrl;

	void Start () 
	{
		for(int i = 0; i < m_SkillStatsScrollCtrl.Count; i++)
		{
			if(m_SkillStatsScrollCtrl[i] == null)
			{
				continue;
			}
				m_SkillStatsScrollCtrl[i].m_IsActive = false;
				m_SkillStatsScrollCtrl[i].GetParentGo();

		}
	}
	
	/// <summary>
	/// TabType must be a valid index; a null entry there leaves everything unchanged.
	/// </summary>
	public void TabChange(int TabType)
	{
		if(m_SkillStatsScrollCtrl[TabType] == null)
		{
			return;
		}
		gameObject.GetComponent<Animator>().SetInteger("Type" , TabType);
		for(int i = 0; i < m_SkillStatsScrollCtrl.Count; i++)
		{
			if(m_SkillStatsScrollCtrl[i] == null)
			{
				continue;
			}
			if(i == TabType)
			{
				m_SkillStatsScrollCtrl[i].m_IsActive = true;
			}
			else
			{
				m_SkillStatsScrollCtrl[i].m_IsActive = false;
			}
		}
	}

	public void ApplyStatusParam(int tabType)
	{
		// Reapplies the chosen tab's strings and its graph selection.
		m_SkillStatsScrollCtrl[tabType].reGetPram();
	}
}
}
