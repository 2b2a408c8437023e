using UnityEngine;

namespace App
{
	/// <summary>キャラクターコントロール</summary>
	[RequireComponent(typeof(Character))]
	public class SyncControl : MonoBehaviour
	{
		private Character	m_Character;							// 自分自身
		private PhotonView m_PV;
		private NetChara	m_Net;									// ネット

		private ChrBehaviour mChrBehaviour = new ChrBehaviour();

		// Use this for initialization
		void Start()
		{
			m_Character = GetComponent<Character>();
			m_Net = GetComponent<NetChara>();
		}

		// Update is called once per frame
		void Update()
		{
			mChrBehaviour.Clear();
			
			// 照合して同期
			mChrBehaviour = m_Net.GetChrBehaviour();
			m_Character.Move(mChrBehaviour);
		}
	}
}
