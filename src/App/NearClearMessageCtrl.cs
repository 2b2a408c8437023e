/*
 * Shows queued messages one at a time: SetMessage appends entries, and Update takes the oldest
 * entry, activates the message UI, then deactivates it once its animation has played through. The
 * next entry is shown on the following frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace App
{
	public class NearClearMessageCtrl : LocalSystem<NearClearMessageCtrl>
	{
		public GameObject m_MessageUI	= null;
		public List<NearClearMessageList> m_messageList;

		public Text m_Text				= null;
		private Animator m_Animator		= null;

		private bool m_IsSetUpEnd		= false;
		private int m_localID			= 0;

		// Use this for initialization
		void Start()
		{
			// Entries assigned in the inspector are dropped, so only messages added at runtime are
			// shown.
			m_messageList.Clear ();
			if (m_Text != null) {
				m_Text.text = string.Empty;
			}
			m_Animator = m_MessageUI.GetComponent< Animator >();

			m_localID = 0;
			m_IsSetUpEnd = true;
		}
		
		// Update is called once per frame
		void Update()
		{
			if( m_IsSetUpEnd == false )
			{
				return;
			}

			if( m_messageList.Count == 0 )
			{
				return;
			}

			if( m_MessageUI.activeSelf == false )
			{
				m_Text.text = m_messageList[ 0 ].m_messages;
				m_MessageUI.SetActive( true );
				m_messageList.RemoveAt( 0 );
			}
			else
			{
				// A normalizedTime of 1 or more on layer 0 means the animation has finished one
				// pass; hiding the UI lets the next entry appear on the following frame.
				if( m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1.0f )
				{
					m_MessageUI.SetActive( false );
				}
			}
		}

		public void SetMessage( string message )
		{
			// Messages sent before Start has run are discarded rather than queued.
			if( m_IsSetUpEnd == false )
			{
				return;
			}

			NearClearMessageList list = new NearClearMessageList();
			list.m_messages = message;
			// IDs count up from 0 in the order messages are added.
			list.m_ID		= m_localID;
			m_localID++;
			m_messageList.Add( list );
		}
	}
}
