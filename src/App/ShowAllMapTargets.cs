using UnityEngine;

namespace App
{
	/// <summary>
	/// The whole-map view's icons; their size follows the map's magnification.
	/// </summary>
	public class ShowAllMapTargets : MonoBehaviour
	{
		public float m_magnification = 1.0f;

		private void LateUpdate()
		{
			foreach (Transform icon in transform)
			{
				icon.localScale = Vector3.one * m_magnification;
			}
		}
	}
}
