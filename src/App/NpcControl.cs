using UnityEngine;

namespace App
{
	/// <summary>キャラクターコントロール</summary>
	[RequireComponent(typeof(NpcCharacter))]
	public class NpcControl : MonoBehaviour
	{
		private NpcCharacter	m_Character;							// 自分自身
		private Transform	m_Cam;									// カメラのトランスフォーム

		private NpcBehaviour mNpcBehaviour = new NpcBehaviour();

		// Use this for initialization
		void Start()
		{
			m_Character = GetComponent<NpcCharacter>();
		}

		// Update is called once per frame
		void Update()
		{
			// Cleared first so inputs from the last frame do not carry over into UpdateThink.
			mNpcBehaviour.Clear();
			m_Character.UpdateThink(mNpcBehaviour);
			m_Character.Move(mNpcBehaviour);
		}

		void FixedUpdate()
		{
		}
	}
}
