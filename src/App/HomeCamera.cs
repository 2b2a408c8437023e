using UnityEngine;

namespace App
{
	/// <summary>
	/// The home scene camera: its animator bools pick the menu views; ResetCamPosition puts it back where it started.
	/// </summary>
	public class HomeCamera : LocalSystem<HomeCamera>
	{
		Animator m_Animator;
		Vector3 m_StartPos;
		Quaternion m_StartRot;

		protected override void Awake()
		{
			base.Awake();
			m_Animator = GetComponent<Animator>();
			m_StartPos = transform.localPosition;
			m_StartRot = transform.localRotation;
		}

		public void SetAnmBool( string name, bool value )
		{
			if( null != m_Animator ) m_Animator.SetBool( name, value );
		}

		public void ResetCamPosition()
		{
			transform.localPosition = m_StartPos;
			transform.localRotation = m_StartRot;
		}
	}
}
