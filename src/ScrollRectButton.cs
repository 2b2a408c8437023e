/*
 * Provides a ScrollRect that treats a short drag as a click, and a RectTransform extension that
 * measures a UI element in screen coordinates with the origin at the top left. The drag overrides
 * record the start point, suppress scrolling until the pointer moves far enough, and when the drag
 * ends close to its start they forward a click to the pressed Button or Toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public static class RectTransformExtension
{
	/// <summary>
	/// GetWorldCorners fills corners in the order bottom-left, top-left, top-right, bottom-right,
	/// so corners[1] and corners[3] are the top-left and bottom-right. After the y flip, the
	/// top-left becomes the rectangle's origin and the size comes out positive. For example, with a
	/// screen height of 1000, top-left y 800 becomes 200 and bottom-right y 600 becomes 400, giving
	/// a height of 200.
	/// </summary>
	public static Rect GetScreenRect(this RectTransform rectTransform, Canvas canvas)
	{
		Vector3[] corners = new Vector3[4];
		Vector3[] screenCorners = new Vector3[2];

		rectTransform.GetWorldCorners(corners);
        // An overlay canvas is converted with a null camera, while camera and world-space canvases
        // use the canvas's worldCamera.
        if (canvas.renderMode == RenderMode.ScreenSpaceCamera || canvas.renderMode == RenderMode.WorldSpace)
        {
			screenCorners[0] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[1]);
			screenCorners[1] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[3]);
		}
		else
		{
			screenCorners[0] = RectTransformUtility.WorldToScreenPoint(null, corners[1]);
			screenCorners[1] = RectTransformUtility.WorldToScreenPoint(null, corners[3]);
		}

		// Converts from Unity's bottom-left screen origin to a top-left origin.
		screenCorners[0].y = Screen.height - screenCorners[0].y;
		screenCorners[1].y = Screen.height - screenCorners[1].y;

		return new Rect(screenCorners[0], screenCorners[1] - screenCorners[0]);
	}
}

public class ScrollRect_inButton : ScrollRect
{
    private Vector2 m_startPoint = Vector2.zero;
    private Vector2 m_nowPoint = Vector2.zero;

    /// <summary>
    /// Distances in screen pixels: a drag shorter than 5 does not scroll, and a drag that ends less
    /// than 15 from where it began is forwarded as a click.
    /// </summary>
    private float m_scrollStartRange = 5f;
    private float m_ButtonUseRange = 15f;

    private bool m_isTouch = false;
    
    private bool m_isButtonCheck = false;
   
    public string m_Massage;

	public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		this.m_startPoint = eventData.position;
		this.m_isButtonCheck = false;
        m_isTouch = true;

    
		base.OnBeginDrag (eventData);
	}

    public void OnClicked(UnityEngine.EventSystems.PointerEventData eventData)
    {
			
			GameObject go = eventData.pointerPressRaycast.gameObject;
			if (null != go) {
                Button component = go.GetComponent<Button> ();
                Toggle components = go.GetComponent<Toggle>();
                // Only objects with a Button or Toggle receive the click. The message goes to the
                // object hit when the press began, not to the one under the pointer at release.
                if (null != component || null != components) {
					go.SendMessage ("OnPointerClick", eventData);
				} 
			}

    }

	public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		this.m_nowPoint = eventData.position;

		float dis = Vector2.Distance (this.m_startPoint, this.m_nowPoint);

		// A drag of between 5 and 15 pixels both scrolls the content and fires the click.
		if (dis < m_ButtonUseRange) {
			OnClicked (eventData);
		}

		base.OnEndDrag (eventData);

		this.m_isButtonCheck = false;
		this.m_isTouch = false;

		// Reset so that the next drag measures from its own start point.
		this.m_startPoint = Vector2.zero;
		this.m_nowPoint = Vector2.zero;
	}


	public override void OnDrag (UnityEngine.EventSystems.PointerEventData eventData)
	{

		this.m_nowPoint = eventData.position;

		float dis = Vector2.Distance (this.m_startPoint, this.m_nowPoint);

		if (dis < m_scrollStartRange) {

			// Zeroing the velocity stops any inertia while the pointer is still within the
			// scroll-start distance.
			this.velocity = new Vector2 (0f, 0f);
		} else {
			base.OnDrag (eventData);
		}

	  
	}


}
