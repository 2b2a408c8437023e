// Stand-in for Unity UI module (Canvas, CanvasGroup, CanvasRenderer): values only, nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera { get; set; }
		public bool pixelPerfect;
		public int sortingOrder;

		static Material s_ETC1Material;
		public static Material GetETC1SupportedCanvasMaterial()
		{
			return s_ETC1Material ?? (s_ETC1Material = new Material(Shader.Find("UI/DefaultETC1")));
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public sealed class CanvasRenderer : Component
	{
		public Texture alphaTexture { get; private set; }
		public void SetAlphaTexture(Texture texture) { alphaTexture = texture; }
	}
}
