// Stand-in for Unity (UnityEngine navigation): NavMeshAgent moving straight toward its destination (no mesh), NavMesh area names.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class NavMesh
	{
		static readonly List<string> s_areas = new List<string> { "Walkable", "Not Walkable", "Jump" };

		// The built-in areas, then the project's own areas numbered in the order they are first asked for.
		public static int GetAreaFromName(string areaName)
		{
			int i = s_areas.IndexOf(areaName);
			if (i < 0) { i = s_areas.Count; s_areas.Add(areaName); }
			return i;
		}
	}

	// The simulated position advances on the game clock at speed toward the destination in a straight line.
	public class NavMeshAgent : Behaviour
	{
		Vector3 m_pos, m_dest;
		bool m_placed, m_hasDest, m_stopped;
		double m_stamp;

		public float speed { get; set; } = 3.5f;
		public float acceleration { get; set; } = 8f;
		public float angularSpeed { get; set; } = 120f;
		public float baseOffset { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int areaMask { get; set; } = -1;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;

		void Advance()
		{
			if (!m_placed) { m_placed = true; m_pos = transform.position; m_stamp = Time.s_time; }
			float step = (float)(Time.s_time - m_stamp) * speed;
			m_stamp = Time.s_time;
			if (m_hasDest && !m_stopped && isActiveAndEnabled)
			{
				var d = m_dest - m_pos;
				m_pos = d.magnitude <= step ? m_dest : m_pos + d.normalized * step;
			}
			if (updatePosition) transform.position = m_pos;
		}

		public Vector3 nextPosition { get { Advance(); return m_pos; } set { Advance(); m_pos = value; } }
		public Vector3 destination { get { Advance(); return m_hasDest ? m_dest : m_pos; } set { SetDestination(value); } }
		public Vector3 desiredVelocity
		{
			get
			{
				Advance();
				var d = m_dest - m_pos;
				return m_hasDest && !m_stopped && d.sqrMagnitude > 1e-8f ? d.normalized * speed : Vector3.zero;
			}
		}

		public bool SetDestination(Vector3 target)
		{
			Advance();
			m_dest = target;
			m_hasDest = true;
			return true;
		}
		public void Stop() { Advance(); m_stopped = true; }
	}
}

// The namespace that scripts import; nothing in it is called.
namespace UnityEngine.AI
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
}
