/*
 * Drives one scrolling list of skill stats and its decorations. reGetPram writes the name, value
 * and difference strings into the rows. It also picks the radar graph model, sprite and rotation
 * that match the row count. Each frame, Update derives animator blends, graph rotations, point
 * marker positions and arrow states from the list's vertical position and scroll velocity. Update
 * reruns reGetPram whenever no row animators have been collected. Rows are assumed to be 80 units
 * apart.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace App
{
public class SkillStatsScrollCtrl : MonoBehaviour {

	public InfiniteScroll m_InfiniteScroll;

	public List<Animator> m_ScrollAnim;
	/// <summary>
	/// Added to each row's y before the blend is computed; m_GraphHeight is the divisor for that
	/// blend.
	/// </summary>
	public int m_Offset;
	public float m_OffsetRoll;

	public FixedScrollRect	m_scroll;
	public Transform m_rollGraph;
	public Transform m_rollGraph2;
	public Transform m_Point;
	public Transform m_PointDef;

	public List<Image> m_TabSelImage;

	/// <summary>
	/// These three lists run parallel by row index; a row past the end of the shortest list is
	/// skipped.
	/// </summary>
	public List<string>	Pram_Name;
	public List<string> Pram_Point;
	public List<string> Pram_Point_Diff;

	public Animator m_RootType;
	public Animator m_UpArrow;
	public Animator m_DownArrow;
	public Animator m_MoveLinePoint;
	public Animator m_PointAnim;

	public Image	m_GraphImage;

	public List<Sprite>	m_GraphSprite;
	public List<GameObject>	m_GraphModel;

	/// <summary>
	/// Z rotation in degrees for the graph image, indexed by row count minus one.
	/// </summary>
	public List<float>	m_GraphAmountRot;

	private Animator m_CurrentAnim;
	private Animator m_CurrentAnimDef;
	private UIRadarGraphCtrl m_CurrentCtrl;
	private UIRadarGraphCtrl m_CurrentCtrlDef;
	/// <summary>
	/// Index of the graph value that the point markers show, derived from the scroll position in
	/// Update.
	/// </summary>
	private int m_ActionID;

	public int	m_GraphHeight	= 320;

	public bool m_IsActive;
	public GameObject m_Parent;

	public void GetParentGo()
	{
		// Only the fourth ancestor is null-checked; each of the three parents above it must exist.
		var parent = transform.parent.parent.parent.parent;
		if(parent != null)
		{
			m_Parent = parent.gameObject;
		}
	}
	public void reGetPram()
	{
		// Returns without clearing, so an empty m_ScrollAnim stays empty and Update tries again
		// next frame.
		if(m_InfiniteScroll.itemListGo.Count == 0)
		{
			return;
		}
		m_ScrollAnim.Clear();
		for(int i = 0; i < m_InfiniteScroll.itemListGo.Count; i++)
		{
			if(m_InfiniteScroll.itemListGo == null )
			{
				continue;
			}
			if( i >= Pram_Name.Count || i >= Pram_Point.Count || i >= Pram_Point_Diff.Count )
			{
				continue;
			}
			// Each row must have the children Pos/Text, Pos/Text_Num and Pos/Text2_Num.
			m_InfiniteScroll.itemListGo[i].transform.Find("Pos/Text").gameObject.GetComponent<Text>().text = Pram_Name[i];
			m_InfiniteScroll.itemListGo[i].transform.Find("Pos/Text_Num").gameObject.GetComponent<Text>().text = Pram_Point[i];
			m_InfiniteScroll.itemListGo[i].transform.Find("Pos/Text2_Num").gameObject.GetComponent<Text>().text = Pram_Point_Diff[i];
			m_ScrollAnim.Add( m_InfiniteScroll.itemListGo[i].GetComponent<Animator>());
		}
		// The row count picks the sprite: five rows use m_GraphSprite[4]; if the list is shorter,
		// the sprite is left as it is.
		if( m_ScrollAnim.Count > 0 )
				if(m_ScrollAnim.Count-1 < m_GraphSprite.Count )
				{
					m_GraphImage.sprite = m_GraphSprite[m_ScrollAnim.Count-1];
				}

		for(int i = 0; i < m_GraphModel.Count; i++)
		{
			if(m_GraphModel[i] == null)
			{
				continue;
			}
			// Only the model at row count minus one is shown, and its two animators and radar
			// controllers are cached. Every other model is hidden.
			if(i ==  m_ScrollAnim.Count -1)
			{
				m_GraphModel[i].SetActive(true);
				m_CurrentAnim = m_GraphModel[i].transform.FindChild("GraphModel/model").gameObject.GetComponent<Animator>();
				m_CurrentAnimDef = m_GraphModel[i].transform.FindChild("GraphModel_def/model").gameObject.GetComponent<Animator>();
				m_CurrentCtrl = m_CurrentAnim.transform.parent.gameObject.GetComponent<UIRadarGraphCtrl>();
				m_CurrentCtrlDef = m_CurrentAnimDef.transform.parent.gameObject.GetComponent<UIRadarGraphCtrl>();
				m_CurrentAnim.SetTrigger("WaitShow");
				m_CurrentAnimDef.SetTrigger("WaitShow");
			}
			else if(m_GraphModel[i] != null)
			{
				m_GraphModel[i].transform.FindChild("GraphModel/model").gameObject.GetComponent<Animator>().SetTrigger("FastHide");
				m_GraphModel[i].transform.FindChild("GraphModel_def/model").gameObject.GetComponent<Animator>().SetTrigger("FastHide");
				m_GraphModel[i].SetActive(false);
			}
		}
		
		if(  m_ScrollAnim.Count >0 )
			if(m_ScrollAnim.Count-1 < m_GraphAmountRot.Count )
			{
				m_GraphImage.gameObject.transform.localRotation = Quaternion.Euler(0, 0 , m_GraphAmountRot[m_ScrollAnim.Count-1]);
			}
	}

	void Update () 
	{
		if( m_ScrollAnim.Count == 0)
		{
			reGetPram();
		}
		for(int i = 0; i < m_ScrollAnim.Count; i++)
		{
			if(m_InfiniteScroll.itemListGo == null )
			{
				continue;
			}
			if( i >= m_InfiniteScroll.itemListGo.Count )
			{
				continue;
			}
			// Example: a row at local y -160, with the list at 0, offset 0 and height 320, gives
			// (-160)/-320 = 0.5.
			float blend = m_InfiniteScroll.itemListGo[i].transform.localPosition.y +transform.localPosition.y + m_Offset;
			blend /= -m_GraphHeight;
			m_ScrollAnim[i].SetFloat("Blend", blend);
			// With five rows, rollSize is 360/400 = 0.9 degrees per unit. Scrolling 400 units
			// turns m_rollGraph once and m_rollGraph2 half a turn the other way.
			float rollSize = 360f/(80f*m_ScrollAnim.Count);
			m_rollGraph.localRotation = Quaternion.Euler(0,0 , transform.localPosition.y * rollSize);
			m_rollGraph2.localRotation = Quaternion.Euler(0,0 , transform.localPosition.y * rollSize * (-0.5f));
		}
		if(m_CurrentCtrl != null)
		{
			// For y 170: round(2.125) = 2, and 2 % 5 = 2. For y -170: -2 % 5 = -2, abs gives 2,
			// and 5 - 2 = 3. For y -400: the remainder is 0, 5 - 0 = 5, which wraps to 0.
			if(gameObject.transform.localPosition.y > 0)
			{
				m_ActionID = Mathf.RoundToInt(gameObject.transform.localPosition.y /80)%m_ScrollAnim.Count;
			}
			else
			{
				m_ActionID = Mathf.RoundToInt(gameObject.transform.localPosition.y /80)%m_ScrollAnim.Count;
				if(m_ActionID < 0)
				{
					m_ActionID = Mathf.Abs(m_ActionID);
				}
				m_ActionID = m_ScrollAnim.Count - m_ActionID;
				if(m_ActionID == m_ScrollAnim.Count)
				{
					m_ActionID = 0;
				}
			}


			if(m_ActionID < m_CurrentCtrl.m_GraphPow.Count)
			{
				// The markers sit at graph value times 148 along x; the def controller must hold
				// at least as many values.
				m_Point.localPosition = new Vector3(m_CurrentCtrl.m_GraphPow[m_ActionID] * 148 , 0 , 0 );
				m_PointDef.localPosition = new Vector3(m_CurrentCtrlDef.m_GraphPow[m_ActionID] * 148 , 0 , 0 );
			}
		}

		// While dragging, the arrows respond to speeds beyond 1. After release they respond only
		// beyond 50, and below that everything is switched off.
		if(m_scroll.isDrag)
		{
			if(m_CurrentAnim != null)
			{
				m_CurrentAnim.SetBool("Move", true);
				m_CurrentAnimDef.SetBool("Move", true);
			}
			m_PointAnim.SetBool("Move", true);
			if(m_scroll.velocity.y > 1.0f)
			{
				m_UpArrow.SetBool("Active", true);
				m_DownArrow.SetBool("Active", false);
				m_MoveLinePoint.SetBool("Active", true);
			}
			else if(m_scroll.velocity.y < -1.0f)
			{
				m_UpArrow.SetBool("Active", false);
				m_DownArrow.SetBool("Active", true);
				m_MoveLinePoint.SetBool("Active", true);
			}
			else
			{
				m_UpArrow.SetBool("Active", false);
				m_DownArrow.SetBool("Active", false);
				m_MoveLinePoint.SetBool("Active", true);
			}
		}
		else if(m_scroll.velocity.y > 50f)
		{
			if(m_CurrentAnim != null)
			{
				m_CurrentAnim.SetBool("Move", true);
				m_CurrentAnimDef.SetBool("Move", true);
			}
			m_PointAnim.SetBool("Move", true);
			m_UpArrow.SetBool("Active", true);
			m_DownArrow.SetBool("Active", false);
			m_MoveLinePoint.SetBool("Active", true);
		}
		else if(m_scroll.velocity.y < -50f)
		{
			if(m_CurrentAnim != null)
			{
				m_CurrentAnim.SetBool("Move", true);
				m_CurrentAnimDef.SetBool("Move", true);
			}
			m_PointAnim.SetBool("Move", true);
			m_UpArrow.SetBool("Active", false);
			m_DownArrow.SetBool("Active", true);
			m_MoveLinePoint.SetBool("Active", true);
		}
		else
		{
			if(m_CurrentAnim != null)
			{
				m_CurrentAnim.SetBool("Move", false);
				m_CurrentAnimDef.SetBool("Move", false);
			}
			m_PointAnim.SetBool("Move", false);
			m_UpArrow.SetBool("Active", false);
			m_DownArrow.SetBool("Active", false);
			m_MoveLinePoint.SetBool("Active", false);

		}
	}
}
}
