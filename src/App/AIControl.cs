/*
 * Walks a Character around a looping list of waypoints. A NavMeshAgent plans the path but does not
 * move anything; the movement itself goes through Character.Move. Start adds the agent and
 * collects the first PosNum of the twelve serialized points. Each Update clears the behaviour and
 * steers toward the current point using the agent's normalised desired velocity. Once the
 * character is within 0.5 units of that point, the index moves to the next one, wrapping to the
 * first. With no points, Move still runs each frame with the cleared behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>キャラクターコントロール</summary>
	[RequireComponent(typeof(Character))]
	public class AIControl : MonoBehaviour {
		
		private Character	m_Character;							// 自分自身
		private Transform	m_Cam;									// カメラのトランスフォーム
		/// <summary>
		/// While false, the next Update calls SetDestination for rootPos[rcount]. It is reset
		/// whenever the index advances, so each new waypoint gets exactly one destination request.
		/// </summary>
		private bool m_InitDestination;

		private Vector3 rVec;
		/// <summary>
		/// Index into rootPos of the current target. It wraps back to 0 after the last entry.
		/// </summary>
		private int rcount;
		[SerializeField]
		private int			PosNum;
		[SerializeField]
		private Vector3		Pos1;
		[SerializeField]
		private Vector3		Pos2;
		[SerializeField]
		private Vector3		Pos3;
		[SerializeField]
		private Vector3		Pos4;
		[SerializeField]
		private Vector3		Pos5;
		[SerializeField]
		private Vector3		Pos6;
		[SerializeField]
		private Vector3		Pos7;
		[SerializeField]
		private Vector3		Pos8;
		[SerializeField]
		private Vector3		Pos9;
		[SerializeField]
		private Vector3		Pos10;
		[SerializeField]
		private Vector3		Pos11;
		[SerializeField]
		private Vector3		Pos12;

		List<Vector3> rootPos = new List<Vector3>();

		private ChrBehaviour m_ChrBehaviour = new ChrBehaviour();

		// Use this for initialization
		void Start()
		{
			m_Character = GetComponent<Character>();
			m_Character.NavAgent = gameObject.AddComponent<UnityEngine.NavMeshAgent>();

			// Position and rotation updates are off, so the agent only supplies desiredVelocity
			// while Character.Move moves the transform.
			m_Character.NavAgent.updateRotation = false;
			m_Character.NavAgent.updatePosition = false;
			m_Character.NavAgent.areaMask = NavMeshAreaMask.Walkable;

			// For example, PosNum 3 adds Pos1, Pos2 and Pos3, in that order.
			if (PosNum > 0)rootPos.Add(Pos1);
			if (PosNum > 1)rootPos.Add(Pos2);
			if (PosNum > 2)rootPos.Add(Pos3);
			if (PosNum > 3)rootPos.Add(Pos4);
			if (PosNum > 4)rootPos.Add(Pos5);
			if (PosNum > 5)rootPos.Add(Pos6);
			if (PosNum > 6)rootPos.Add(Pos7);
			if (PosNum > 7)rootPos.Add(Pos8);
			if (PosNum > 8)rootPos.Add(Pos9);
			if (PosNum > 9)rootPos.Add(Pos10);
			if (PosNum > 10)rootPos.Add(Pos11);
			if (PosNum > 11)rootPos.Add(Pos12);
		}

		// Update is called once per frame
		void Update()
		{
			// ORs the fixed flag value 1048576u into the character's m_ChrF every frame before any
			// movement.
			Utility.orFLAG(ref m_Character.m_ChrF, 1048576u);

			m_ChrBehaviour.Clear();

			if(rootPos.Count == 0)
			{
				m_Character.Move(m_ChrBehaviour);
				return;
			}

			
			if (!m_InitDestination)
			{
				m_InitDestination = true;
				m_Character.NavAgent.SetDestination(rootPos[rcount]);
			}

			float distance = Vector3.Distance(this.transform.position, rootPos[rcount]);

			// For example, a point 0.4 units away counts as reached. That frame sends no move
			// input and only advances the index.
			if (distance >= 0.5f)
			{
				
				m_ChrBehaviour.m_Move = m_Character.NavAgent.desiredVelocity;
				// Only the direction is kept, so the agent's speed never reaches the character.
				m_ChrBehaviour.m_Move.Normalize();
			}
			else
			{
				rcount++;
				if(rcount >= rootPos.Count)
				rcount = 0;
				m_InitDestination = false;
			}
			m_Character.Move(m_ChrBehaviour);
		}

		void FixedUpdate()
		{
		}
	}
}
