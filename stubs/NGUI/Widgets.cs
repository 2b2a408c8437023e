// Stand-in for NGUI (widgets, panel, scroll view, progress bar, button, tweener): values kept as plain data, events raised, nothing drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Pivot pivot = Pivot.Center;
	public int width = 100, height = 100;
	public float alpha = 1f;

	public void SetDimensions(int w, int h) { width = w; height = h; }
}

public class UIBasicSprite : UIWidget { }
public class UISprite : UIBasicSprite { }

public class BMFont { public int charSize = 16; }
public class UIFont : MonoBehaviour { public BMFont bmFont = new BMFont(); }

public class UILabel : UIWidget
{
	public string text = "";
	public UIFont bitmapFont { get; set; }
}

public static class NGUIText
{
	public static int fontSize = 16;

	// Size at fontSize per character and per line.
	public static Vector2 CalculatePrintedSize(string text)
	{
		var lines = (text ?? "").Split('\n');
		int longest = 0;
		foreach (var l in lines) longest = Mathf.Max(longest, l.Length);
		return new Vector2(longest * fontSize, lines.Length * fontSize);
	}
}

public static class NGUIMath
{
	// Pivot as a 0..1 offset from the bottom-left corner.
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		int i = (int)pv;
		return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
	}
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping;
	public Vector2 clipSoftness;
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	// Clip centre (x, y) and size (z, w) after scrolling.
	public Vector4 finalClipRegion
	{
		get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); }
	}
}

public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

	public FillDirection fillDirection;
	public UIWidget foregroundWidget { get; set; }
	public UIWidget backgroundWidget { get; set; }
	float mValue = 1f;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }

	public float alpha
	{
		get { return foregroundWidget != null ? foregroundWidget.alpha : backgroundWidget != null ? backgroundWidget.alpha : 1f; }
		set
		{
			if (foregroundWidget != null) foregroundWidget.alpha = value;
			if (backgroundWidget != null) backgroundWidget.alpha = value;
		}
	}
}

public class UISlider : UIProgressBar { }

public class UIScrollView : MonoBehaviour
{
	public UIProgressBar horizontalScrollBar { get; set; }
	public UIProgressBar verticalScrollBar { get; set; }

	// Bounds of the widgets below, in this object's space (positions summed, no scale).
	public Bounds bounds
	{
		get
		{
			bool any = false;
			Vector3 min = Vector3.zero, max = Vector3.zero;
			foreach (var w in GetComponentsInChildren<UIWidget>())
			{
				Vector3 pos = Vector3.zero;
				for (var t = w.transform; t != null && t != transform; t = t.parent) pos += t.localPosition;
				Vector2 size = new Vector2(w.width, w.height);
				Vector2 lo = (Vector2)pos - Vector2.Scale(NGUIMath.GetPivotOffset(w.pivot), size);
				Vector3 a = new Vector3(lo.x, lo.y, pos.z), b = new Vector3(lo.x + size.x, lo.y + size.y, pos.z);
				min = any ? Vector3.Min(min, a) : a;
				max = any ? Vector3.Max(max, b) : b;
				any = true;
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	// Places the panel's clip over the content: 0 shows the left/top edge, 1 the right/bottom edge.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		var panel = GetComponent<UIPanel>();
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		Vector2 target = new Vector2(Mathf.Lerp(b.min.x + hx, b.max.x - hx, x), Mathf.Lerp(b.max.y - hy, b.min.y + hy, y));
		MoveClip(panel, target - new Vector2(clip.x, clip.y));
		if (updateScrollbars)
		{
			if (horizontalScrollBar != null) horizontalScrollBar.value = x;
			if (verticalScrollBar != null) verticalScrollBar.value = y;
		}
	}

	// Brings the clip back inside the content (top-left aligned when the content is smaller); true if it moved.
	public bool RestrictWithinBounds(bool instant)
	{
		var panel = GetComponent<UIPanel>();
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float cx = b.size.x <= clip.z ? b.min.x + hx : Mathf.Clamp(clip.x, b.min.x + hx, b.max.x - hx);
		float cy = b.size.y <= clip.w ? b.max.y - hy : Mathf.Clamp(clip.y, b.min.y + hy, b.max.y - hy);
		Vector2 d = new Vector2(cx - clip.x, cy - clip.y);
		if (d == Vector2.zero) return false;
		MoveClip(panel, d);
		return true;
	}

	// The clip moves over the content while the panel moves the other way, so it stays put on screen.
	void MoveClip(UIPanel panel, Vector2 d)
	{
		panel.clipOffset += d;
		transform.localPosition -= (Vector3)d;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView { get; set; }
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// A click (NGUI sends OnClick to the pressed object): runs onClick while enabled.
	public virtual void OnClick()
	{
		if (isActiveAndEnabled) EventDelegate.Execute(onClick);
	}
}

public class UITweener : MonoBehaviour
{
	public float delay, duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor, mDelayLeft, mDirection = 1f;

	public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		mFactor = mDirection > 0f ? 0f : 1f;
		mDelayLeft = delay;
	}

	// Runs the factor from one end to the other over duration after delay, then stops and calls onFinished.
	protected virtual void Update()
	{
		float dt = Time.deltaTime;
		if (mDelayLeft > 0f) { mDelayLeft -= dt; return; }
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + mDirection * dt / duration) : (mDirection > 0f ? 1f : 0f);
		if (mFactor == (mDirection > 0f ? 1f : 0f))
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}
}
