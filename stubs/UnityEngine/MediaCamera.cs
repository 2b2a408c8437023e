// Stand-in for Unity (UnityEngine.Camera): projection math from the camera's transform and the Screen size; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		float m_Aspect = -1f;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture { get; set; }

		public int pixelWidth => (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
		public int pixelHeight => (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}
		public float aspect
		{
			get => m_Aspect > 0f ? m_Aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
			set => m_Aspect = value;
		}
		public void ResetAspect() { m_Aspect = -1f; }

		// Enabled cameras on active objects, in scene order.
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (var c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled) list.Add(c);
				return list.ToArray();
			}
		}
		public static int allCamerasCount => allCameras.Length;

		// First enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (var c in allCameras)
					if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		/// <summary>
		/// Does nothing here and fills no targetTexture; Unity renders the camera's view once when
		/// this is called.
		/// </summary>
		public void Render() { }

		// Half extents of the view at distance 1 (perspective) or of the view box (orthographic).
		Vector2 HalfView()
		{
			float hy = orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(hy * aspect, hy);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 h = HalfView();
			float d = orthographic ? 1f : p.z;
			return new Vector3((p.x / (d * h.x) + 1f) * 0.5f, (p.y / (d * h.y) + 1f) * 0.5f, p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 h = HalfView();
			float d = orthographic ? 1f : v.z;
			Vector3 local = new Vector3((v.x * 2f - 1f) * h.x * d, (v.y * 2f - 1f) * h.y * d, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			Rect r = pixelRect;
			return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : near - transform.position;
			return new Ray(near, dir);
		}
		public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
	}
}
