// Stand-in for Unity (UnityEngine renderers, lights, particles, wind): headless components that keep the values they are given.
namespace UnityEngine
{
	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		float[] m_weights = new float[0];

		public Mesh sharedMesh { get; set; }
		public Bounds localBounds { get; set; }
		public bool updateWhenOffscreen { get; set; }
		public void SetBlendShapeWeight(int index, float value)
		{
			if (index >= m_weights.Length) System.Array.Resize(ref m_weights, index + 1);
			m_weights[index] = value;
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[0];

		public void SetVertexCount(int count) { System.Array.Resize(ref m_positions, count); }
		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
	}

	public class TrailRenderer : Renderer { }

	// No particles are simulated; the system keeps its settings.
	public class ParticleSystem : Component
	{
		public float startLifetime { get; set; } = 5f;
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public class Projector : Behaviour
	{
		public float aspectRatio { get; set; } = 1f;
		public float orthographicSize { get; set; } = 10f;
	}

	public class WindZone : Component
	{
		public float windMain { get; set; } = 1f;
		public float windPulseFrequency { get; set; } = 0.01f;
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
}
