// Stand-in for Unity (UnityEngine RectTransformUtility): screen/world/local conversions for UI rectangles, by the camera's math.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		// No camera (screen-space overlay): world space is screen pixels.
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			var p = cam != null ? cam.WorldToScreenPoint(worldPoint) : worldPoint;
			return new Vector2(p.x, p.y);
		}

		// The point where the screen point's ray meets the rectangle's plane.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			var ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
			var n = rect.rotation * Vector3.forward;
			float denom = Vector3.Dot(ray.direction, n);
			worldPoint = Vector3.zero;
			if (Mathf.Abs(denom) < 1e-6f) return false;
			float t = Vector3.Dot(rect.position - ray.origin, n) / denom;
			worldPoint = ray.origin + ray.direction * t;
			return t >= 0f;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 w;
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out w)) return false;
			var l = rect.InverseTransformPoint(w);
			localPoint = new Vector2(l.x, l.y);
			return true;
		}
	}
}
