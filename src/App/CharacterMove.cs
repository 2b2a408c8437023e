using UnityEngine;

namespace App
{
	/// <summary>
	/// Moves a character (after Unity's CharacterMotor): each UpdateFunction takes the input move
	/// direction as the horizontal velocity, jumps when asked on the ground, lets gravity pull the
	/// vertical speed (m_YSpd) down, and moves the character, standing it on the ground below (the
	/// Map layer; where the stage has no ground, the height it started at).
	/// </summary>
	public class CharacterMove : MonoBehaviour
	{
		/// <summary>Movement values.</summary>
		[System.Serializable]
		public class CharacterMoveMovement
		{
			public Vector3 velocity = Vector3.zero;
			public float gravity = 20.0f;
			public float gravityScale = 1.0f;
			public float maxFallSpeed = 20.0f;
			public float jumpSpeed = 8.0f;
			/// <summary>Steepest ground (degrees) that holds the character; steeper ground slides it.</summary>
			public float slopeLimit = 45.0f;
		}

		public CharacterMoveMovement movement = new CharacterMoveMovement();

		/// <summary>Velocity asked for this frame (units per second).</summary>
		public Vector3 inputMoveDirection = Vector3.zero;
		/// <summary>Jump asked for.</summary>
		public bool inputJump = false;
		/// <summary>Moved by the animation or a gimmick: the input moves it as is, with no gravity.</summary>
		public bool force_move = false;
		/// <summary>Vertical speed.</summary>
		public float m_YSpd = 0f;

		private bool m_Grounded = true;
		private float m_GroundY;
		private Vector3 m_GroundNormal = Vector3.up;

		public bool grounded { get { return m_Grounded; } }

		private void Awake()
		{
			m_GroundY = transform.position.y;
		}

		/// <summary>On ground steeper than the slope limit.</summary>
		public bool IsSliding()
		{
			return m_Grounded && Vector3.Angle(m_GroundNormal, Vector3.up) > movement.slopeLimit;
		}

		/// <summary>One frame of movement.</summary>
		public void UpdateFunction()
		{
			float dt = Time.deltaTime;
			if (dt <= 0f)
			{
				return;
			}
			Vector3 pos = transform.position;
			if (force_move)
			{
				movement.velocity = inputMoveDirection;
				transform.position = pos + inputMoveDirection * dt;
				return;
			}
			if (inputJump && m_Grounded)
			{
				m_YSpd = movement.jumpSpeed;
				m_Grounded = false;
			}
			if (!m_Grounded)
			{
				m_YSpd = Mathf.Max(m_YSpd - movement.gravity * movement.gravityScale * dt, -movement.maxFallSpeed);
			}
			Vector3 next = pos + new Vector3(inputMoveDirection.x, 0f, inputMoveDirection.z) * dt + Vector3.up * m_YSpd * dt;
			float groundY = GroundHeight(next);
			if (next.y <= groundY && m_YSpd <= 0f)
			{
				next.y = groundY;
				m_YSpd = 0f;
				m_Grounded = true;
			}
			else
			{
				m_Grounded = next.y <= groundY + 0.01f && m_YSpd <= 0f;
			}
			movement.velocity = (next - pos) / dt;
			transform.position = next;
		}

		private float GroundHeight(Vector3 pos)
		{
			RaycastHit hit;
			if (Physics.Raycast(pos + Vector3.up * 1.0f, Vector3.down, out hit, 50.0f, ObjectLayerMask.Map))
			{
				m_GroundNormal = hit.normal;
				return hit.point.y;
			}
			m_GroundNormal = Vector3.up;
			return m_GroundY;
		}
	}
}
