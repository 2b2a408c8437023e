/*
 * Hides and shows a target object by camera distance and viewing angle in a coroutine that starts
 * on enable. Each pass reads Camera.main, tests distance and the angle left from the previous pass
 * against the thresholds, then recomputes the angle and waits. Closer cameras are checked more
 * often. The serialized distance and angle fields also act as inspector readouts.
 */
using UnityEngine;
using System.Collections;

namespace App
{	
	//LOD処理
	public class manualLOD : MonoBehaviour {

		[SerializeField]
		float			m_HideDistance;	//隠す距離
		[SerializeField]
		float			m_noHideDistance;//隠さない距離
		[SerializeField]
		float			m_HideAngle;	//隠す角度
		[SerializeField]
		GameObject		m_hideObj;		//隠すオブジェクト

		[SerializeField]
		float		m_CameraDistance;		//カメラとの距離
		[SerializeField]
		float		AngleDifference;		//カメラの正面からの角度
		
		Transform	m_CameraTransform;		//カメラのTransform
		Transform	m_myTransform;

		//係数　で、重さを調節できる。　数字が小さいほど重い
		float		m_CheckInterval;

		void Awake() {

			if(m_hideObj == gameObject) {
				AppDebug.Debug.LogError("「m_hideObj」にはこのオブジェクト以外を指定して下さい。このオブジェクトの子供への指定を推奨します。");
			}

			m_myTransform = gameObject.transform;
		}

		void OnEnable() {
			StartCoroutine("UpdateCheck");
		}

		IEnumerator UpdateCheck() {
			while(true) {

				if(Camera.main!=null) {
					m_CameraTransform = Camera.main.transform;
				} else {
					// If there is no main camera, it waits one frame and retries without touching
					// the object.
					yield return new WaitForEndOfFrame();
					continue;
				}

				m_CameraDistance = Vector3.Distance( m_myTransform.position, m_CameraTransform.position );
				//そのオブジェクトが隠す距離より遠くにある　または　角度が隠す角度幅より大きい
				if(	((m_CameraDistance > m_HideDistance) && m_hideObj.activeSelf) ||			//距離が遠い時
					((AngleDifference > m_HideAngle) && (m_noHideDistance < m_CameraDistance)) )//角度が遠い時
				{
					m_hideObj.SetActive(false);			//オブジェクトを非表示
				} 
				//隠す距離より近くにある　または　角度が隠す角度幅より小さい
				else if(	m_CameraDistance < m_HideDistance &&
							m_hideObj.activeSelf == false)
				{
					if(AngleDifference < m_HideAngle ||
					m_noHideDistance > m_CameraDistance)
					{
						m_hideObj.SetActive(true);			//オブジェクトを表示
					}
				}

				Quaternion cameraRot = Quaternion.LookRotation(m_CameraTransform.position-transform.position);
				// Subtracts the yaw of the object-to-camera direction from the camera's yaw, adds
				// 180, and folds the result into 0..180. For example, camera yaw 10 and direction
				// yaw 190 give 10-190+180 = 0, which means the camera faces the object head-on.
				AngleDifference = m_CameraTransform.rotation.eulerAngles.y - cameraRot.eulerAngles.y +180;
				if(AngleDifference>180) {
					AngleDifference = 360 - AngleDifference;
				}
				if(AngleDifference<0) {
					AngleDifference*=-1;
				}

				// The interval is 0.015 s per unit of distance, clamped to 0.1..1 s. At 20 units
				// it is 0.3 s, at 5 units it clamps to 0.1 s, and beyond about 66.7 units it is 1
				// s.
				m_CheckInterval = m_CameraDistance*0.015f;
				m_CheckInterval = Mathf.Clamp(m_CheckInterval,0.1f,1);
				yield return new WaitForSeconds(m_CheckInterval);
			}
		}
		
	}
	
}
