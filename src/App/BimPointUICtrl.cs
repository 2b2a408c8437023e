/*
 * Each frame, shows or hides a pool of marker objects for the main character's teammates, pairing
 * the i-th teammate with the i-th marker. A marker shows only when its teammate is within
 * m_showLength and in front of the main camera, and then gets that teammate's transform as its
 * target.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App
{
	public class BimPointUICtrl : MonoBehaviour {
		public  float	m_showLength=20f;
		public	List<Bim> m_FriendBims;
		private	Character m_MainChr=null;
		public	List<GameObject> m_UIList;
		private	Vector3 viewPoint;
	
		/// <summary>
		/// Leaves m_MainChr null when the manager or main character is missing, so Update retries
		/// next frame.
		/// </summary>
		private void getChr(){
			if (null == LocalSystem<CharacterManager>.Instance)
			{
			    return;
			}
			
			GameObject chr = LocalSystem<CharacterManager>.Instance.MainCharacter;
			if(chr != null)
			{
				m_MainChr = chr.GetComponent<Character>();
			}
		}
		
		private void getFriendBims()
		{
			m_FriendBims=LocalSystem<BimManager>.Instance.GetTeamBimList (m_MainChr.TeamId);
		}

		void Update() {
			if (m_MainChr == null) {
				getChr();
				return;
			}

			// The team list is fetched again every frame, so team changes show up at once.
			getFriendBims ();
			int PointUILen=0;
			if (m_FriendBims == null)
				return;
			if (m_FriendBims.Count == 0) {
				for (int i=0; i < m_UIList.Count; i++) {
					m_UIList [i].SetActive (false);
				}
				return;
			}
			
			for (int i=0; i < m_FriendBims.Count; i++)
			{
				if(m_UIList.Count>i)
		        {
		          if(m_FriendBims[i]!=null)
				  {
		             float length=Vector3.Distance(m_MainChr.transform.position,m_FriendBims[i].transform.position);
		             if(length<m_showLength)
		             {
						viewPoint = Camera.main.WorldToViewportPoint(m_FriendBims[i].transform.position);
						// Zero or negative z means the point is at or behind the camera plane.
						if(viewPoint.z>0)
						{
		              		m_UIList [i].GetComponent<BimPointUIChild>().m_target=m_FriendBims[i].transform;
							m_UIList [i].SetActive(true);
						}
						else
						{
							m_UIList [i].SetActive(false);
						}
		              }else{
		                 m_UIList [i].SetActive(false);
		              }
		           }else{
		              m_UIList [i].SetActive(false);
		             }
		        }
					// Counts every teammate index, even past the pool, so the last loop hides only
					// markers with no teammate.
					PointUILen++;
			}

			for (int i=PointUILen; i< m_UIList.Count; i++) {
				m_UIList [i].SetActive(false);
		     }

		}
	}
}
