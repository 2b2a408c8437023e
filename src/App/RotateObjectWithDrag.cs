using UnityEngine;
using UnityEngine.EventSystems;

namespace App
{
	/// <summary>
	/// Put on a UI object (a background): dragging over it turns the target round its up axis, by the
	/// horizontal drag distance times the speed.
	/// </summary>
	public class RotateObjectWithDrag : MonoBehaviour, IDragHandler
	{
		GameObject m_Target = null;
		float m_Speed = 1f;

		/// <summary>The object turned.</summary>
		public void SetTarget(GameObject target)
		{
			m_Target = target;
		}

		/// <summary>Degrees per pixel of drag.</summary>
		public void SetSpeed(float speed)
		{
			m_Speed = speed;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (null == m_Target) { return; }
			m_Target.transform.Rotate(new Vector3(0f, -eventData.delta.x * m_Speed, 0f));
		}
	}
}
