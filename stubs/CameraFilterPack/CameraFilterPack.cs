// Stand-in for CameraFilterPack (camera filter components): they hold their settings and enabled state; nothing is drawn headless.
using UnityEngine;

public class CameraFilterPack_Blur_Tilt_Shift_Hole : MonoBehaviour
{
	public float Size = 1f;
}

public class CameraFilterPack_TV_Artefact : MonoBehaviour
{
}
