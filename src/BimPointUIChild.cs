/*
 * Keeps a UI marker over a world target by projecting the target plus m_offset through the main
 * camera into this RectTransform's local space. With no target, m_Root is hidden.
 */
using UnityEngine;

public class BimPointUIChild : MonoBehaviour
{
	public	Transform m_target;
	public	Camera	  m_TargetCamera;

	public	RectTransform m_Root;

	public	Vector3	m_offset;
	private	Camera m_MainCamera;
	private	void getMainCamera(){
		m_MainCamera = Camera.main;
	}

	// Use this for initialization
	void Start () {
		getMainCamera ();
	}

	private void Show()
	{
		m_Root.gameObject.SetActive (true);
	}

	private void Hide()
	{
		m_Root.gameObject.SetActive (false);
	}

	void Update()
	{
		if (m_target == null) {
			Hide ();
			return;
		}

		if(!m_Root.gameObject.activeSelf){
			Show ();
		}
		
		Vector3 scrPos = m_MainCamera.WorldToScreenPoint(m_target.position+m_offset);
		Vector2 pos = Vector2.zero;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), scrPos, m_TargetCamera, out pos);
		// Z is zeroed so the marker stays on the canvas plane.
		m_Root.localPosition = new Vector3(pos.x, pos.y, 0);
	}

}
