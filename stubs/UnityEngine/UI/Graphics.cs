// Stand-in for Unity uGUI (graphics): Graphic, Image, Text, Shadow/Outline, RectMask2D holding their values; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private Material m_Material;
		public bool raycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class Text : Graphic
	{
		[SerializeField] private string m_Text = "";
		public int fontSize = 14;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

		// Height of the text laid out at one fontSize per character and per line, wrapped at the rect's width.
		public float preferredHeight
		{
			get
			{
				var rt = rectTransform;
				float width = rt != null ? rt.rect.width : 0f;
				int lines = 0;
				foreach (var line in m_Text.Split('\n'))
					lines += (width > 0f && line.Length > 0) ? Mathf.Max(1, Mathf.CeilToInt(line.Length * fontSize / width)) : 1;
				return lines * fontSize;
			}
		}
	}

	public class Shadow : UIBehaviour
	{
		[SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
	}

	public class Outline : Shadow { }

	public class RectMask2D : UIBehaviour
	{
		// Clipping only hides what lies outside the rect when drawn; there is no drawing here.
		public virtual void PerformClipping() { }
	}
}
