/*
 * Makes its GameObject copy an owner transform's position, rotation or both every frame, and
 * destroys the GameObject once the owner is gone. SetOwner picks one of three update delegates by
 * eType, and LateUpdate runs the chosen one after the frame's Update calls.
 */
using UnityEngine;
using System;

namespace App
{
	public class FollowCtrl : MonoBehaviour
	{
		public enum eType
		{
			BOTH,
			TRANS_ONLY,
			ROTATE_ONLY,
		}
		
		private Transform m_Owner;
		private eType m_Type;
		private Action<FollowCtrl> m_Move;
		
		private Action<FollowCtrl> UpdateBoth = (self)=>
		{
			self.transform.position = self.m_Owner.transform.position;
			self.transform.rotation = self.m_Owner.transform.rotation;
		};
		
		private Action<FollowCtrl> UpdateTransOnly = (self)=>
		{
			self.transform.position = self.m_Owner.transform.position;
		};
		
		private Action<FollowCtrl> UpdateRotateOnly = (self)=>
		{
			self.transform.rotation = self.m_Owner.transform.rotation;
		};
		
		public void SetOwner(Transform owner, eType type = eType.BOTH)
		{
			m_Owner = owner;
			m_Type = type;
			switch(m_Type)
			{
			case eType.BOTH:		m_Move = UpdateBoth; break;
			case eType.TRANS_ONLY:	m_Move = UpdateTransOnly; break;
			case eType.ROTATE_ONLY:	m_Move = UpdateRotateOnly; break;
			}
		}
		
		void LateUpdate()
		{
			// This is also true before SetOwner has run, so SetOwner must be called before this
			// object's first LateUpdate or the object destroys itself.
			if(m_Owner == null)
			{
				GameObject.Destroy(gameObject);
				return;
			}
			if(m_Move != null) m_Move(this);
		}
	}
}
