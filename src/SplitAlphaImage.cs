using UnityEngine;
using UnityEngine.UI;

/*********************************************************************
 * Simple modification of the uGUI Image component to enable splitting
 * the alpha component of the image from the color.
 */

[ExecuteInEditMode]
[AddComponentMenu("UI/SplitAlphaImage", 0)]

public class SplitAlphaImage : MonoBehaviour {

    public Texture2D alpha;

    CanvasRenderer		cr;

	void Awake() {
		cr = GetComponent<CanvasRenderer>();
    }
	
	// Use this for initialization
	void Start () {
		// This material takes transparency from the separate alpha texture.
		GetComponent<Image>().material = Canvas.GetETC1SupportedCanvasMaterial();
		cr.SetAlphaTexture(alpha);
	}
	
	void OnEnable()
	{
		// Awake runs before OnEnable, so cr is already assigned here.
		cr.SetAlphaTexture(alpha);
	}
}
