using UnityEngine;

namespace App
{
	/// <summary>
	/// The distance marker of one relief goods drop: m_target is the drop it points at.
	/// </summary>
	public class ReliefGoodsShowUIChild : MonoBehaviour
	{
		public Transform m_target;
	}
}
