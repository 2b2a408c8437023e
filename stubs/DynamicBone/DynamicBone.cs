// Stand-in for DynamicBone (DynamicBone component): keeps the force and wind settings code gives it; no bone physics runs headless.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
	public Vector3 m_Force = Vector3.zero;
	public bool m_DisableWind;
	public float m_WindRate = 1f;
}
