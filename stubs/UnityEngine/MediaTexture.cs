// Stand-in for Unity (UnityEngine textures): Texture, Texture2D with a real pixel array, RenderTexture, Sprite, Graphics; no GPU.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public virtual int width { get => m_Width; set => m_Width = value; }
		public virtual int height { get => m_Height; set => m_Height = value; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
		{
			m_Width = width; m_Height = height; this.format = format;
		}

		public TextureFormat format { get; private set; }

		Color[] Pixels => m_Pixels ?? (m_Pixels = new Color[m_Width * m_Height]);

		int Wrap(int v, int size) =>
			wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(v, 0, size - 1) : ((v % size) + size) % size;

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = color;
		}
		public Color GetPixel(int x, int y) =>
			m_Width == 0 || m_Height == 0 ? default(Color) : Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
		public Color[] GetPixels() => (Color[])Pixels.Clone();
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < m_Width * m_Height) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, Pixels, m_Width * m_Height);
		}
		public void Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = null; }

		// No GPU: the pixel array stays the texture's content.
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

		// Reads the size of a PNG or JPEG image (the pixels are not decoded); false for other data.
		public bool LoadImage(byte[] data, bool markNonReadable = false)
		{
			int w, h;
			if (!ImageSize(data, out w, out h)) return false;
			format = data[0] == 0x89 ? TextureFormat.ARGB32 : TextureFormat.RGB24;
			// Resize drops the pixel array, so after a load every pixel reads as the default
			// Color. Unity holds the decoded image here.
			Resize(w, h);
			return true;
		}

		static int BE(byte[] d, int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = (v << 8) | d[i + k]; return v; }

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
			{
				w = BE(d, 16, 4); h = BE(d, 20, 4);
				return w > 0 && h > 0;
			}
			if (d[0] != 0xFF || d[1] != 0xD8) return false;
			for (int i = 2; i + 9 < d.Length;)
			{
				if (d[i] != 0xFF) return false;
				int marker = d[i + 1];
				if (marker == 0xFF) { i++; continue; }
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = BE(d, i + 5, 2); w = BE(d, i + 7, 2);
					return w > 0 && h > 0;
				}
				i += 2 + BE(d, i + 2, 2);
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		bool m_Created;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width; m_Height = height; this.depth = depth; this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public static RenderTexture active { get; set; }

		public bool Create() { m_Created = true; return true; }
		public void Release() { m_Created = false; }
		public bool IsCreated() => m_Created;

		/// <summary>
		/// Every call builds and creates a new texture, whereas Unity hands back a released
		/// temporary texture from its pool when one matches.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			var rt = new RenderTexture(width, height, depthBuffer, format);
			rt.Create();
			return rt;
		}
		public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Rect textureRect => rect;
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
	}

	public static class Graphics
	{
		// No GPU: nothing is drawn.
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
		public static void Blit(Texture source, Material mat, int pass = -1) { }
	}
}
