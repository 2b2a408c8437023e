/*
 * Exposes the transform's world position, rotation and Y-axis Euler angle as read-only properties,
 * and also runs in edit mode.
 */
using UnityEngine;

namespace App
{
	[ExecuteInEditMode]
	public class FitCollision : MonoBehaviour {
		const float CHECK_LEN = 0.5f;
		
		public Vector3 Position {
			get {return transform.position;}
		}
		
		public Quaternion Rotation {
			get {return transform.rotation;}
		}
		
		public float Angle{ get { return transform.eulerAngles.y; } }
	}
}
