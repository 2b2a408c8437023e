/*
 * Serializable queue entry pairing a message text with an ID, both reset when constructed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    [System.Serializable]
	public class NearClearMessageList
	{
		public int m_ID = 0;
		public string m_messages = null;

		//Constructor Method
		public NearClearMessageList()
		{
			m_ID		= 0;
			m_messages	= null;
		}
	}
}
