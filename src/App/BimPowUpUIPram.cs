/*
 * Tells a short tap on this item apart from a long press or drag; a tap copies the item's data
 * into the check window and passes this object to the parent controller's goSynthesize.
 */
using UnityEngine;
using App;
using UnityEngine.UI;

namespace App
{
public class BimPowUpUIPram : MonoBehaviour 
{
	
	public bool m_isMaterial;
	public int m_ID;
	public string m_materialName;
	public BimPowUpUICtrl m_parentCtrl;
	public StrengthenCheckWindowUI m_CheckWindowUI;

	public Image m_backWindow;
	public Image m_icon;
	public Image m_Check;
	public Text m_amount;
	public Text m_type;
	public Animator m_rootAnimator;

	public float m_pressTime;
	public float m_moveRange;
	public int m_AmountCheck;
	
	private bool m_isTap;
	private Vector3 m_oldDistance;
	
	/// <summary>
	/// Must run before Select, or Update never counts time or movement.
	/// </summary>
	public void tapStart()
	{
		m_pressTime = 0;
		m_moveRange = 0;
		m_oldDistance = transform.position;
		m_isTap = true;
	}

	void Update () 
	{
		if(m_isTap)
		{
			m_pressTime += Time.deltaTime;
			// Adds the distance moved each frame, so back-and-forth motion still counts toward the
			// total.
			m_moveRange += Vector3.Distance(transform.position , m_oldDistance);
			m_oldDistance = transform.position;
		}
	}
	
	public void Select()
	{
		m_isTap = false;
		// Pressing longer than 0.3 seconds or moving over 30 units ends the press without
		// selecting.
		if(m_pressTime > 0.3f || m_moveRange > 30.0f)
		{
			return;
		}
		m_CheckWindowUI.m_BimID = m_ID;
		m_CheckWindowUI.m_CartridgeName = m_materialName;
		m_CheckWindowUI.m_isMaterial = m_isMaterial;
		m_CheckWindowUI.m_Amount = m_AmountCheck;

		m_parentCtrl.goSynthesize(this.gameObject);
	}

}
}
